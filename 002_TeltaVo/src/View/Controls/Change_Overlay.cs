using System.Windows.Forms;

namespace TeltaVo.View.Controls
{
    /// <summary>
    /// Transparent, borderless child form laid over the widget panel in edit mode; it only catches the mouse.
    /// </summary>
    public partial class Change_Overlay : Form
    {
        private const int WS_EX_TRANSPARENT = 0x20;

        public Change_Overlay()
        {
            InitializeComponent();
            TopLevel = false;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
