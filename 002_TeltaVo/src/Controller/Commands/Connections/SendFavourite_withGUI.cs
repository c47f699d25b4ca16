/*
 * SendFavourite_withGUI is a command that opens a SendFavouriteDialog, filled in with a favourite
 * and a receiver, so the user can send the favourite. The dialog is shown without blocking,
 * through the main window's BeginInvoke, so execute returns before the user acts. When the dialog
 * closes with OK, its result is wrapped in a SendMessage command and put on the command queue.
 */
using Newtonsoft.Json;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages;
using TeltaVo.Plugins.Connection;
using TeltaVo.View;
using TeltaVo.View.Dialogs.Connections;
using System;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Connections {
    public class SendFavourite_withGUI : ICommand {
        public string Name {
            get {
                return "SendFavourite_withGUI";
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

        public IFavourite SelectedFavourite {
            get; set;
        }

        public SendFavourite Message {
            get; set;
        }

        public SendFavourite_withGUI() {
        }

        public SendFavourite_withGUI(string connectionName, SendFavourite message) {
            ConnectionName = connectionName;
            Message = message;
        }

        public SendFavourite_withGUI(string connectionName, string receiverId, IFavourite selectedFavourite) {
            ConnectionName = connectionName;
            ReceiverId = receiverId;
            SelectedFavourite = selectedFavourite;
        }

        public void execute() {
            SendFavouriteDialog dia = new SendFavouriteDialog();
            dia.TopMost = MainSettings.getCurrent().WindowSettings.AlwaysOnTop;
            dia.SelectedFavourite = SelectedFavourite;
            dia.setReceiver(ConnectionName, ReceiverId);
            // BeginInvoke queues the lambda on the main window's thread, so the dialog is shown
            // and handled there. execute does not wait for it.
            MainWindow.WindowInstance.BeginInvoke(new Action(() => {
                dia.Show();
                // Show is non-modal, so attaching the FormClosed handler right after Show still
                // catches the later close. Any result other than OK (for example, closing the
                // window) sends nothing.
                dia.FormClosed += (_, __) => {
                    if (dia.DialogResult == DialogResult.OK) {
                        // The connection the user picked in the dialog replaces the one passed in.
                        // A ConnectionPlugin that is already set still takes precedence, because
                        // the name is only used to look one up when the plugin is null.
                        ConnectionName = dia.ConnectionName;
                        if (ConnectionPlugin == null && ConnectionName != null) {
                            ConnectionPlugin = MainController.getInstance().connectionManager.getConnection(ConnectionName);
                        }
                        if (ConnectionPlugin == null) {
                            MainController.writeDebug(this, "No valid connection given");
                            return;
                        }
                        // Sending goes through the command queue as a SendMessage instead of
                        // running directly on the UI thread.
                        SendMessage sendMsg = new SendMessage(ConnectionPlugin, dia.Result);
                        MainController.getInstance().commandQueue.enqueueCommand(sendMsg);
                    }
                };
            }));
        }
    }
}
