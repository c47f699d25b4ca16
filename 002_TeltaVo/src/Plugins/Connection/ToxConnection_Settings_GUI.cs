using TeltaVo.View.Components;
using System;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Connection
{
    public partial class ToxConnection_Settings_GUI : SettingsGUI
    {
        private ToxConnectionSettings toxSettings;
        private bool ignoreChange = false;

        public ToxConnection_Settings_GUI()
        {
            InitializeComponent();
        }

        public override object Settings
        {
            get { return toxSettings; }
            set
            {
                toxSettings = (ToxConnectionSettings)value;
                SuspendLayout();
                ignoreChange = true;
                tb_Username.Text = toxSettings.Username;
                tb_ToxId.Text = toxSettings.OwnContactId;
                cb_HideOffline.Checked = toxSettings.HideOfflineFriends;
                cb_UDP.Checked = toxSettings.UseUDP;
                cb_IPv6.Checked = toxSettings.EnableIPv6;
                cb_Reconnect.Checked = toxSettings.TryReconnect;
                ignoreChange = false;
                ResumeLayout(false);
            }
        }

        private void setSettings(object sender, EventArgs e)
        {
            if (ignoreChange) return;
            toxSettings.Username = tb_Username.Text;
            toxSettings.HideOfflineFriends = cb_HideOffline.Checked;
            toxSettings.UseUDP = cb_UDP.Checked;
            toxSettings.EnableIPv6 = cb_IPv6.Checked;
            toxSettings.TryReconnect = cb_Reconnect.Checked;
        }

        private void b_CopyId_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(tb_ToxId.Text))
                Clipboard.SetText(tb_ToxId.Text);
        }
    }
}
