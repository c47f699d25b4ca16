/*
 * Network message in which a contact asks whether this side wants to send it a named stream. On
 * receipt, the user is asked on the UI thread. Yes answers with AcceptShare and anything else with
 * CloseContactStream, both addressed back to the sender under the same stream id.
 */
using TeltaVo.Controller;
using TeltaVo.Plugins.Connection;
using TeltaVo.View;
using System;
using System.Windows.Forms;

namespace TeltaVo.Model.Contacts.Messages.ShareStreams
{
    public class AskToOfferShare : NetworkMessage, IExecutableMessage, INeedsSenderInfo
    {
        public int StreamId { get; set; }
        public string StreamName { get; set; }

        public AskToOfferShare(int streamId, string streamName, StreamInformation streamInfo) : base(null)
        {
            this.StreamId = streamId;
            this.StreamName = streamName;
        }

        public AskToOfferShare(Newtonsoft.Json.Linq.JObject header, byte[] blob = null) : base(header)
        {
        }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            // The contact name is resolved before the prompt is queued, so getContact must find
            // the sender.
            string contactName = contactManager.getContact(sender, SenderId).FriendlyName;
            // BeginInvoke returns at once, and the reply is sent later from the UI thread.
            MainWindow.WindowInstance.BeginInvoke(new System.Action(() =>
            {
                string text = "Do you want to send the stream " + StreamName + "\n to " + contactName + "?";
                string title = "Do you want to send a stream ?";
                // Closing the box or answering No both count as declining.
                if (MessageBox.Show(text, title, MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                {
                    sender.sendMessage(new CloseContactStream(this.StreamId) { ReceiverId = SenderId });
                    return;
                }
                sender.sendMessage(new AcceptShare(this.StreamId) { ReceiverId = SenderId });
            }));
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }
    }
}
