/*
 * Lets a grid cell hold a player profile name as a string, edited in a dedicated editing control
 * or in the grid's plain text box. With the dedicated control, InitializeEditingControl loads the
 * value and subscribes ctl_TextChanged so text changes reach Value, and DetachEditingControl
 * unsubscribes it. With the plain text box, the box is kept in _editControl, and entering it opens
 * a menu listing "default" and each player profile from the current settings. Hovering over or
 * pressing an item writes its name, or empty text for "default", into that stored box.
 */
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using System;
using System.Windows.Forms;

namespace TeltaVo.View.Components.DataGridViewCells {
    public class PlayerProfileSelectionCell : DataGridViewTextBoxCell {

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerProfileSelectionCell"/> class.
        /// </summary>
        public PlayerProfileSelectionCell()
            : base() {
            // A new cell starts with no value, matching DefaultNewRowValue.
            this.Value = null;
        }

        /// <summary>
        /// Set only on the plain text box path; the menu handlers write through it.
        /// </summary>
        DataGridViewTextBoxEditingControl _editControl;


        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle) {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var _ctl = this.DataGridView.EditingControl as PlayerProfileEditingCellControl;
            // Any other editing control type gets no handler and keeps the base setup.
            if(_ctl == null) {
                var _tb = this.DataGridView.EditingControl as DataGridViewTextBoxEditingControl;
                if(_tb != null) {
                    // Stored before the handler is attached, so the focus handler finds it.
                    _editControl = _tb;
                    _tb.Enter += GenericCtrl_GotFocus;
                }
                return;
            }
            // A null value or a whitespace-only string shows as empty text; anything else goes
            // through ToString.
            if(this.Value == null || (this.Value is string && string.IsNullOrWhiteSpace((string)this.Value)))
                _ctl.Text = null;
            else
                _ctl.Text = this.Value.ToString();
            // Subscribed after the initial text is set, so loading the control does not write back
            // into Value.
            _ctl.TextChanged += ctl_TextChanged;
        }

        void GenericCtrl_GotFocus(object sender, EventArgs e) {
            // A focus event with no stored text box builds no menu.
            if (_editControl == null)
                return;
            ToolStripMenuItem liste = new ToolStripMenuItem("Player profiles");

            // This item has no Tag, which DefaultItem_MouseHover turns into empty text.
            ToolStripMenuItem item = new ToolStripMenuItem("default");
            
            item.MouseHover += DefaultItem_MouseHover;
            // Pressing the mouse uses the same handler as hovering, so the text already changes
            // while the pointer rests on an item.
            item.MouseDown += DefaultItem_MouseHover;
            liste.DropDownItems.Add(item);

            foreach(PlayerProfile pp in MainSettings.getCurrent().PlayerProfiles) {
                item = new ToolStripMenuItem(pp.Name);
                // The whole profile goes into Tag, but only its Name is read back.
                item.Tag = pp;
                item.MouseHover += DefaultItem_MouseHover;
                item.MouseDown += DefaultItem_MouseHover;
                liste.DropDownItems.Add(item);
            }

            ContextMenuStrip cms = new ContextMenuStrip();
            cms.Items.Add(liste);
            cms.Renderer = new CustomMenuItemRender(MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow);
            // The menu appears at the mouse pointer.
            cms.Show(Cursor.Position);
        }

        void DefaultItem_MouseHover(object sender, EventArgs e) {
            ToolStripMenuItem ts = (ToolStripMenuItem)sender;
            // Example: hovering over "default" sets "", and hovering over a profile named "Loud"
            // sets "Loud".
            if (ts.Tag == null)
            {
                _editControl.Text = "";
                return;
            }
            _editControl.Text = ((PlayerProfile) ts.Tag).Name;

        }

        private void ctl_TextChanged(object sender, EventArgs e) {
            // Only the dedicated control is subscribed here, so the cast matches the sender.
            PlayerProfileEditingCellControl ctl = (PlayerProfileEditingCellControl)sender;
            this.Value = ctl.Text;
        }

        public override void DetachEditingControl() {
            // The grid can be null once the cell leaves it, so the unsubscribe happens only while
            // it is attached.
            if(this.DataGridView != null) {
                var _ctl = this.DataGridView.EditingControl as PlayerProfileEditingCellControl;
                if(_ctl != null)
                    _ctl.TextChanged -= ctl_TextChanged;
            }
            base.DetachEditingControl();
        }


        /// <summary>
        /// Gets the type of the cell edit.
        /// </summary>
        /// <value>
        /// The type of the cell edit.
        /// </value>
        public override System.Type EditType {
            get {
                // The grid creates this type as its editing control; a plain text box instead
                // sends InitializeEditingControl down the fallback branch.
                return typeof(PlayerProfileEditingCellControl);
            }
        }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        /// <value>
        /// The type of the value.
        /// </value>
        public override System.Type ValueType {
            get {
                return typeof(string);
            }
        }

        /// <summary>
        /// Gets the default new row value.
        /// </summary>
        /// <value>
        /// The default new row value.
        /// </value>
        public override object DefaultNewRowValue {
            get {
                // New rows start with no profile.
                return null;
            }
        }
    }
}
