/*
 * Grid cell edited through a NumericUpDownEditingControl that stores its value as a string. When
 * editing starts, it loads Value into the control: null or blank becomes 0, and parsed numbers are
 * clamped into the control's Minimum..Maximum range. On the first initialization it hooks KeyUp
 * and GotFocus, which copy the control's Text back into Value for the row being edited.
 */
using System;
using System.Windows.Forms;

namespace TeltaVo.View.Components.DataGridViewCells
{
    public class NumericUpDownCell : DataGridViewTextBoxCell
    {
        public bool AllowFloat { get; set; }
        /// <summary>
        /// Per-cell flag that stops the handlers from being added again each time this cell is
        /// edited.
        /// </summary>
        bool _initialized = false;
        public NumericUpDownCell(bool allowFloat = false)
        {
            // Display format "0" is set for every cell, whatever allowFloat is.
            Style.Format = "0";
            AllowFloat = allowFloat;
            Value = null;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var control = DataGridView.EditingControl as NumericUpDownEditingControl;
            if (control == null)
            {
                return;
            }
            if (Value == null || (Value is string && String.IsNullOrWhiteSpace((string)Value)))
            {
                control.Value = 0;
            }
            else
            {
                decimal tmp = new decimal();
                // A failed parse leaves tmp at 0, which is then clamped; e.g. with a range of
                // 1..10, "x" becomes 1 and "25" becomes 10.
                decimal.TryParse(Value.ToString(), out tmp);
                if (tmp > control.Maximum)
                {
                    tmp = control.Maximum;
                }
                if (tmp < control.Minimum)
                {
                    tmp = control.Minimum;
                }
                control.Value = tmp;
            }
            if (!_initialized)
            {
                control.KeyUp += Ctl_KeyUp;
                control.GotFocus += ctl_GotFocus;
                _initialized = true;
            }
        }

        void ctl_GotFocus(object sender, EventArgs e)
        {
            var selectionCtrl = sender as NumericUpDownEditingControl;
            // The grid reuses its editing control across cells, so events from an edit in another
            // row are ignored.
            if(selectionCtrl.EditingControlRowIndex != RowIndex)
            {
                return;
            }
            
            Value = selectionCtrl.Text;
        }

        void Ctl_KeyUp(object sender, KeyEventArgs e)
        {
            var selectionCtrl = sender as NumericUpDownEditingControl;
            if (selectionCtrl.EditingControlRowIndex != RowIndex)
            {
                return;
            }
            // Value is updated on each key release, so typed digits reach the cell before editing
            // ends.
            Value = selectionCtrl.Text;
        }

        public override Type EditType
        {
            get
            {
                return typeof(NumericUpDownEditingControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(string);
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
