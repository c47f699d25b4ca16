/*
 * Network message that offers a shared stream to a contact. It carries the stream id, the segment
 * and byte totals, a start index, flags and a StreamInformation in the header. On receipt, execute
 * accepts the offer either at once (DontAsk) or after a Yes/No prompt on the UI thread. Accepting
 * sends AcceptShare back and enqueues a playlist entry whose selected quality carries the values
 * needed to pull the stream, while declining sends CloseContactStream. When the header is parsed,
 * the stream information is rewritten so that it holds a single contact_stream quality labelled
 * with the stream and sender.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Plugins.Connection;
using TeltaVo.View;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeltaVo.Model.Contacts.Messages.ShareStreams
{
    public class AskToAcceptShare : NetworkMessage, IExecutableMessage, INeedsSenderInfo
    {
        public int StreamId { get; set; }
        public long CompleteSegmentCount { get; set; }
        public long CompleteByteCount { get; set; }
        public bool DontAsk { get; set; }
        public bool ProvidesHeadInfo { get; set; }
        public bool SeperateAudioVideo { get; set; }
        public long StartIndex { get; set; }

        /// <summary>
        /// Header key under which the serialized StreamInformation travels.
        /// </summary>
        private const string ATTACHED_STREAMINFORMATION = "ATTACHED_STREAMINFORMATION";
        /// <summary>
        /// Cache for the property; it is filled by the setter on the sending side and by the first
        /// parse on the receiving side.
        /// </summary>
        private StreamInformation attached_StreamInformation = null;

        [JsonIgnore]
        public StreamInformation Attached_StreamInformation
        {
            get
            {
                // Because of this early return, the quality rewrite below runs only once, when the
                // value comes from the header; a sender that set the value gets its original
                // object back.
                if (attached_StreamInformation != null)
                {
                    return attached_StreamInformation;
                }
                // With no header entry, null is returned and nothing is cached.
                if (Header[ATTACHED_STREAMINFORMATION] == null)
                {
                    return null;
                }
                try
                {
                    attached_StreamInformation = new StreamInformation(Header[ATTACHED_STREAMINFORMATION] as JObject);
                }
                catch (Exception e)
                {
                    MainController.writeDebug(this, "got malformed message: '" + Header[ATTACHED_STREAMINFORMATION].ToString(Formatting.None) + "' Exception was: " + e.Message);
                }

                var quality = attached_StreamInformation.SelectedQuality;
                // Copies the selected quality with new labels. For stream 5 from sender abc, the
                // first argument becomes "ContactStream 5 from abc". "contact_stream" fills two
                // slots, and the audio label is set only when SeperateAudioVideo is true. All
                // other fields are copied unchanged.
                quality = new QualityEntry("ContactStream " + StreamId + " from " + SenderId, quality.Note, quality.Format_code, "contact_stream",
                   quality.Extension, quality.VideoCodec, quality.AudioCodec, quality.AudioOnly, quality.VideoOnly,
                   quality.Width, quality.Height, quality.SoundRate, quality.BitRate, quality.FPS, this.SeperateAudioVideo ? "Audio for ContactStream " + StreamId + " from " + SenderId : null, quality.Extension_Audio,
                   "contact_stream", quality.IsCustom);

                // The list is cut down to exactly this rebuilt entry, which also becomes the
                // selected quality, so the receiver only ever sees one quality.
                attached_StreamInformation.AvailableQualities.Clear();
                attached_StreamInformation.AvailableQualities.Add(quality);
                attached_StreamInformation.setSelectedQuality(quality);

                return attached_StreamInformation;
            }
            set
            {
                attached_StreamInformation = value;
                // The header stores the simple JSON form produced by get_SimpleJSON_Object(true).
                Header[ATTACHED_STREAMINFORMATION] = attached_StreamInformation.get_SimpleJSON_Object(true);
            }
        }

        public AskToAcceptShare(int streamId, long completeSemgentCount, long completByteCount, StreamInformation si, long startIndex, bool providesHeadInfo = false, bool dontAsk = false) : base(null)
        {
            this.StreamId = streamId;
            this.CompleteByteCount = completByteCount;
            this.CompleteSegmentCount = completeSemgentCount;
            this.DontAsk = dontAsk;
            this.ProvidesHeadInfo = providesHeadInfo;
            this.StartIndex = startIndex;
            // The split-audio flag is read from si before si is attached, so the receiver's
            // rewrite knows whether to create an audio label.
            this.SeperateAudioVideo = si.SelectedQuality.SeperatedVideoAndAudio;
            this.Attached_StreamInformation = si;
        }

        /// <summary>
        /// Incoming side: all fields come from the header, and the blob is ignored.
        /// </summary>
        public AskToAcceptShare(JObject header, byte[] blob = null) : base(header)
        {
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }




        public void execute(ConnectionManager contactManager, ConnectionPlugin connection)
        {
            // DontAsk skips the prompt and accepts at once on the calling thread.
            if (DontAsk)
            {
                setupPlaylistEntry(connection);
                return;
            }

            // Invoke blocks the caller until the UI thread has finished the whole prompt.
            MainWindow.WindowInstance.Invoke(new System.Action(() =>
            {
                Contact contact = contactManager.getContact(connection, this.SenderId);
                // An unknown sender is only logged, and no reply of any kind is sent.
                if (contact == null)
                {
                    MainController.writeDebug(this, "Received message with invalid SenderId " + SenderId + " via " + connection.ConnectionSettings.ConnectionName);
                    return;
                }

                if (MessageBox.Show("Want to receive stream '" + Attached_StreamInformation.StreamName + "' from " + contact.FriendlyName, "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    setupPlaylistEntry(connection);
                }
                else
                {
                    // Declining is answered with CloseContactStream, addressed back to the
                    // offering contact.
                    connection.sendMessage(new CloseContactStream(this.StreamId) { ReceiverId = SenderId });
                }

            }));
        }

        private void setupPlaylistEntry(ConnectionPlugin connection)
        {
            MainController.writeDebug(this, "Send accepting message for stream with id: " + StreamId);
            // The acceptance goes out before the playlist entry is built.
            connection.sendMessage(new AcceptShare(this.StreamId, complete: false) { ReceiverId = SenderId });

            // These keys are plain strings, so any code that reads these values must use exactly
            // this spelling.
            this.Attached_StreamInformation.SelectedQuality.AdditionalValues = new Dictionary<string, object>
            {
                { "SenderId", SenderId },
                { "StreamId", StreamId },
                { "Startindex", StartIndex },
                { "PorvidesHeader", ProvidesHeadInfo },
                { "StreamInfo", Attached_StreamInformation },
                { "SegmentCount", CompleteSegmentCount },
                { "CompleteByteCount", CompleteByteCount },
                { "Connection", connection }
            };

            // For stream 5 the entry's second argument is "ContactStream_5". It is added through
            // the command queue, not directly.
            PlaylistEntry pe = new PlaylistEntry(Attached_StreamInformation.StreamName, "ContactStream_" + StreamId, Attached_StreamInformation);
            MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Playlist.AddPlaylistEntries(pe));
        }
    }
}
