/*
 * Disconnect is a command that closes one connection or all of them. It can be built with a
 * plugin, with an index into the connection manager's list, or through JSON_Init from a JSON
 * parameter object. execute then disconnects the chosen plugin or, when none was chosen, every
 * connection. getContract describes the single optional JSON property for a command editor.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Components.DataGridViewCells;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Connections {
    public class Disconnect : ICommand, JSON_Parsable {
        public string Name {
            get {
                return "Disconnect";
            }
        }
        public int ConnectioIndex {
            get; set;
        }
        public ConnectionPlugin ConnectionPlugin {
            get; set;
        }
        public Disconnect() {
        }

        /// <summary>
        /// The plugin is looked up in the connection manager's list as the constructor runs, not
        /// when execute runs. An index outside the list makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Disconnect(int connectionIndex) {
            List<ConnectionPlugin> connectionPlugins = MainController.getInstance().connectionManager.getConnections();
            ConnectionPlugin = connectionPlugins[connectionIndex];
        }

        public Disconnect(ConnectionPlugin connectionPlugin) {
            ConnectionPlugin = connectionPlugin;
        }

        /// <summary>
        /// A null ConnectionPlugin means disconnect every connection. Each one's name is written to
        /// the console before it is disconnected.
        /// </summary>
        public void execute() {
            if (ConnectionPlugin != null) {
                ConnectionPlugin.disconnect();
            } else {
                foreach (var connection in MainController.getInstance().connectionManager.getConnections()) {
                    Console.WriteLine("  connectin:" + connection.Name);
                    connection.disconnect();
                }
            }
        }
        /// <summary>
        /// With no name given, ConnectionPlugin stays null and execute disconnects all. A name
        /// matching nothing throws ArgumentException. If several share the name, the last one wins.
        /// </summary>
        public void JSON_Init(JObject parameter) {
            string con_name = CommandFactory_JSON.getPropertyValue(parameter, "conName", (string)null, false);
            foreach (ConnectionPlugin connection in MainController.getInstance().connectionManager.getConnections()) {
                if (connection.ConnectionSettings.ConnectionName == con_name) {
                    ConnectionPlugin = connection;
                }
            }
            if (con_name != null && ConnectionPlugin == null) {
                throw new ArgumentException("Unknown connection: " + con_name);
            }
        }

        /// <summary>
        /// The conName property is optional, and ConnectionSelectionCell is the cell type given to
        /// a grid for choosing its value.
        /// </summary>
        public JSONCommand_Contract getContract() {
            return new JSONCommand_Contract("Disconnect", "Disconnects one or all connections", new JSONCommand_Contract.Property("conName", "string", "Name of the connection to disconnect. If not given, all connections are disconnected.", false, typeof(ConnectionSelectionCell)));
        }
    }
}
