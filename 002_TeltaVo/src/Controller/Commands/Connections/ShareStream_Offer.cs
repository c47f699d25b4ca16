/*
 * Offers a playlist entry's stream to a contact and, if the contact accepts in time, queues
 * ShareStream to send it. The work runs in a background task. It picks a random stream id,
 * subscribes a handler to the connection manager's MessageArrived event, sends AskToAcceptShare
 * with that id and the buffer's counts, then blocks on an AutoResetEvent. The handler signals when
 * an AcceptShare or CloseContactStream carries the same id, and it is removed once the wait ends,
 * whether by timeout or by an answer.
 */
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages.ShareStreams;
using System;

namespace TeltaVo.Controller.Commands.Connections
{
    public class ShareStream_Offer : ICommand
    {
        #region ICommand-Impl

        public string Name
        {
            get
            {
                return "ShareStream_Offer";
            }
        }

        #endregion ICommand-Impl

        /// <summary>
        /// This value is in milliseconds, as passed to WaitOne, so the contact has 30 seconds to
        /// answer.
        /// </summary>
        public const int TIMEOUT = 30000;
        public Model.PlaylistEntry Entry { get; set; }
        public String ConnectionId { get; set; }
        public string ContactId { get; set; }

        /// <summary>
        /// Needed for JSON
        /// </summary>
        public ShareStream_Offer()
        {
        }

        public ShareStream_Offer(Model.PlaylistEntry entry, String connectionId, string contactId)
        {
            this.ContactId = contactId;
            this.ConnectionId = connectionId;
            this.Entry = entry;
        }

        public void execute()
        {
            // Without a full license the user is informed and no offer is sent.
            if (MainController.licenseManagment.HasFullLicense == false)
            {
                MainController.getInstance().informUser(new Model.Message("Full license required", "A full license is required in order to send streams to other contacts", Model.Message.MessageType.Error));
                return;
            }
            System.Threading.Tasks.Task.Run(() =>
                {
                    // The null check keeps an already named pool thread from being renamed.
                    if (System.Threading.Thread.CurrentThread.Name == null) System.Threading.Thread.CurrentThread.Name = "Waiting for streamoffer";
                    Contact theContact = MainController.getInstance().connectionManager.getContact(this.ConnectionId, this.ContactId);
                    if (theContact == null)
                    {
                        MainController.getInstance().informUser(new Model.Message("Invalid receiver given", "No receiver with id " + this.ContactId + " via connection " + ConnectionId + " is available.", Model.Message.MessageType.Error));
                        return;
                    }
                    // Next(9999) yields a value from 0 to 9998; it is sent in the offer and
                    // matched against the stream id of each reply.
                    Random rand = new Random((Int32)DateTime.Now.Ticks);
                    int streamId = rand.Next(9999);
                    bool accepted = false;
                    System.Threading.AutoResetEvent waitForAnswer = new System.Threading.AutoResetEvent(false);

                    // This runs on whichever thread raises MessageArrived. A matching
                    // CloseContactStream only signals and leaves accepted false, which is then
                    // reported as a refusal. A matching AcceptShare sets accepted before
                    // signalling, so the waiting task reads true.
                    Action<Plugins.Connection.ConnectionPlugin, NetworkMessage> messagesArrived = new Action<Plugins.Connection.ConnectionPlugin, NetworkMessage>((con, msg) =>
                        {
                            CloseContactStream closeStreams = msg as CloseContactStream;
                            if (closeStreams != null && streamId == closeStreams.StreamId)
                            {
                                waitForAnswer.Set();
                            }
                            AcceptShare acceptShareStream = msg as AcceptShare;
                            if (acceptShareStream != null && streamId == acceptShareStream.StreamId)
                            {
                                accepted = true;
                                waitForAnswer.Set();
                            }
                        });

                    // The handler is subscribed before the offer is sent so that a fast reply is
                    // still seen.
                    MainController.getInstance().connectionManager.MessageArrived += messagesArrived;



                    // Without a stream job or buffer, the offer carries 0 segments, 0 bytes and
                    // -1. Otherwise the counts come from the buffer, and fullByteCount takes the
                    // first segment's Index.
                    long fullByteCount = -1;
                    long segmentCount = 0;
                    long byteCount = 0;
                    if (this.Entry.streamJob != null && this.Entry.streamJob.MainStreamBuffer != null)
                    {
                        byteCount = this.Entry.streamJob.MainStreamBuffer.CompleteByteCount;
                        segmentCount = this.Entry.streamJob.MainStreamBuffer.CompleteSegmentCount;
                        fullByteCount = this.Entry.streamJob.MainStreamBuffer.getFirstSegment().Index;
                    }
                    AskToAcceptShare msg1 = new AskToAcceptShare(streamId, segmentCount, byteCount, this.Entry.StreamInformation, fullByteCount, false, false);
                    msg1.ReceiverId = this.ContactId;
                    // The connection is looked up by ConnectionId at send time, and the offer is
                    // addressed to the contact through ReceiverId.
                    MainController.getInstance().connectionManager.getConnection(this.ConnectionId).sendMessage(msg1);

                    // On timeout the handler is removed and the user is told. A reply arriving
                    // after this no longer reaches the handler.
                    if (!waitForAnswer.WaitOne(TIMEOUT))
                    {
                        MainController.getInstance().informUser(new Model.Message("Receiver timed out", "The offer to receive the stream " + Entry.FriendlyName + " to " + theContact.FriendlyName + " timed out.", Model.Message.MessageType.Error));
                        MainController.getInstance().connectionManager.MessageArrived -= messagesArrived;
                        return;
                    }
                    MainController.getInstance().connectionManager.MessageArrived -= messagesArrived;
                    if (accepted == false)
                    {
                        MainController.getInstance().informUser(new Model.Message("Receiver refused request", "The receiver " + theContact.FriendlyName + " refused the offer to receive the stream " + Entry.FriendlyName + ".", Model.Message.MessageType.Info));
                        return;
                    }
                    // The agreed stream id is passed on to ShareStream's sender, and fromIndex
                    // stays -1 because sendFromEnd is false.
                    MainController.getInstance().commandQueue.enqueueCommand(new ShareStream(Entry, ConnectionId, ContactId, streamId, false));
                });
        }
    }
}
