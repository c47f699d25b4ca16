/*
 * Settings for NetworkConnection: an address, a port and a flag for reach over the internet. They
 * start at the connection's default port with no global connection. initWithParameters lays a
 * string dictionary over these values, and getOptionsGUI supplies the editor control.
 */
using TeltaVo.View.Components;
using System;
using System.Collections.Generic;

namespace TeltaVo.Plugins.Connection {
    [Serializable]
    public class NetworkConnectionSettings : ConnectionPluginSettings {

        public String IPAddress { get; set; }

        public Int32 Port { get; set; }

        public Boolean GlobalConnection { get; set; }

        public NetworkConnectionSettings() : base(typeof(NetworkConnection)) {
            this.Port = NetworkConnection.DEFAULT_PORT;
            this.GlobalConnection = false;
        }

        public override void initWithParameters(Dictionary<string, String> parameter) {
            // A null dictionary leaves every current value in place; any key that is absent also
            // keeps its field.
            if (parameter == null) {
                return;
            }

            if (parameter.ContainsKey("IPAddress")) {
                this.IPAddress = parameter["IPAddress"];
            }
            if (parameter.ContainsKey("Port")) {
                Int32 n = this.Port;
                Int32.TryParse(parameter["Port"], out n);
                this.Port = n;
            }
            // Only the presence of this key matters; its value is never read.
            if (parameter.ContainsKey("GlobalConnection")) {
                this.GlobalConnection = true;
            }
        }

        public override SettingsGUI getOptionsGUI() {
            return new NetworkConnection_Settings_GUI();
        }

    }
}
