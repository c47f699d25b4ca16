using System;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;

namespace TeltaVo.View.Components.DataGridViewCells
{
    
    /// <summary>
    /// Path picker used as the grid's editing control; its text is the cell value, and an empty
    /// text means no value.
    /// </summary>
    class FileOrDirectorySelectionCellControl : PathSelectionTextbox, IDataGridViewEditingControl
    {
        DataGridView dataGridViewControl;
        bool valueIsChanged = false;
        int rowIndexNum;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileOrDirectorySelectionCellControl"/> class.
        /// </summary>
        public FileOrDirectorySelectionCellControl()
        {
            // No border, so the control blends into the cell it covers.
            BorderStyle = BorderStyle.None;
        }

        #region IDataGridViewEditingControl Members

        /// <summary>
        /// Retrieves the formatted value of the cell.
        /// </summary>
        /// <param name="context">A combination of <see cref="T:System.Windows.Forms.DataGridViewDataErrorContexts"/> values that specifies the context in which the data is needed.</param>
        /// <returns>An <see cref="T:System.Object"/> that represents the value of the cell, formatted for the cell's <see cref="P:System.Windows.Forms.DataGridViewCell.ValueType"/>.</returns>
        virtual public Object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            // An empty path is handed back to the grid as null, the same as a cell that was never
            // set.
            if (String.IsNullOrEmpty(Text))
                return null;
            return Text;
        }

        /// <summary>
        /// Prepares the currently selected cell for editing.
        /// </summary>
        /// <param name="dataGridViewCellStyle">A <see cref="T:System.Windows.Forms.DataGridViewCellStyle"/> that contains the cell style of the cell being edited.</param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            this.ForeColor = dataGridViewCellStyle.ForeColor;
            this.BackColor = dataGridViewCellStyle.BackColor;
	        // Dark mode is inferred from the cell's foreground colour: a light gray foreground
	        // switches the picker to its dark look.
	        UseDarkmode = ForeColor == System.Drawing.Color.LightGray;
        }

        /// <summary>
        /// Gets or sets the zero-based index of the row that contains the cell.
        /// </summary>
        /// <returns>The zero-based index of the row that contains the cell.</returns>
        public int EditingControlRowIndex
        {
            get
            {
                return rowIndexNum;
            }
            set
            {
                rowIndexNum = value;
            }
        }

        /// <summary>
        /// Determines whether the specified key is a regular input key that the editing control should process or a special key that the <see cref="T:System.Windows.Forms.DataGridView"/> should process.
        /// </summary>
        /// <param name="key">A <see cref="T:System.Windows.Forms.Keys"/> that represents the key that was pressed.</param>
        /// <param name="dataGridViewWantsInputKey">true when the <see cref="T:System.Windows.Forms.DataGridView"/> wants to process the <see cref="T:System.Windows.Forms.Keys"/> in key; otherwise, false.</param>
        /// <returns>
        /// true if the specified key is a regular input key that should be handled by the editing control; otherwise, false.
        /// </returns>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Only the key code is checked, so arrow and paging keys stay in the control whatever
            // modifier is held.
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    // These keys move the caret inside the text; without this the grid would take
                    // them and move to another cell.
                    return true;
                default:
                    // Every other key, including Tab and Enter, is left to the grid, which uses
                    // them to leave or commit the cell.
                    return false;
            }
        }

        /// <summary>
        /// Prepares the selected editing cell.
        /// </summary>
        /// <param name="selectAll">true if all of the cell's content should be selected; otherwise, false.</param>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // Focus goes to the inner text box, not the picker as a whole, so typing starts at
            // once; selectAll is not used.
            Textbox.Focus();
        }

        /// <summary>
        /// Gets a value indicating whether the editing control must be repositioned when its value changes.
        /// </summary>
        /// <returns>true if the editing control should be repositioned; otherwise, false.</returns>
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                // The control keeps its place and size when the path changes.
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.Windows.Forms.DataGridView"/> that contains the cell.
        /// </summary>
        /// <returns>The <see cref="T:System.Windows.Forms.DataGridView"/> that contains the cell.</returns>
        public DataGridView EditingControlDataGridView
        {
            get
            {
                return dataGridViewControl;
            }
            set
            {
                dataGridViewControl = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value of the editing control has changed in a way that requires the cell to be redisplayed.
        /// </summary>
        /// <returns>true if the value of the editing control has changed; otherwise, false. The default is false.</returns>
        public bool EditingControlValueChanged
        {
            get
            {
                return valueIsChanged;
            }
            set
            {
                valueIsChanged = value;
            }
        }

        /// <summary>
        /// Gets the cursor used when the mouse pointer is over the <see cref="P:System.Windows.Forms.DataGridViewColumn.EditingControl"/> and editing panel.
        /// </summary>
        /// <returns>The <see cref="T:System.Windows.Forms.Cursor"/> to display when the mouse pointer is over the <see cref="P:System.Windows.Forms.DataGridViewColumn.EditingControl"/> and editing panel.</returns>
        public Cursor EditingControlCursor
        {
            get
            {
                return Cursor;
            }
        }

        #endregion

        #region IDataGridViewEditingControl Members


        /// <summary>
        /// Gets the editing control cursor.
        /// </summary>
        /// <value>
        /// The editing control cursor.
        /// </value>
        Cursor IDataGridViewEditingControl.EditingPanelCursor
        {
            get { return EditingControlCursor; }
        }


        /// <summary>
        /// Gets or sets the name of the path.
        /// </summary>
        /// <value>
        /// The name of the path.
        /// </value>
        public object EditingControlFormattedValue
        {
            get
            {
                // The getter returns the raw text, including an empty string, while
                // GetEditingControlFormattedValue maps empty text to null.
                return Text;
            }
            set
            {
                // A null value clears the text instead of calling ToString on null.
                if (value == null)
                {
                    Text = null;
                    return;
                }
                Text = value.ToString();
            }
        }
        #endregion

        #region overrides

        /// <summary>
        /// Raises the <see cref="E:Validating" /> event.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidating(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.TextBoxBase.Enter" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // On entry the whole path is selected, so typing replaces it.
            Select(0, Text.Length);
        }
        #endregion
    }
}
