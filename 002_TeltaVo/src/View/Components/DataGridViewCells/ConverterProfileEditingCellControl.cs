/*
 * Text box that serves as a DataGridView editing control whose value is picked from a popup of
 * converter profiles rather than typed. Starting an edit or clicking the box builds a new
 * ContextMenuStrip. It holds the converter manager's profile menu and a remove item, is styled by
 * CustomMenuItemRender and is shown below the box. Choosing a profile writes its Name into Text,
 * and the grid reads Text back through the formatted value members, with empty text reported as
 * null. The latest popup is kept in _cms so a mouse selection can close it and Dispose can release
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Plugins.Converter;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;

namespace TeltaVo.View.Components.DataGridViewCells
{
    class ConverterProfileEditingCellControl : TextBox, IDataGridViewEditingControl
    {
        DataGridView dataGridViewControl;
        /// <summary>
        /// Changed only through the EditingControlValueChanged setter.
        /// </summary>
        private bool valueIsChanged = false;
        int rowIndexNum;
        ContextMenuStrip _cms;

        public ConverterProfileEditingCellControl()
        {

        }

        /// <summary>
        /// Empty text maps to null, so a cleared cell stores null rather than an empty string.
        /// </summary>
        public virtual object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            if(string.IsNullOrEmpty(Text))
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
        /// The text box keeps the arrow, Home, End, PageUp (Prior) and PageDown (Next) keys; every
        /// other key, including Tab and Enter, goes to the grid.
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
        /// selectAll is ignored; every edit start opens the profile popup.
        /// </summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            showFavSelection();
        }
        
        /// <summary>
        /// Each call builds a new menu and overwrites _cms, so only the most recent popup can be
        /// closed by a selection or released in Dispose.
        /// </summary>
        void showFavSelection()
        {
            // The manager gets two callbacks, one taking mouse args plus settings and one taking
            // settings only; both end in setConverterSettings.
            var converterProfiles = MainController.getInstance().converterManager.getConverterForList_TSMI("Converter profiles", setConverterSettingsM, setConverterSettings);


            _cms = new ContextMenuStrip();
            _cms.Items.Add(converterProfiles);

            var removeItem = new ToolStripMenuItemEx("remove");
            // Hovering over remove already clears Text, so the value is blanked before any click.
            removeItem.MouseHover += (s, eve) =>
            {
                Text = "";
            };
            removeItem.Click += (s, eve) =>
            {
                Text = "";
            };
            _cms.Items.Add(removeItem);
            _cms.Renderer = new CustomMenuItemRender(MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow);
            // Bounds.Left and Bounds.Bottom go through PointToScreen, which reads them as this
            // control's client coordinates.
            _cms.Show(PointToScreen(new Point(Bounds.Left, Bounds.Bottom)));
        }
        
        void setConverterSettingsM(MouseEventArgs eve, ConverterSettings settings)
        {
            setConverterSettings(settings);
            if (_cms != null)
            {
                _cms.Close();
            }
        }
        /// <summary>
        /// Only the profile's Name reaches the cell; a null settings throws NullReferenceException
        /// here.
        /// </summary>
        void setConverterSettings(ConverterSettings settings)
        {
            Text = settings.Name;
        }


        /// <summary>
        /// The grid leaves the control where it is when the value changes.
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
        /// All existing text is selected when focus arrives, so typing replaces it.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            Select(0, Text.Length);
        }

        /// <summary>
        /// Each click opens a fresh popup, even if one is already showing.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            showFavSelection();
        }

        /// <summary>
        /// The popup is disposed after the base, and an ObjectDisposedException from a menu that
        /// was already disposed is ignored.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (_cms != null)
            {
                try
                {
                    _cms.Dispose();
                }catch(ObjectDisposedException)
                {

                }
            }
        }

    }
}
