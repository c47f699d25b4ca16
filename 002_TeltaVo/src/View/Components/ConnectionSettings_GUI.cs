/*
 * Settings page that lists connection profiles in a grid and lets the user toggle, edit or remove
 * them, and set the startup reconnect flag. refreshValues rebuilds the grid from the settings
 * object passed to the constructor and stores each profile in its row's Tag. The edit, remove and
 * activation handlers write to the current MainSettings profile list and save it, and the edit and
 * activation handlers use a grid row index as an index into that list. Edit and remove stay
 * disabled until a row is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Settings;
using TeltaVo.Controller;
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using TeltaVo.View.Connections;
using TeltaVo.Model;

namespace TeltaVo.View.Components
{
    public partial class ConnectionSettings_GUI : SettingsGUI
    {
        /// <summary>
        /// Settings object the grid is filled from and the startup checkbox writes to; it stays
        /// null when the parameterless constructor is used.
        /// </summary>
        public ConnectionSettings settings { get; private set; }

        public ConnectionSettings_GUI()
        {
            InitializeComponent();
        }

        public ConnectionSettings_GUI(ConnectionSettings connectionSettings)
            : this()
        {
            settings = connectionSettings;
            refreshValues();
        }

        /// <summary>
        /// Rebuilds the grid from scratch. It clears all rows, then adds one row per profile in
        /// list order with the activation flag, the protocol icon and name from the plugin instance
        /// for the profile's plugin class, and the profile name. The profile goes into the row Tag
        /// so the handlers can get back to it.
        /// </summary>
        private void refreshValues()
        {
            cb_loadConnectionsOnStartup.Checked = settings.AutoReconnectOnStartup;
            dgv_Connections.Rows.Clear();
            foreach (ConnectionProfile p in settings.ConnectionProfiles)
            {
                ConnectionPlugin cp = PluginFactory.getInstance().getPluginInstance(p.Settings.PluginClass) as ConnectionPlugin;
                Image icon = cp.ProtocolImage;
                int rowIndex = dgv_Connections.Rows.Add(p.Settings.IsActivated, icon, cp.Name, p.Name);
                dgv_Connections.Rows[rowIndex].Tag = p;
            }
        }

        /// <summary>
        /// Writes straight into the settings object; nothing is saved here.
        /// </summary>
        private void cb_loadConnectionsOnStartup_CheckedChanged(object sender, EventArgs e)
        {
            settings.AutoReconnectOnStartup = cb_loadConnectionsOnStartup.Checked;
        }

        /// <summary>
        /// Shows a menu of add entries just below the button with its right edge on the button's
        /// right edge. With a 150-pixel menu and a 24-pixel button the x offset is 24 - 150 = -126,
        /// which is then converted to screen coordinates.
        /// </summary>
        private void b_add_Click(object sender, EventArgs e)
        {
            ContextMenuStrip ctm = new ContextMenuStrip();
            ToolStripMenuItem[] tsmi = ConnectionsWindow.getAddItems();
            ctm.Items.AddRange(tsmi);
            ctm.RenderMode = ToolStripRenderMode.System;
            Button buttonSender = (Button)sender;
            Point formPoint = new System.Drawing.Point(0 - ctm.Width + buttonSender.Width, buttonSender.Height);
            formPoint = buttonSender.PointToScreen(formPoint);
            ctm.Show(formPoint);
        }

        /// <summary>
        /// Returns "new connection" if no current profile uses it, otherwise the first "new
        /// connection N" that is free, counting N from 1. With "new connection" and "new connection
        /// 1" taken, it returns "new connection 2".
        /// </summary>
        private string getNextFreeName()
        {
            List<string> names = new List<string>();
            foreach (ConnectionProfile p in MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles)
                names.Add(p.Name);
            if (!names.Contains("new connection"))
                return "new connection";
            int i = 1;
            string name = null;
            do
            {
                name = "new connection " + (i++);
            } while (names.Contains(name));
            return name;
        }

        /// <summary>
        /// Double-clicking any cell's content runs the edit handler; the null arguments do no harm
        /// because b_edit_Click does not read them.
        /// </summary>
        private void dgv_Connections_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            b_edit_Click(null, null);
        }

        /// <summary>
        /// Opens the edit dialog on a copy of the selected profile, so cancelling leaves the stored
        /// profile untouched. On OK the entry at the selected row index is replaced in place, which
        /// keeps the list order, then settings are saved and the grid is rebuilt.
        /// </summary>
        private void b_edit_Click(object sender, EventArgs e)
        {
            if (dgv_Connections.SelectedRows.Count > 0)
            {
                int index = dgv_Connections.SelectedRows[0].Index;
                ConnectionEditDialog dia = new ConnectionEditDialog(((ConnectionProfile)dgv_Connections.SelectedRows[0].Tag).getCopy(), null, false);
                if (dia.ShowDialog() == DialogResult.OK)
                {
                    MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles.RemoveAt(index);
                    MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles.Insert(index, dia.Result);
                    MainSettings.getCurrent().saveSettings();                    
                    refreshValues();
                }
            }
        }

        /// <summary>
        /// Removes the profile held in the selected row's Tag from the current settings, saves, and
        /// rebuilds the grid.
        /// </summary>
        private void b_remove_Click(object sender, EventArgs e)
        {
            if(dgv_Connections.SelectedRows.Count > 0)
            {
                ConnectionProfile selectedProfile = dgv_Connections.SelectedRows[0].Tag as ConnectionProfile;
                MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles.Remove(selectedProfile);                
                MainSettings.getCurrent().saveSettings();
                refreshValues();
            }
        }

        private void dgv_Connections_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only the activation checkbox column (index 0) is handled, and header cells (row -1)
            // are skipped. The row index addresses the current profile list directly, and the new
            // value is saved at once.
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles[e.RowIndex].Settings.IsActivated =
                Convert.ToBoolean(dgv_Connections.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                MainSettings.getCurrent().saveSettings();
            }
        }

        /// <summary>
        /// Edit and remove start disabled in the designer and are enabled only while a row is
        /// selected.
        /// </summary>
        private void dgv_Connections_SelectionChanged(object sender, EventArgs e)
        {
            bool state = dgv_Connections.SelectedRows.Count > 0;
            b_edit.Enabled = state;
            b_remove.Enabled = state;
        }
    }
}
