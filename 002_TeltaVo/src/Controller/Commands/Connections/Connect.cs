using Newtonsoft.Json.Linq;
using TeltaVo.Model.Contacts;
using TeltaVo.Plugins.Connection;
using System;
using System.Collections.Generic;

namespace TeltaVo.Controller.Commands.Connections
{
    /// <summary>
    /// Command that starts a connection through the connection manager, built from a saved profile,
    /// from plugin settings, or from a name plus parameters.
    /// </summary>
    public class Connect : ICommand, JSON_Parsable
    {
        public string Name
        {
            get
            {
                return "Connect";
            }
        }
        public string ConnectionName { get; set; }
        public Dictionary<string, string> Parameter { get; set; }
        public ConnectionPluginSettings Settings { get; set; }
        public ConnectionProfile CProfile { get; set; }
        public Connect() { }

        public Connect(string connectionName, Dictionary<string, string> parameter)
        {
            ConnectionName = connectionName;
            Parameter = parameter;
        }
        public Connect(ConnectionPluginSettings settings)
        {
            Settings = settings;
        }
        public Connect(ConnectionProfile cp)
        {
            CProfile = cp;
        }
        /// <summary>
        /// Precedence is fixed: a profile wins over settings, and settings win over name and
        /// parameters. If neither profile nor settings is set, name and parameters are passed on
        /// even when both are null.
        /// </summary>
        public void execute()
        {
            if (CProfile != null)
            {
                MainController.getInstance().connectionManager.startNewConnection(CProfile);
            }
            else if(Settings != null)
            {
                MainController.getInstance().connectionManager.startNewConnection(Settings);
            }
            else
            {
                MainController.getInstance().connectionManager.startNewConnection(ConnectionName, Parameter);
            }
        }

        /// <summary>
        /// Needs a "conName" key and resolves it to a saved profile by exact, case-sensitive name
        /// match. If several profiles share the name, the last one found is used.
        /// </summary>
        public void JSON_Init(JObject parameter)
        {
            JToken temp = null;
            if (!parameter.TryGetValue("conName", out temp))
            {
                throw new Exception("Missing parameter conName in given parameters");
            }
            string conName = temp.ToObject<string>();
            foreach (ConnectionProfile cp in Model.MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles)
            {
                // The loop does not break, so a later profile with the same name overwrites an
                // earlier match.
                if (cp.Name == conName) CProfile = cp;
            }
            // Throws when no profile matched. A CProfile set before this call would also satisfy
            // this check.
            if (CProfile == null)
            {
                throw new Exception("Invalid value for conName given: " + conName);
            }
        }

        /// <summary>
        /// The property is required and is edited through a connection-selection cell, so the UI
        /// offers only existing profile names.
        /// </summary>
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract("Connect", "Connects the given connection",
                new JSONCommand_Contract.Property("conName", "string", "Name of the connection to connect", true,
                typeof(TeltaVo.View.Components.DataGridViewCells.ConnectionSelectionCell)));
        }

    }
}
