/*
 * Provides a WinForms checkbox with a hand cursor and an optional dark mode. Setting UseDarkmode
 * switches the flat style and colors. Painting then draws over the standard box with a dark
 * square, a check when checked, and a border.
 */
using System.Drawing;
using System.Windows.Forms;
using TeltaVo.Model;

namespace TeltaVo.View.Controls {
	public class EnhancedCheckbox : CheckBox {
		private bool _darkmode;
		public bool UseDarkmode {
			get {
				return this._darkmode;
            }
			set {
				// Only this setter applies styling, so the default false keeps the stock look.
				if (value) {
					this.FlatStyle = FlatStyle.Flat;
					this.ForeColor = WindowSettings.ForegroundColor_Dark;
					this.BackColor = WindowSettings.BackgroundColor_Dark;
				} else {
					this.FlatStyle = FlatStyle.Standard;
					this.ForeColor = SystemColors.ControlText;
					this.BackColor = SystemColors.Control;
				}
				this._darkmode = value;
			}
		}

		public EnhancedCheckbox() {
			this.Cursor = Cursors.Hand;
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);

			if (!this.UseDarkmode)
				return;

			// A 10x10 box at the left edge, 6 pixels down.
			Size size = new Size(10, 10);
			Point point = new Point(0, 6);
			var rect = new Rectangle(point, size);

			using (var brush = new SolidBrush(WindowSettings.DisabledColor_Dark))
				e.Graphics.FillRectangle(brush, rect);

			if (this.Checked) {
				int x = point.X;
				int y = point.Y;
				using (Pen p = new Pen(WindowSettings.ForegroundColor_Dark))
					e.Graphics.DrawLines(p, new[] {
						new Point(x + 2, y + 4),
						new Point(x + 4, y + 6),
						new Point(x + 8, y + 2),
						new Point(x + 8, y + 3),
						new Point(x + 4, y + 7),
						new Point(x + 2, y + 5),
						new Point(x + 2, y + 6),
						new Point(x + 4, y + 8),
						new Point(x + 8, y + 4),
					});
			}
			// Drawn last so the outline sits over the fill.
			using (var p = new Pen(WindowSettings.ForegroundColor_Dark))
				e.Graphics.DrawRectangle(p, rect);
		}

	}
}
