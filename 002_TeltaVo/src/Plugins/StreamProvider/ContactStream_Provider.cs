/*
 * Receives a media stream that a contact shares over a connection, and passes its segments to
 * listeners in index order. startStreaming subscribes to the connection manager's message and
 * disconnect events, sends a ReadyToReceiveShare to the sender, reports any totals it already
 * knows, and then blocks until Dispose sets the finish event. Incoming messages are handled under
 * one lock: a close message for this stream stops it, a stream-information message forwards byte
 * and segment totals, and a segment message is cached by its index. handleCache then releases
 * cached segments in sequence. Dispose is reached through stopStreaming or through a disconnect;
 * it sends a CloseContactStream back, releases the blocked start call and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaVo.Model;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Model.Contacts.Messages.ShareStreams;
using TeltaVo.Controller;
using TeltaVo.Plugins.Connection;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages;
using System.Threading;

namespace TeltaVo.Plugins.StreamProvider
{
    class ContactStream_Provider : StreamSource, IDisposable
    {
        /// <summary>
        /// These are the keys of the dictionary that the second constructor reads.
        /// </summary>
        public const string ADDITIONAL_INFO_STREAM_ID = "StreamId";
        public const string ADDITIONAL_INFO_SENDER_ID = "SenderId";
        public const string ADDITIONAL_INFO_STARTINDEX = "Startindex";
        public const string ADDITIONAL_INFO_PROVIDESHEADER = "PorvidesHeader";
        public const string ADDITIONAL_INFO_AUDIOSTREAMID = "AudioStreamId";
        public const string ADDITIONAL_INFO_CONNECTION = "Connection";
        public const string ADDITIONAL_INFO_STREAMINFO = "StreamInfo";
        public const string ADDITIONAL_INFO_SEGMEMNTCOUNT = "SegmentCount";
        public const string ADDITIONAL_INFO_COMPLETE_BYTE_COUNT = "CompleteByteCount";

        private ConnectionPlugin Connection;

        public string URL { get; private set; }

        public bool Finished { get; private set; }

        public long SegmentSize { get { return -1; } }

        public bool SupportRandomAccess { get { return false; } }
        public bool Paused { get; private set; }
        public long DownloadedBytes { get; private set; }
        public byte[] HeadInfo { get; private set; }
        public List<float> SegmentDurations { get; private set; }
        public int StreamId { get; private set; }
        public Model.StreamInformation StreamInfo { get; private set; }
        public bool IsAudioProvider { get; private set; }
        public string SenderId { get; private set; }
        public Contact SenderContact { get; private set; }
        /// <summary>
        /// This is the index of the next segment to deliver. A value of zero or less means the
        /// start point is not fixed yet, and the first data segment that arrives sets it.
        /// </summary>
        public long NextSegmentIndex { get; private set; }
        public int ConnectionTimeout { get; private set; }
        public long SegmentCount { get; private set; }
        public long CompleteByteCount { get; private set; }
        public bool ProvidesHeader { get; set; }

        public event Action<MediaSegment> SegmentReceived;
        public event Action<long> StreamByteCountReceived;
        public event Action<long> CompleteSegmentCount_Received;
        public event Action<Exception> ErrorOccured;
        public event Action<int> RetrievedCompleteStreamTime;

        /// <summary>
        /// waitForFinish keeps startStreaming blocked until Dispose sets it.
        /// </summary>
        AutoResetEvent waitForResume = new AutoResetEvent(false);
        AutoResetEvent waitForFinish = new AutoResetEvent(false);
        AutoResetEvent waitForConnection = new AutoResetEvent(false);

        /// <summary>
        /// Holds segments that arrived ahead of a gap, keyed by index. It is only touched from
        /// inside the lock on locker, because handleCache is only called from the message handler
        /// while that lock is held.
        /// </summary>
        Dictionary<long, MediaSegmentMessage> _messageCache = new Dictionary<long, MediaSegmentMessage>();
        object locker = new object();

        public ContactStream_Provider(string url, string senderID, StreamInformation streamInfo,long segmentCount, long completeByteCount,bool providesHeader, ConnectionPlugin connection, int streamId, long startIndex)
        {
            URL = url;
            // Any URL starting with "audio", in any case, marks an audio provider; for example,
            // "Audio/1" gives true. Such a provider ignores stream information and segments that
            // are not flagged as audio.
            this.IsAudioProvider = url.ToLower().StartsWith("audio");
            this.Connection = connection;
            this.StreamId = streamId;
            this.SenderId = senderID;
            // The sender contact is looked up once, here. Its FriendlyName is used in the cancel
            // notice.
            this.SenderContact = MainController.getInstance().connectionManager.getContact(connection, this.SenderId);
            this.StreamInfo = streamInfo;
            this.ConnectionTimeout = 10000;
            this.NextSegmentIndex = startIndex;
            this.ProvidesHeader = providesHeader;
            this.SegmentCount = segmentCount;
            this.CompleteByteCount = completeByteCount;
            this.Finished = false;
        }


        /// <summary>
        /// Every key must be present and must hold exactly the type cast here (string,
        /// StreamInformation, long, long, bool, ConnectionPlugin, int, long). A boxed int under a
        /// long key, for example, makes the unboxing throw.
        /// </summary>
        public ContactStream_Provider(string teltaVoURL, Dictionary<string, object> additionalInfo)
            : this(teltaVoURL, (string)additionalInfo[ADDITIONAL_INFO_SENDER_ID],
                                    (StreamInformation)additionalInfo[ADDITIONAL_INFO_STREAMINFO],
                                   (long)additionalInfo[ADDITIONAL_INFO_SEGMEMNTCOUNT],
                                   (long)additionalInfo[ADDITIONAL_INFO_COMPLETE_BYTE_COUNT],
                                    (bool)additionalInfo[ADDITIONAL_INFO_PROVIDESHEADER],
                                    (ConnectionPlugin)additionalInfo[ADDITIONAL_INFO_CONNECTION],
                                    (int)additionalInfo[ADDITIONAL_INFO_STREAM_ID],
                                    (long)additionalInfo[ADDITIONAL_INFO_STARTINDEX])
        {
        }

        /// <summary>
        /// Only a disconnect of the connection this stream uses stops it. Other connections are
        /// ignored.
        /// </summary>
        private void connectionManager_ConnectionDisconnected(ConnectionPlugin connection)
        {
            if (this.Connection == connection)
            {
                this.stopStreaming();
            }
        }

        /// <summary>
        /// Runs on whichever thread raises MessageArrived. The lock keeps it from interleaving with
        /// Dispose, which sends the close message under the same lock.
        /// </summary>
        void connectionManager_MessageArrived(ConnectionPlugin connection, NetworkMessage msg)
        {
            lock (locker)
            {
                if (msg is CloseContactStream)
                {
                    CloseContactStream closeMsg = (CloseContactStream)msg;
                    if (closeMsg.StreamId == this.StreamId)
                    {
                        // Tells the user that the sender cancelled, then shuts down the same way a
                        // local stop does.
                        MainController.getInstance().informUser(new Message("Sender canceled upload", this.SenderContact.FriendlyName + " canceled the upload of the stream '" + StreamInfo.StreamName + "'.", Message.MessageType.Info, null, null, null));
                        this.stopStreaming();
                        return;
                    }
                }
                else if (msg is Streaminformation_Message)
                {
                    Streaminformation_Message infoMsg = (Streaminformation_Message)msg;
                    if (infoMsg.StreamId == this.StreamId)
                    {
                        if (this.IsAudioProvider && !infoMsg.IsAudioStream)
                            return;
                        if (infoMsg.CompleteByteCount > 0 && StreamByteCountReceived != null)
                        {
                            StreamByteCountReceived(infoMsg.CompleteByteCount);
                        }
                        if (infoMsg.CompleteSegmentCount > 0 && this.CompleteSegmentCount_Received != null)
                        {
                            this.CompleteSegmentCount_Received(infoMsg.CompleteSegmentCount);
                        }
                        return;
                    }
                }
                else if (msg is MediaSegmentMessage)
                {
                    MediaSegmentMessage segmentMsg = (MediaSegmentMessage)msg;
                    if (segmentMsg.StreamId != this.StreamId)
                        return;

                    if (IsAudioProvider && !segmentMsg.IsAudio)
                        return;

                    // A header segment replaces HeadInfo and is never cached, so it does not move
                    // NextSegmentIndex.
                    if (segmentMsg.IsHeader)
                        this.HeadInfo = segmentMsg.Blob;
                    else
                    {
                        // Example: the provider was built with start index 0 and the first segment
                        // to arrive has index 7. NextSegmentIndex becomes 7, and delivery begins
                        // there.
                        if (NextSegmentIndex <= 0)
                            NextSegmentIndex = segmentMsg.Index;

                        // Drops segments that were already delivered (index below the next one) or
                        // are already waiting in the cache, so a repeated segment never fires
                        // SegmentReceived twice.
                        if (segmentMsg.Index < NextSegmentIndex || _messageCache.ContainsKey(segmentMsg.Index))
                            return;

                        _messageCache.Add(segmentMsg.Index, segmentMsg);
                    }
                    handleCache();
                }
            }
        }

        /// <summary>
        /// Delivers the run of consecutive cached segments that starts at NextSegmentIndex.
        /// Example: Next is 5 and the cache holds 5, 6 and 8. Segments 5 and 6 are delivered, Next
        /// becomes 7, and 8 waits for 7.
        /// </summary>
        private void handleCache()
        {
            try
            {
                if (_messageCache.Count > 0)
                {
                    MediaSegmentMessage value = null;
                    while (_messageCache.TryGetValue(this.NextSegmentIndex, out value))
                    {
                        if (this.SegmentReceived != null)
                            this.SegmentReceived(value.getSegment());
                        // The entry is removed and the index advanced only after delivery
                        // succeeds.
                        _messageCache.Remove(this.NextSegmentIndex);
                        this.NextSegmentIndex++;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from getSegment or from a handler goes to ErrorOccured instead of
                // into the connection manager's event. The failed segment stays cached at
                // NextSegmentIndex, so the next call to handleCache tries it again.
                if (ErrorOccured != null)
                {
                    ErrorOccured(e);
                }
            }
        }

        public void ChangeIndex(int index)
        {
        }

        /// <summary>
        /// This call blocks the calling thread until the stream is stopped.
        /// </summary>
        public void startStreaming()
        {
            // The handlers are subscribed before the ready message is sent, so segments sent in
            // answer to that message are not missed.
            MainController.getInstance().connectionManager.ConnectionDisconnected += new Action<ConnectionPlugin>(connectionManager_ConnectionDisconnected);
            MainController.getInstance().connectionManager.MessageArrived += new Action<ConnectionPlugin, NetworkMessage>(connectionManager_MessageArrived);

            ReadyToReceiveShare readyMsg = new ReadyToReceiveShare(this.StreamId);
            readyMsg.ReceiverId = this.SenderId;
            this.Connection.sendMessage(readyMsg);

            // The totals passed to the constructor are reported once here. Later
            // stream-information messages can report them again.
            if (CompleteByteCount > 0 && StreamByteCountReceived != null)
            {
                StreamByteCountReceived(CompleteByteCount);
            }
            if (SegmentCount > 0 && CompleteSegmentCount_Received != null)
            {
                CompleteSegmentCount_Received(SegmentCount);
            }

            waitForFinish.WaitOne();

        }

        public void stopStreaming()
        {
            Dispose();
        }

        public void pauseStreaming()
        {
            this.Paused = true;
        }

        public void resumeStreaming()
        {
            this.Paused = false;
            // Sets the resume event as well as clearing the flag.
            waitForResume.Set();
        }
        /// <summary>
        /// The close message is sent and the finish event set under the lock, so neither happens
        /// while a segment is being handled. After that, the blocked startStreaming call returns.
        /// </summary>
        public void Dispose()
        {
            lock (locker)
            {
                CloseContactStream closeMsg = new CloseContactStream(StreamId, false, null);
                closeMsg.ReceiverId = this.SenderId;
                this.Connection.sendMessage(closeMsg);
                waitForFinish.Set();
            }

            // Removing a newly built delegate works because delegates compare equal when their
            // target and method match.
            MainController.getInstance().connectionManager.MessageArrived -= new Action<ConnectionPlugin, NetworkMessage>(connectionManager_MessageArrived);
            MainController.getInstance().connectionManager.ConnectionDisconnected -= new Action<ConnectionPlugin>(connectionManager_ConnectionDisconnected);

            this.Finished = true;
        }
    }
}
