/*
 * Grid cell that holds a connection profile name as a string and is edited through
 * ConnectionSelectionCellControl. When editing starts, the cell copies its value into that control
 * and listens to TextChanged, so each text change, including a pick from the profile menu, is
 * written straight back to Value. DetachEditingControl removes that listener. If the grid hands
 * over the standard text box editing control instead, focusing it opens a context menu of profile
 * names taken from the current MainSettings.
 */
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using System;
using System.Windows.Forms;

namespace TeltaVo.View.Components.DataGridViewCells
{
    public class ConnectionSelectionCell : DataGridViewTextBoxCell
    {
        public ConnectionSelectionCell()
        {
            Value = null;
        }
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var ctl = DataGridView.EditingControl as ConnectionSelectionCellControl;
            if (ctl == null)
            {
                var c = DataGridView.EditingControl as DataGridViewTextBoxEditingControl;
                if (c == null)
                {

                    return;
                }
                c.GotFocus += GenericCtrl_GotFocus;
                return;
            }
            // Null, empty and whitespace-only values such as "  " all show as empty text; any
            // other value is shown through ToString.
            if (Value == null || (Value is String && string.IsNullOrWhiteSpace((String)Value)))
            {
                ctl.Text = null;
            }
            else
            {
                ctl.Text = Value.ToString();
            }
            // From here on, each keystroke or menu pick updates Value at once, not only when the
            // edit is committed.
            ctl.TextChanged += ctl_TextChanged;

        }

        private void GenericCtrl_GotFocus(object sender, EventArgs e)
        {
            var tb = sender as DataGridViewTextBoxEditingControl;

            // The menu is rebuilt on each focus, so it lists the profiles as they are at that
            // moment.
            var connectionMenuitem = new ToolStripMenuItem("Connections");

            foreach (var profileName in Model.MainSettings.getCurrent().ConnectionSettings.getConnectionProfilenames())
            {
                var item = new ToolStripMenuItem(profileName);
                item.Tag = profileName;
                // Hover and mouse-down both write the name, so pointing at an entry previews it in
                // the text box and pressing it keeps it.
                item.MouseHover += (se, ev) =>
                {
                    var at = (ToolStripMenuItem)se;
                    if (at.Tag == null)
                    {
                        tb.Text = "";
                        return;
                    }
                    tb.Text = (string)at.Tag;
                };
                item.MouseDown += (se, ev) =>
                {
                    var at = (ToolStripMenuItem)se;
                    if (at.Tag == null)
                    {
                        tb.Text = "";
                        return;
                    }
                    tb.Text = (string)at.Tag;
                };
                connectionMenuitem.DropDownItems.Add(item);
            }

            var cm = new ContextMenuStrip { Renderer = new CustomMenuItemRender(Model.MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow), Items = { connectionMenuitem } };

            var removeMenuItem = new ToolStripMenuItem("remove");
            removeMenuItem.MouseHover += (s, ev) =>
            {
                tb.Text = "";
            };
            removeMenuItem.Click += (s, ev) =>
            {
                tb.Text = "";
            };
            cm.Items.Add(removeMenuItem);

            // Shown at the mouse pointer rather than at the cell.
            cm.Show(Cursor.Position);
        }

        private void ctl_TextChanged(object sender, EventArgs e)
        {
            var ctl = (ConnectionSelectionCellControl)sender;
            this.Value = ctl.Text;
        }

        public override void DetachEditingControl()
        {
            var ctl = DataGridView == null ? null : DataGridView.EditingControl as ConnectionSelectionCellControl;
            if (ctl != null)
            {
                // Unsubscribed before the base detach because the grid can reuse the same editing
                // control for other cells, whose edits would otherwise land in this cell's Value.
                ctl.TextChanged -= ctl_TextChanged;
            }
            base.DetachEditingControl();
        }

        public override Type EditType
        {
            get
            {
                return typeof(ConnectionSelectionCellControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(String);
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
