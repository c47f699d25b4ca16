/*
 * SendMessage is a command that sends one NetworkMessage over a connection. The connection is
 * either given directly as a plugin or looked up by name at execution time.
 */
using Newtonsoft.Json;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages;
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Dialogs.Connections;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Connections {
    public class SendMessage : ICommand {
        public string Name {
            get {
                return "SendMessage";
            }
        }

        public string ConnectionName {
            get; set;
        }

        public ConnectionPlugin ConnectionPlugin {
            get; set;
        }

        public NetworkMessage Message {
            get; set;
        }

        public SendMessage() {
        }

        public SendMessage(string connectionName, NetworkMessage message) {
            ConnectionName = connectionName;
            Message = message;
        }

        public SendMessage(ConnectionPlugin connectionPlugin, NetworkMessage message) {
            ConnectionPlugin = connectionPlugin;
            Message = message;
        }

        /// <summary>
        /// A plugin set directly wins over ConnectionName. If neither gives a plugin, nothing is
        /// sent and only a debug line is written. The lookup result is stored, so later executions
        /// reuse it.
        /// </summary>
        public void execute() {
            if (ConnectionPlugin == null  && ConnectionName != null) {
                ConnectionPlugin = MainController.getInstance().connectionManager.getConnection(ConnectionName);
            }
            if (ConnectionPlugin == null) {
                MainController.writeDebug(this, "No valid connection given");
                return;
            }
            ConnectionPlugin.sendMessage(Message);
        }
    }
}
