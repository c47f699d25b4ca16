/*
 * TextBox that paints a gray hint over itself while it is empty and unfocused, with a dark or
 * system color scheme chosen through UseDarkmode.
 */
using TeltaVo.Model;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    public class PlaceholderTextbox : TextBox
    {
        /// <summary>
        /// Win32 paint message; the hint is drawn after the base control has painted.
        /// </summary>
        private const int WM_PAINT = 0x000F;
        private bool _darkmode = false;
        #region Placeholder
        private string hint;
        public string Hint
        {
            get { return hint; }
            // Repaints so a changed hint shows at once.
            set { hint = value; Invalidate(); }
        }

        public bool UseDarkmode
        {
            get { return _darkmode; }
            set
            {
                if (value)
                {
                    BorderStyle = BorderStyle.FixedSingle;
                    ForeColor = WindowSettings.ForegroundColor_Dark;
                    BackColor = WindowSettings.BackgroundColorButton_Dark;
                }
                else
                {
                    BorderStyle = BorderStyle.Fixed3D;
                    ForeColor = SystemColors.ControlText;
                    BackColor = SystemColors.Window;
                }
                _darkmode = value;
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);
            // The hint is drawn only when the box is unfocused, its text is empty and a hint is
            // set. It is painted in gray text, vertically centered in the client area, on the
            // current background.
            if (m.Msg == WM_PAINT && !Focused && string.IsNullOrEmpty(Text)
                && !string.IsNullOrEmpty(Hint))
            {
                using (var g = CreateGraphics())
                {
                    TextRenderer.DrawText(g, Hint, Font, ClientRectangle,
                        SystemColors.GrayText, BackColor, TextFormatFlags.VerticalCenter);
                }
            }
        }
        #endregion
    }
}
