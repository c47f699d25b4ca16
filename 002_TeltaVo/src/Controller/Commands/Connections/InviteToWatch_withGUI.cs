/*
 * Asks the user for an invite comment on the UI thread. In a background task, it then reads the
 * local player's timestamp and queues an InviteToWatch message to one contact, carrying the
 * timestamp, URL, player id, comment and friendly name. The connection is resolved from
 * ConnectionName only after the dialog is confirmed. Nothing is sent when the dialog is cancelled,
 * no connection is found or no timestamp is available.
 */
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Common;
using System;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Connections
{
    public class InviteToWatch_withGUI : ICommand
    {
        #region ICommand-Impl

        public string Name
        {
            get { return "InviteToWatch_withGUI"; }
        }

        #endregion ICommand-Impl

        public string ConnectionName { get; set; }

        public ConnectionPlugin ConnectionPlugin { get; set; }

        public string ReceiverId { get; set; }

        public string URL { get; set; }

        public int PlayerId { get; set; }

        public string FriendlyName { get; set; }

        /// <summary>
        ///  Needed for Json
        /// </summary>
        public InviteToWatch_withGUI()
        {
        }

        public InviteToWatch_withGUI(string connectionName, string receiverId, string url, string friendlyName, int playerId)
        {
            this.ConnectionName = connectionName;
            this.ReceiverId = receiverId;
            this.FriendlyName = friendlyName;
            this.URL = url;
            this.PlayerId = playerId;
        }

        public void execute()
        {
            // Without a full license the command only logs and returns: no dialog appears and
            // nothing is thrown.
            if (MainController.licenseManagment.HasFullLicense == false)
            {
                MainController.writeDebug(this, "Can't execute command, missing full license.");
                return;
            }
            InsertTextDialog dia = new InsertTextDialog("Add comment", "Here you can add a comment to your invite", "Let's watch this!", 250);
            dia.TopMost = Model.MainSettings.getCurrent().WindowSettings.AlwaysOnTop;
            // BeginInvoke posts the dialog to the main window's thread and returns at once, so
            // execute finishes before the user answers.
            View.MainWindow.WindowInstance.BeginInvoke(new Action(() =>
            {
                if (dia.ShowDialog() == DialogResult.OK)
                {
                    if (this.ConnectionPlugin == null && this.ConnectionName != null)
                    {
                        this.ConnectionPlugin = MainController.getInstance().connectionManager.getConnection(this.ConnectionName);
                    }
                    if (ConnectionPlugin == null)
                    {
                        MainController.writeDebug(this, "No valid connection given");
                        return;
                    }
                    //Run invite in background so gui might close
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        // The timestamp is fetched with a null first argument and PlayerId only
                        // after the dialog closes, so it is taken when the user confirms, not when
                        // execute was called.
                        Model.Contacts.Timestamp ts = MainController.getInstance().playerManager.getTimestamp((string)null, this.PlayerId);
                        if (ts == null)
                        {
                            MainController.getInstance().informUser(new Model.Message("Could not get timestamp", "Could not get timestamp from player, please try again later.", Model.Message.MessageType.Error));
                            return;
                        }
                        Model.Contacts.NetworkMessage message = new Model.Contacts.Messages.SyncStreams.InviteToWatch(ts, this.URL, this.PlayerId, dia.Result, this.FriendlyName);
                        // ReceiverId addresses the message to the contact, and the SendMessage
                        // command is queued instead of sending from this task.
                        message.ReceiverId = ReceiverId;

                        SendMessage SC = new SendMessage(this.ConnectionPlugin, message);
                        MainController.getInstance().commandQueue.enqueueCommand(SC);
                    }
                    );
                }
            }));
        }
    }
}
