/*
 * SyncFavAndFeed_withGUI is a command that resolves a connection by plugin or name, asks the user
 * on the main window's thread to confirm a sync, and on Yes queues a SendMessage carrying a new
 * SyncFavAndFeed message. With no resolvable connection it only writes a debug line and shows
 * nothing.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages;
using TeltaVo.Plugins.Connection;
using TeltaVo.View;
using TeltaVo.View.Dialogs;
using TeltaVo.View.Dialogs.Connections;
using System;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Connections {
    public class SyncFavAndFeed_withGUI : ICommand {
        public string Name {
            get {
                return "SyncFavAndFeed_withGUI";
            }
        }

        public string ConnectionName {
            get; set;
        }

        public ConnectionPlugin ConnectionPlugin {
            get; set;
        }
        public string ReceiverId {
            get; set;
        }

        public SyncFavAndFeed_withGUI() {
        }

        public SyncFavAndFeed_withGUI(string connectionName, string receiverId) {
            ConnectionName = connectionName;
            ReceiverId = receiverId;
        }

        /// <summary>
        /// The connection is resolved on the calling thread before any dialog appears, so a missing
        /// connection ends the command without asking the user.
        /// </summary>
        public void execute() {
            if (ConnectionPlugin == null && ConnectionName != null) {
                ConnectionPlugin = MainController.getInstance().connectionManager.getConnection(ConnectionName);
            }
            if(ConnectionPlugin == null) {
                MainController.writeDebug(this, "No valid connection given");
                return;
            }

            // BeginInvoke shows the confirmation on the UI thread without blocking execute. Only
            // Yes queues the message; No sends nothing.
            MainWindow.WindowInstance.BeginInvoke(new Action(() => {
                if (MessageBox.Show("Are you sure you want to send all your favourites and feeds to sync up ?", "Really start a sync?", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                    // The message is sent as newly constructed, with no properties set here.
                    SyncFavAndFeed resMsg = new SyncFavAndFeed();
                    SendMessage sendMsg = new SendMessage(ConnectionPlugin, resMsg);
                    MainController.getInstance().commandQueue.enqueueCommand(sendMsg);
                }
            }));
        }
    }
}
