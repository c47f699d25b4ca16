/*
 * Replays a list of media segments that a caller supplies, as a stream source with no network or
 * process behind it. setSegments stores the list and releases the wait in startStreaming.
 * startStreaming then renumbers each segment by its position and pushes it through AddSegment,
 * which keeps running byte and segment totals and a duration list before raising SegmentReceived.
 * On the final segment, AddSegment first reports the total bytes, the summed duration and the
 * segment count. Dispose sets the same wait handle, so a blocked startStreaming wakes and returns
 * without replaying.
 */
using TeltaVo.Controller;
using TeltaVo.Controller.StreamingPipeline;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TeltaVo.Plugins.StreamerProvider
{
    class Dummy_Provider : StreamSource, IDisposable
    {
        public event Action<MediaSegment> SegmentReceived;

        public event Action<long> StreamByteCountReceived;


        public event Action<long> CompleteSegmentCount_Received;

        public event Action<int> RetrievedCompleteStreamTime;


        public event Action<Exception> ErrorOccured;

        public string URL
        {
            get
            {
                return "-";
            }
        }

        public long DownloadedBytes
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Stays null until a segment with a positive length arrives; segments with zero or
        /// negative length are counted but add no duration.
        /// </summary>
        public List<float> SegmentDurations { get; private set; }

        public bool SupportRandomAccess
        {
            get
            {
                return true;
            }
        }

        public byte[] HeadInfo { get; private set; }

        public long SegmentSize { get; private set; }

        public void ChangeIndex(int index)
        {
        }

        public bool Finished
        {
            get
            {
                return true;
            }
        }

        public bool Paused
        {
            get
            {
                return false;
            }
        }
        #region extra logic
        private long _AllBytes;
        private long _segmentCount;
        #endregion
        /// <summary>
        /// Starts unsignalled and is set by setSegments or Dispose. It is never reset, so only the
        /// first wait in startStreaming can block.
        /// </summary>
        ManualResetEventSlim _waitForSegments = new ManualResetEventSlim(false);
        private List<MediaSegment> _segments;
        private bool _disposed;

        public Dummy_Provider()
        {

        }

        public void setSegments(List<MediaSegment> segments)
        {
            this._segments = segments;
            this._waitForSegments.Set();
        }
        /// <summary>
        /// The totals are never cleared, so each call adds to the counts that are reported with the
        /// next last segment.
        /// </summary>
        public void AddSegment(MediaSegment seg, bool isLast = false)
        {
            _AllBytes += seg.Data.Length;
            _segmentCount++;
            if (seg.Length > 0)
            {
                if (SegmentDurations == null)
                {
                    SegmentDurations = new List<float>();
                }
                SegmentDurations.Add(seg.Length);
            }
            // The totals events fire before SegmentReceived for the same segment, so listeners
            // already have the complete size, time and count when the final segment arrives.
            if (isLast)
            {

                if (this.StreamByteCountReceived != null)
                {
                    this.StreamByteCountReceived(_AllBytes);
                }
                if (RetrievedCompleteStreamTime != null)
                {
                    // Durations are summed and then truncated to a whole number; for example 2.5
                    // and 3.8 sum to 6.3 and are reported as 6. With no positive durations it
                    // reports 0.
                    RetrievedCompleteStreamTime(SegmentDurations == null ? 0 : (int)SegmentDurations.Sum());
                }
                if (CompleteSegmentCount_Received != null)
                {
                    this.CompleteSegmentCount_Received(_segmentCount);
                }
            }
            if (this.SegmentReceived != null)
            {
                this.SegmentReceived(seg);
            }
        }

        public void startStreaming()
        {
            // Waits at most 2000 ms for setSegments. On timeout only a debug line is written and
            // no event is raised.
            if (!_waitForSegments.Wait(2000))
            {
                MainController.writeDebug(this, " Timeout while waiting for segments");
                return;
            }
            // Dispose also signals the handle, so this check tells a shutdown apart from a
            // delivered segment list.
            if (_disposed) return;
            if (_segments.Count > 0)
            {
                for (int l = 0; l < _segments.Count; l++)
                {
                    var seg = _segments[l];

                    // Only the final position is marked last, so the single segment of a
                    // one-element list is both first and last.
                    var isLast = l == _segments.Count - 1;

                    // The new segment takes its list position as its index; data, length and
                    // record time are carried over.
                    AddSegment(new MediaSegment(l, seg.Data, seg.Length, isLast, seg.RecordTime), isLast);
                }
            }

        }

        /// <summary>
        /// Pause, resume and stop do nothing here, because the whole replay runs synchronously
        /// inside startStreaming.
        /// </summary>
        public void pauseStreaming()
        {

        }

        public void resumeStreaming()
        {

        }

        public void stopStreaming()
        {

        }

        public void Dispose()
        {
            _disposed = true;
            this._waitForSegments.Set();
        }
    }
}
