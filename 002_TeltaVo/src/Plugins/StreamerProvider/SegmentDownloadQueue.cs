/*
 * Downloads queued stream segments one at a time on a dedicated background thread and hands each
 * one back with its Data filled in through SegmentDownloaded. AddSegmentForDownload enqueues under
 * a lock and signals waitForSegment; the thread dequeues under the same lock, downloads through a
 * shared web client with a per-segment time limit and retries, and, when it finds the queue empty,
 * sets waitForEmptyQueue and stops waiting for segments. IsPaused gates the thread through
 * waitForPauseEnds. reOrderQueue rebuilds the queue under the lock so a chosen index is next.
 * Dispose sets stop, disposes the client and sets all three events so a blocked thread wakes and
 * exits.
 */
using LansaRio.Net;
using TeltaVo.Controller;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace TeltaVo.Plugins.StreamerProvider
{

    /// <summary>
    /// Keeps a queue of segments to download and downloads them
    /// </summary>
    public class SegmentDownloadQueue<T> : IDisposable where T : IStreamSegments
    {
        public const int MAX_TIME_TO_WAIT_FOR_SEGMENT = 1;

        private ConcurrentQueue<T> waitForEntryToDownload = new ConcurrentQueue<T>();

        private object _locker = new object();

        private Thread QueueThread = null;

        /// <summary>
        /// if this queue should stop working
        /// </summary>
        private bool stop = false;

        /// <summary>
        /// for nice debug master outprintings
        /// </summary>
        private string FriendlyName = null;

        #region waithandles/events
        /// <summary>
        /// Set while items may be queued; the thread blocks on it between batches.
        /// </summary>
        private ManualResetEvent waitForSegment = new ManualResetEvent(false);
        /// <summary>
        /// Set only when the thread has found the queue empty, and reset on each pass, so
        /// waitTillQueueEmpty blocks while a download is in progress.
        /// </summary>
        private ManualResetEvent waitForEmptyQueue = new ManualResetEvent(false);
        /// <summary>
        /// Starts set so the thread is not paused before IsPaused is first assigned.
        /// </summary>
        private ManualResetEvent waitForPauseEnds = new ManualResetEvent(true);

        public event Action<Exception> errorOccured;
        public event Action<long> RecevideNewBytes;
        public event Action<T> SegmentDownloaded;
        #endregion

        /// <summary>
        /// When true, downloads run with a time limit of 0, which downloadData turns into its 10000
        /// ms default.
        /// </summary>
        public bool IgnoreTimeout { get; set; }

        private bool _isPaused = false;
        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                _isPaused = value;
                if (_isPaused)
                    waitForPauseEnds.Reset();
                else
                    waitForPauseEnds.Set();
            }
        }
        public int MaxDownloadRetries { get; set; }
        /// <summary>
        /// When true, a failed try sleeps out the rest of its time limit before the next retry.
        /// </summary>
        public bool ForceWaitingAfterDownloadFail { get; set; }

        public string BaseURL { get; set; }

        private EnhancedWebClient webClient;

        private Dictionary<string, string> HttpHeader;

        /// <summary>
        /// starts/stops the queue
        /// </summary>
        public bool Running
        {
            get { return QueueThread != null; }
        }

        /// <summary>
        /// creates all the nececairy stuff, starts download thread
        /// </summary>
        /// <param name="baseURL">the baseurl or identifier used in errorsource</param>
        /// <param name="friendlyName">the name for debug messages</param>
        /// <param name="HttpHeader">the http header that should be used for the http request/s</param>
        public SegmentDownloadQueue(string baseURL, string friendlyName, Dictionary<string, string> httpHeader, int maxDownloadRetries = 3, bool startAutomatically = true)
        {
            this.BaseURL = baseURL;
            this.FriendlyName = friendlyName;
            this.MaxDownloadRetries = maxDownloadRetries;
            // Read from the current global settings at construction; later changes to the settings
            // do not reach this instance.
            this.ForceWaitingAfterDownloadFail = TeltaVo.Model.MainSettings.getCurrent().BufferingSettings.ForceWaitBetweenSegmentDownloadRetries;
            this.HttpHeader = httpHeader;
            webClient = new EnhancedWebClient(5000);
            webClient.addHTTPHeader(this.HttpHeader);
            webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
            if(startAutomatically)
                startThread();
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (RecevideNewBytes != null)
                RecevideNewBytes(e.BytesReceived);
        }

        public void startThread()
        {
            if(QueueThread == null)
            {
                QueueThread = new Thread(downloadThread);
                QueueThread.Name = "SegmentDownloadQueue for: " + FriendlyName;
                QueueThread.Start();
            }
        }

        private void downloadThread()
        {
            while(!stop)
            {
                waitForSegment.WaitOne();
                // Reset before pausing and dequeuing, so waiters on waitTillQueueEmpty keep
                // blocking while this pass runs.
                waitForEmptyQueue.Reset();

                waitForPauseEnds.WaitOne();

                T segment = default(T);

                bool haveSegment = false;
                lock(_locker)
                {
                    haveSegment = waitForEntryToDownload.TryDequeue(out segment);
                }

                if (haveSegment)
                {
                    string url = segment.URL;
                    // Segment duration is in seconds and becomes the download limit in ms, e.g.
                    // 2.5 s gives 2500 ms.
                    int timeout = (int)(segment.Duration*1000);
                    if (IgnoreTimeout)
                        timeout = 0;

                    var data = downloadData(url, BaseURL, timeout);
                    // The thread method returns here on shutdown or when all retries failed; in
                    // that case downloadData has already called Dispose.
                    if (data == null || stop)
                        return;

                    segment.Data = data;

                    if (SegmentDownloaded != null)
                        SegmentDownloaded(segment);
                        
                }
                else
                {
                    // Uses the same lock as AddSegmentForDownload, so a segment enqueued
                    // concurrently either is seen by IsEmpty or its Set comes after this Reset; no
                    // add is missed.
                    lock (_locker)
                    {
                        if (waitForEntryToDownload.IsEmpty)
                        {
                            waitForEmptyQueue.Set();
                            waitForSegment.Reset();
                        }
                    }
                }
            }

            MainController.writeDebug(this, " Finished");
        }

        public void waitTillQueueEmpty()
        {
            waitForEmptyQueue.WaitOne();
        }

        /// <summary>
        /// downloads the queue specified data
        /// </summary>
        /// <param name="segmentURL">the url of the positions segment</param>
        /// <param name="streamIdentifier">the identifier for the segment (its stream url)</param>
        /// <returns></returns>
        private byte[] downloadData(string segmentURL, string streamIdentifier, int maxTime)
        {
            // Each failed try raises retry; after MaxDownloadRetries + 1 failures (4 with the
            // default of 3) errorOccured gets a StreamEndedException and the queue disposes
            // itself, which sets stop and ends this loop with null.
            int retry = 0;

            byte[] data = null;

            while (!stop)
            {
                DateTime startTime = DateTime.Now;
                try
                {
                    if(stop)
                        break;

                    // Zero or negative limits, for example from IgnoreTimeout or a zero duration,
                    // become 10000 ms.
                    if (maxTime <= 0)
                        maxTime = 10000;

                    // A URL starting with '#' is downloaded with the '#' removed and without the
                    // time limit.
                    if (segmentURL.StartsWith("#"))
                        data = webClient.DownloadData(segmentURL.Substring(1));
                    else
                        data = webClient.DownloadDataInTime(segmentURL, maxTime, null);

                    // Dispose on another thread clears the client, so it is checked for null
                    // before headers are re-added.
                    if (webClient == null && stop)
                        return null;
                    webClient.addHTTPHeader(HttpHeader);
                    break;
                }
                catch (Exception ex)
                {
                    if(stop)
                        return null;
                    if (ForceWaitingAfterDownloadFail)
                    {
                        // Example: a limit of 2500 ms and a failure after 400 ms sleeps 2100 ms;
                        // 50 ms or less left means no sleep.
                        int timePast = (int)(DateTime.Now - startTime).TotalMilliseconds;
                        int remainingTime = maxTime - timePast;
                        if(remainingTime > 50)
                            Thread.Sleep(remainingTime);
                    }

                    MainController.writeDebug(this, "Error while downloading segment (try nr: " + retry + ") of '" + FriendlyName + "': " + ex.Message);
                    retry++;
                    if (retry > MaxDownloadRetries)
                    {
                        if(errorOccured != null)
                            errorOccured(new StreamEndedException(streamIdentifier, StreamEndedException.Reason.Disconnected, FriendlyName));
                        this.Dispose();
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// adds a segment to the queue that has unimportant place
        /// </summary>
        /// <param name="segment">the segment to add</param>
        public void AddSegmentForDownload(T segment)
        {
            lock (_locker)
            {

                waitForEntryToDownload.Enqueue(segment);
                waitForSegment.Set();
            }
        }

        /// <summary>
        /// if the specified index position is not nexty to be downloaded, the list will be reordered so that the lement with the specified
        /// index will be the first to be downloaded. This is used for random access to the streaming data
        /// </summary>
        /// <param name="firstIndex">the index to be downloaded next</param>
        public void reOrderQueue(long firstIndex)
        {
            // Example: queued indices 7, 3, 5, 9 with firstIndex 5 are sorted to 3, 5, 7, 9 and
            // rotated to 5, 7, 9, 3. The queue is left as it is when firstIndex is absent. Holding
            // the lock keeps the thread from dequeuing while the queue is drained and refilled.
            lock(_locker)
            {
                var lst = waitForEntryToDownload.ToList();
                
                var newFirst = lst.Find((seg) =>
                    {
                        return seg.index == firstIndex;
                    }); //get the segment to have as next

                if (newFirst == null) return; //segment not in download queue

                lst.Sort(new IStreamSegments_Comparer());//sort the download queue

                var idxOf = lst.IndexOf(newFirst); //the index of the new first segment

                T segment;
                while (waitForEntryToDownload.TryDequeue(out segment));

                List<T> newLst = new List<T>();

                for (var i = idxOf; i < lst.Count; i++)
                {
                    newLst.Add(lst[i]);
                }

                for (var i = 0; i < idxOf; i++)
                {
                    newLst.Add(lst[i]);
                }

                foreach (var sg in newLst)
                {
                    waitForEntryToDownload.Enqueue(sg);
                }
            }
        }

        /// <summary>
        /// disposes the segment queue, will end downloading
        /// </summary>
        public void Dispose()
        {
            // Acts only when the thread was started, so an instance built with startAutomatically
            // false and never started keeps its client. Clearing QueueThread makes Running false,
            // and a second call then does nothing. The thread is not joined and ends on its own
            // once it sees stop.
            if (Running)
            {
                lock (_locker)
                {
                    this.stop = true;

                    if (webClient != null)
                    {
                        try
                        {
                            webClient.CancelAsync();
                            webClient.Dispose();
                        }
                        finally
                        {
                            webClient = null;
                        }
                        MainController.writeDebug(this, "disposed DownloadQueue for: " + FriendlyName);
                    }

                    // All events are set, so the thread cannot stay blocked on any of them, and
                    // waitTillQueueEmpty callers are released too.
                    waitForPauseEnds.Set();
                    waitForSegment.Set();
                    waitForEmptyQueue.Set();

                    if (QueueThread != null && QueueThread.IsAlive)
                    {
                        QueueThread = null;
                    }
                }
            }
        }

        /// <summary>
        /// Orders segments by ascending index for reOrderQueue.
        /// </summary>
        public class IStreamSegments_Comparer : IComparer<T>
        {
            public int Compare(T x, T y)
            {
                return x.index.CompareTo(y.index);
            }
        }
    }
}
