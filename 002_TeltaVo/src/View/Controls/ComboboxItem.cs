/*
 * Stores a combo box entry's display name, optional description, category flag and arbitrary tag,
 * all fixed at construction. Entries display and sort by name.
 */
using System;

namespace TeltaVo.View.Controls {
	public class ComboboxItem : IComparable<ComboboxItem> {
		public bool IsCategory { get; private set; }
		public string Name { get; private set; }
		/// <summary>
		/// Can contain HTML.
		/// </summary>
		public string Description { get; private set; }
		public object Tag { get; private set; }

		public ComboboxItem(string name, string htmlDescription = null, bool isCategory = false, object tag = null) {
			this.Name = name;
			this.Description = htmlDescription;
			this.IsCategory = isCategory;
			this.Tag = tag;
		}

		public override string ToString() {
			return this.Name;
		}

		/// <summary>
		/// The name comparison is culture-sensitive, and a null Name on this item throws.
		/// </summary>
		public int CompareTo(ComboboxItem other) {
			return this.Name.CompareTo(other.Name);
		}
	}
}
