/*
 * Holds one downloaded piece of a stream: its index, raw bytes, length, whether it ends the stream
 * and an optional recording time.
 */
using System;

namespace TeltaVo.Controller.StreamingPipeline
{
    public class MediaSegment
    {
        public long Index { get; private set; }

        public bool IsLast { get; private set; }
        
        public byte[] Data { get; private set; }

        public float Length { get; private set; }

        public DateTime? RecordTime { get; private set; }

        public MediaSegment(long index, byte[] data, float length, bool isLast = false,DateTime? recordedTime=null)
        {
            this.Data = data;
            this.Index = index;
            this.Length = length;
            this.IsLast = isLast;
            this.RecordTime = recordedTime;
        }
        
        /// <summary>
        /// A null argument keeps the current value, so a copy can't clear RecordTime; includeData
        /// false gives null Data, otherwise the same array reference is reused.
        /// </summary>
        public MediaSegment getCopy(bool includeData = true,bool? isLast = null,long? index = null, float? length = null, DateTime? recordTime=null)
        {
            return new MediaSegment(index ?? Index,includeData ? Data : null,  length ?? Length, isLast ?? IsLast, recordTime ?? RecordTime );
        }
    }
}
