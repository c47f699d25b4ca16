/*
 * Carries either the header bytes of a shared stream or one media segment of it. The bytes travel
 * in Blob, and the index, length, last-segment flag, audio flag and recording ticks travel as
 * properties. The receiver calls getSegment to turn the message back into a MediaSegment.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.StreamingPipeline;
using System;

namespace TeltaVo.Model.Contacts.Messages.ShareStreams
{
    public class MediaSegmentMessage : NetworkMessage, INeedsSenderInfo
    {
        public int StreamId { get; set; }
        public bool IsHeader { get; set; }
        public bool IsAudio { get; set; }
        public long Index { get; set; }
        public double Length { get; set; }
        public bool IsLast { get; set; }
        public long Ticks { get; set; }

        /// <summary>
        /// Header-only form: the bytes go to the base as the blob, while Index, Length, IsLast and
        /// Ticks keep their defaults.
        /// </summary>
        public MediaSegmentMessage(int streamId, Byte[] headerData) : base(null, headerData)
        {
            this.StreamId = streamId;
            this.IsHeader = true;
        }

        public MediaSegmentMessage(int streamId, MediaSegment segment, bool isAudio = false) : base(null)
        {
            this.StreamId = streamId;
            this.Index = segment.Index;
            this.IsAudio = isAudio;
            this.IsHeader = false;
            this.IsLast = segment.IsLast;
            this.Length = segment.Length;
            // Without a RecordTime, Ticks stays 0, which getDatetime turns back into null.
            if (segment.RecordTime != null)
            {
                this.Ticks = segment.RecordTime.Value.Ticks;
            }
            this.Blob = segment.Data;
        }

        /// <summary>
        /// Incoming side: the blob must be stored explicitly, because only the header is passed to
        /// the base.
        /// </summary>
        public MediaSegmentMessage(JObject header, byte[] blob = null) : base(header)
        {
            this.Blob = blob;
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }

        public DateTime? getDatetime()
        {
            // Zero or negative ticks mean no recording time.
            if (Ticks <= 0)
            {
                return null;
            }
            return new DateTime(Ticks);
        }

        public MediaSegment getSegment()
        {
            // Header messages hold no segment fields, so they are refused here.
            if (IsHeader)
            {
                throw new InvalidOperationException("Can't get MediaSegment from Head only message");
            }
            // Length is narrowed from double to float for MediaSegment.
            return new MediaSegment(Index, Blob, (float)Length, IsLast, getDatetime());
        }
    }
}
