using System;
using System.Windows.Forms;

namespace TeltaVo.View.Components.DataGridViewCells
{
    /// <summary>
    /// Editing control of NumericUpDownCell.
    /// </summary>
    public class NumericUpDownEditingControl : NumericUpDown, IDataGridViewEditingControl
    {
        public DataGridView EditingControlDataGridView { get; set; }
        public int EditingControlRowIndex { get; set; }
        public bool EditingControlValueChanged { get; set; }
        public bool RepositionEditingControlOnValueChange { get { return false; } }
        public Cursor EditingPanelCursor { get { return Cursor; } }

        public object EditingControlFormattedValue
        {
            get { return Value.ToString(); }
            set
            {
                decimal d;
                if (value != null && decimal.TryParse(value.ToString(), out d)) Value = Math.Max(Minimum, Math.Min(Maximum, d));
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;
            BackColor = dataGridViewCellStyle.BackColor;
        }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Home:
                case Keys.End:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll) Select(0, Text.Length);
        }

        protected override void OnValueChanged(EventArgs e)
        {
            EditingControlValueChanged = true;
            if (EditingControlDataGridView != null) EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnValueChanged(e);
        }
    }
}
