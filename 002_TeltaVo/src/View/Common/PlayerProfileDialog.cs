using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LansaRio.Serialization;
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
            foreach (PlayerPlugin player in PluginFactory.getInstance().PlayerPlugins)
            {
                cb_player.Items.Add(player);
                if (player.Settings.GetType() == profile.Settings.GetType())
                    cb_player.SelectedItem = player;
            }
            showSettings(profile.Settings);
        }

        private void showSettings(PluginSettings settings)
        {
            settingsGUI?.Dispose();
            settingsGUI = settings.getOptionsGUI() ?? new SettingsGUI_Generic();
            settingsGUI.Dock = DockStyle.Fill;
            settingsGUI.Settings = settings;
            p_settings.Controls.Add(settingsGUI);
        }

        private void cb_player_SelectionChangeCommitted(object sender, EventArgs e)
        {
            PlayerPlugin player = (PlayerPlugin)cb_player.SelectedItem;
            showSettings(JSON_Helper.getJSONCopy<PluginSettings>(player.Settings, MainSettings.createDefaultSettings(player.Name)));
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
