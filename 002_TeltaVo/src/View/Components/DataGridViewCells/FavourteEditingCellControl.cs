/*
 * Text box that serves as a DataGridView editing control and is filled by picking from a
 * favourites menu rather than by typing. Starting an edit or clicking the box builds a new
 * ContextMenuStrip with a remove item and the favourite manager's favourites submenu. The menu is
 * styled by CustomMenuItemRender and shown under the box. A left-click on a favourite closes the
 * popup and writes its path as [a,b,...] into Text. Merely hovering over a favourite, or over
 * remove, already rewrites or clears the text. FavouriteSelectionCell listens to TextChanged to
 * copy that text into the cell's Value, and the grid reads it back through the formatted value
 * members.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;

namespace TeltaVo.View.Components.DataGridViewCells
{
    class FavourteEditingCellControl : TextBox, IDataGridViewEditingControl
    {
        DataGridView dataGridViewControl;
        private bool valueIsChanged = false;
        int rowIndexNum;
        /// <summary>
        /// Holds the latest popup, so a left-click selection can close it and Dispose can release
        /// it.
        /// </summary>
        ContextMenuStrip _cms;

        public FavourteEditingCellControl()
        {

        }

        /// <summary>
        /// Empty text yields null, so a cleared cell stores null.
        /// </summary>
        public virtual object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return null;
            }
            return Text;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;
            BackColor = dataGridViewCellStyle.BackColor;
        }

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
        /// The arrow, Home, End, PageUp (Prior) and PageDown (Next) keys stay in the text box;
        /// every other key, including Tab and Enter, is left to the grid.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Home:
                case Keys.Next:
                case Keys.Prior:
                case Keys.End:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// selectAll is ignored; the popup opens on every edit start.
        /// </summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            showFavSelection();
        }

        /// <summary>
        /// Non-left buttons return early: the menu stays open and Text keeps whatever a prior hover
        /// wrote.
        /// </summary>
        void handleFavSelection(IFavourite fav, MouseEventArgs eve)
        {
            if (eve.Button != MouseButtons.Left)
                return;
            if (_cms != null)
            {
                _cms.Close();
            }
            setFavourite(fav);
        }

        /// <summary>
        /// Hovering previews a favourite by writing its path at once; moving away does not restore
        /// the earlier text.
        /// </summary>
        void handleHover(IFavourite fav)
        {
            setFavourite(fav);
        }

        /// <summary>
        /// Each call replaces _cms with a newly built menu.
        /// </summary>
        void showFavSelection()
        {
            var fav_TSMI = MainController.getInstance().favouriteManager.getFavouriteToolstripMenu(MainSettings.getCurrent().Favourites, handleFavSelection, handleHover);


            _cms = new ContextMenuStrip();
            var removeItem = new ToolStripMenuItemEx("remove");
            removeItem.MouseHover += (s, eve) =>
            {
                Text = "";
            };
            removeItem.Click += (s, eve) =>
            {
                Text = "";
            };
            _cms.Items.Add(removeItem);
            // The remove item is added before the favourites submenu, so it appears first.
            _cms.Items.Add(fav_TSMI);
            _cms.Renderer = new CustomMenuItemRender(MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow);
            _cms.Show(PointToScreen(new Point(Bounds.Left, Bounds.Bottom)));
        }
        
        /// <summary>
        /// Unlike the cell's version, there is no null check here. The sections are joined with
        /// commas inside brackets, e.g. X and Y give [X,Y], and zero sections give [].
        /// </summary>
        void setFavourite(IFavourite fav)
        {
            var path = FavouriteFolder.getFavouritePath(fav, MainSettings.getCurrent().Favourites);
            string text = "[";
            for (int i = 0; i < path.Count; i++)
            {
                var section = path[i];
                text += section;
                if (i + 1 < path.Count)
                {
                    text += ",";
                }
            }
            text += "]";
            Text = text;
        }


        /// <summary>
        /// The grid leaves the control in place when its value changes.
        /// </summary>
        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }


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
                return Cursor;
            }
        }

        Cursor IDataGridViewEditingControl.EditingPanelCursor
        {
            get { return EditingControlCursor; }
        }

        /// <summary>
        /// The setter writes null through as null Text and turns any other value into text with
        /// ToString.
        /// </summary>
        public object EditingControlFormattedValue
        {
            get
            {
                return this.Text;
            }

            set
            {
                if (value == null)
                {
                    Text = null;
                }
                else
                {
                    Text = value.ToString();
                }
            }
        }


        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
        }
        /// <summary>
        /// All text is selected on entry, so typing replaces the current path.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            Select(0, Text.Length);
        }

        /// <summary>
        /// Every click reopens the favourites popup.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            showFavSelection();
        }

        /// <summary>
        /// The popup is released after the base dispose, and an ObjectDisposedException from an
        /// already disposed menu is ignored.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (_cms != null)
            {
                try
                {
                    _cms.Dispose();
                }
                catch (ObjectDisposedException)
                {

                }
            }
        }

    }
}
