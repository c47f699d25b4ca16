/*
 * Grid cell whose editor lets the user pick a favourite from the configured favourites tree; the
 * cell's value is the favourite's path written as a bracketed, comma-separated list. EditType
 * makes the grid create a FavourteEditingCellControl. While that control is attached, the cell
 * copies its Text into Value on every change and unhooks again in DetachEditingControl. If the
 * editing control is instead a plain DataGridViewTextBoxEditingControl, the cell hooks its Enter
 * event and shows its own favourites popup at the cursor. It then writes the chosen path into that
 * box through _editingControl.
 */
using System;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;

namespace TeltaVo.View.Components.DataGridViewCells
{
    public class FavouriteSelectionCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Set by the Enter handler of a plain text box editor and used by the popup callbacks, so
        /// they write to whichever box last received focus.
        /// </summary>
        DataGridViewTextBoxEditingControl _editingControl;

        public FavouriteSelectionCell()
        {
            // Starts as null, matching DefaultNewRowValue.
            Value = null;
        }
         
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // The base call has already set up the editor, and this cast decides which of the two
            // editor kinds is being handled.
            var control = DataGridView.EditingControl as FavourteEditingCellControl;
            if(control == null)
            {
                var nControl = DataGridView.EditingControl as DataGridViewTextBoxEditingControl;
                if (nControl != null)
                {
                    nControl.Enter += GenericCtrl_GotFocus;
                }
                return;
            }
            // A null value, or a string that is blank or only whitespace, shows as empty text.
            if(Value == null || (Value is string && string.IsNullOrWhiteSpace((string)Value)))
            {
                control.Text = null;
            }else
            {
                control.Text = Value.ToString();
            }
            // Subscribed after Text is set, so loading the initial text does not write back into
            // Value.
            control.TextChanged += ctl_TextChanged;
            
        }

        private void GenericCtrl_GotFocus(object sender, EventArgs e)
        {
            _editingControl = sender as DataGridViewTextBoxEditingControl;
            var fav_TSMI = MainController.getInstance().favouriteManager.getFavouriteToolstripMenu(MainSettings.getCurrent().Favourites, setFavouriteM, setFavourite);
            var cms = new ContextMenuStrip();
            var removeItem = new ToolStripMenuItemEx("remove");
            removeItem.MouseHover += (s, eve) =>
            {
                _editingControl.Text = "";
            };
            removeItem.Click += (s, eve) =>
            {
                _editingControl.Text = "";
            };
            cms.Items.Add(removeItem);
            cms.Items.Add(fav_TSMI);
            cms.Renderer = new CustomMenuItemRender(MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow);
            // The popup opens at the mouse position, not at the cell.
            cms.Show(Cursor.Position);
        }

        /// <summary>
        /// The mouse args are ignored, so any button selects the favourite.
        /// </summary>
        void setFavouriteM(IFavourite fav, MouseEventArgs args)
        {
             setFavourite(fav);
        }

        /// <summary>
        /// A null favourite clears the text. Otherwise the path sections are joined, e.g. sections
        /// X and Y give [X,Y] and an empty path gives [].
        /// </summary>
        void setFavourite(IFavourite fav)
        {
            if(fav == null)
            {
                _editingControl.Text = "";
                return;
            }
            var path = FavouriteFolder.getFavouritePath(fav, MainSettings.getCurrent().Favourites);
            string text = "[";
            for (int i = 0; i < path.Count; i++)
            {
                var section = path[i];
                text += section;
                if(i+1 < path.Count)
                {
                    text += ",";
                }
            }
            text += "]";
            _editingControl.Text = text;
        }

        void ctl_TextChanged(object sender, EventArgs e)
        {
            // A direct cast is fine because only FavourteEditingCellControl instances are
            // subscribed to this handler.
            var ctl = (FavourteEditingCellControl)sender;
            Value = ctl.Text;
        }

        public override void DetachEditingControl()
        {
            // DataGridView is null for a cell that is not in a grid, hence the guard before
            // reading EditingControl.
            var control = DataGridView != null ? DataGridView.EditingControl as FavourteEditingCellControl : null;
            if (control != null)
            {
                control.TextChanged -= ctl_TextChanged;
            }
            base.DetachEditingControl();
        }

        public override Type EditType
        {
            get
            {
                return typeof(FavourteEditingCellControl);
            }
        }

        /// <summary>
        /// Values are stored as strings, namely the formatted path text.
        /// </summary>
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
