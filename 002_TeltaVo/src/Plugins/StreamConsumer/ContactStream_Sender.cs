using System;
using System.Threading;
using TeltaVo.Controller;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages.ShareStreams;
using TeltaVo.Plugins.Connection;
using TeltaVo.Plugins.StreamProvider;

namespace TeltaVo.Plugins.StreamConsumer
{
    /// <summary>
    /// Sends the buffered segments of a playlist entry to a contact (share StreamId), the
    /// counterpart of ContactStream_Provider. Sending starts once the receiver reports
    /// ReadyToReceiveShare and lasts until either side sends CloseContactStream.
    /// </summary>
    public class ContactStream_Sender : StreamDestination, IDisposable
    {
        public event Action<StreamDestination> Connected;
        public event Action<StreamDestination> Disconnected;
        public event Action<MediaSegment> MediaSegmentSended;

        public bool DisconnectWhenNoConnectionLeft { get; set; }
        public MediaSegment StartSegmentInfo { get; set; }
        public MediaSegment LastReceivedSegment { get; private set; }
        public bool IsProviding { get; private set; }
        public string Address { get { return "ContactStream " + StreamId + " to " + ContactId; } }

        public int StreamId { get; private set; }
        public string ContactId { get; private set; }
        public PlaylistEntry Entry { get; private set; }
        public bool IsAudio { get; private set; }

        private ConnectionPlugin connection;
        private StreamBuffer streamBuffer;
        private ManualResetEvent waitForReceiver = new ManualResetEvent(false);
        private ManualResetEvent waitForClose = new ManualResetEvent(false);
        private bool disposed;
        private bool closedByReceiver;
        private bool allSent;

        /// <param name="startIndex">first segment to send, -1 for the oldest buffered one</param>
        public ContactStream_Sender(string connectionId, string contactId, PlaylistEntry entry, int streamId, long startIndex = -1, bool isAudio = false)
        {
            this.connection = MainController.getInstance().connectionManager.getConnection(connectionId);
            this.ContactId = contactId;
            this.Entry = entry;
            this.StreamId = streamId;
            this.IsAudio = isAudio;
            this.streamBuffer = isAudio ? entry.streamJob.AudioStreamBuffer : entry.streamJob.MainStreamBuffer;
            StartSegmentInfo = new MediaSegment(startIndex, null, 0);
        }

        private void connectionManager_MessageArrived(ConnectionPlugin con, NetworkMessage msg)
        {
            if (con != connection)
                return;
            if (msg is ReadyToReceiveShare && ((ReadyToReceiveShare)msg).StreamId == StreamId)
                waitForReceiver.Set();
            else if (msg is CloseContactStream && ((CloseContactStream)msg).StreamId == StreamId)
            {
                closedByReceiver = true;
                Dispose();
            }
        }

        private void connectionManager_ConnectionDisconnected(ConnectionPlugin con)
        {
            if (con == connection)
            {
                closedByReceiver = true;
                Dispose();
            }
        }

        private void send(NetworkMessage msg)
        {
            msg.ReceiverId = ContactId;
            connection.sendMessage(msg);
        }

        public void writeSegment(MediaSegment segment)
        {
            LastReceivedSegment = segment;
        }

        /// <summary>
        /// Blocks until the share has ended.
        /// </summary>
        public void startProviding()
        {
            ConnectionManager cm = MainController.getInstance().connectionManager;
            cm.MessageArrived += connectionManager_MessageArrived;
            cm.ConnectionDisconnected += connectionManager_ConnectionDisconnected;
            try
            {
                WaitHandle.WaitAny(new WaitHandle[] { waitForReceiver, waitForClose });
                if (disposed)
                    return;

                IsProviding = true;
                if (Connected != null)
                    Connected(this);

                send(new Streaminformation_Message(StreamId, streamBuffer.CompleteSegmentCount, streamBuffer.CompleteByteCount, Entry.StreamInformation, IsAudio));
                if (streamBuffer.HeaderInfo != null)
                    send(new MediaSegmentMessage(StreamId, streamBuffer.HeaderInfo) { IsAudio = IsAudio });

                HTTP_StreamProvider.sendSegments(streamBuffer, StartSegmentInfo.Index, () => disposed, seg =>
                {
                    send(new MediaSegmentMessage(StreamId, seg, IsAudio));
                    if (MediaSegmentSended != null)
                        MediaSegmentSended(seg);
                });
                allSent = !disposed;

                // The receiver closes the share once its buffer is complete.
                waitForClose.WaitOne();
            }
            finally
            {
                cm.MessageArrived -= connectionManager_MessageArrived;
                cm.ConnectionDisconnected -= connectionManager_ConnectionDisconnected;
                IsProviding = false;
                if (Disconnected != null)
                    Disconnected(this);
            }
        }

        public string waitTillReadyToConnect()
        {
            return Address;
        }

        public void stopProviding()
        {
            Dispose();
        }

        /// <summary>
        /// Tells the receiver that the share ended, unless it closed the share itself.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (!closedByReceiver && connection != null)
            {
                try
                {
                    send(new CloseContactStream(StreamId, allSent));
                }
                catch (Exception ex)
                {
                    MainController.writeDebug(this, "Could not send close message: " + ex.Message);
                }
            }
            waitForClose.Set();
        }

        public override string ToString()
        {
            return "ContactStream_Sender";
        }
    }
}
