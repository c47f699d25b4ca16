using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TeltaVo.Model.Contacts;
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Components;

namespace TeltaVo.View.Connections
{
    /// <summary>
    /// Edits the name and the settings of a connection profile.
    /// </summary>
    public partial class ConnectionEditDialog : Form
    {
        private List<string> usedNames;
        private string initialName;
        private SettingsGUI settingsGUI;

        public ConnectionProfile Result { get; private set; }

        public bool StartDiretly { get { return cb_startDirectly.Checked; } }

        public ConnectionEditDialog(ConnectionProfile profile, List<string> usedNames, bool offerDirectStart = false)
        {
            InitializeComponent();
            Result = profile;
            this.usedNames = usedNames ?? new List<string>();
            initialName = profile.Name;
            tb_name.Text = profile.Name;
            cb_startDirectly.Visible = offerDirectStart;
            settingsGUI = profile.Settings.getOptionsGUI() ?? new SettingsGUI_Generic();
            settingsGUI.Dock = DockStyle.Fill;
            settingsGUI.Settings = profile.Settings;
            p_settings.Controls.Add(settingsGUI);
        }

        private void b_ok_Click(object sender, EventArgs e)
        {
            string name = tb_name.Text.Trim();
            if (String.IsNullOrWhiteSpace(name) || (name != initialName && usedNames.Contains(name)))
            {
                MessageBox.Show(this, "Please choose a name that is not used yet.", "Invalid name");
                return;
            }
            var settings = (ConnectionPluginSettings)settingsGUI.Settings;
            settings.ConnectionName = name;
            Result = new ConnectionProfile(name, settings);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
