/*
 * Edits a NetworkConnectionSettings object through text boxes and two check boxes, writing every
 * user change straight back into that object. The Settings setter must run before the user touches
 * any control, since the handlers use ncs_settings directly. It fills the controls with
 * ignoreChange raised, so the change events it causes do not write half-filled values back. A
 * checked server box means a null IPAddress. Checking the internet box creates a UPnP port
 * mapping, which is removed again on unchecking or when the handle is destroyed.
 */
using LansaRio.Net;
using TeltaVo.Controller.Tools;
using TeltaVo.View.Components;
using System;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Connection {

    public partial class NetworkConnection_Settings_GUI : SettingsGUI {

        private NetworkConnectionSettings ncs_settings;
        /// <summary>
        /// While true, setSettings returns at once; it is raised whenever the code itself sets
        /// control values.
        /// </summary>
        private bool ignoreChange = false;

        public NetworkConnection_Settings_GUI() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Drops the UPnP mapping if the control goes away while GlobalConnection is still on.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e) {
            if (ncs_settings != null && ncs_settings.GlobalConnection) {
                NetworkTools.removeUPNP_Entry(ncs_settings.Port, NetworkConnection.DEFAULT_PORT);
            }
            base.OnHandleDestroyed(e);
        }

        public override object Settings {
            get {
                return this.ncs_settings;
            }
            set {
                this.ncs_settings = (NetworkConnectionSettings)value;
                this.SuspendLayout();
                this.ignoreChange = true;

                // Setting Checked raises cb_Server_CheckedChanged only when the value really
                // changes, and that handler then shows the local IP. The cb_internet.Checked
                // assignment below is not blocked by ignoreChange, so loading settings with
                // GlobalConnection true runs the UPnP creation in cb_internet_CheckedChanged.
                this.cb_Server.Checked = this.ncs_settings.IPAddress == null;
                if (this.ncs_settings.IPAddress != null) {
                    this.tb_IPAddress.Text = this.ncs_settings.IPAddress;
                }
                this.tb_port.Text = this.ncs_settings.Port.ToString();
                this.cb_internet.Checked = this.ncs_settings.GlobalConnection;

                this.ignoreChange = false;
                this.ResumeLayout(false);
            }
        }

        private void setSettings() {
            if (this.ignoreChange) {
                return;
            }
            // Server mode stores null rather than the local address shown in the box.
            if (this.cb_Server.Checked) {
                this.ncs_settings.IPAddress = null;
            } else {
                this.ncs_settings.IPAddress = this.tb_IPAddress.Text;
            }
            int port;
            // Port changes only when the text parses. Deleting "5000" digit by digit sets Port to
            // 500, 50 and 5, and the final empty box leaves it at 5.
            if (int.TryParse(this.tb_port.Text, out port)) {
                this.ncs_settings.Port = port;
            }
            this.ncs_settings.GlobalConnection = this.cb_internet.Checked;
        }

        private void tb_IPAddress_TextChanged(object sender, EventArgs e) {
            this.setSettings();
        }

        private void tb_port_TextChanged(object sender, EventArgs e) {
            this.setSettings();
        }

        private void cb_Server_CheckedChanged(object sender, EventArgs e) {
            // Server mode locks address and port and shows the local IP; client mode unlocks both
            // and starts from the loopback address. Either way the port box is refilled from the
            // stored Port before setSettings copies the controls back.
            if (((CheckBox)sender).Checked) {
                this.tb_IPAddress.ReadOnly = true;
                this.tb_port.ReadOnly = true;
                this.tb_IPAddress.Text = Tools.getLocalIPAddress().ToString();
                this.tb_port.Text = this.ncs_settings.Port.ToString();
                this.cb_internet.Visible = true;
                this.ll_UPnP.Visible = true;
            } else {
                this.tb_IPAddress.ReadOnly = false;
                this.tb_port.ReadOnly = false;
                this.tb_IPAddress.Text = "127.0.0.1";
                this.tb_port.Text = this.ncs_settings.Port.ToString();
                this.cb_internet.Visible = false;
                this.ll_UPnP.Visible = false;
            }
            this.setSettings();
        }

        private void tb_port_KeyPress(object sender, KeyPressEventArgs e) {
            // Only digits and control keys such as Backspace reach the box; every other key press
            // is swallowed.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar)) {
                e.Handled = true;
            }
        }

        private void cb_internet_CheckedChanged(object sender, EventArgs e) {
            CheckBox cb = (CheckBox)sender;
            if (cb.Checked) {
                // On success the public address is shown with ignoreChange raised, so this text
                // change skips setSettings. On failure, unchecking the box re-enters this handler
                // in the else branch, which clears GlobalConnection and removes the mapping before
                // the message box appears.
                if (NetworkTools.createUPNP_Entry("TeltaVo connection", NetworkConnection.DEFAULT_PORT, NetworkConnection.DEFAULT_PORT)) {
                    this.ncs_settings.GlobalConnection = true;
                    this.ignoreChange = true;
                    this.tb_IPAddress.Text = NetworkTools.getPublicIpAddress();
                    this.ignoreChange = false;
                } else {
                    cb.Checked = false;
                    MessageBox.Show("Could not create and UPNP entry, maybe UPNP is not activated in your router.");
                }
            } else {
                this.ncs_settings.GlobalConnection = false;
                NetworkTools.removeUPNP_Entry(this.ncs_settings.Port, NetworkConnection.DEFAULT_PORT);
            }
        }

        /// <summary>
        /// Passes a fixed UPnP reference page to Tools.openLinkInBrowser.
        /// </summary>
        private void ll_UPnP_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            Tools.openLinkInBrowser("https://en.wikipedia.org/wiki/Universal_Plug_and_Play");
        }

    }
}
