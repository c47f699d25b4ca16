using System.Drawing;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;

namespace TeltaVo.View.Components.Widgets
{
    /// <summary>
    /// Frame around a widget in the preview window; in edit mode it marks hovered and dragged widgets and shows a remove button.
    /// </summary>
    public partial class WidgetContainer : UserControl
    {
        private bool _darkmode;

        public Widget EncapsulatedWidget { get; private set; }

        public bool Darkmode
        {
            get { return _darkmode; }
            set
            {
                _darkmode = value;
                EncapsulatedWidget.UseDarkmode = value;
                hideMouseOver();
            }
        }

        public WidgetContainer(UserControl widget)
        {
            InitializeComponent();
            EncapsulatedWidget = (Widget)widget;
            var settings = EncapsulatedWidget.Settings as WidgetSettingsParent;
            int height = settings != null && settings.WidgetHeight > 0 ? settings.WidgetHeight : widget.Height;
            widget.Dock = DockStyle.Fill;
            Controls.Add(widget);
            pb_remove.BringToFront();
            Size = new Size(widget.Width + Padding.Horizontal, height + Padding.Vertical);
        }

        /// <summary>
        /// p is given in the coordinates of the panel holding the containers.
        /// </summary>
        public bool mouseHitCloseButton(Point p)
        {
            return pb_remove.Visible && pb_remove.Bounds.Contains(p.X - Left, p.Y - Top);
        }

        public void showMouseOver(Point p, WidgetContainer hovered, WidgetContainer dragged)
        {
            if (this == dragged)
            {
                BackColor = SystemColors.Highlight;
                pb_remove.Visible = false;
            }
            else if (this == hovered)
            {
                BackColor = dragged != null ? Color.Orange : SystemColors.HotTrack;
                pb_remove.Visible = dragged == null;
            }
            else
            {
                hideMouseOver();
            }
        }

        public void hideMouseOver()
        {
            BackColor = Darkmode ? WindowSettings.BackgroundColor_Dark : SystemColors.Control;
            pb_remove.Visible = false;
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            pb_remove.Location = new Point(Width - pb_remove.Width - Padding.Right, Padding.Top);
        }
    }
}
