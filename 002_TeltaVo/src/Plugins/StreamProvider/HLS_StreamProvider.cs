/*
 * Plays an HLS stream by polling its m3u8 playlist, queueing new media segments for download,
 * decrypting AES-128 segments and raising each one as a MediaSegment. The constructor downloads
 * and parses the first playlist, and startStreaming then blocks its calling thread in a loop: it
 * enqueues segments, waits a quarter of the shortest segment duration and reloads the playlist,
 * until the playlist ends or stopStreaming or Dispose signals the wait handle. Downloaded segments
 * come back through the queue's SegmentDownloaded callback, where they are decrypted and
 * forwarded. For live streams given an original URL and quality entry, a timer-driven renewal
 * re-resolves the stream on another thread and hands a fresh playlist, URL and headers to the loop
 * through the renewed_* fields. The nested M3U8File turns playlist text into header attributes
 * plus HLSSegment entries, or QualityEntry items for a variant list.
 */
using TeltaVo.Controller;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins;
using TeltaVo.Plugins.StreamerProvider;
using LansaRio;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using LansaRio.Net;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TeltaVo.Plugins.StreamProvider
{
    /// <summary>
    /// One instance serves one stream: the constructor must succeed before startStreaming, which
    /// uses the playlist it loaded, and Dispose ends the instance for good because it closes the
    /// wait handles and the web client.
    /// </summary>
    public class HLS_StreamProvider : StreamSource, IDisposable
    {
        /// <summary>
        /// Keys read from the constructor's additionalInfo; they configure adjustSegmentUrl, which
        /// rewrites the playlist URL on later reloads.
        /// </summary>
        public const string AdditionalSettings_IncrementalSegments_Count = "incrementalSegmentsCount";
        public const string AdditionalSettings_IncrementalSegments_URLTemplate = "incrementalSegmentURLTemplate";

        /// <summary>
        /// The value is converted with ToString and parsed with int.TryParse, and a value that does
        /// not parse leaves MaxDownloadRetries at 0, because TryParse writes 0 to its out argument
        /// on failure.
        /// </summary>
        public const string AdditionalSettings_MaxDownloadRetries = "MaxDownloadRetries";

        /// <summary>
        /// OriginalUrl is the address that checkForTokenRenewel resolves again; renewal only runs
        /// when this key and the "original_quality_entry" key are both supplied.
        /// </summary>
        public const string Original_Url = "OriginalUrl";
        public const string Original_Quality_Name = "OriginalQualityName";

        /// <summary>
        /// Its value must be a boxed int: any other type raises InvalidCastException, which the
        /// constructor logs while keeping the interval from the main settings.
        /// </summary>
        public const string Seconds_Between_Renewels = "Seconds_Between_Renewels";

        /// <summary>
        /// Set by stopStreaming and read by the polling loop, the playlist retry loop, the renewal
        /// handler and the renewal task, so that each of them exits early.
        /// </summary>
        private bool stopped;
        /// <summary>
        /// Created in startStreaming, and null both before that and again after Dispose; Paused
        /// treats the missing queue as paused.
        /// </summary>
        private SegmentDownloadQueue<HLSSegment> downloadQueue;
        private bool disposed = false;
        /// <summary>
        /// Number of segments enqueued so far. While it is 0, leading advertisement segments are
        /// dropped; once it is nonzero, they are kept. It also supplies the renumbered index when
        /// the stream started with ads.
        /// </summary>
        private long overallSegmentCount;
        /// <summary>
        /// Set once the first pass drops an ad segment. From then on, segment indexes are
        /// renumbered from 0, and getNecessarySegments detects new segments by recording time
        /// instead of by index.
        /// </summary>
        private bool startedWithAdvertisment;
        /// <summary>
        /// The playlist URL that is polled; a successful token renewal replaces it, while URL keeps
        /// the constructor's value.
        /// </summary>
        private string currentUrl;

        /// <summary>
        /// Reference time for the renewal interval: it is reset when the loop starts and at each
        /// renewal attempt, and it is moved 300 seconds later when resolving fails or finds no
        /// matching quality.
        /// </summary>
        private DateTime segmentLoopStarttime;

        /// <summary>
        /// Prevents overlapping renewals: checkForTokenRenewel sets it, and the handler's or task's
        /// failure paths or the loop's swap of the playlist clear it again.
        /// </summary>
        bool isRenewingToken = false;
        QualityEntry qualityEntry;

        /// <summary>
        /// Holds the playlist's media sequence start plus its segment count, so it is the number
        /// just past the newest listed segment; for example, a sequence start of 100 with 5
        /// segments gives 105. adjustSegmentUrl reads it on the next reload.
        /// </summary>
        int lastDownloadedSegmentIndex = 0;
        /// <summary>
        /// Recording time of the newest listed segment; getNecessarySegments compares segments
        /// against it after a stream that started with ads.
        /// </summary>
        DateTime? lastDownloadedSegmentTime = null;

        /// <summary>
        /// Shared by the playlist downloads and the key downloads; its progress events add to
        /// DownloadedBytes, and Dispose disposes it and sets it to null.
        /// </summary>
        LansaRio.Net.EnhancedWebClient webClient = new LansaRio.Net.EnhancedWebClient();

        #region IncrementalSegments Settings

        /// <summary>
        /// Number subtracted from lastDownloadedSegmentIndex before it is put into the template;
        /// the result is clamped at 0.
        /// </summary>
        int IncrementalSegmentsIndex_Count = 0;
        string IncrementalSegmentsIndex_URLTemplate = null;

        /// <summary>
        /// Placeholders in the URL template: the base placeholder is replaced by the playlist URL,
        /// and the index placeholder by the computed segment number.
        /// </summary>
        const string URLTemplate_BASEURL = @"{{BASEURL}}";
        const string URLTemplate_SegmentIndex = @"{{SEGMENT_INDEX}}";
        #endregion

        /// <summary>
        /// Raised from the queue's callback once per decrypted segment.
        /// </summary>
        public event Action<MediaSegment> SegmentReceived;

        /// <summary>
        /// Raised with 0 for every segment that is forwarded.
        /// </summary>
        public event Action<long> StreamByteCountReceived;

        /// <summary>
        /// Receives queue errors, decryption failures, any exception that ends startStreaming, and
        /// a StreamEndedException when a live or event playlist reaches its end.
        /// </summary>
        public event Action<Exception> ErrorOccured;

        /// <summary>
        /// Raised once at start, with the segment count, when the playlist is VOD or an event
        /// playlist that is already final.
        /// </summary>
        public event Action<long> CompleteSegmentCount_Received;

        /// <summary>
        /// Raised with the whole-second total of CompleteDuration when a VOD playlist has been
        /// fully enqueued.
        /// </summary>
        public event Action<int> RetrievedCompleteStreamTime;

        /// <summary>
        /// Headers passed to the download queue and the web client; a successful token renewal
        /// replaces them with the headers of the renewed stream.
        /// </summary>
        public Dictionary<string, string> HTTPHeader;

        public string URL { get; private set; }


        /// <summary>
        /// Reports paused whenever no queue exists, and the setter does nothing without a queue, so
        /// calling pauseStreaming before startStreaming has created the queue has no effect.
        /// </summary>
        public bool Paused
        {
            get
            {
                if (downloadQueue == null)
                    return true;
                return downloadQueue.IsPaused;
            }
            private set
            {
                if (downloadQueue != null)
                    downloadQueue.IsPaused = value;
            }
        }

        /// <summary>
        /// Upper limit, in seconds, on the duration of new segments enqueued per poll after the
        /// first pass; the first pass uses SecondsToBuffer instead.
        /// </summary>
        float INITIAL_TIME_TO_BUFFER = 10;
        /// <summary>
        /// Overwritten by the constructor with the main settings value, and then by the optional
        /// additionalInfo key.
        /// </summary>
        public int MaxDownloadRetries = 3;

        /// <summary>
        /// The playlist currently in use; each poll replaces it through setNextM3U8File, or it is
        /// swapped for the renewed playlist.
        /// </summary>
        M3U8File m3u8File;
        /// <summary>
        /// Setting pauseTillNextDownload makes the loop's timed wait return true, so the loop
        /// leaves at once instead of waiting out the interval; Dispose then releases a paused loop
        /// through waitForResume.
        /// </summary>
        public void stopStreaming()
        {
            Finished = true;
            stopped = true;
            pauseTillNextDownload.Set();
            Dispose();
        }

        /// <summary>
        /// Only set when the first playlist is already final; for live streams it stays null.
        /// </summary>
        public List<float> SegmentDurations
        {
            get;
            private set;
        }

        public bool Finished
        {
            get;
            private set;
        }

        public long SegmentSize
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// Becomes true once the loop reaches a final playlist; ChangeIndex refuses to work before
        /// that.
        /// </summary>
        public bool SupportRandomAccess
        {
            get;
            private set;
        }

        public bool CurrentlyAdvertisment
        {
            get;
            private set;
        }

        public string FriendlyName
        {
            get;
            private set;
        }

        public string OriginalUrl { get; private set; }

        /// <summary>
        /// Makes Dispose run its body once, since it is reached from stopStreaming and from
        /// startStreaming's finally block, which can run on different threads.
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// Index of the newest enqueued segment; getNecessarySegments uses it to skip segments
        /// already enqueued when the stream did not start with ads.
        /// </summary>
        private long lastEnqueuedSegmnetindex = -1;

        /// <summary>
        /// Written by the renewal task and read and cleared by the polling loop after its wait;
        /// renewed_url is assigned last, and the loop only checks renewed_url.
        /// </summary>
        M3U8File renewed_m3u8File = null;
        string renewed_url = null;
        Dictionary<string, string> renewed_HTTPHeader = null;







        /// <summary>
        /// Downloads and parses the first playlist synchronously, so a failed download or a bad
        /// playlist throws from here. The headers and the retry limit are applied before that
        /// download, and the remaining additionalInfo keys are read after it. This order does not
        /// change the first URL, because adjustSegmentUrl returns the URL unchanged while
        /// lastDownloadedSegmentIndex is still 0.
        /// </summary>
        public HLS_StreamProvider(string name, string url, Dictionary<string, object> additionalInfo = null)
        {
            if (additionalInfo != null && additionalInfo.ContainsKey("HTTP_Header"))
            {
                // The as cast gives null when the entry is not a string dictionary, and the stream
                // then runs without extra headers.
                HTTPHeader = additionalInfo["HTTP_Header"] as Dictionary<string, string>;
                webClient.addHTTPHeader(HTTPHeader);
            }

            // Default retry limit, which the additionalInfo key below can override.
            MaxDownloadRetries = MainSettings.getCurrent().BufferingSettings.MaxDownloadSegmentRetries;

            if (additionalInfo != null && additionalInfo.ContainsKey(AdditionalSettings_MaxDownloadRetries))
                int.TryParse(additionalInfo[AdditionalSettings_MaxDownloadRetries].ToString(), out MaxDownloadRetries);

            webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
            URL = url;
            currentUrl = url;
            FriendlyName = name;
            Finished = false;
            // Default renewal interval; the Seconds_Between_Renewels key below can replace it.
            SecondsBetweenTokenRenewel = MainSettings.getCurrent().BufferingSettings.SecondsBetweenLivestreamRenewals;
            // let's get the initial m3u8 file.
            setNextM3U8File(url);
            // check if it is the last, if it is not we have a real live stream
            if (m3u8File.isLast)
                // if it is the last. It is a VOD we can set Segment durations.
                SegmentDurations = m3u8File.getSegmentDurations();

            if (additionalInfo != null)
            {
                if (additionalInfo.ContainsKey(AdditionalSettings_IncrementalSegments_Count))
                    IncrementalSegmentsIndex_Count = (int)additionalInfo[AdditionalSettings_IncrementalSegments_Count];
                if (additionalInfo.ContainsKey(AdditionalSettings_IncrementalSegments_URLTemplate))
                    IncrementalSegmentsIndex_URLTemplate = additionalInfo[AdditionalSettings_IncrementalSegments_URLTemplate] as string;
                if (additionalInfo.ContainsKey(Original_Url))
                    OriginalUrl = additionalInfo[Original_Url] as string;
                // The as cast yields null for any other type, and renewal then never runs.
                if (additionalInfo.ContainsKey("original_quality_entry"))
                    qualityEntry = additionalInfo["original_quality_entry"] as QualityEntry;

                if (additionalInfo.ContainsKey(Seconds_Between_Renewels))
                {
                    try
                    {
                        SecondsBetweenTokenRenewel = (int)additionalInfo[Seconds_Between_Renewels];
                    }
                    catch (InvalidCastException)
                    {
                        MainController.writeDebug(this, "Invalid value set for additional infos Seconds_Between_Renewels");
                    }
                }
            }

        }

        /// <summary>
        /// Playlist and key downloads made through the shared client add to the same counter as the
        /// queue's byte events.
        /// </summary>
        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadedBytes += e.BytesReceived;
        }

        /// <summary>
        /// waitForResume blocks the loop while paused and is set by resumeStreaming or Dispose.
        /// pauseTillNextDownload is the timed wait between polls, and a Set from stopStreaming or
        /// Dispose ends it early. Both events are auto-reset, so each Set releases one wait.
        /// </summary>
        AutoResetEvent waitForResume = new AutoResetEvent(false);
        AutoResetEvent pauseTillNextDownload = new AutoResetEvent(false);
        /// <summary>
        /// Blocks the calling thread until the playlist ends, an error occurs or stopStreaming is
        /// called, and always disposes the instance on exit.
        /// </summary>
        public void startStreaming()
        {
            if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "HLS Segment Provider";
            // For example, a VOD playlist with 120 segments reports 120 once here, before any
            // download.
            if (m3u8File.PlayListType == M3U8File.PlaylistType.VOD ||
                (m3u8File.PlayListType == M3U8File.PlaylistType.Event && m3u8File.isLast))
                if (CompleteSegmentCount_Received != null)
                    CompleteSegmentCount_Received((long)m3u8File.SegmentEntries.Count);

            try
            {
                // The first pass enqueues the newest SecondsToBuffer seconds of the live window.
                // Later passes take only segments after lastURL, up to timeToBuffer seconds each.
                float timeToBuffer = INITIAL_TIME_TO_BUFFER;
                bool bufferFromEnd = true;
                // A playlist without segments makes this throw, which lands in the catch below and
                // ends the stream as an error.
                string lastURL = m3u8File.SegmentEntries.Last().URL;
                downloadQueue = new SegmentDownloadQueue<HLSSegment>(currentUrl, FriendlyName, HTTPHeader, MaxDownloadRetries,true);
                downloadQueue.RecevideNewBytes += DownloadQueue_RecevideNewBytes;
                downloadQueue.SegmentDownloaded += SegmentQueue_SegmentDownloaded;
                downloadQueue.errorOccured += downloadQueue_errorOccured;
                downloadQueue.IgnoreTimeout = m3u8File.isLast;
                segmentLoopStarttime = DateTime.Now;
                while (!stopped)
                {
                    // The loop only stops at the top of a pass, so a pause takes effect after the
                    // current wait ends.
                    if (Paused)
                        waitForResume.WaitOne();
                    if (stopped)
                        break;
                    addNewSegmentsToQueue(currentUrl, timeToBuffer, bufferFromEnd, lastURL);
                    // A final playlist has had all of its segments enqueued by
                    // getNecessarySegments, so the loop waits for the queue to drain and ends
                    // without polling again.
                    if (m3u8File.isLast)
                    {
                        SupportRandomAccess = true;
                        if (m3u8File.PlayListType == M3U8File.PlaylistType.VOD)
                        {
                            if (RetrievedCompleteStreamTime != null)
                                RetrievedCompleteStreamTime(m3u8File.CompleteDuration);
                        }
                        downloadQueue.waitTillQueueEmpty(); // will wait till queue is empty too
                        Finished = true;
                        break;
                    }
                    // Renewal is attempted only when both the original URL and the original
                    // quality entry were supplied.
                    if (!string.IsNullOrWhiteSpace(OriginalUrl) && qualityEntry != null)
                        checkForTokenRenewel(OriginalUrl, qualityEntry);
                    // The wait is a quarter of MinimalWaitTime, in milliseconds. For example,
                    // segments of 6 seconds give 1500 ms, and an ad segment, for which
                    // MinimalWaitTime is 1.0, gives 250 ms. A NaN value, which occurs when no
                    // target duration is known, falls back to 2000 ms below.
                    int waitTime = (int)((m3u8File.MinimalWaitTime / 4) * 1000f);
                    if (float.IsNaN(m3u8File.MinimalWaitTime))
                        waitTime = 2000;
                    // wait 1/4 of the target duration before trying to download file again. this way we will be quick enough to get all chunks.
                    if (pauseTillNextDownload.WaitOne(waitTime))
                        break;
                    // A renewed playlist is waiting. It is only taken over if GetNewLastUrl can
                    // find where the old playlist stopped, so that no segment is enqueued twice or
                    // skipped. newLastURLfound is set only when that matching throws.
                    if (renewed_url != null)
                    {
                        bool newLastURLfound = false;
                        try
                        {
                            lastURL = GetNewLastUrl(lastURL);
                        }
                        catch (Exception e)
                        {
                            newLastURLfound = true;
                            MainController.writeDebug(this, "Error while matchting new stream, token renewel failed: " + e.Message);
                        }
                        if (!newLastURLfound)
                        {
                            // The swap also restarts the renewal interval from now.
                            HTTPHeader = renewed_HTTPHeader;
                            m3u8File = renewed_m3u8File;
                            currentUrl = renewed_url;
                            segmentLoopStarttime = DateTime.Now;
                            isRenewingToken = false;
                            MainController.writeDebug(this, "Successfull renewed stream token of " + FriendlyName);
                        }
                        else {
                            // If matching fails, the old stream is kept and reloaded as on a
                            // normal pass, and the next renewal waits for the full interval.
                            isRenewingToken = false;
                            lastURL = m3u8File.SegmentEntries.Last().URL;
                            setNextM3U8File(currentUrl);
                        }
                    
                        // Clearing the pending values makes the next pass poll normally instead of
                        // trying the same swap again.
                        renewed_HTTPHeader = null;
                        renewed_m3u8File = null;
                        renewed_url = null;
                    }
                    else
                    {
                        // The last URL is saved before the playlist is replaced, so that the next
                        // pass enqueues only segments listed after it.
                        lastURL = m3u8File.SegmentEntries.Last().URL;
                        setNextM3U8File(currentUrl);
                    }
                    // Every pass after the first takes only the new segments.
                    bufferFromEnd = false;
                }
                // Reaching here with a live or event playlist that is final means the server ended
                // the stream, which is reported as a StreamEndedException with reason Ended. A
                // non-final playlist means the loop was stopped. VOD playlists take the else
                // branch whether they finished or were stopped.
                if (m3u8File.PlayListType == M3U8File.PlaylistType.Live || // let's check if the stream was live and now suddenly ended
                    m3u8File.PlayListType == M3U8File.PlaylistType.Event)
                {
                    if (m3u8File.isLast)
                    {
                        if (ErrorOccured != null) {
                            ErrorOccured(new StreamEndedException(URL, StreamEndedException.Reason.Ended, FriendlyName));
                        }
                        string playlistType = Enum.GetName(typeof(M3U8File.PlaylistType), m3u8File.PlayListType);
                        Finished = true;
                    }
                    else {
                        MainController.getInstance().informUser(new Message("HLS Stream '" + FriendlyName + "' closed by user request", "", Message.MessageType.Debug));
                    }
                }
                else
                {
                    MainController.getInstance().informUser(new Message("HLS Stream '" + FriendlyName + "' closed by user request", "", Message.MessageType.Debug));
                }
            }
            catch (Exception e)
            {

                if (ErrorOccured != null)
                    ErrorOccured(e);
                MainController.writeDebug(this, e.Message);
                if (e is StreamEndedException)
                {
                    if (((StreamEndedException)e).EndingReason == StreamEndedException.Reason.Ended)
                        MainController.getInstance().informUser(new Message("Stream ended", "The HLS stream " + FriendlyName + " ended", Message.MessageType.Info));
                    else
                        MainController.getInstance().informUser(new Message("Lost connection to stream", "The connection to hls stream " + FriendlyName + " was lost", Message.MessageType.Error));
                }
                else
                    MainController.getInstance().informUser(new Message("Stream error", "Error occured in HLS Stream " + FriendlyName + ": " + e.Message, Message.MessageType.Error));
                Finished = true;
            }
            finally
            {
                // Runs on every exit, including after stopStreaming has already disposed the
                // instance, in which case Dispose returns at once.
                Dispose();
            }
        }

        /// <summary>
        /// Finds the URL in the renewed playlist that matches the old playlist's last segment. It
        /// tries, in order, the same URL compared case-insensitively, then a recording time within
        /// 150 ms, then an equal index, and throws when none of these match, which the loop treats
        /// as a failed renewal.
        /// </summary>
        string GetNewLastUrl(string lastUrl)
        {
            var matchingSegmentFound = false;
            foreach (var newSegment in renewed_m3u8File.SegmentEntries)
            {
                if (newSegment.URL.ToLower() == lastUrl.ToLower())
                {
                    matchingSegmentFound = true;
                    break;
                }
            }
            if (matchingSegmentFound)
                return lastUrl;

            // we could not find the old url, so we need to find it new by comparing which one matched best
            // first just go through and try to match the recording time

            var lastEntryFromLast = m3u8File.SegmentEntries.Last();
            // The recording-time match scans the new list from its end. For example, an old last
            // segment at t=10.000 s matches a new entry at t=10.100 s, since the gap is 100 ms. A
            // new entry without a recording time makes .Value throw, and the caller handles that
            // like a failed match.
            if (lastEntryFromLast.RecordingTime != null)
            {
                var lastEntryFromNew = renewed_m3u8File.SegmentEntries.Last();
                if (lastEntryFromNew.RecordingTime != null)
                {
                    var neededRecordingTime = lastEntryFromLast.RecordingTime;
                    for (int i = renewed_m3u8File.SegmentEntries.Count - 1; i >= 0; i--)
                    {
                        var newEntry = renewed_m3u8File.SegmentEntries[i];
                        var timeDifference = newEntry.RecordingTime - neededRecordingTime;
                        if (Math.Abs(timeDifference.Value.TotalMilliseconds) < 150)
                        {
                            MainController.writeDebug(this, "Matched m3u8 files for " + FriendlyName + " via recording time");
                            return newEntry.URL;
                        }
                    }
                }
            }

            // if the above attempt failed we try to simply find a matching index
            var lastIndex = m3u8File.SegmentEntries.Last().index;
            for (int i = renewed_m3u8File.SegmentEntries.Count - 1; i >= 0; i--)
            {
                var newEntry = renewed_m3u8File.SegmentEntries[i];
                if (newEntry.index == lastIndex)
                    return newEntry.URL;
            }

            throw new Exception("No indicator how to match old and new m3u8 manifest files. Neither recoding time nor index are available or match.");
        }

        void downloadQueue_errorOccured(Exception ex)
        {
            if (ErrorOccured != null)
                ErrorOccured(ex);
        }

        /// <summary>
        /// Sum of the queue's byte events and the shared web client's progress events.
        /// </summary>
        public long DownloadedBytes
        {
            get;
            private set;
        }

        void DownloadQueue_RecevideNewBytes(long byteCount)
        {
            DownloadedBytes += byteCount;
        }

        /// <summary>
        /// A value of 0 or less turns renewal off.
        /// </summary>
        public int SecondsBetweenTokenRenewel { get; private set; }


        /// <summary>
        /// Runs on the loop thread and returns at once unless the interval has passed; for example,
        /// with 3600 seconds, the first attempt comes one hour after the loop started. It starts a
        /// ResolveURL command whose Finished handler picks the matching quality and starts a task
        /// that polls the new stream. Success is handed to the loop through the renewed_* fields,
        /// and every failure clears isRenewingToken.
        /// </summary>
        void checkForTokenRenewel(string orignalUrl, QualityEntry qe)
        {
            if (SecondsBetweenTokenRenewel <= 0)
                return;
            if (isRenewingToken)
                return;
            DateTime now = DateTime.Now;
            if (now <= segmentLoopStarttime.AddSeconds(SecondsBetweenTokenRenewel))
                return;
            isRenewingToken = true;
            // Restarting the interval here spaces attempts out even while an attempt is still
            // running.
            segmentLoopStarttime = now;
            MainController.writeDebug(this, "Starting token renewel for HLS stream " + FriendlyName);
            var com = new Controller.Commands.Resolving.ResolveURL(OriginalUrl);
            // The handler is declared before it is assigned, so that the lambda can unsubscribe
            // itself and run only once.
            EventHandler<Tuple<Playlist, Exception>> handler = null;
            handler = (sender, result) =>
            {
                com.Finished -= handler;
                if (stopped)
                    return;
                if (result.Item2 != null)
                {
                    // Moving the reference 300 seconds later delays the next attempt: with an
                    // interval of 3600 seconds, it comes 3900 seconds after this attempt started.
                    segmentLoopStarttime = segmentLoopStarttime.AddSeconds(5 * 60);
                    isRenewingToken = false;
                    MainController.writeDebug(this, "Failed token renewel of stream " + FriendlyName + " retrying in 5 minutes, reason: " + result.Item2.Message);
                    return;
                }
                // Only the first resolved playlist entry is searched for qualities.
                List<QualityEntry> qualities = result.Item1.Entries.First().StreamInformation.AvailableQualities;
                QualityEntry sameQualityEntry = null;
                // A candidate is rejected if it is audio-only or video-only when the original is
                // not, or if its codec, protocol, resolution or sound rate compares unequal. The
                // loop does not break, so the last matching candidate wins.
                foreach (QualityEntry availableQuality in qualities)
                {
                    if (availableQuality.AudioOnly && !qe.AudioOnly)
                        continue;
                    if (availableQuality.VideoOnly && !qe.VideoOnly)
                        continue;
                    if (availableQuality.VideoCodec != qe.VideoCodec)
                        continue;
                    if (availableQuality.Protocol != qe.Protocol)
                        continue;
                    if (availableQuality.Resolution != qe.Resolution)
                        continue;
                    if (availableQuality.SoundRate != qe.SoundRate)
                        continue;
                    sameQualityEntry = availableQuality;
                }
                if (sameQualityEntry == null)
                {
                    segmentLoopStarttime = segmentLoopStarttime.AddSeconds(5 * 60);
                    isRenewingToken = false;
                    MainController.writeDebug(this, "Failed token renewel of stream " + FriendlyName + " because the quality " + qe.ToString() + " could not be found, trying again in 5 minutes");
                    return;
                }
                // Polling the new stream can take up to 300 seconds, so it runs on a pool thread,
                // leaving the polling loop free to keep the current stream going.
                Task.Run(() =>
                {
                    Dictionary<string, string> httpHeader = null;
                    if (sameQualityEntry.AdditionalValues != null && sameQualityEntry.AdditionalValues.ContainsKey("HTTP_Header"))
                        httpHeader = sameQualityEntry.AdditionalValues["HTTP_Header"] as Dictionary<string, string>;
                    EnhancedWebClient ewc = new EnhancedWebClient();
                    ewc.AutomaticZipSupport = true;
                    ewc.Timeout = 2000;
                    DateTime start = DateTime.Now;
                    // Overall limit, in seconds, for waiting on an ad-free renewed playlist; each
                    // pass first sleeps 2 seconds and then downloads again.
                    long timeOut = 300;
                    bool hasRenewed = false;
                    float waitTimeInMs = 2000;
                    M3U8File retM3U8 = null;
                    try
                    {
                        while (!stopped)
                        {
                            Thread.Sleep((int)waitTimeInMs);
                            if (stopped)
                                break;
                            if (DateTime.Now > start.AddSeconds(timeOut))
                            {
                                MainController.writeDebug(this, "Failed token renewel of stream " + FriendlyName + " because no new segments could be found in time, trying again in 5 minutes");
                                break;
                            }
                            // The headers are applied again before each download of the renewed
                            // playlist.
                            if (httpHeader != null)
                                ewc.addHTTPHeader(httpHeader);
                            retM3U8 = M3U8File.ParseString(ewc.DownloadString(sameQualityEntry.Stream_url), sameQualityEntry.Stream_url);
                            int segmentCount = retM3U8.SegmentEntries.Count;
                            // An empty playlist just leads to another poll.
                            if (segmentCount > 0)
                            {
                                if (segmentCount > 20)
                                    segmentCount = 20;
                                // RemoveAll returns the number of segments it removed, so this
                                // counts the ad segments among the newest 20 at most. For example,
                                // 3 ads in the last 20 keep the task polling, and 0 ads accept the
                                // playlist.
                                int newSegementCountWithoutAd = retM3U8.SegmentEntries.Skip(Math.Max(0, retM3U8.SegmentEntries.Count() - segmentCount)).ToList().RemoveAll(new Predicate<HLSSegment>((s) => { return s.IsAdvertisment != null && s.IsAdvertisment == true; }));
                                if (newSegementCountWithoutAd <= 0)
                                {
                                    // seems we recieved a new m3u8 Playlist with enough changes.
                                    hasRenewed = true;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception except)
                    {
                        // A download or parse error abandons this attempt; since
                        // segmentLoopStarttime is not moved, the next attempt follows the normal
                        // interval counted from this attempt's start.
                        isRenewingToken = false;
                        MainController.writeDebug(this, "Failed token renewel of stream " + FriendlyName + " because of exception, trying again in 5 minutes: " + except.Message);
                        return;
                    }
                    try
                    {
                        // Exceptions from disposing are ignored, so they cannot stop the result
                        // from being handed over.
                        ewc.Dispose();
                    }
                    catch (Exception) { }
                    // Reached on timeout or when the stream was stopped.
                    if (!hasRenewed)
                    {
                        isRenewingToken = false;
                        MainController.writeDebug(this, "Failed token renewel of stream " + FriendlyName + ", trying again in 5 minutes");
                        return;
                    }

                    // we have received a fresh m3u8, so we are applying it
                    renewed_HTTPHeader = httpHeader;
                    renewed_m3u8File = retM3U8;
                    renewed_url = sameQualityEntry.Stream_url;


                    MainController.writeDebug(this, "Getting ready for token exchange " + FriendlyName);
                });
            };
            // The handler is attached before execute, so a command that finishes synchronously
            // still reaches it.
            com.Finished += handler;
            com.execute();
        }


        /// <summary>
        /// searches for new segments and addes them to the queue
        /// </summary>
        /// <param name="url">base url to use</param>
        /// <param name="timeToBuffer">seconds to buffer</param>
        /// <param name="bufferFromEnd">buffer from end or just the part thats missing</param>
        void addNewSegmentsToQueue(string url, float timeToBuffer, bool bufferFromEnd, string lastURL)
        {
            if (!url.StartsWith("http"))
                url = "http://" + url;
            // For VOD playlists FirstSegmentIndex is 0, so the value is just the segment count.
            lastDownloadedSegmentIndex = m3u8File.SegmentEntries.Count + m3u8File.FirstSegmentIndex;
            lastDownloadedSegmentTime = m3u8File.SegmentEntries.Last().RecordingTime;


            List<HLSSegment> neededSegments = getNecessarySegments(timeToBuffer, bufferFromEnd, lastURL);
            // Ad segments are dropped only while nothing has been enqueued yet; once real content
            // has started, ads pass through. The notice is shown only when the advertisement state
            // begins, not on every pass.
            neededSegments.RemoveAll(new Predicate<HLSSegment>((seg) =>
            {
                if (seg.IsAdvertisment != null)
                {
                    if (seg.IsAdvertisment.Value)
                    {
                        if (overallSegmentCount != 0)
                            return false;
                        startedWithAdvertisment = true;
                        if (!CurrentlyAdvertisment)
                        {
                            var message = new Message("Advertisment detected", "Detected advertisment in stream<br><b>&nbsp;" + FriendlyName + "</b><br>Please wait a bit for the stream to start.", Message.MessageType.Info, showTime: 15);
                            MainController.getInstance().informUser(message);
                        }
                        CurrentlyAdvertisment = true;
                        return true;
                    }
                }
                return false;
            }));
            // Any segment left in this batch ends the advertisement state.
            if (neededSegments.Count > 0)
                CurrentlyAdvertisment = false;
            foreach (HLSSegment segment in neededSegments)
            {
                // After leading ads, indexes are renumbered from the count of enqueued segments.
                // For example, if ads at sequence 40 to 44 are dropped, sequence 45 becomes index
                // 0 and 46 becomes 1. MediaSequenceNumber keeps the playlist number for the IV.
                if (startedWithAdvertisment)
                {
                    segment.index = overallSegmentCount;
                }
                overallSegmentCount++;
                lastEnqueuedSegmnetindex = segment.index;
                downloadQueue.AddSegmentForDownload(segment);
            }
        }

        /// <summary>
        /// Replaces m3u8File with the playlist freshly downloaded from url, and leaves the old
        /// playlist in place only when the download stops during shutdown.
        /// </summary>
        void setNextM3U8File(string url)
        {
            string content = downloadM3u8FileContent(url);
            // The download returns null only once stopped is set, so during shutdown the old
            // playlist is kept instead of an error being raised.
            if (content == null)
            {
                if (stopped || disposed)
                    return;
                throw new StreamEndedException(url, StreamEndedException.Reason.Disconnected, FriendlyName);
            }
            try
            {
                m3u8File = M3U8File.ParseString(content, url);
            }
            catch (Exception e)
            {
                // A StreamEndedException from the parser keeps its reason but is raised again with
                // this URL and stream name; any other error becomes a generic parse exception.
                if (e is StreamEndedException)
                    throw new StreamEndedException(url, ((StreamEndedException)e).EndingReason, FriendlyName);
                else
                    throw new Exception("Error while parsing m3u8 file:\n" + e.Message);
            }

            // Only media playlists can be streamed; a variant list holds qualities, not segments.
            if (m3u8File.PlayListType == M3U8File.PlaylistType.Variant)
                throw new Exception("The given m3u8 file was of type variant and not directly an hls stream.");
        }

        /// <summary>
        /// Rewrites the playlist URL through the configured template. For example, with a template
        /// of base placeholder plus "&amp;from=" plus index placeholder, a count of 3 and
        /// lastDownloadedSegmentIndex 105, the base URL gets "&amp;from=102". The URL stays
        /// unchanged before the first pass, without a template, or when the template lacks the base
        /// placeholder.
        /// </summary>
        string adjustSegmentUrl(string url)
        {
            if (lastDownloadedSegmentIndex <= 0)
                return url;

            if (IncrementalSegmentsIndex_URLTemplate == null)
                return url;
            if (IncrementalSegmentsIndex_URLTemplate.Contains(URLTemplate_BASEURL))
            {
                url = IncrementalSegmentsIndex_URLTemplate.Replace(URLTemplate_BASEURL, url);
                if (url.Contains(URLTemplate_SegmentIndex))
                {
                    int indexToUse = lastDownloadedSegmentIndex - IncrementalSegmentsIndex_Count;
                    if (indexToUse < 0)
                        indexToUse = 0;
                    url = url.Replace(URLTemplate_SegmentIndex, indexToUse + "");
                }
            }


            return url;
        }

        /// <summary>
        /// Only the download URL is adjusted; setNextM3U8File parses the result with the unadjusted
        /// URL, so relative segment paths still resolve against the original playlist.
        /// </summary>
        string downloadM3u8FileContent(string url)
        {
            url = adjustSegmentUrl(url);
            // Retries at once, without delay. With MaxDownloadRetries at 3, the fourth failure
            // raises retryCount to 4, which is above 3, and throws a Disconnected
            // StreamEndedException, so at most four attempts are made.
            int retryCount = 0;
            string content = null;
            while (!stopped)
            {
                try
                {
                    webClient.AutomaticZipSupport = true;
                    webClient.Timeout = 2000;
                    content = webClient.DownloadString(url);
                    // The headers are applied after each successful download and take effect on
                    // later requests; the constructor has already added them before the first
                    // request.
                    webClient.addHTTPHeader(HTTPHeader);
                }
                catch (Exception e)
                {
                    if (stopped)
                        return null;
                    MainController.writeDebug(this, "Error while downloading m3u8 file (try nr: " + retryCount + "): " + e.Message);
                    retryCount++;
                    if (retryCount > MaxDownloadRetries)
                        throw new StreamEndedException(url, StreamEndedException.Reason.Disconnected, FriendlyName);
                    continue;
                }
                break;
            }
            return content;
        }

        /// <summary>
        /// gets one segment for each Piece of timeToBuffer
        /// </summary>
        /// <param name="timeToBuffer"></param>
        /// <returns></returns>
        public List<HLSSegment> getNecessarySegments(float timeToBuffer, bool bufferFromEnd, string lastUrl)
        {
            if (m3u8File.isLast)
                return m3u8File.SegmentEntries;

            List<HLSSegment> neededSegments;
            if (bufferFromEnd)
            {
                neededSegments = m3u8File.getSegmentsOfLastXSeconds(SecondsToBuffer);
            }
            else
            {
                List<HLSSegment> availableNewSegments = new List<HLSSegment>();
                // Walks from the newest segment backwards and inserts at the front, so the
                // collected list stays in playlist order.
                for (int i = m3u8File.SegmentEntries.Count - 1; i >= 0; i--)
                {
                    HLSSegment seg = m3u8File.SegmentEntries[i];
                    if (seg.URL == lastUrl)
                        break;
                    // sometimes the end of the advertisement could be missed. we use the recording time to check if we missed anything
                    if (startedWithAdvertisment)
                    {
                        // After leading ads, indexes no longer match the playlist, so segments are
                        // compared by the milliseconds part of the difference between the newest
                        // listed recording time and their own, and the walk stops at 200 or more.
                        if (lastDownloadedSegmentTime != null && seg.RecordingTime != null)
                        {
                            int ms = (lastDownloadedSegmentTime.Value - seg.RecordingTime.Value).Milliseconds;
                            const int tolerance = 200; // in ms, depending how far about are each others.
                            if (ms >= tolerance)
                                break;
                        }
                    }
                    else if (lastEnqueuedSegmnetindex > 0 && seg.index <= lastEnqueuedSegmnetindex)
                        break;
                    availableNewSegments.Insert(0, seg);
                }
                neededSegments = new List<HLSSegment>();
                float timeBuffered = 0;
                foreach (HLSSegment seg in availableNewSegments)
                {
                    neededSegments.Add(seg);
                    timeBuffered += seg.Duration;
                    if (timeBuffered >= timeToBuffer)
                        break;
                }
            }
            return neededSegments;
        }

        /// <summary>
        /// Keys are downloaded once per key URI for the lifetime of this instance and reused for
        /// every segment that names the same URI.
        /// </summary>
        public Dictionary<string, byte[]> AesKeyCache = new Dictionary<string, byte[]>();
        /// <summary>
        /// Decrypts segment.Data in place, and does nothing for segments without an #EXT-X-KEY
        /// attribute; createEntries copies that attribute from the playlist header or the previous
        /// segment.
        /// </summary>
        void decryptSegment(HLSSegment segment, string hostUrl)
        {
            if (segment.AdditionalAttributes == null)
                return;
            string keydata = null;
            if (!segment.AdditionalAttributes.TryGetValue("#EXT-X-KEY", out keydata))
                return;
            // The AesKey parser throws for any method other than AES-128 or for a missing URI, and
            // the caller turns that into a decryption failure.
            HLSSegment.AesKey aesKey = new HLSSegment.AesKey(keydata);
            byte[] AESKey = null;
            if (!AesKeyCache.TryGetValue(aesKey.KeyUri, out AESKey))
            {
                string url = "";
                string keyUri = aesKey.KeyUri;
                // A relative key URI is joined to the playlist's base URL with a slash.
                if (!keyUri.StartsWith("http"))
                    url = hostUrl + "/" + keyUri;
                else
                    url = keyUri;
                webClient.addHTTPHeader(HTTPHeader);
                // Without headers or a "User-Agent" entry the client keeps its own user agent.
                string userAgent;
                if (HTTPHeader != null && HTTPHeader.TryGetValue("User-Agent", out userAgent))
                    webClient.CustomUserAgent = userAgent;
                try
                {
                    AESKey = webClient.DownloadData(url);
                }
                catch (Exception e)
                {
                    throw new Exception("failed to download decryption key " + e.Message);
                }
                webClient.addHTTPHeader(HTTPHeader);
                // An empty response is rejected before caching, so a later segment tries to
                // download the key again.
                if (AESKey.Length == 0)
                    throw new Exception("Could not receive hls key");
                AesKeyCache.Add(aesKey.KeyUri, AESKey);
            }
            byte[] intVec = new byte[16];
            // Without an explicit IV, the HLS default is used: the segment's media sequence number
            // as a 128-bit big-endian value. For example, number 5 gives fifteen zero bytes
            // followed by 0x05. The 8 long bytes are reversed into big-endian order and placed in
            // the last 8 bytes.
            if (aesKey.IV == null)
            {
                byte[] index = BitConverter.GetBytes(segment.MediaSequenceNumber);
                Array.Reverse(index);
                Array.Copy(index, 0, intVec, intVec.Length - index.Length, index.Length);
            }
            else
            {
                // An explicit IV is read as hex after removing its "0x" prefix.
                intVec = Common.hexStringToByteArray(aesKey.IV.Replace("0x", ""));
            }

            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.IV = intVec;
            // KeySize comes from the key length, for example 16 bytes gives 128 bits. It is set
            // before Key, because setting KeySize in .NET discards a key that is already set.
            aes.KeySize = AESKey.Length * 8;
            aes.Key = AESKey;
            aes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = aes.CreateDecryptor();
            // TransformFinalBlock decrypts the whole segment, the last block included, and
            // removes the PKCS7 padding.
            segment.Data = cTransform.TransformFinalBlock(segment.Data, 0, segment.Data.Length);
        }

        /// <summary>
        /// Called by the download queue for each finished segment. A decryption failure is
        /// reported, sets Finished and drops the segment without raising SegmentReceived.
        /// </summary>
        void SegmentQueue_SegmentDownloaded(HLSSegment segment)
        {
            bool profilingEnabled = false;
            try
            {
                decryptSegment(segment, m3u8File.HostURL);
            }
            catch (Exception e)
            {
                Exception ex = new Exception("failed to decrypt segment: " + e.Message);
                if (ErrorOccured != null)
                    ErrorOccured(ex);
                Finished = true;
                return;
            }
            MediaSegment ms = new MediaSegment(segment.index, segment.Data, segment.Duration, profilingEnabled, segment.RecordingTime);
            // Running total of the seconds of media forwarded so far.
            BufferTimeLength += segment.Duration;
            // Clears the segment's own reference once the data has been handed to the
            // MediaSegment.
            segment.Data = null;

            if (StreamByteCountReceived != null)
                StreamByteCountReceived(0);

            if (SegmentReceived != null)
                SegmentReceived(ms);

        }

        /// <summary>
        /// Runs its body only once, under the lock. It sets both events before closing them, so a
        /// loop blocked in either wait wakes up instead of hanging; then it cancels and disposes
        /// the web client and detaches and disposes the queue.
        /// </summary>
        public void Dispose()
        {
            lock (locker)
            {
                if (disposed) return;
                disposed = true;
                pauseTillNextDownload.Set();
                pauseTillNextDownload.Close();
                waitForResume.Set();
                waitForResume.Close();
                if (webClient != null)
                {
                    try
                    {
                        webClient.CancelAsync();
                    }
                    finally
                    {
                        webClient.Dispose();
                        webClient = null;
                    }
                }

                if (downloadQueue != null)
                {
                    downloadQueue.SegmentDownloaded -= SegmentQueue_SegmentDownloaded;
                    downloadQueue.Dispose();
                    downloadQueue = null;
                }
            }
            MainController.writeDebug(this, "Disposed");
        }

        /// <summary>
        /// Only has an effect once startStreaming has created the queue; the loop then blocks at
        /// the top of its next pass.
        /// </summary>
        public void pauseStreaming()
        {
            Paused = true;
        }

        public void resumeStreaming()
        {
            Paused = false;
            // Dispose closes this event, so a resume after disposal skips the Set instead of
            // calling it on a closed handle.
            if (!waitForResume.SafeWaitHandle.IsClosed)
                waitForResume.Set();
        }

        /// <summary>
        /// Random access is only allowed once a final playlist was reached; the queue does the
        /// reordering.
        /// </summary>
        public void ChangeIndex(int index)
        {
            if (!SupportRandomAccess)
                throw new ArgumentException("Can not change index in live stream!");
            downloadQueue.reOrderQueue(index);
        }

        /// <summary>
        /// Thrown by M3U8File accessors that do not apply to the playlist's type, for example
        /// asking a variant list for its segments.
        /// </summary>
        public class HLS_Exception : Exception
        {
            public HLS_Exception(string message) : base(message) { }
        }

        public byte[] HeadInfo
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Seconds of the live window taken on the first pass; getSegmentsOfLastXSeconds includes
        /// the segment that crosses this limit.
        /// </summary>
        public float SecondsToBuffer = 6;
        public double BufferTimeLength { get; private set; }

        /// <summary>
        /// One media segment: playlist tags parsed by HLSSegmentFromLines, completed by
        /// createEntries, with Data filled in by the download queue.
        /// </summary>
        public class HLSSegment : IStreamSegments
        {
            public HLSSegment()
            {
            }
            public HLSSegment(string url, long index, float duration, byte[] data, DateTime? recordingTime = null, Dictionary<string, string> additionAttributes = null, bool? isAdvertisment = null)
            {
                Data = data;
                URL = url;
                Duration = duration;
                RecordingTime = recordingTime;
                AdditionalAttributes = additionAttributes;
                this.index = index;
                this.IsAdvertisment = isAdvertisment;
            }

            public string KeyURI { get; set; }
            /// <summary>
            /// Starts as the playlist's media sequence number plus the entry's position and becomes
            /// the MediaSegment index.
            /// </summary>
            public long index { get; set; }
            // The index the playlist gave; index itself is renumbered after leading ads.
            public long MediaSequenceNumber { get; set; }

            /// <summary>
            /// Usually derived by createEntries, from the segment's program date-time tag or from
            /// the playlist start plus the preceding durations.
            /// </summary>
            public DateTime? RecordingTime { get; set; }

            public byte[] Data { get; set; }

            /// <summary>
            /// Null when the playlist gives no hint; createEntries carries true forward from one
            /// segment to the next.
            /// </summary>
            public bool? IsAdvertisment { get; set; }


            public string URL { get; set; }
            public float Duration { get; set; }

            public Dictionary<string, string> AdditionalAttributes { get; set; }

            public override string ToString()
            {
                StringBuilder str = new StringBuilder();
                str.Append("HLS Segment: ");
                str.Append(index).Append(" ");
                if (KeyURI != null)
                    str.Append("[encrypted] ");
                if (RecordingTime != null)
                    str.Append(RecordingTime);
                else
                    str.Append("unknown recording time");
                if (IsAdvertisment != null && IsAdvertisment.Value)
                    str.Append(" ADVERTISMENT! ");
                if (AdditionalAttributes != null && AdditionalAttributes.Count > 0)
                    str.Append("     additional attributes");
                return str.ToString();
            }

            public class AesKey
            {
                public AesKey(string keyUri, string iv)
                {
                    IV = iv;
                    KeyUri = keyUri;
                }

                /// <summary>
                /// Parses a key tag value. For example, METHOD=AES-128,URI="k.key",IV=0x0A gives
                /// KeyUri k.key and IV 0x0A. The URI is taken between the first and last double
                /// quote of the line; Substring keeps the opening quote, and Replace then removes
                /// it.
                /// </summary>
                public AesKey(string line)
                {
                    string uppress = line.ToUpper();
                    if (!uppress.Contains("METHOD=AES-128"))
                        throw new Exception("Unknwon decryption method: " + line);

                    if (uppress.IndexOf("URI") < 0)
                        throw new Exception("URI to key is missing in HLS Keyline: " + line);

                    int keyURIStart = line.IndexOf("\"");
                    int keyURIEnd = line.LastIndexOf("\"");
                    KeyUri = line.Substring(keyURIStart, keyURIEnd - keyURIStart).Replace("\"", "");

                    // The URI part is removed before searching for "IV=", so that text inside the
                    // URI cannot be taken for the IV.
                    string afterURI = line.Replace("URI=\"" + KeyUri + "\"", "");
                    int iVIndex = afterURI.IndexOf("IV=");
                    if (iVIndex < 0) // seems iv is not specified
                        return;
                    // The IV runs from after "IV=" to the next comma or the end of the line;
                    // without an IV, the field stays null and the default IV is used.
                    string iV = afterURI.Substring(iVIndex + 3);
                    if (iV.Contains(","))
                        iV = iV.Substring(0, iV.IndexOf(","));
                    IV = iV;
                }

                public string KeyUri;
                public string IV;
            }
        }
        /// <summary>
        /// https://tools.ietf.org/html/draft-pantos-http-live-streaming-19
        /// </summary>
        public class M3U8File
        {
            /// <summary>
            /// Media sequence number of the first listed segment, from the header; VOD playlists
            /// keep 0.
            /// </summary>
            private int firstSegmentIndex;
            private List<QualityEntry> availableQualities;
            private DateTime playlistStartDateTime;
            private List<HLSSegment> segmentEntries;

            /// <summary>
            /// ParseString and FromHeaderAndEntries turn a final event playlist, and a final
            /// non-VOD playlist starting at sequence 0, into VOD.
            /// </summary>
            public enum PlaylistType
            {
                VOD,
                Live,
                Event,
                Variant
            };

            /// <summary>
            /// Builds a segment from one entry's lines. Only tag lines with a colon are parsed,
            /// each split at its first colon so that values such as times keep their own colons.
            /// Duration and an optional ad flag come from #EXTINF, ad start and end from the SCTE35
            /// tags, and every other tag's first value is kept in AdditionalAttributes.
            /// </summary>
            public static HLSSegment HLSSegmentFromLines(string[] lines, string url, long index)
            {
                HLSSegment ret = new HLSSegment();
                ret.index = index;
                ret.MediaSequenceNumber = index;
             
                ret.URL = url;
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    if (!line.StartsWith("#"))
                        continue;
                    string[] splitter = line.Split(new char[] { ':' }, 2);
                    string lineIdentifier = splitter[0];
                    if (lineIdentifier == "#EXT-X-DISCONTINUITY")
                        continue;
                    if (splitter.Length < 2)
                        continue;
                    switch (lineIdentifier)
                    {
                        case "EXT-X-PROGRAM-DATE-TIME":
                            DateTime recDate;
                            if (!DateTime.TryParse(splitter[1], out recDate))
                                continue;
                            ret.RecordingTime = recDate;
                            break;
                        case "#EXTINF":
                            string segmentSplit = splitter[1];
                            // The title after the comma marks an ad by its prefix, but only for
                            // segment URLs on one particular host; for example, "4.004,title"
                            // yields the duration text "4.004".
                            int endOfDuration = splitter[1].IndexOf(',');
                            if (endOfDuration > -1)
                            {
                                segmentSplit = splitter[1].Remove(endOfDuration);
                                string[] durationToAD = splitter[1].Split(new char[] { ',' });
                                if (durationToAD.Length > 1 && url.Contains("ttvnw.net"))
                                {
                                    ret.IsAdvertisment = durationToAD[1].StartsWith("Amazon|");
                                }
                            }
                            // Invariant culture makes "4.004" parse the same on any locale; text
                            // that is not a number throws FormatException out of ParseString.
                            float duration = Convert.ToSingle(segmentSplit, CultureInfo.InvariantCulture);
                            // A negative duration is stored as its absolute value, so -2 becomes
                            // 2.
                            ret.Duration = duration >= 0 ? duration : -duration; // we do this because its currently not entirely clear if a negative duration is a problem or not. need to verify
                            break;
                        case "#EXT-X-SCTE35-OUT": // this should be indicating an advertisment block start
                            ret.IsAdvertisment = true;
                            break;
                        case "#EXT-X-SCTE35-IN":
                            ret.IsAdvertisment = false;
                            break;
                        // Tags without their own case land here, including
                        // #EXT-X-PROGRAM-DATE-TIME and #EXT-X-KEY, which createEntries reads
                        // later; a repeated tag keeps its first value.
                        default:
                            if (ret.AdditionalAttributes == null)
                                ret.AdditionalAttributes = new Dictionary<string, string>();
                            if (!ret.AdditionalAttributes.ContainsKey(lineIdentifier))
                                ret.AdditionalAttributes.Add(lineIdentifier, splitter[1]);
                            break;
                    }
                }

                // A bare "#EXT-X-SCTE35-IN" line has no colon and is skipped above, so this
                // whole-line check still marks the end of the ad block.
                if (lines.Contains("#EXT-X-SCTE35-IN"))
                    ret.IsAdvertisment = false;

                return ret;
            }


            public PlaylistType PlayListType { get; private set; }

            /// <summary>
            /// The sequence number of the first URL that appears in a Playlist
            /// file MUST have a "Media Sequence Number" of 0. 
            /// </summary>
            public int FirstSegmentIndex
            {
                // VOD playlists always report 0, whatever the header's media sequence said.
                get
                {
                    if (PlayListType == PlaylistType.Variant)
                        throw new HLS_Exception("The Playlist is of type variant, so it doesn't hold any information about segments.");
                    if (PlayListType == PlaylistType.VOD)
                        return 0;
                    return firstSegmentIndex;
                }
            }
            /// <summary>
            /// Stays NaN until the header supplies #EXT-X-TARGETDURATION.
            /// </summary>
            float targetDuration = float.NaN;
            public float TargetDuration
            {
                get
                {
                    if (PlayListType == PlaylistType.Variant)
                        throw new HLS_Exception("The Playlist is of type variant, so it doesn't hold any targetDuration info.");
                    return targetDuration;
                }
            }

            /// <summary>
            /// The shortest positive segment duration below the target duration; any ad segment
            /// makes it 1.0. For example, a target of 6 with segments of 6, 6 and 4 gives 4. With a
            /// NaN target every comparison is false, so the result stays NaN.
            /// </summary>
            public float MinimalWaitTime
            {
                get
                {
                    if (PlayListType == PlaylistType.Variant)
                        throw new HLS_Exception("The Playlist is of type variant, so it doesn't hold any targetDuration info.");
                    float min = targetDuration;
                    foreach (var segment in segmentEntries)
                    {
                        if (segment.IsAdvertisment != null && segment.IsAdvertisment.Value == true)
                            return 1.0f;
                        if (segment.Duration > 0 && segment.Duration < min)
                            min = segment.Duration;
                    }
                    return min;
                }
            }

            public List<QualityEntry> AvailableQualities
            {
                get
                {
                    if (PlayListType != M3U8File.PlaylistType.Variant)
                        throw new HLS_Exception("The Playlist is not of type variant, so it doesn't hold different quality entries.");
                    return availableQualities;
                }
            }

            public DateTime PlaylistStartDateTime
            {
                get { return playlistStartDateTime; }
                private set { playlistStartDateTime = value; }
            }

            public string HostURL { get; set; }

            /// <summary>
            /// Truncates the summed durations to whole seconds; three segments of 2.5 seconds give
            /// 7.
            /// </summary>
            public int CompleteDuration
            {
                get
                {
                    float duration = 0;
                    foreach (HLSSegment segment in SegmentEntries)
                    {
                        duration += segment.Duration;
                    }
                    return (int)duration;
                }
            }

            /// <summary>
            /// Null when the playlist had no entries, because createEntries creates the list with
            /// its first segment.
            /// </summary>
            public List<HLSSegment> SegmentEntries
            {
                get
                {
                    if (PlayListType == PlaylistType.Variant)
                        throw new HLS_Exception("The Playlist is of type variant, so it doesn't hold any segments.");
                    return segmentEntries;
                }
            }

            /// <summary>
            /// True once #EXT-X-ENDLIST was read; nothing after that tag is parsed.
            /// </summary>
            public bool isLast { get; private set; }

            public Dictionary<string, string> AdditionalAttributes { get; private set; }

            public M3U8File() { }
            /// <summary>
            /// Starts a playlist from an earlier one's attributes, type, start time and target
            /// duration, as PartialParseString does.
            /// </summary>
            public M3U8File(Dictionary<string, string> additionalAttributes, PlaylistType pt, DateTime? playlistStartTime = null, float? targetDuration = null )
            {
                AdditionalAttributes = additionalAttributes;
                PlayListType = pt;
                if (playlistStartTime != null)
                    this.PlaylistStartDateTime = playlistStartTime.Value;
                if (targetDuration != null)
                    this.targetDuration = targetDuration.Value;
            }

            /// <summary>
            /// Splits playlist text into header lines and per-segment entries, then builds the
            /// playlist. hostURL is first reduced to a base URL for relative paths: scheme and
            /// authority plus every path segment except the last, without a trailing slash. For
            /// example, a playlist at /live/a/index.m3u8 gives a base ending in /live/a.
            /// </summary>
            public static M3U8File ParseString(string content, string hostURL)
            {
                // Fallback base when the URL cannot be parsed: everything before the last slash.
                string host = hostURL.Substring(0, hostURL.LastIndexOf('/'));
                Uri uri = null;
                if (Uri.TryCreate(hostURL, UriKind.RelativeOrAbsolute, out uri))
                {
                    host = uri.Scheme + "://" + uri.Authority;
                    if (uri.Segments.Length >= 0)
                        for (int i = 0; i < uri.Segments.Length - 1; i++)
                        {
                            host += uri.Segments[i];
                        }
                    hostURL = host.Substring(0, host.LastIndexOf('/'));
                }


                // Removing carriage returns lets files with CRLF and LF line endings split the
                // same way.
                content = content.Replace("\r", ""); // windows uses \r\n so this makes everything okay
                string[] split = content.Split(new char[] { '\n' });
                const string M3U = "#EXTM3U";
                // The first line must be exactly #EXTM3U.
                if (split.Length < 1 || split[0] != M3U)
                    throw new Exception("Invalid m3u8 file");
                List<string> headerEntries = new List<string>();
                int index = 1;
                string line = split[index];


                // Header lines run until the first tag that starts an entry or ends the list;
                // running out of lines first means the playlist has no entries and is rejected.
                while (!(line.StartsWith("#EXTINF:") || line.StartsWith("#EXT-X-STREAM-INF:") || line.StartsWith("#EXT-X-MEDIA:") || line.StartsWith("#EXT-X-ENDLIST") || line.StartsWith("#EXT-X-DISCONTINUITY")))
                {
                    headerEntries.Add(line);
                    index++;
                    if (split.Length <= index)
                        throw new Exception("Invalid m3u8 file: no stream data.");
                    line = split[index];
                }
                // now we are on the first segment line
                bool isLast = false;
                // Lines are grouped into entries, each closed by its first line that is not a tag,
                // which is normally the URI. For example, "#EXTINF:4," followed by "seg1.ts" forms
                // one entry. A blank line also closes an entry, empty entries are dropped, and
                // tags after the last URI are discarded.
                List<List<string>> allSegmentEntries = new List<List<string>>();
                List<string> singleEntry = new List<string>();
                while (index < split.Length)
                {
                    line = split[index++];
                    if(!string.IsNullOrEmpty(line))
                    singleEntry.Add(line);
                    if (!line.StartsWith("#"))
                    {
                        if (singleEntry.Count > 0)
                        {
                            allSegmentEntries.Add(singleEntry);
                        }
                        singleEntry = new List<string>();
                        continue;
                    }
                    if (line.StartsWith("#EXT-X-ENDLIST"))
                    {
                        isLast = true;
                        break;
                    }
                }
                var ret = FromHeaderAndEntries(headerEntries, allSegmentEntries, hostURL, isLast);
                // An event playlist that has ended can no longer grow, so it is treated as VOD.
                if (ret.PlayListType == PlaylistType.Event && ret.isLast)
                    ret.PlayListType = PlaylistType.VOD;
                return ret;
            }

            public float getOverallDuration()
            {
                float ret = 0;
                foreach (HLSSegment hsls in SegmentEntries)
                    ret += hsls.Duration;

                return ret;
            }

            /// <summary>
            /// Walks back from the newest segment and includes the one that crosses the limit. For
            /// example, 6 seconds over 4-second segments leaves 2, then -2, so two segments, 8
            /// seconds, are returned in playlist order.
            /// </summary>
            public List<HLSSegment> getSegmentsOfLastXSeconds(double seconds)
            {
                List<HLSSegment> ret = new List<HLSSegment>();

                for (int i = segmentEntries.Count - 1; i > -1; i--)
                {
                    HLSSegment current = SegmentEntries[i];
                    seconds -= current.Duration;
                    ret.Add(current);
                    if (seconds < 0)
                        break;
                }
                ret.Reverse();

                return ret;
            }

            public List<float> getSegmentDurations()
            {
                List<float> ret = new List<float>();
                foreach (HLSSegment hsls in segmentEntries)
                    ret.Add(hsls.Duration);
                return ret;
            }

            /// <summary>
            /// Starts as Live and becomes Variant when there are no header values. Recognised tags
            /// set the type, target duration, media sequence and start time and are removed; the
            /// remaining tags, for example #EXT-X-KEY, go to AdditionalAttributes for
            /// createEntries. The playlist type is read before the media sequence, so that VOD can
            /// keep 0.
            /// </summary>
            static void applyHeaderEntries(Dictionary<string, string> entries, ref M3U8File file)
            {
                string temp = null;
                file.PlayListType = PlaylistType.Live;
                if (entries.Keys.Count == 0)
                {
                    file.PlayListType = PlaylistType.Variant;
                    return;
                }
          
                if (entries.TryGetValue("#EXT-X-PLAYLIST-TYPE", out temp))
                {
                    switch (temp)
                    {
                        case "VOD":
                            file.PlayListType = PlaylistType.VOD;
                            break;
                        case "EVENT":
                            file.PlayListType = PlaylistType.Event;
                            break;
                        default:
                            // Any other playlist type value aborts parsing of the whole file.
                            throw new Exception("Invalid Playlist type (#EXT-X-PLAYLIST-TYPE) given: " + temp);
                    }
                    entries.Remove("#EXT-X-PLAYLIST-TYPE");
                }
                if (entries.TryGetValue("#EXT-X-TARGETDURATION", out temp))
                {
                    file.targetDuration = Convert.ToSingle(temp, CultureInfo.InvariantCulture);
                    entries.Remove("#EXT-X-TARGETDURATION");
                }
                if (entries.TryGetValue("#EXT-X-MEDIA-SEQUENCE", out temp))
                {
                    if (file.PlayListType == PlaylistType.VOD)
                        file.firstSegmentIndex = 0;
                    else
                        file.firstSegmentIndex = Convert.ToInt32(temp);
                    entries.Remove("#EXT-X-MEDIA-SEQUENCE");
                }
                DateTime dt;
                if (entries.TryGetValue("#EXT-X-PROGRAM-DATE-TIME", out temp))
                {
                    if (DateTime.TryParse(temp, out dt))
                    {
                        file.PlaylistStartDateTime = dt;
                        entries.Remove("#EXT-X-PROGRAM-DATE-TIME");
                    }
                }
                if (entries.TryGetValue("#ID3-EQUIV-TDTG", out temp))
                {
                    // fix some servers not specifing time zone
                    if (!temp.Contains("+"))
                        temp += "+00:00";
                    if (DateTime.TryParse(temp, out dt))
                    {
                        file.PlaylistStartDateTime = dt;
                        entries.Remove("#ID3-EQUIV-TDTG");
                    }
                }


                // twitch generates a time, that is the elapsed time of a stream, this seems to work even if there is an ad in it.
                // the date time program is sometimes an infered date
                // this would be the prefered variant as we do not really need the start time but rather just the programm date for each segement.
                if (entries.TryGetValue("#EXT-X-TWITCH-ELAPSED-SECS", out temp))
                {
                    double dt2;
                    if (double.TryParse(temp, NumberStyles.Float, CultureInfo.InvariantCulture, out dt2))
                        file.PlaylistStartDateTime =default(DateTime) + TimeSpan.FromSeconds(dt2);
                    entries.Remove("#EXT-X-TWITCH-ELAPSED-SECS");
                }

                if (entries.ContainsKey("#EXT-X-I-FRAMES-ONLY"))
                    entries.Remove("#EXT-X-I-FRAMES-ONLY");
                if (entries.ContainsKey("#EXT-X-VERSION"))
                    entries.Remove("#EXT-X-VERSION");

                if (file.AdditionalAttributes == null)
                    file.AdditionalAttributes = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> left in entries)
                    file.AdditionalAttributes.Add(left.Key, left.Value);
                    
            }



            /// <summary>
            /// Turns grouped entries into quality entries for a variant list, or otherwise into
            /// segments numbered startIndex plus their position. The ad flag, the recording time
            /// and the key tag are carried from each segment to the next, so the list has to be
            /// built in playlist order.
            /// </summary>
            public static void createEntries(List<List<string>> entries, ref M3U8File ret, string hostURL, long startIndex)
            {
                double totalDuration = 0;
                HLSSegment lastHLSSegment = null;
                for (int i = 0; i < entries.Count; i++)
                {
                    var entry = entries[i]; // only prefetch really isn't supposed to be used, it is as it seems when all segments have been prefetched
                    // Skipped entries still advance i, so the indexes of later segments leave a
                    // gap for them.
                    if (entry.First().StartsWith("#EXT-X-TWITCH-PREFETCH"))
                        continue;
                    string url = "";
                    string urlline = entry.Last();
                    // Relative URIs are joined to the base URL with a slash.
                    if (!urlline.StartsWith("http"))
                        url = hostURL + "/" + urlline;
                    else
                        url = urlline;
                    if (ret.PlayListType == PlaylistType.Variant)
                    {

                        if (ret.availableQualities == null)
                            ret.availableQualities = new List<M3U8File.QualityEntry>();
                        ret.availableQualities.Add(new M3U8File.QualityEntry(entry.ToArray(), url));

                    }
                    else
                    {

                        HLSSegment segment = HLSSegmentFromLines(entry.ToArray(), url, startIndex + i);

                        if (ret.segmentEntries == null)
                            ret.segmentEntries = new List<HLSSegment>();
                        if (lastHLSSegment != null)
                        {
                            if (lastHLSSegment.IsAdvertisment != null && lastHLSSegment.IsAdvertisment.Value == true)
                            {
                                // After an ad segment, the next one stays an ad unless it
                                // explicitly says it is not, for example through the SCTE35 end
                                // tag.
                                bool wasBefore = (bool)(segment.IsAdvertisment != null && segment.IsAdvertisment == false);
                                segment.IsAdvertisment = !wasBefore;
                            }


                        }
                        if (segment.RecordingTime == null)
                        {
                            if (segment.AdditionalAttributes != null)
                            {
                                if (segment.AdditionalAttributes.ContainsKey("#EXT-X-PROGRAM-DATE-TIME"))
                                {
                                    // DateTime.Parse throws for a value it cannot read, which
                                    // aborts parsing of the whole playlist.
                                    var recTimeOfSegement = DateTime.Parse(segment.AdditionalAttributes["#EXT-X-PROGRAM-DATE-TIME"]);
                                    segment.RecordingTime = recTimeOfSegement;
                                    if (ret.PlaylistStartDateTime.Year == 1) // did we manage to determine the starttime of the playlist? (1st of january = default value)
                                        ret.PlaylistStartDateTime = recTimeOfSegement.AddSeconds(-totalDuration);
                                    // The running total is resynced to this segment's offset from
                                    // the start. For example, an unknown start, with a first date
                                    // on the second 4-second segment at time T, gives a start of T
                                    // minus 4 and a total of 4, and later segments without dates
                                    // continue from there.
                                    var diff = (segment.RecordingTime - ret.PlaylistStartDateTime).Value.TotalSeconds;
                                    totalDuration = diff;
                                }
                                else
                                {
                                    // Segments without their own date get the start plus the
                                    // durations before them.
                                    segment.RecordingTime = ret.PlaylistStartDateTime.AddSeconds((totalDuration));

                                }
                            }
                            else
                            {
                                segment.RecordingTime = ret.PlaylistStartDateTime.AddSeconds(totalDuration);
                            }
                        }

                        totalDuration += segment.Duration;
                        if (lastHLSSegment == null)
                        {
                            // The first segment takes the header's key tag and each later one the
                            // previous segment's, unless it carries its own, so decryptSegment
                            // finds a key on every encrypted segment.
                            if (ret.AdditionalAttributes != null
                                && ret.AdditionalAttributes.ContainsKey("#EXT-X-KEY")
                                )
                            {
                                if (segment.AdditionalAttributes == null)
                                    segment.AdditionalAttributes = new Dictionary<string, string>();
                                if (!segment.AdditionalAttributes.ContainsKey("#EXT-X-KEY"))
                                    segment.AdditionalAttributes.Add("#EXT-X-KEY", ret.AdditionalAttributes["#EXT-X-KEY"]);
                            }
                        }
                        else
                        {
                            if (lastHLSSegment.AdditionalAttributes != null
                                 && lastHLSSegment.AdditionalAttributes.ContainsKey("#EXT-X-KEY"))
                            {
                                if (segment.AdditionalAttributes == null)
                                    segment.AdditionalAttributes = new Dictionary<string, string>();
                                if (segment.AdditionalAttributes != null && !segment.AdditionalAttributes.ContainsKey("#EXT-X-KEY"))
                                    segment.AdditionalAttributes.Add("#EXT-X-KEY", lastHLSSegment.AdditionalAttributes["#EXT-X-KEY"]);
                            }
                        }
                        ret.segmentEntries.Add(segment);
                        lastHLSSegment = segment;
                    }
                }
            }

            /// <summary>
            /// Header lines become a dictionary keyed by their text before the first colon.
            /// Date-range tags are skipped, tags without a value are dropped, and a repeated tag
            /// throws with all header lines listed. The playlist is then typed, its entries are
            /// built, and it is finally checked to see whether it is VOD.
            /// </summary>
            public static M3U8File FromHeaderAndEntries(List<string> headerLines, List<List<string>> entries, string hostURL, bool lastFile)
            {
                M3U8File ret = new M3U8File();
                ret.HostURL = hostURL;
                ret.isLast = lastFile;
                Dictionary<string, string> headerValues = new Dictionary<string, string>();
                foreach (string s in headerLines)
                {
                    if (!String.IsNullOrWhiteSpace(s))
                    {
                        string[] splitted = s.Split(new char[] { ':' }, 2);
                        if (splitted[0].ToUpper().Contains("EXT-X-DATERANGE"))
                            continue; // there useless and apparently can be so many of one that they crash everything
                        if (headerValues.ContainsKey(splitted[0]))
                        {
                            StringBuilder debugMessage = new StringBuilder();
                            foreach (string ss in headerLines)
                            {
                                debugMessage.AppendLine(ss);
                            }
                            throw new Exception("The headerline '" + splitted[0] + "' has already been added once. List of all header lines: \n" + debugMessage.ToString());
                        }
                        if (splitted.Length > 1)
                            headerValues.Add(splitted[0], splitted[1]);
                    }
                }
                applyHeaderEntries(headerValues, ref ret);
                // Stream entries make a variant list, whatever header tags come before them.
                if (entries.Count > 0 && entries[0].Any(l => l.StartsWith("#EXT-X-STREAM-INF:")))
                    ret.PlayListType = PlaylistType.Variant;
                createEntries(entries, ref ret, hostURL, ret.firstSegmentIndex);
                // A final playlist starting at sequence 0 is treated as VOD. A final live playlist
                // starting at 120 stays Live, so startStreaming reports it as an ended stream.
                if (ret.PlayListType != PlaylistType.VOD && ret.firstSegmentIndex == 0 && ret.isLast)
                    ret.PlayListType = PlaylistType.VOD;
                return ret;
            }

            /// <summary>
            /// when this m3u8 is a live version, we have no firstSegmentTime or something, we will infere it via the new m3u8 file
            /// </summary>
            /// <param name="content"></param>
            /// <param name="hostURL"></param>
            /// <param name="lastFile"></param>
            /// <returns></returns>
            public static M3U8File PartialParseString(string content, string hostURL, M3U8File lastFile)
            {
                // Builds a playlist from only the entries after lastFile's newest URL. The start
                // time becomes the end of that newest segment, and with no new entries the result
                // holds just that newest segment.
                List<List<string>> entries = getOnlyNewEntries(content, lastFile.SegmentEntries.Last().URL);
                M3U8File ret = null;
                DateTime? existingPlaylistStart = null;
                if (lastFile.SegmentEntries.Count > 0)
                {
                    if (lastFile.SegmentEntries.Last().RecordingTime != null)
                        existingPlaylistStart =  lastFile.SegmentEntries.Last().RecordingTime.Value.AddSeconds(lastFile.SegmentEntries.Last().Duration);
                }
                else
                {
                    existingPlaylistStart = lastFile.PlaylistStartDateTime;
                }
                ret = new M3U8File(lastFile.AdditionalAttributes, lastFile.PlayListType, existingPlaylistStart, lastFile.TargetDuration);
                if (entries.Count > 0)
                    createEntries(entries, ref ret, hostURL, lastFile.SegmentEntries.Last().index);
                else
                {
                    var lastsegment = lastFile.SegmentEntries.Last();
                    ret.segmentEntries = new List<HLSSegment>() { lastsegment };
                    if (lastsegment.RecordingTime != null)
                        ret.PlaylistStartDateTime = lastsegment.RecordingTime.Value.AddSeconds(-lastsegment.Duration);
                }
                return ret;
            }
            /// <summary>
            /// lines are : "#EINFO:2.0000000,\nstream.ts?start=17&end=19"
            /// may not contain "#EXT-X-ENDLIST"
            /// </summary>
            /// <param name="content"></param>
            /// <param name="lastURL"></param>
            /// <returns></returns>
            public static List<List<string>> getOnlyNewEntries(string content, string lastURL)
            {
                // Reads the content backwards line by line. Each URI line opens a new entry, whose
                // lines are collected in reverse and turned round when the next URI is reached,
                // and the whole list is reversed at the end. Reaching lastURL stops the scan, and
                // lines shorter than two characters are skipped.
                List<List<string>> ret = new List<List<string>>();
                int positionInString = content.Length - 1;
                bool stop = false;
                while (!stop)
                {
                    if (positionInString <= 0)
                        break;
                    var begin = content.LastIndexOf('\n', positionInString);
                    if (begin <= 0)
                        break;
                    int length = positionInString - begin;
                    positionInString = begin - 1;
                    if (length > 1)
                    {
                        const int toremove = 1;
                        string line = content.Substring(begin + toremove, length);
                        if (!line.StartsWith("#"))
                        {
                            if (ret.Count > 0)
                                ret.Last().Reverse();
                            if (line == lastURL)
                            {
                                stop = true;
                                continue;
                            }
                            ret.Add(new List<string>());
                        }
                        // A tag found after the last URI, such as an end-of-list tag, has no entry
                        // to join, and is reported as an ended stream.
                        if (ret.Count == 0)
                            throw new StreamEndedException("url", StreamEndedException.Reason.Ended);
                        ret.Last().Add(line);

                    }
                }
                if (ret.Count > 0)
                    ret.Reverse();
                return ret;
            }

            /// <summary>
            /// A variant-list entry built by createEntries, one per stream URI. This nested type is
            /// only in scope unqualified inside M3U8File, so the QualityEntry used by the outer
            /// class for token renewal is a different type.
            /// </summary>
            public class QualityEntry
            {
                public string bandwith, url, programID, resolution;
                public int height;
                /// <summary>
                /// Only stores the URL. The stream's attribute line is split but its values are
                /// discarded, and the public fields other than url remain unset.
                /// </summary>
                public QualityEntry(string[] lines, string url)
                {
                    this.url = url;
                    foreach (string line in lines)
                    {
                        if (line.StartsWith("#EXT-X-STREAM-INF:"))
                        {
                            string[] split = line.Split(new char[] { ':' });
                            string[] valuesSplit = split[1].Split(new char[] { ',' });
                        }
                    }
                }
            }
        }
    }
}
