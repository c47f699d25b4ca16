/*
 * SendFeed_withGUI is a command that opens a SendFeedDialog with one preselected feed and a
 * receiver, shown without blocking through the main window's BeginInvoke. When the user closes the
 * dialog with OK, the connection is resolved from the dialog's chosen name unless a plugin is
 * already set. The dialog's result is then queued as a SendMessage command, or the send is dropped
 * with a debug note if no connection resolves.
 */
using Newtonsoft.Json;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages;
using TeltaVo.Plugins.Connection;
using TeltaVo.View;
using TeltaVo.View.Dialogs.Connections;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Connections {
    public class SendFeed_withGUI : ICommand {
        public string Name {
            get {
                return "SendFeed_withGUI";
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

        public Feed SelectedFeed {
            get; set;
        }

        public SendFeed_withGUI() {

        }

        public SendFeed_withGUI(string connectionName, string receiverId, Feed selectedFeed) {
            ConnectionName = connectionName;
            ReceiverId = receiverId;
            SelectedFeed = selectedFeed;
        }

        public void execute() {
            SendFeedDialog dia = new SendFeedDialog();
            dia.TopMost = MainSettings.getCurrent().WindowSettings.AlwaysOnTop;
            // The dialog takes a list, so the single SelectedFeed is wrapped in a one-item list.
            // If SelectedFeed is null, the list holds one null entry.
            dia.SelectedFeeds = new List<Feed>() { SelectedFeed };
            dia.setReceiver(ConnectionName, ReceiverId);
            MainWindow.WindowInstance.BeginInvoke(new Action(() => {
                dia.Show();
                // This handler runs only once the non-modal dialog closes. Only an OK result leads
                // to a send.
                dia.FormClosed += (_, __) => {
                    if (dia.DialogResult == DialogResult.OK) {
                        ConnectionName = dia.ConnectionName;
                        // The name from the dialog is used only when no plugin was set beforehand.
                        if (ConnectionPlugin == null && ConnectionName != null) { 
                            ConnectionPlugin = MainController.getInstance().connectionManager.getConnection(ConnectionName);
                        }
                        if (ConnectionPlugin == null) {
                            MainController.writeDebug(this, "No valid connection given");
                            return;
                        }
                        SendMessage sendMsg = new SendMessage(ConnectionPlugin, dia.Result);
                        MainController.getInstance().commandQueue.enqueueCommand(sendMsg);
                    }
                };
            }));
        }
    }
}
