/*
 * Holds the limits for buffering a stream and for retrying segment downloads, with defaults set in
 * the constructor. The two helpers turn megabytes into bytes and minutes into seconds.
 */
using LansaRio.Serialization;

namespace TeltaVo.Model.Settings
{
    public class BufferSettings
    {
        public int MaxMegaBytesPerStream { get; set; }
        public int MaxMinutesPerStream { get; set; }
        public bool IgnoreForFixedLengthStreams { get; set; }

        public int MaxDownloadSegmentRetries { get; set; }
        public bool ForceWaitBetweenSegmentDownloadRetries { get; set; }
        public int SecondsBetweenLivestreamRenewals { get; set; }

        public long getMaxBytesPerStream()
        {
            // The long literals make the product 64-bit, so 512 becomes 536870912 bytes with no
            // int overflow.
            return MaxMegaBytesPerStream * 1024L * 1024L;
        }

        public long getMaxSecondsPerStream()
        {
            return MaxMinutesPerStream * 60L;
        }

        public BufferSettings()
        {
            MaxMegaBytesPerStream = 512;
            MaxMinutesPerStream = 60;
            IgnoreForFixedLengthStreams = true;
            MaxDownloadSegmentRetries = 3;
            ForceWaitBetweenSegmentDownloadRetries = false;
            // Three hours, or 10800 seconds.
            SecondsBetweenLivestreamRenewals = 3 * 60 * 60;
        }
    }
}
