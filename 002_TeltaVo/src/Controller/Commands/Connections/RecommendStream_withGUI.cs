/*
 * Asks the user for a recommendation comment on the UI thread, then queues a SendMessage to a
 * contact carrying either a single RecommendStream or a RecommendStreams list. The constructors
 * set different inputs: a ready message, a receiver with a list of name and URL pairs, or a
 * receiver with one URL, friendly name and stream position. After the dialog is confirmed, execute
 * resolves the connection by name if needed and builds the message from whichever inputs are set.
 */
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Common;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Connections
{
    public class RecommendStream_withGUI : ICommand
    {
        #region ICommand-Impl

        public string Name
        {
            get
            {
                return "RecommendStream_withGUI";
            }
        }

        #endregion ICommand-Impl

        public String ConnectionName { get; set; }

        public ConnectionPlugin ConnectionPlugin { get; set; }

        public string ReceiverId { get; set; }

        public string URL { get; set; }

        public List<Tuple<String, String>> Name2Url { get; set; }

        public string FriendlyName { get; set; }

        /// <summary>
        /// Set by one constructor; execute sends it unless a URL or a list is given.
        /// </summary>
        public Model.Contacts.Messages.RecommendStream Message { get; set; }

        public int StreamPosition { get; set; }

        /// <summary>
        /// For json commands
        /// </summary>
        public RecommendStream_withGUI()
        {
        }

        public RecommendStream_withGUI(String connectionName, Model.Contacts.Messages.RecommendStream message)
        {
            this.ConnectionName = connectionName;
            this.Message = message;
        }

        public RecommendStream_withGUI(String connectionName, string receiverId, List<Tuple<String, String>> name2Url)
        {
            this.ConnectionName = connectionName;
            this.ReceiverId = receiverId;
            this.Name2Url = name2Url;
        }

        /// <summary>
        /// This chains to the nullable overload with an explicit position of 0.
        /// </summary>
        public RecommendStream_withGUI(String connectionName, string receiverId, string url, string friendlyName)
            : this(connectionName, receiverId, url, friendlyName, 0)
        {
        }

        /// <summary>
        /// Send a recommendation to a given contact.
        /// </summary>
        /// <param name="connectionName">Name of the connection to use.</param>
        /// <param name="receiverId">Id as name of the receiving contact.</param>
        /// <param name="friendlyName">Friendlyname of the the receiving contact.</param>
        /// <param name="url">The url of the stream.</param>
        /// <param name="streamPosition">A position with the stream to link to.</param>
        public RecommendStream_withGUI(String connectionName, string receiverId, string url, string friendlyName, int? streamPosition = null)
        {
            this.ConnectionName = connectionName;
            this.ReceiverId = receiverId;
            this.FriendlyName = friendlyName;
            this.URL = url;
            // A null position stores 0, the same value the four-argument overload passes, so
            // StreamPosition is 0 unless a position is given.
            if (streamPosition.HasValue)
                this.StreamPosition = streamPosition.Value;
            else
                this.StreamPosition = 0;
        }

        public void execute()
        {
            // The dialog is built on the calling thread but shown through BeginInvoke on the main
            // window's thread. Execute returns before the user answers, and cancelling sends
            // nothing.
            InsertTextDialog dia = new InsertTextDialog("Add comment", "Here you can add a comment to your recommendation", "Watch this!", 250);
            dia.TopMost = Model.MainSettings.getCurrent().WindowSettings.AlwaysOnTop;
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
                    // Later assignments win: a URL replaces the ready Message, and a Name2Url list
                    // replaces both. Example: with both URL and Name2Url set, only
                    // RecommendStreams is sent. The typed comment goes into either new message,
                    // while a ready Message is sent without it.
                    Model.Contacts.NetworkMessage message = this.Message;
                    if (this.URL != null)
                        message = new Model.Contacts.Messages.RecommendStream(this.URL, this.FriendlyName, this.StreamPosition, dia.Result);
                    if (this.Name2Url != null)
                        message = new Model.Contacts.Messages.RecommendStreams(this.Name2Url, dia.Result);
                    if (message == null)
                    {
                        MainController.writeDebug(this, "No stream to recommend given");
                        return;
                    }
                    // A ready Message keeps its own ReceiverId when ReceiverId is null, while a
                    // newly built message is always given ReceiverId, even a null one.
                    if (this.ReceiverId != null || message != this.Message)
                        message.ReceiverId = this.ReceiverId;

                    SendMessage SC = new SendMessage(this.ConnectionPlugin, message);
                    MainController.getInstance().commandQueue.enqueueCommand(SC);
                }
            }));
        }
    }
}
