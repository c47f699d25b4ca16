/*
 * Modal prompt that asks for one line of text and exposes it as Result, with its length capped
 * through the text box's MaxLength (250 unless another value is given).
 */
using System.Windows.Forms;

namespace TeltaVo.View.Common
{
    public partial class InsertTextDialog : Form
    {
        public InsertTextDialog()
        {
            InitializeComponent();
        }

        public int MaxResultLength
        {
            get
            {
                return textBox1.MaxLength;
            }
            set
            {
                textBox1.MaxLength = value;
            }
        }

        public InsertTextDialog(string title, string explenation, string initialText, int maxResultLength = 250) : this()
        {
            this.Text = title;
            this.l_Explenation.Text = explenation;
            this.textBox1.Text = initialText;
            this.textBox1.MaxLength = maxResultLength;
        }

        public string Result
        {
            get
            {
                return textBox1.Text;
            }
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter ('\r') accepts the text the same way the ok button does, closing the dialog
            // with DialogResult.OK.
            if (e.KeyChar == '\r')
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
