/*
 * Lets a grid cell hold a converter profile name as a string. The name is edited either in a
 * dedicated editing control or, as a fallback, in the grid's plain text box. With the dedicated
 * control, InitializeEditingControl copies the cell value into it and subscribes ctl_TextChanged,
 * which writes every text change back into Value until DetachEditingControl unsubscribes it. With
 * the plain text box, gaining focus opens a context menu whose converter and remove entries write
 * straight into that text box.
 */
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using System;
using System.Windows.Forms;

namespace TeltaVo.View.Components.DataGridViewCells {
    public class ConverterProfileSelectionCell : DataGridViewTextBoxCell {

        /// <summary>
        /// Initializes a new instance of the <see cref="ConverterProfileSelectionCell"/> class.
        /// </summary>
        public ConverterProfileSelectionCell()
            : base() {
            // A new cell starts with no value, matching DefaultNewRowValue.
            this.Value = null;
        }


        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle) {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var _ctl = this.DataGridView.EditingControl as ConverterProfileEditingCellControl;
            // Any editing control that is neither the dedicated control nor the plain text box
            // gets no handler and is left as the base class set it up.
            if(_ctl == null) {
                var _tb = this.DataGridView.EditingControl as DataGridViewTextBoxEditingControl;
                if(_tb != null) {
                    // The menu opens each time this text box receives focus.
                    _tb.GotFocus += GenericCtrl_GotFocus;
                }
                return;
            }
            // A null value or a whitespace-only string such as "   " shows as empty text; anything
            // else is shown through ToString.
            if(this.Value == null || (this.Value is string && string.IsNullOrWhiteSpace((string)this.Value)))
                _ctl.Text = null;
            else
                _ctl.Text = this.Value.ToString();
            // Subscribed after the text is set, so filling the control here does not write back
            // into Value.
            _ctl.TextChanged += ctl_TextChanged;
        }

        public override void DetachEditingControl() {
            // The grid can already be gone when the cell is detached, so the lookup is guarded.
            var _ctl = this.DataGridView != null ? this.DataGridView.EditingControl as ConverterProfileEditingCellControl : null;
            if(_ctl != null)
                _ctl.TextChanged -= ctl_TextChanged;
            base.DetachEditingControl();
        }

        void GenericCtrl_GotFocus(object sender, EventArgs e) {
            DataGridViewTextBoxEditingControl tb = sender as DataGridViewTextBoxEditingControl;

            ContextMenuStrip _cms = new ContextMenuStrip();
            // The first callback, which also receives mouse data, sets the profile name and closes
            // the menu; the second only sets the name.
            ToolStripMenuItem liste = MainController.getInstance().converterManager.getConverterForList_TSMI("Converter profiles", delegate(MouseEventArgs eve, TeltaVo.Plugins.Converter.ConverterSettings cs)
            {
                tb.Text = cs.Name;
                if (_cms != null)
                    _cms.Close();
            }, delegate(TeltaVo.Plugins.Converter.ConverterSettings cs)
            {
                    tb.Text = cs.Name;
            });

            _cms.Items.Add(liste);

            ToolStripMenuItemEx remove = new ToolStripMenuItemEx("remove") ;
            // Hovering alone clears the text, just as clicking does.
            remove.MouseHover += delegate(object s, EventArgs eve) {
                tb.Text = "";
            };
            remove.Click += delegate(object s, EventArgs eve) {
                tb.Text = "";
            };
            _cms.Items.Add(remove);

            _cms.Renderer = new CustomMenuItemRender(MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow);
            // The menu opens at the mouse pointer, not below the cell.
            _cms.Show(Cursor.Position);
        }


        private void ctl_TextChanged(object sender, EventArgs e) {
            // Only the dedicated control is subscribed to this handler, so the cast matches the
            // sender.
            ConverterProfileEditingCellControl ctl = (ConverterProfileEditingCellControl)sender;
            this.Value = ctl.Text;
        }


        /// <summary>
        /// Gets the type of the cell edit.
        /// </summary>
        /// <value>
        /// The type of the cell edit.
        /// </value>
        public override System.Type EditType {
            get {
                // The grid builds its editing control from this type; when it hosts a plain text
                // box instead, InitializeEditingControl takes the fallback branch.
                return typeof(ConverterProfileEditingCellControl);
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
                return null;
            }
        }
    }
}
