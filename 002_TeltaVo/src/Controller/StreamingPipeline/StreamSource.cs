using TeltaVo.Model;
using System;
using System.Collections.Generic;

namespace TeltaVo.Controller.StreamingPipeline
{
    /// <summary>
    /// Downloads a stream and emits its segments one by one.
    /// </summary>
    public interface StreamSource : IDisposable
    {
        event Action<MediaSegment> SegmentReceived;
        /// <summary>
        /// Reports the byte count of the stream.
        /// </summary>
        event Action<long> StreamByteCountReceived;
        /// <summary>
        /// Reports how many segments the whole stream has.
        /// </summary>
        event Action<long> CompleteSegmentCount_Received;
        event Action<Exception> ErrorOccured;
        /// <summary>
        /// Reports the total stream time once it is known.
        /// </summary>
        event Action<int> RetrievedCompleteStreamTime;

        String URL { get; }

        long DownloadedBytes { get; }

        /// <summary>
        /// Durations in seconds, one per known segment.
        /// </summary>
        List<float> SegmentDurations { get; }

        /// <summary>
        /// some providers need to start at a given position
        /// </summary>
        bool SupportRandomAccess { get; }

        /// <summary>
        /// Contains additional information for initializing like mp4-headers
        /// </summary>
        byte[] HeadInfo { get; }

        /// <summary>
        /// Size of one segment in bytes.
        /// </summary>
        long SegmentSize { get; }

        /// <summary>
        /// retrieves the segment file at the given index
        /// </summary>
        /// <param name="index"></param>
        void ChangeIndex(int index);

        /// <summary>
        /// True once no further segments will arrive.
        /// </summary>
        bool Finished { get; }
        bool Paused { get; }

        /// <summary>
        /// Start streaming of the instance
        /// </summary>
        void startStreaming();

        /// <summary>
        /// Pausing keeps the instance alive, whereas stopStreaming ends it.
        /// </summary>
        void pauseStreaming();
        void resumeStreaming();
        /// <summary>
        /// stops streaming (also quits the instance)
        /// </summary>
        void stopStreaming();
    }
}
