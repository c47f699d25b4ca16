/*
 * Grid cell that holds a directory path as a string and is edited through
 * DirectorySelectionCellControl. It keeps the same value round trip as the connection cell: the
 * value is copied into the control when editing starts, TextChanged writes each change back to
 * Value, and the listener is removed on detach. If the grid supplies the standard text box editing
 * control instead, entering it opens a folder browser.
 */
using System;
using System.Windows.Forms;

namespace TeltaVo.View.Components.DataGridViewCells
{
    public class DirectorySelectionCell : DataGridViewTextBoxCell
    {
        public DirectorySelectionCell()
        {
            Value = null;
        }
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var ctl = DataGridView.EditingControl as DirectorySelectionCellControl;
            if (ctl == null)
            {
                var c = DataGridView.EditingControl as DataGridViewTextBoxEditingControl;
                if (c == null)
                {

                    return;
                }
                c.Enter += GenericCtrl_GotFocus;
                return;
            }
            // Null or whitespace-only values show as empty text.
            if (Value == null || (Value is String && string.IsNullOrWhiteSpace((String)Value)))
            {
                ctl.Text = null;
            }
            else
            {
                ctl.Text = Value.ToString();
            }
            ctl.TextChanged += ctl_TextChanged;

        }
        public override void DetachEditingControl()
        {
            // The lookup is skipped when the cell has no grid; otherwise the listener is removed
            // so that later edits in a reused control don't reach this cell.
            var ctl = DataGridView == null ? null : DataGridView.EditingControl as DirectorySelectionCellControl;
            if (ctl != null)
            {
                ctl.TextChanged -= ctl_TextChanged;
            }
            base.DetachEditingControl();
        }

        private void GenericCtrl_GotFocus(object sender, EventArgs e)
        {
            var control = sender as DataGridViewTextBoxEditingControl;

            FolderBrowserDialog fd = new FolderBrowserDialog();
            // Only an OK result stores the chosen folder; cancelling or closing the dialog any
            // other way clears the text, so an earlier path is lost.
            if (fd.ShowDialog() == DialogResult.OK)
            {
                control.Text = fd.SelectedPath;
                return;
            }
            control.Text = "";

        }

        private void ctl_TextChanged(object sender, EventArgs e)
        {
            var ctl = (DirectorySelectionCellControl)sender;
            this.Value = ctl.Text;
        }

        public override Type EditType
        {
            get
            {
                return typeof(DirectorySelectionCellControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(String);
            }
        }

        public override object DefaultNewRowValue
        {
            get
            {
                return null;
            }
        }
    }
}
