/*
 * Carries a shared stream's id, its segment and byte totals, an audio flag and a StreamInformation
 * in the header. It has neither execute nor setSender. Reading the attached information parses the
 * header once and caches it, rewriting the selected quality into a single contact_stream entry
 * labelled with the stream and sender. The setter stores the object and writes its simple JSON
 * form into the header.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using System;

namespace TeltaVo.Model.Contacts.Messages.ShareStreams
{
    public class Streaminformation_Message : NetworkMessage
    {
        public int StreamId { get; set; }

        public long CompleteSegmentCount { get; set; }
        public long CompleteByteCount { get; set; }
        public bool IsAudioStream { get; set; }

        /// <summary>
        /// Header key under which the serialized StreamInformation travels.
        /// </summary>
        private const string ATTACHED_STREAMINFORMATION = "ATTACHED_STREAMINFORMATION";
        /// <summary>
        /// Cache filled by the setter or by the first successful parse; while it is set, the
        /// rewrite below is skipped.
        /// </summary>
        private StreamInformation attached_StreamInformation = null;

        [JsonIgnore]
        public StreamInformation Attached_StreamInformation
        {
            get
            {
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
                // Unlike AskToAcceptShare, the audio label depends on whether the incoming quality
                // has an audio stream URL. For stream 7 from sender abc it is "ContactStream_audio
                // 7 from abc", otherwise null.
                quality = new QualityEntry("ContactStream " + StreamId + " from " + SenderId, quality.Note, quality.Format_code, "contact_stream",
                   quality.Extension, quality.VideoCodec, quality.AudioCodec, quality.AudioOnly, quality.VideoOnly,
                   quality.Width, quality.Height, quality.SoundRate, quality.BitRate, quality.FPS, quality.Stream_url_Audio != null ? "ContactStream_audio " + StreamId + " from " + SenderId : null, quality.Extension_Audio,
                   "contact_stream", quality.IsCustom);

                // Only the rebuilt entry remains, and it is the selected quality.
                attached_StreamInformation.AvailableQualities.Clear();
                attached_StreamInformation.AvailableQualities.Add(quality);
                attached_StreamInformation.setSelectedQuality(quality);

                return attached_StreamInformation;
            }
            set
            {
                attached_StreamInformation = value;
                Header[ATTACHED_STREAMINFORMATION] = attached_StreamInformation.get_SimpleJSON_Object(true);
            }
        }

        /// <summary>
        /// Apart from attaching it, nothing is read from si here.
        /// </summary>
        public Streaminformation_Message(int streamId, long completeSemgentCount, long completByteCount, StreamInformation si, bool isAudioStream = false) : base(null)
        {
            this.StreamId = streamId;
            this.CompleteByteCount = completByteCount;
            this.CompleteSegmentCount = completeSemgentCount;
            this.IsAudioStream = isAudioStream;
            this.Attached_StreamInformation = si;
        }

        public Streaminformation_Message(JObject header, byte[] blob = null) : base(header)
        {
        }
    }
}
