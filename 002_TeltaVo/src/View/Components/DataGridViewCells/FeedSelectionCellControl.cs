using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using System;
using System.Windows.Forms;

namespace TeltaVo.View.Components.DataGridViewCells {

    /// <summary>
    /// Text box used as the grid's editing control for feed addresses; it opens the feed menu when
    /// editing starts and on every click.
    /// </summary>
    class FeedSelectionCellControl : TextBox, IDataGridViewEditingControl {
        DataGridView dataGridViewControl;
        bool valueIsChanged = false;
        int rowIndexNum;

        ContextMenuStrip _cms;

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedSelectionCellControl"/> class.
        /// </summary>
        public FeedSelectionCellControl() {
        }

        #region IDataGridViewEditingControl Members

        /// <summary>
        /// Retrieves the formatted value of the cell.
        /// </summary>
        /// <param name="context">A combination of <see cref="T:System.Windows.Forms.DataGridViewDataErrorContexts"/> values that specifies the context in which the data is needed.</param>
        /// <returns>An <see cref="T:System.Object"/> that represents the value of the cell, formatted for the cell's <see cref="P:System.Windows.Forms.DataGridViewCell.ValueType"/>.</returns>
        virtual public Object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) {
            // An empty address is handed to the grid as null.
            if(String.IsNullOrEmpty(this.Text))
                return null;
            return this.Text;
        }

        /// <summary>
        /// Prepares the currently selected cell for editing.
        /// </summary>
        /// <param name="dataGridViewCellStyle">A <see cref="T:System.Windows.Forms.DataGridViewCellStyle"/> that contains the cell style of the cell being edited.</param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle) {
            this.Font = dataGridViewCellStyle.Font;
            this.ForeColor = dataGridViewCellStyle.ForeColor;
            this.BackColor = dataGridViewCellStyle.BackColor;
        }

        /// <summary>
        /// Gets or sets the zero-based index of the row that contains the cell.
        /// </summary>
        /// <returns>The zero-based index of the row that contains the cell.</returns>
        public int EditingControlRowIndex {
            get {
                return rowIndexNum;
            }
            set {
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
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey) {
            // Only the key code is checked, so arrow and paging keys stay in the text box whatever
            // modifier is held; all other keys go to the grid.
            switch(key & Keys.KeyCode) {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Prepares the selected editing cell.
        /// </summary>
        /// <param name="selectAll">true if all of the cell's content should be selected; otherwise, false.</param>
        public void PrepareEditingControlForEdit(bool selectAll) {
            // The feed menu opens as soon as editing starts; selectAll is not used.
            showFeedSelection();
        }

        /// <summary>
        /// Builds the menu from the current feed list and opens it just below the control.
        /// </summary>
        void showFeedSelection() {
            ToolStripMenuItemEx liste = new ToolStripMenuItemEx("Feeds:");

            foreach(Feed f in MainController.getInstance().feedManager.Feeds) {
                ToolStripMenuItemEx control = new ToolStripMenuItemEx(f.Name);
                control.InfoHTML = f.Uri;
                // Tag holds the address that control_Click writes into the text.
                control.Tag = f.Uri;
                control.Click += control_Click;
                liste.DropDownItems.Add(control);
            }

            // Only the last menu built is kept here and disposed with the control; menus from
            // earlier clicks are simply replaced.
            _cms = new ContextMenuStrip();
            _cms.Items.Add(liste);

            ToolStripMenuItemEx remove = new ToolStripMenuItemEx("remove") ;
            // Hovering over remove already clears the text.
            remove.MouseHover += delegate(object s, EventArgs eve) {
                Text = "";
            };
            remove.Click += delegate(object s, EventArgs eve) {
                Text = "";
            };
            _cms.Items.Add(remove);

            _cms.Renderer = new CustomMenuItemRender(MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow);
            // Bounds is in the parent's coordinates, but PointToScreen is called on this control,
            // so the screen point is shifted by the control's own position.
            _cms.Show(this.PointToScreen(new System.Drawing.Point(Bounds.Left, Bounds.Bottom)));
        }

        /// <summary>
        /// Writes the clicked feed's address into the text, which the cell copies to its value;
        /// items without a string tag are ignored.
        /// </summary>
        void control_Click(object sender, EventArgs e) {
            ToolStripMenuItemEx tss = sender as ToolStripMenuItemEx;
            if(tss == null)
                return;
            string tag = tss.Tag as string;
            if(tag == null)
                return;

            Text = tag;
            valueIsChanged = true;
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }

        /// <summary>
        /// Gets a value indicating whether the editing control must be repositioned when its value changes.
        /// </summary>
        /// <returns>true if the editing control should be repositioned; otherwise, false.</returns>
        public bool RepositionEditingControlOnValueChange {
            get {
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.Windows.Forms.DataGridView"/> that contains the cell.
        /// </summary>
        /// <returns>The <see cref="T:System.Windows.Forms.DataGridView"/> that contains the cell.</returns>
        public DataGridView EditingControlDataGridView {
            get {
                return dataGridViewControl;
            }
            set {
                dataGridViewControl = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value of the editing control has changed in a way that requires the cell to be redisplayed.
        /// </summary>
        /// <returns>true if the value of the editing control has changed; otherwise, false. The default is false.</returns>
        public bool EditingControlValueChanged {
            get {
                return valueIsChanged;
            }
            set {
                valueIsChanged = value;
            }
        }

        /// <summary>
        /// Gets the cursor used when the mouse pointer is over the <see cref="P:System.Windows.Forms.DataGridViewColumn.EditingControl"/> and editing panel.
        /// </summary>
        /// <returns>The <see cref="T:System.Windows.Forms.Cursor"/> to display when the mouse pointer is over the <see cref="P:System.Windows.Forms.DataGridViewColumn.EditingControl"/> and editing panel.</returns>
        public Cursor EditingControlCursor {
            get {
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
        Cursor IDataGridViewEditingControl.EditingPanelCursor {
            get { return EditingControlCursor; }
        }


        /// <summary>
        /// Gets or sets the formatted value of the editing control.
        /// </summary>
        /// <value>
        /// The selected feed address.
        /// </value>
        public object EditingControlFormattedValue {
            get {
                return this.Text;
            }
            set {
                if(value == null) {
                    // A null value clears the text instead of calling ToString on null.
                    this.Text = null;
                    return;
                }
                this.Text = value.ToString();
            }
        }
        #endregion

        #region overrides

        /// <summary>
        /// Raises the <see cref="E:Validating" /> event.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        protected override void OnValidating(System.ComponentModel.CancelEventArgs e) {
            base.OnValidating(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.TextBoxBase.Enter" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnEnter(EventArgs e) {
            base.OnEnter(e);
            // On entry the whole address is selected, so typing replaces it.
            this.Select(0, this.Text.Length);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Every click reopens the feed menu, so the user can pick again without leaving the
            // cell.
            showFeedSelection();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The menu exists only after it has been shown at least once.
            if (_cms != null)
            {
                try
                {
                    _cms.Dispose();
                }
                catch (ObjectDisposedException) { }
            }
        }
        #endregion
    }
}
