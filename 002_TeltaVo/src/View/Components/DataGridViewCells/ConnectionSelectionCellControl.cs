/*
 * Text box that a DataGridView uses as the editing control for connection profile cells. When the
 * grid prepares it for editing, and again on each click, it builds a context menu listing the
 * connection profile names from the current MainSettings plus a 'remove' entry. Hovering over or
 * pressing a profile writes its name into Text, and 'remove' clears it. The owning cell listens to
 * TextChanged, so those writes reach the cell's Value. The row index, owning grid and changed flag
 * are only stored here for the grid to read and set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Components.DataGridViewCells
{
    class ConnectionSelectionCellControl : TextBox, IDataGridViewEditingControl
    {
        public ConnectionSelectionCellControl()
        {
        }

        #region Properties and initializators
        /// <summary>
        /// An empty text box yields null rather than an empty string, so clearing the entry leaves
        /// the cell with no value.
        /// </summary>
        public virtual object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            if (String.IsNullOrEmpty(Text))
            {
                return null;
            }
            else
            {
                return Text;
            }
        }

        //Apply font color and data format
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;
            BackColor = dataGridViewCellStyle.BackColor;
        }

        //Area of the cell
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

        //Override if you'd like the cell to respond to keyboard events such as <left> <end> <up> <down>
        //else those keyboard events will go to the control rather than the cell
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Masking with Keys.KeyCode drops the modifiers, so Shift+Left or Ctrl+End match as
            // well; all other keys report false whatever dataGridViewWantsInputKey says.
            switch (key & Keys.KeyCode)
            {
                case Keys.Prior:
                case Keys.Next:
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
                default:
                    return false;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // selectAll is ignored; entering edit mode always pops up the profile menu.
            showCSelection();
        }
        private void showCSelection()
        {
            var connectionMenuitem = new ToolStripMenuItem("Connections");

            foreach (var profileName in Model.MainSettings.getCurrent().ConnectionSettings.getConnectionProfilenames())
            {
                var item = new ToolStripMenuItem(profileName);
                item.Tag = profileName;
                // Both events share one handler: hovering previews a name and pressing keeps it.
                item.MouseHover += DefaultItem_MouseHover;
                item.MouseDown += DefaultItem_MouseHover;
                connectionMenuitem.DropDownItems.Add(item);
            }

            // Each call replaces _cms with a new menu, so only the latest one is held for Dispose.
            _cms = new ContextMenuStrip();
            _cms.Items.Add(connectionMenuitem);

            var removeMenuItem = new ToolStripMenuItem("remove");
            removeMenuItem.MouseHover += (sender, e) =>
            {
                Text = "";
            };
            removeMenuItem.Click += (sender, e) =>
            {
                Text = "";
            };
            _cms.Items.Add(removeMenuItem);

            _cms.Renderer = new Common.CustomMenuItemRender(Model.MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow);
            _cms.Show(PointToScreen(new Point(Bounds.Left, Bounds.Bottom)));
        }

        private void DefaultItem_MouseHover(object sender, EventArgs e)
        {
            var at = (ToolStripMenuItem)sender;
            // Each entry carries its profile name in Tag; an entry without a Tag clears the text.
            if (at.Tag == null)
            {
                Text = "";
                return;
            }
            Text = (string)at.Tag;
        }

        //Should the grid be redrawn when the editing changes
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                // The control keeps its position and size when the value changes.
                return false;
            }
        }

        //The grid associated with this cell is the "parent"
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
        /// Only the setter writes this flag; the control does not raise it itself when Text
        /// changes.
        /// </summary>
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

        public Cursor EditingControlCursor
        {
            get
            {
                return base.Cursor;
            }
        }

        /// <summary>
        /// The explicit interface member gives the grid the same cursor as the public property.
        /// </summary>
        Cursor IDataGridViewEditingControl.EditingPanelCursor
        {
            get
            {
                return EditingControlCursor;
            }
        }

        /// <summary>
        /// Property which represents the text of the TextBox
        /// </summary>
        public Object EditingControlFormattedValue
        {
            get
            {
                return Text;
            }
            set
            {
                // A null value clears the text; anything else is shown through ToString.
                if (value == null)
                {
                    Text = null;
                    return;
                }
                Text = value.ToString();
            }
        }

        #region Own Methods

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
        }
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Selecting the whole text on entry means typing replaces the current name.
            Select(0, Text.Length);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Clicking reopens the menu, so the user can change the pick without leaving edit
            // mode.
            showCSelection();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The menu is disposed after the base control, and an ObjectDisposedException from it
            // is ignored.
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

        private DataGridView dataGridViewControl;
        private bool valueIsChanged;
        private int rowIndexNum;

        ContextMenuStrip _cms;
        #endregion
    }
}
