using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Components;

namespace TeltaVo.View.Common
{
    public partial class PlayerProfileDialog : Form
    {
        private List<string> usedNames;
        private string initialName;
        private SettingsGUI settingsGUI;

        public PlayerProfile Result { get; private set; }

        public bool AllowNameChange
        {
            get { return tb_name.Enabled; }
            set { tb_name.Enabled = value; }
        }

        public PlayerProfileDialog(PlayerProfile profile, List<string> usedNames)
        {
            InitializeComponent();
            Result = profile;
            this.usedNames = usedNames ?? new List<string>();
            initialName = profile.Name;
            tb_name.Text = profile.Name;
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
            Result = new PlayerProfile(name, (PluginSettings)settingsGUI.Settings);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
