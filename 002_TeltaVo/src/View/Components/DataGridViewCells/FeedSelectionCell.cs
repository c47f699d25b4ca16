/*
 * Lets a grid cell hold a feed address as a string, edited in a dedicated editing control or in
 * the grid's plain text box. With the dedicated control, InitializeEditingControl loads the cell
 * value and subscribes ctl_TextChanged so every text change reaches Value, and
 * DetachEditingControl unsubscribes it again. With the plain text box, entering it opens a context
 * menu built from feedManager's feeds. Each feed item carries the feed Uri in its Tag, and a click
 * copies that Uri, not the shown name, into the text box.
 */
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using System;
using System.Windows.Forms;

namespace TeltaVo.View.Components.DataGridViewCells {
    public class FeedSelectionCell : DataGridViewTextBoxCell {

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedSelectionCell"/> class.
        /// </summary>
        public FeedSelectionCell() : base()
        {
            // A new cell starts with no value, matching DefaultNewRowValue.
            this.Value = null;
        }


        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle) {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle); 
            var _ctl = this.DataGridView.EditingControl as FeedSelectionCellControl;
            // Any other editing control type gets no handler and keeps the base setup.
            if(_ctl == null) {
                var _tb = this.DataGridView.EditingControl as DataGridViewTextBoxEditingControl;
                if(_tb != null) {
                    // Enter fires whenever focus moves into the box, by mouse or keyboard, and
                    // each time the menu is rebuilt from the current feed list.
                    _tb.Enter += GenericCtrl_GotFocus;
                }
                return;
            }
            // A null value or a whitespace-only string such as "  " shows as empty text; anything
            // else goes through ToString.
            if(this.Value == null || (this.Value is string && string.IsNullOrWhiteSpace((string)this.Value)))
                _ctl.Text = null;
            else
                _ctl.Text = this.Value.ToString();
            // Subscribed after the initial text is set, so loading the control does not write back
            // into Value.
            _ctl.TextChanged += ctl_TextChanged;
        }

        public override void DetachEditingControl() {
            // The grid can be null once the cell leaves it, so the lookup is guarded.
            var _ctl = this.DataGridView == null ? null : this.DataGridView.EditingControl as FeedSelectionCellControl;
            if(_ctl != null)
                _ctl.TextChanged -= ctl_TextChanged;
            base.DetachEditingControl();
        }

        void GenericCtrl_GotFocus(object sender, EventArgs e) {
            DataGridViewTextBoxEditingControl tb = sender as DataGridViewTextBoxEditingControl;

            // With no feeds this submenu stays empty, and only remove can change the text.
            ToolStripMenuItemEx liste = new ToolStripMenuItemEx("Feeds:");

            foreach(Feed f in MainController.getInstance().feedManager.Feeds) {
                ToolStripMenuItemEx control = new ToolStripMenuItemEx(f.Name);
                control.InfoHTML = f.Uri;
                // The Tag is what a click copies, so the cell ends up holding the Uri; the feed
                // name is only the label.
                control.Tag = f.Uri;
                control.Click += delegate(object se, EventArgs ev) {
                    ToolStripMenuItemEx tss = se as ToolStripMenuItemEx;
                    // A sender or Tag of an unexpected type leaves the text unchanged.
                    if(tss == null)
                        return;
                    string tag = tss.Tag as string;
                    if(tag == null)
                        return;

                    tb.Text = tag;

                };
                liste.DropDownItems.Add(control);
            }

            ContextMenuStrip cms = new ContextMenuStrip();
            cms.Items.Add(liste);

            ToolStripMenuItemEx remove = new ToolStripMenuItemEx("remove") ;
            // Merely hovering over remove empties the text, just as a click does.
            remove.MouseHover += delegate(object s, EventArgs eve) {
                tb.Text = "";
            };
            remove.Click += delegate(object s, EventArgs eve) {
                tb.Text = "";
            };
            cms.Items.Add(remove);

            cms.Renderer = new CustomMenuItemRender(MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow);
            // The menu appears at the mouse pointer.
            cms.Show(Cursor.Position);
        }

        private void ctl_TextChanged(object sender, EventArgs e) {
            // Only the dedicated control is subscribed here, so the cast matches the sender.
            FeedSelectionCellControl ctl = (FeedSelectionCellControl)sender;
            this.Value = ctl.Text;
        }

        
        /// <summary>
        /// Gets the type of the cell edit.
        /// </summary>
        /// <value>
        /// The type of the cell edit.
        /// </value>
        public override System.Type EditType
        {
            get
            {
                // The grid creates this type as its editing control; a plain text box instead
                // sends InitializeEditingControl down the fallback branch.
                return typeof(FeedSelectionCellControl);
            }
        }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        /// <value>
        /// The type of the value.
        /// </value>
        public override System.Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// Gets the default new row value.
        /// </summary>
        /// <value>
        /// The default new row value.
        /// </value>
        public override object DefaultNewRowValue
        {
            get
            {
                // New rows start with no feed.
                return null;
            }
        }
    }
}
