using System;
using System.Windows.Forms;

namespace TeltaVo.View.Common
{
    public partial class ShowLongTextDialog : Form
    {
        private bool scrollToEnd;

        public ShowLongTextDialog(string title, string explanation, string text, bool scrollToEnd)
        {
            InitializeComponent();
            Text = title;
            l_explanation.Text = explanation;
            tb_text.Text = text;
            this.scrollToEnd = scrollToEnd;
        }

        /// <summary>
        /// Appends text; may be called from any thread.
        /// </summary>
        public void AddText(string text)
        {
            if (!IsHandleCreated || IsDisposed) return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AddText(text)));
                return;
            }
            tb_text.AppendText(text);
        }

        private void ShowLongTextDialog_Shown(object sender, EventArgs e)
        {
            if (scrollToEnd)
            {
                tb_text.SelectionStart = tb_text.TextLength;
                tb_text.ScrollToCaret();
            }
        }
    }
}
