/*
 * Edits a rectangle through four text boxes and a picker dialog, and raises ValueChanged with the
 * current rectangle after each edit. Each box's TextChanged parses its text into one field of
 * selectedRectangle and puts back the last valid number when parsing fails. The SelectedRectangle
 * setter writes all four boxes, so their TextChanged handlers can raise ValueChanged as well.
 */
using TeltaVo.View.Common;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    public partial class RectangleSelector : UserControl
    {
        public event EventHandler<Rectangle> ValueChanged;

        /// <summary>
        /// Rectangle is a struct, so the handlers assign to members of this field directly;
        /// assigning through the property would change a copy.
        /// </summary>
        private Rectangle selectedRectangle;
        public Rectangle SelectedRectangle
        {
            get { return selectedRectangle; }
            set
            {
                selectedRectangle = value;
                tb_X.Text = selectedRectangle.X.ToString();
                tb_Y.Text = selectedRectangle.Y.ToString();
                tb_width.Text = selectedRectangle.Width.ToString();
                tb_height.Text = selectedRectangle.Height.ToString();
            }
        }

        public RectangleSelector()
        {
            InitializeComponent();
        }


        private void informChange()
        {
            if (ValueChanged != null)
                ValueChanged(this, selectedRectangle);
        }

        private void tb_X_TextChanged(object sender, EventArgs e)
        {
            int org = SelectedRectangle.X;
            selectedRectangle.X = setValue((TextBox)sender, org);
            informChange();
        }

        private void tb_Y_TextChanged(object sender, EventArgs e)
        {
            int org = SelectedRectangle.Y;
            selectedRectangle.Y = setValue((TextBox)sender, org);
            informChange();
        }

        private void tb_width_TextChanged(object sender, EventArgs e)
        {
            int org = SelectedRectangle.Width;
            selectedRectangle.Width = setValue((TextBox)sender, org);
            informChange();
        }

        private void tb_height_TextChanged(object sender, EventArgs e)
        {
            int org = SelectedRectangle.Height;
            selectedRectangle.Height = setValue((TextBox)sender, org);
            informChange();
        }

        /// <summary>
        /// Returns val at once when the text already equals it. Otherwise it returns the parsed
        /// number. If parsing throws a FormatException, val is written back into the box: typing
        /// "12a" over 12 resets the text to "12", and that box's handler then returns 12 with no
        /// parsing. Empty text also fails to parse and is reset.
        /// </summary>
        private int setValue(TextBox tb, int val)
        {
            string inputStr = tb.Text;
            if (inputStr == val.ToString())
                return val;
            try
            {
                val = Convert.ToInt32(inputStr);
            }
            catch (FormatException)
            {
                tb.Text = val.ToString();
            }
            return val;
        }

        private void b_RectangleSelector_Click(object sender, EventArgs e)
        {
            // The dialog opens at the rectangle's own position.
            RectangleSelectionDialog dlg = new RectangleSelectionDialog(selectedRectangle);
            dlg.StartPosition = FormStartPosition.Manual;
            dlg.Location = selectedRectangle.Location;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The setter updates the boxes, and informChange then raises ValueChanged once
                // more with the dialog's result.
                SelectedRectangle = dlg.Result;
                informChange();
            }
        }
    }
}
