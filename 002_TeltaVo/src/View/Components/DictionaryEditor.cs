using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    /// <summary>
    /// Grid to edit string key/value pairs.
    /// </summary>
    public partial class DictionaryEditor : UserControl
    {
        private bool ignoreChange;

        public event EventHandler<Dictionary<string, string>> DictionaryChanged;

        /// <summary>
        /// Returns a new dictionary built from the grid; rows without a key are skipped.
        /// </summary>
        public Dictionary<string, string> CurrentDictionary
        {
            get
            {
                var result = new Dictionary<string, string>();
                foreach (DataGridViewRow row in dgv_values.Rows)
                {
                    var key = row.Cells[0].Value as string;
                    if (!row.IsNewRow && !String.IsNullOrWhiteSpace(key)) result[key] = row.Cells[1].Value as string ?? "";
                }
                return result;
            }
            set
            {
                ignoreChange = true;
                dgv_values.Rows.Clear();
                if (value != null)
                    foreach (var pair in value) dgv_values.Rows.Add(pair.Key, pair.Value);
                ignoreChange = false;
            }
        }

        public DictionaryEditor()
        {
            InitializeComponent();
        }

        private void dgv_values_Changed(object sender, EventArgs e)
        {
            if (!ignoreChange && DictionaryChanged != null) DictionaryChanged(this, CurrentDictionary);
        }
    }
}
