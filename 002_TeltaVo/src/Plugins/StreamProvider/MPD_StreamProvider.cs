/*
 * Downloads a DASH stream from its MPD manifest and hands each media segment to listeners as it
 * arrives. The constructor reads the manifest, the manifest path and options from an
 * additional-info dictionary. startStreaming then runs a blocking loop: it picks the segments to
 * fetch, queues them on a segment download queue, sleeps, downloads the manifest again and
 * repeats, or for a final manifest waits for the queue to drain once. Finished segments come back
 * through SegmentQueue_SegmentDownloaded, which keeps the first initial segment as HeadInfo and
 * wraps the others as MediaSegment. For live streams, checkForTokenRenewel re-resolves the
 * original URL now and then and switches the manifest URL. stopStreaming, pause/resume and Dispose
 * reach the loop through the stopped flag and two wait handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TeltaVo.Plugins.StreamProvider
{
    /// <summary>
    /// Provides functionallity to retrieve a DASH stream by its mpd file and the containing media segments that are recevied as a stream.
    /// </summary>
    public partial class MPD_StreamProvider : Controller.StreamingPipeline.StreamSource, IDisposable
    {
        #region Constants
        /// <summary>
        /// Keys read from the constructor's additionalInfo dictionary. The incremental count value
        /// is cast with (int) and no guard, so storing anything but a boxed int makes the
        /// constructor throw.
        /// </summary>
        public const string AdditionalSettings_IncrementalSegments_Count = "incrementalSegmentsCount";
        public const string AdditionalSettings_Per_Segment_convert = "perSegmentConvert";
        public const string AdditionalSettings_IncrementalSegments_URLTemplate = "incrementalSegmentURLTemplate";
        public const string AdditionalSettings_MaxDownloadRetries = "MaxDownloadRetries";
        public const string Original_Url = "OriginalUrl";
        public const string Original_Quality_Name = "OriginalQualityName";
        public const string Seconds_Between_Renewels= "Seconds_Between_Renewels";
        #endregion

        /// <summary>
        /// Used by downloadMPDFile for every manifest download; its progress events add to
        /// DownloadedBytes, and Dispose disposes it and sets it to null.
        /// </summary>
        LansaRio.Net.EnhancedWebClient webClient = new LansaRio.Net.EnhancedWebClient();
        /// <summary>
        /// Passed to openStream as timeToBuffer on every pass, since startStreaming never changes
        /// its copy; it caps each later live batch and sets the 5 second wait (10 / 2) when a pass
        /// finds no new segments.
        /// </summary>
        float INITIAL_TIME_TO_BUFFER = 10f; //the inital seconds to download for a livestream
        /// <summary>
        /// On the first pass of a live stream, getNecessarySegments takes the segments covering the
        /// last SecondsToBuffer seconds of the manifest, not INITIAL_TIME_TO_BUFFER.
        /// </summary>
        public float SecondsToBuffer = 6f; //the seconds to download for a livesteam


        /// <summary>
        /// Given to the download queue when startStreaming creates it and read by downloadMPDFile
        /// on each failure, so a change after start only affects manifest retries.
        /// </summary>
        public int MaxDownloadRetries = 3;

        /// <summary>
        /// Set only by stopStreaming; the main loop, the renewal task and downloadMPDFile all check
        /// it to exit early.
        /// </summary>
        bool stopped;
        /// <summary>
        /// Becomes true once a queued batch starts with an initial segment; after that openStream
        /// drops a leading initial segment from each new batch so it is fetched only once.
        /// </summary>
        bool headSegmentReceived;


        #region Properties

        /// <summary>
        /// The url of the stream provided
        /// </summary>
        public string URL
        {
            get; private set;
        }

        /// <summary>
        /// Event invoked when a new media segment has been downloaded completely
        /// </summary>
        public event Action<Controller.StreamingPipeline.MediaSegment> SegmentReceived;

        /// <summary>
        /// Event invoked when the number of received bytes increase
        /// </summary>
        public event Action<long> StreamByteCountReceived;


        /// <summary>
        /// Event invoked when an error on retrieval occures
        /// </summary>
        public event Action<Exception> ErrorOccured;

        /// <summary>
        /// Event invoked only when a static mpd stream is retrieved.<br></br>
        /// It contains the count of segments the stream is made of.
        /// </summary>
        public event Action<long> CompleteSegmentCount_Received;

        /// <summary>
        /// Raised once with the whole seconds (fraction cut off) of the manifest Duration, only for
        /// a static final manifest that has a duration.
        /// </summary>
        public event Action<int> RetrievedCompleteStreamTime;

        /// <summary>
        /// A byte array containing the header of the mediafile, .m4i header for mp4
        /// </summary>
        public byte[] HeadInfo { get; private set; }

        /// <summary>
        /// Returns true if the download is paused or has not been started yet
        /// </summary>
        public bool Paused
        {
            // Before startStreaming creates the queue, or after Dispose clears it, this reports
            // true and the setter does nothing, so pausing before start is ignored.
            get
            {
                if (this.downloadQueue == null)
                    return true;
                return this.downloadQueue.IsPaused;
            }
            private set
            {
                if (this.downloadQueue != null)
                    this.downloadQueue.IsPaused = value;
            }
        }


        /// <summary>
        /// Returns true if the playlist has been finished processing or the provider has finished playback
        /// </summary>
        public bool Finished { get; private set; }

        /// <summary>
        /// Returns the seconds, if any were specified
        /// </summary>
        public List<float> SegmentDurations
        {
            // Null for a live manifest (isLast false); durations are only offered once the
            // manifest is final.
            get
            {
                if (!MpdFile.isLast)
                    return null;
                return MpdFile.getSegmentDurations(this.MPDPath);
            }
        }

        /// <summary>
        /// The size of every segment, or -1 if unset.
        /// </summary>
        public long SegmentSize { get { return -1; } }

        /// <summary>
        /// True if random access with ChangeIndex is supported for this stream
        /// </summary>
        public bool SupportRandomAccess { get; private set; }


        /// <summary>
        /// The friendly name we should use for informing the user
        /// </summary>
        public string FriendlyName { get; private set; }

        /// <summary>
        /// Read from the Original_Url key; the loop attempts token renewal only when this and
        /// qualityEntry are both set.
        /// </summary>
        public string OriginalUrl { get; private set; }

        /// <summary>
        /// How often a refresh of the token on twitch streams should be done
        /// </summary>
        public int SecondsBetweenTokenRenewel { get; private set; }

        /// <summary>
        /// The timespan available in the buffer
        /// </summary>
        public double BufferTimeLength { get; private set; }

        /// <summary>
        /// The number of bytes that have been downloaded
        /// </summary>
        public long DownloadedBytes { get; private set; }


        /// <summary>
        /// True if we are receiving an audio stream, false for video
        /// </summary>
        public bool IsAudio { get; private set; }
        #endregion

        /// <summary>
        /// Makes Dispose run its cleanup once, because stopStreaming and the finally block of
        /// startStreaming can both call it; locker serializes those calls across threads.
        /// </summary>
        bool disposed;
        object locker = new object();


        /// <summary>
        /// Counts every segment handed to the download queue over the provider's lifetime.
        /// </summary>
        int overallSegmentCount;

        /// <summary>
        /// Manifest URL in use; starts as the constructor url and is replaced by a successful token
        /// renewal, so the loop's next manifest download uses the new one.
        /// </summary>
        string currentUrl;
        /// <summary>
        /// Reference time for the renewal interval; set at loop start and at each renewal attempt,
        /// and moved 300 seconds forward after certain failures.
        /// </summary>
        DateTime segmentLoopStarttime;

        /// <summary>
        /// URL and index of the final segment of the previous manifest, taken just before each
        /// refresh; they mark where new segments begin and seed FixIndices when a live manifest has
        /// no indices.
        /// </summary>
        string lastUrl;
        long lastIndex = -1;
        /// <summary>
        /// Index of the last segment queued; getNecessarySegments only takes live segments with a
        /// greater index, and adjustSegmentUrl builds the incremental URL from it.
        /// </summary>
        long lastDownloadedSegmentIndex;

        /// <summary>
        /// Headers from the HTTP_Header key; added to webClient and passed to the download queue
        /// when startStreaming creates it.
        /// </summary>
        public Dictionary<string, string> HTTPHeader;

        /// <summary>
        /// Released by resumeStreaming and stopStreaming; the loop waits on it while paused. Being
        /// an AutoResetEvent, one Set releases one wait, or stays signalled until the next wait if
        /// nobody is waiting.
        /// </summary>
        System.Threading.AutoResetEvent waitForResume = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// The loop waits on this with a timeout between manifest refreshes; only stopStreaming
        /// sets it, which makes the wait return true so the loop ends without sleeping out the
        /// timeout.
        /// </summary>
        System.Threading.AutoResetEvent pauseTillNextDownload = new System.Threading.AutoResetEvent(false);

        Dictionary<string, object> _additionalInfo;
        #region Downloading and processing
        /// <summary>
        /// Creates a new DASH handler which provides the transfered stream.<br></br>
        /// Requires the mpd file and path in the additional infos for initialization
        /// </summary>
        public MPD_StreamProvider(string name, string url, Dictionary<string, object> additionalInfo, bool isAudio = false)
        {
            if (isAudio)
                IsAudio = true;

            // Default renewal interval from settings, replaced below if the additional info
            // carries an int under Seconds_Between_Renewels.
            SecondsBetweenTokenRenewel = Model.MainSettings.getCurrent().BufferingSettings.SecondsBetweenLivestreamRenewals;
            MPDFile.MPD_File_Path mpdPath = null;
            MPDFile mpdFile = null;

            mpdPath = getFilePathFromAdditionalInfos(additionalInfo, isAudio);

            // Manifest precedence: MPD_FILE, overwritten by MPD_FILE_VIDEO, then MPD_FILE_AUDIO
            // when this is audio or nothing was found yet. A video provider given only an audio
            // manifest therefore uses it. A value of the wrong type becomes null through the as
            // cast.
            if (additionalInfo.ContainsKey("MPD_FILE"))
                mpdFile = additionalInfo["MPD_FILE"] as MPDFile;

            if (additionalInfo.ContainsKey("MPD_FILE_VIDEO"))
                mpdFile = additionalInfo["MPD_FILE_VIDEO"] as MPDFile;

            if(isAudio || mpdFile == null)
              if (additionalInfo.ContainsKey("MPD_FILE_AUDIO"))
                mpdFile = additionalInfo["MPD_FILE_AUDIO"] as MPDFile;

            if (additionalInfo.ContainsKey("HTTP_Header"))
            {
                this.HTTPHeader = additionalInfo["HTTP_Header"] as Dictionary<string, string>;
                this.webClient.addHTTPHeader(this.HTTPHeader);
            }

            // Reached when a key is absent or held the wrong type; a plain Exception is thrown and
            // the provider is never usable.
            if(mpdPath == null || mpdFile == null)
                throw new Exception("Missing mpd file or path, can't create MPD_Provider");



            // The quality entry the stream came from; token renewal uses its Protocol to pick the
            // matching quality from the re-resolved playlist.
            if(additionalInfo.ContainsKey("original_quality_entry"))
                this.qualityEntry = additionalInfo["original_quality_entry"] as Model.QualityEntry;

            if (additionalInfo.ContainsKey(AdditionalSettings_IncrementalSegments_Count))
                IncrementalSegmentsIndex_Count = (int)additionalInfo[AdditionalSettings_IncrementalSegments_Count];

            if (additionalInfo.ContainsKey(AdditionalSettings_IncrementalSegments_URLTemplate))
                IncrementalSegmentsIndex_URLTemplate = additionalInfo[AdditionalSettings_IncrementalSegments_URLTemplate] as string;

            if (additionalInfo.ContainsKey(Original_Url))
                OriginalUrl = additionalInfo[Original_Url] as string;

            // A value that is not a boxed int (a long, for example) fails the cast; the error is
            // logged and the settings default stays in force.
            if(additionalInfo.ContainsKey(Seconds_Between_Renewels))
                try
                {
                    SecondsBetweenTokenRenewel = (int)additionalInfo[Seconds_Between_Renewels];
                }catch(InvalidCastException)
                {
                    Controller.MainController.writeDebug(this, "Invalid value set for additional infos Seconds_Between_Renewels");
                }

            this._additionalInfo = additionalInfo;

            // Stored before init; init only copies fields and subscribes to progress, so no
            // network access happens until startStreaming.
            init(name, url, mpdPath, mpdFile);
        }

        private void init(string name, string url, MPDFile.MPD_File_Path mpdPath, MPDFile mpdFile)
        {
            webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
            URL = url;
            currentUrl = url;
            this.FriendlyName = name;
            this.MPDPath = mpdPath;
            this.MpdFile = mpdFile;
            this.Finished = false;

        }

        /// <summary>
        /// Adds the count from each webClient progress event to DownloadedBytes, next to the counts
        /// the download queue reports through DownloadQueue_RecevideNewBytes.
        /// </summary>
        private void WebClient_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            this.DownloadedBytes += e.BytesReceived;
        }

        /// <summary>
        /// Static so the renewal handler can run the same lookup on candidate qualities. Precedence
        /// differs from the manifest lookup: MPD_PATH_VIDEO is overwritten by MPD_PATH, then
        /// MPD_PATH_AUDIO wins when isAudio or nothing was found. Example: keys MPD_PATH and
        /// MPD_PATH_AUDIO with isAudio false return the MPD_PATH value.
        /// </summary>
        static MPDFile.MPD_File_Path getFilePathFromAdditionalInfos(Dictionary<string, object> additionalInfo, bool isAudio = false)
        {
            MPDFile.MPD_File_Path mpdPath = null;
            if (additionalInfo.ContainsKey("MPD_PATH_VIDEO"))
                mpdPath = additionalInfo["MPD_PATH_VIDEO"] as MPDFile.MPD_File_Path;
            if (additionalInfo.ContainsKey("MPD_PATH"))
                mpdPath = additionalInfo["MPD_PATH"] as MPDFile.MPD_File_Path;
            if (isAudio || mpdPath == null)
                if (additionalInfo.ContainsKey("MPD_PATH_AUDIO"))
                    mpdPath = additionalInfo["MPD_PATH_AUDIO"] as MPDFile.MPD_File_Path;

            return mpdPath;
        }



        /// <summary>
        /// Stops the stream completely
        /// </summary>
        public void stopStreaming()
        {
            // Flags are set before the events are signalled, so a loop woken from a pause or a
            // sleep sees stopped and exits. Dispose here can run while the loop is still active;
            // the later Dispose in startStreaming's finally then does nothing.
            this.Finished = true;
            this.stopped = true;
            pauseTillNextDownload.Set();
            waitForResume.Set();
            this.Dispose();
        }

        /// <summary>
        /// Starts the stream and blocks untill the stream is finished
        /// </summary>
        public void startStreaming()
        {
            try
            {
                


                // Never reassigned, so every pass asks for INITIAL_TIME_TO_BUFFER seconds; only
                // bufferFromEnd changes after the first pass.
                float tmpTimeToBuffer = INITIAL_TIME_TO_BUFFER;
                bool bufferFromEnd = true;
                // A new queue is created on every call, with the current URL and headers; Paused
                // reads from it from here on.
                this.downloadQueue = new StreamerProvider.SegmentDownloadQueue<MPDFile.MPDSegment>(this.currentUrl, this.FriendlyName, this.HTTPHeader, MaxDownloadRetries, false);
                this.downloadQueue.RecevideNewBytes += DownloadQueue_RecevideNewBytes;
                this.downloadQueue.SegmentDownloaded += SegmentQueue_SegmentDownloaded;
                this.downloadQueue.errorOccured += downloadQueue_errorOccured;

                // Static manifests describe fixed content, so the queue is told to ignore timeouts
                // for them.
                this.downloadQueue.IgnoreTimeout = MpdFile.MPDType == MPDFile.FileType.staticType;

                this.segmentLoopStarttime = DateTime.Now;

                while (!stopped)
                {
                    // Blocks here after pauseStreaming until resumeStreaming or stopStreaming
                    // signals waitForResume; the stopped check then ends the loop if the wake came
                    // from a stop.
                    if (this.Paused)
                        this.waitForResume.WaitOne();
                    if (this.stopped)
                        break;

                    // Queues the needed segments and returns the seconds to sleep before the next
                    // refresh; -1 for a static manifest.
                    float timeToSleep =   openStream(currentUrl, tmpTimeToBuffer, bufferFromEnd, this.MPDPath, this.MpdFile, this.lastUrl);
                    // Started after the segments are queued on each pass, so the worker sees the
                    // new batch.
                    downloadQueue.startThread();
                    // Example: a last segment of 2.0 seconds gives a 2000 ms wait. A static
                    // manifest's -1 gives -1000, but such a manifest is final and the branch below
                    // exits before the wait.
                    int timeToSleepMs = (int)(timeToSleep* 1000);
                    //start new download after sleeping for some time
                    if (this.MpdFile.isLast)
                    {
                        SupportRandomAccess = true;
                        if(this.MpdFile.MPDType== MPDFile.FileType.staticType && this.MpdFile.Duration.HasValue && RetrievedCompleteStreamTime != null)
                            this.RetrievedCompleteStreamTime((int)this.MpdFile.Duration.Value.TotalSeconds);
                        downloadQueue.waitTillQueueEmpty();
                        Finished = true;
                        break;
                     }
                    else
                    {
                        SupportRandomAccess = false;
                    }

                    // Renewal only starts work here and returns; the resolve and polling finish in
                    // the background and switch currentUrl later.
                    if (!string.IsNullOrWhiteSpace(this.OriginalUrl) && this.qualityEntry != null)
                        this.checkForTokenRenewel(this.OriginalUrl, this.qualityEntry);

                    // Sleeps until the next refresh; a true result means stopStreaming signalled,
                    // so the loop exits without another manifest download.
                    if (this.pauseTillNextDownload.WaitOne(timeToSleepMs))
                        break;

                    // After the first pass, segments are picked forward from lastUrl and
                    // lastDownloadedSegmentIndex, not from the end of the manifest.
                    bufferFromEnd = false; //only load required parts from stream we couldn't load before

                    // Captured from the manifest about to be replaced. Last throws on an empty
                    // segment list, and the outer catch reports that as a stream error.
                    lastUrl = MpdFile.getAllSegments(this.MPDPath).Last().URL;
                    lastIndex = MpdFile.getAllSegments(this.MPDPath).Last().index;

                    //download mpd file

                    string rawMDPFile = downloadMPDFile(currentUrl);
                    try
                    {
                        var newMpdFile = MPDFile.FromString(rawMDPFile, currentUrl);
                        // A live manifest without indices is renumbered to continue from lastIndex
                        // and lastUrl, so index comparisons with lastDownloadedSegmentIndex keep
                        // working across refreshes.
                        if(newMpdFile.LiveWithoutIndices(this.MPDPath))
                            newMpdFile.FixIndices(this.MPDPath, lastIndex, lastUrl);
                        MpdFile = newMpdFile;
                    }
                    catch (Exception ex)
                    {
                        if (this.stopped)
                            break;

                        // A stream-ended error is re-raised with this provider's URL and name and
                        // its original reason; any other error becomes an MPD_Parse_Exception
                        // carrying only the message.
                        if(ex is Exceptions.StreamEndedException)
                          throw new Exceptions.StreamEndedException(this.URL, ((Exceptions.StreamEndedException)ex).EndingReason, this.FriendlyName);
                        throw new MPDFile.MPD_Parse_Exception("Error while parsing MPD file:\n" + ex.Message);
                    }

                }
                // Reached on every loop exit without exception, including after a final manifest
                // has drained.
                Controller.MainController.getInstance().informUser(new Model.Message("MPD Stream '" + FriendlyName + "' closed by user request", "", Model.Message.MessageType.Debug));
            }catch(Exception ex)
            {
                // Any error from the loop raises ErrorOccured, is logged and shown to the user: a
                // stream that ended normally as info, any other ending reason as lost connection,
                // all else as a stream error.
                if (ErrorOccured != null)
                    ErrorOccured(ex);
                Controller.MainController.writeDebug(this, ex.Message);
                if (ex is Exceptions.StreamEndedException)
                {
                    if (((Exceptions.StreamEndedException)ex).EndingReason == Exceptions.StreamEndedException.Reason.Ended)
                        Controller.MainController.getInstance().informUser(new Model.Message("Stream ended", "The MPD stream " + this.FriendlyName + " ended", Model.Message.MessageType.Info));
                    else
                        Controller.MainController.getInstance().informUser(new Model.Message("Lost connection to stream", "The connection to mpd stream " + this.FriendlyName + " was lost", Model.Message.MessageType.Error));
                }
                else
                    Controller.MainController.getInstance().informUser(new Model.Message("Stream error", "Error occured in MPD Stream " + this.FriendlyName + ": " + ex.Message, Model.Message.MessageType.Error));
                Finished = true;
            }
            finally
            {
                // Runs on every exit path, so the web client and queue are released whether the
                // stream finished, stopped or failed.
                this.Dispose();
            }
            
        }

        /// <summary>
        /// Queue errors are only forwarded; they do not stop the loop.
        /// </summary>
        private void downloadQueue_errorOccured(Exception ex)
        {
            if (ErrorOccured != null)
                ErrorOccured(ex);
        }

        /// <summary>
        /// Byte counts from the queue's segment downloads, added to the same total as the manifest
        /// client's progress.
        /// </summary>
        private void DownloadQueue_RecevideNewBytes(long byteCount)
        {
            DownloadedBytes += byteCount;
        }

        /// <summary>
        /// Keeps a second renewal from starting while a resolve or its polling task is still
        /// running; each failure path in the handler and task clears it.
        /// </summary>
        bool isRenewingToken;
        Model.QualityEntry qualityEntry;
        /// <summary>
        /// Called on each loop pass; returns unless the interval is positive, no renewal is running
        /// and more than SecondsBetweenTokenRenewel seconds passed since segmentLoopStarttime.
        /// Example: with 600 and the loop started at t=0, the first attempt happens on the first
        /// pass after t=600.
        /// </summary>
        private void checkForTokenRenewel(string orignalUrl, Model.QualityEntry qe)
        {
            if(this.SecondsBetweenTokenRenewel <= 0)
                return;

            if (isRenewingToken)
                return;

            var now = DateTime.Now;
            if (now <= this.segmentLoopStarttime.AddSeconds(this.SecondsBetweenTokenRenewel))
                return;

            this.isRenewingToken = true;

            // The next window is measured from this attempt, not from loop start.
            this.segmentLoopStarttime = now;

            Controller.MainController.writeDebug(this, "Starting token renewel for DASH " + (this.IsAudio ? "audio" : "") + " stream " + this.FriendlyName);

            



            // Resolves OriginalUrl again to get fresh stream URLs; the answer arrives through the
            // Finished event.
            var com = new Controller.Commands.Resolving.ResolveURL(this.OriginalUrl, null, null, true, true);
            EventHandler<Tuple<Model.Playlist, Exception>> handler = null;
            // The handler unsubscribes itself first so it runs once for this command.
            handler = (object sender, Tuple<Model.Playlist, Exception> result) =>
            {
                com.Finished -= handler;

                if (this.stopped)
                    return;
                if (result.Item2 != null)
                {
                    // Moving the reference time 300 seconds ahead delays the next attempt to
                    // interval plus 300 seconds, e.g. 900 seconds with a 600 second interval.
                    this.segmentLoopStarttime = this.segmentLoopStarttime.AddSeconds(300);
                    this.isRenewingToken = false; //restart again
                    Controller.MainController.writeDebug(this, "Failed token renewel of stream " + this.FriendlyName + " retrying in 5 minutes, reason: " + result.Item2.Message);
                    return;
                }

                // Only the first playlist entry is searched. A quality matches when its Protocol
                // equals the original and its MPD path, found with the same lookup as the
                // constructor, Equals the current MPDPath; the last match wins.
                var entries = result.Item1.Entries.First().StreamInformation.AvailableQualities;
                Model.QualityEntry sq = null;
                foreach(var curr in entries)
                {
                    if (curr.Protocol != qe.Protocol)
                        continue;
                    var currentMPDPath = MPD_StreamProvider.getFilePathFromAdditionalInfos(curr.AdditionalValues, this.IsAudio);
                    if (currentMPDPath != null && currentMPDPath.Equals(this.MPDPath))
                        sq = curr;
                }

                if (sq == null) //if we didn't found the correct mpd path, start anew
                {
                    this.segmentLoopStarttime = this.segmentLoopStarttime.AddSeconds(300);
                    this.isRenewingToken = false; //restart again
                    Controller.MainController.writeDebug(this, "Failed token renewel of DASH " + (this.IsAudio ? "audio" : "") + " stream " + this.FriendlyName + " because the quality " +qe.ToString() +" could not be found, trying again in 5 minutes");
                    return;
                }

                // Polling runs on the thread pool so the event handler returns at once; the new
                // manifest is fetched every 2 seconds for up to 300 seconds until it lists
                // segments for the current path.
                Task.Run(() =>
                {
                    //download until new segments are downloaded
                    Dictionary<string, string> h = null;
                    if (sq.AdditionalValues != null)
                        if (sq.AdditionalValues.ContainsKey("HTTP_Header"))
                            h = sq.AdditionalValues["HTTP_Header"] as Dictionary<string, string>;
                    LansaRio.Net.EnhancedWebClient wc = new LansaRio.Net.EnhancedWebClient();
                    wc.AutomaticZipSupport = true;
                    // Each manifest fetch in the poll gives up after 2000 ms.
                    wc.Timeout = 2000;

                    var startTime = DateTime.Now;
                    long secondsToTimeout = 300;

                    bool success = false;
                    float delayBetweenDownloadAttempsMS = 2000;
                    MPDFile mpdFileToTest = null;

                    try
                    {
                        while (!stopped)
                        {
                            System.Threading.Thread.Sleep((int)delayBetweenDownloadAttempsMS);
                            if (this.stopped)
                                break;

                            // After 300 seconds without a usable manifest the poll stops with
                            // success false; the reference time is not pushed, so the next attempt
                            // comes one interval later.
                            if (DateTime.Now > startTime.AddSeconds(secondsToTimeout))
                            {
                                Controller.MainController.writeDebug(this, "Failed token renewel of DASH " + (this.IsAudio ? "audio" : "") + " stream " + this.FriendlyName + " because no new segments could be found in time, trying again in 5 minutes");
                                break;
                            }

                            // Headers of the new quality are added on each poll iteration before
                            // the fetch.
                            if (h != null)
                                wc.addHTTPHeader(h);
                            // Download exceptions leave the loop and reach the outer catch, which
                            // clears isRenewingToken.
                            string mpdFileData = wc.DownloadString(sq.Stream_url);
                            if (mpdFileData == null)
                            {
                                Controller.MainController.writeDebug(this, "Failed token renewel of DASH " + (this.IsAudio ? "audio" : "") + " stream " + this.FriendlyName + " because the new mpd file failed to download, trying again in 5 minutes");
                                break;
                            }

                            mpdFileToTest = MPDFile.FromString(mpdFileData, sq.Stream_url);

                            try
                            {
                                // A positive count for the current path means the new URL serves
                                // usable segments; if the path lookup throws, the manifest is
                                // treated as a different one and the attempt fails.
                                if (mpdFileToTest.getSegmentCount(this.MPDPath, false) > 0)
                                {
                                    success = true;
                                    break; //the mpd file is new, we can continue the rest
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("The mpd path could not be found, maybe another manifest?");
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        this.isRenewingToken = false; //restart again
                        Controller.MainController.writeDebug(this, "Failed token renewel of DASH " + (this.IsAudio ? "audio" : "") + " stream " + this.FriendlyName + " because of exception, trying again in 5 minutes: " + ex.Message);
                        return;
                    }
                    try
                    {
                        wc.Dispose();
                    }catch(Exception ex)
                    {

                    }

                    if (!success)
                    {
                        this.isRenewingToken = false; //restart again
                        Controller.MainController.writeDebug(this, "Failed token renewel of DASH " + (this.IsAudio ? "audio" : "") + " stream " + this.FriendlyName + ", trying again in 5 minutes");
                        return;
                    }

                    // Renumbers the polled manifest the same way the main loop does, continuing
                    // from the last seen index and URL.
                    var mpdPath = this.MPDPath;
                    if (mpdFileToTest.LiveWithoutIndices(mpdPath))
                        mpdFileToTest.FixIndices(mpdPath, this.lastIndex, this.lastUrl);

                    //success, continue here
                    this.currentUrl = sq.Stream_url;
                    // Headers of the chosen quality replace the current ones; null when that
                    // quality has none.
                    this.HTTPHeader = h;
                    // The loop's next downloadMPDFile uses currentUrl, and the queue's BaseURL
                    // follows it; resetting segmentLoopStarttime starts a fresh renewal interval
                    // from this switch.
                    this.downloadQueue.BaseURL = this.currentUrl;
                    this.segmentLoopStarttime = DateTime.Now;
                    this.isRenewingToken = false;

                    Controller.MainController.writeDebug(this, "Successfull renewed DASH " + (this.IsAudio ? "audio" : "") + " stream token of " + this.FriendlyName);
                });
            };

            com.Finished += handler;

            com.execute();
        }

        /// <summary>
        /// Opens the new media file by downloading it
        /// </summary>
        /// <returns>The time to wait until the next request to this specific file should be done</returns>
        float openStream(string url, float timeToBuffer, bool bufferFromEnd, MPDFile.MPD_File_Path mpdPath, MPDFile lastMPDFile, string lastURL)
        {

            //check if we are at the end
            if (lastMPDFile.MPDType == MPDFile.FileType.staticType)
                if (CompleteSegmentCount_Received != null)
                    CompleteSegmentCount_Received(lastMPDFile.getSegmentCount(mpdPath, false));

            // Final manifests yield all segments; live ones yield a batch from the end on the
            // first pass or the new segments after lastURL later.
            var necessarySegmentRange = getNecessarySegments(lastMPDFile, mpdPath, timeToBuffer, bufferFromEnd, lastURL);
                

            
            //an init segment should always be the first.
            if (!headSegmentReceived)
            {
                // Only the first non-empty batch may keep its leading initial segment; later
                // leading initial segments are removed so the header is not fetched again.
                if (necessarySegmentRange.Count > 0)
                    if (necessarySegmentRange.First().IsInitialSegment)
                    {
                        headSegmentReceived = true;
                    }
            }else
            {
                if (necessarySegmentRange.Count > 0)
                    if (necessarySegmentRange.First().IsInitialSegment)
                        necessarySegmentRange.RemoveAt(0);
            }
            
            //start downloading these as separate movie fragments
            if (necessarySegmentRange.Count>0)
                this.lastDownloadedSegmentIndex = necessarySegmentRange.Last().index;

            // lastDownloadedSegmentIndex was set from this batch's last segment before queueing,
            // so the next pass starts after it.
            foreach (var seg in necessarySegmentRange)
            {
                overallSegmentCount++;
                downloadQueue.AddSegmentForDownload(seg);
            }

            // Static manifests return -1.
            if (lastMPDFile.MPDType == MPDFile.FileType.staticType)
                return -1;

            // No new segments: wait half the buffer time before refreshing, 10 / 2 = 5 seconds
            // with the default.
            if (necessarySegmentRange.Count == 0)
                return timeToBuffer / 2;


            // Otherwise refresh after the duration of the last queued segment, e.g. 2 seconds for
            // 2 second segments.
            return necessarySegmentRange.Last().Duration;
        }
        #endregion

        #region Additional features (incremental downloading)

        #region Incremental segment queueing
        /// <summary>
        /// Set from the incremental-count key; left at 0 when absent.
        /// </summary>
        int IncrementalSegmentsIndex_Count;
        string IncrementalSegmentsIndex_URLTemplate;

        /// <summary>
        /// Placeholders in the incremental URL template: the base manifest URL and a segment index.
        /// </summary>
        private const string URLTemplate_BASEURL = "{{BASEURL}}";
        private const string URLTemplate_SegmentIndex = "{{SEGMENT_INDEX}}";
        /// <summary>
        /// Applied to the manifest URL in downloadMPDFile. Returns it unchanged until a segment
        /// with index above 0 was queued, or when no template exists or the template lacks the base
        /// placeholder. Example: template "{{BASEURL}}?start={{SEGMENT_INDEX}}", url "u", last
        /// index 120, count 5 gives "u?start=115"; a negative result is clamped to 0.
        /// </summary>
        string adjustSegmentUrl(string url)
        {
            if (this.lastDownloadedSegmentIndex <= 0)
                return url;

            if (this.IncrementalSegmentsIndex_URLTemplate == null)
                return url;
            if (this.IncrementalSegmentsIndex_URLTemplate.Contains(URLTemplate_BASEURL))
            {
                url = this.IncrementalSegmentsIndex_URLTemplate.Replace(URLTemplate_BASEURL, url);
                if (url.Contains(URLTemplate_SegmentIndex))
                {
                    var index = this.lastDownloadedSegmentIndex - this.IncrementalSegmentsIndex_Count;
                    if (index < 0)
                        index = 0;
                    url = url.Replace(URLTemplate_SegmentIndex, index+"");
                }
            }
            return url;
        }
        #endregion

        #endregion

        #region Helper Methods
        /// <summary>
        /// Tries up to MaxDownloadRetries + 1 times with no delay between tries: with 3, the fourth
        /// failure throws a Disconnected StreamEndedException. Returns null if stopped before the
        /// first try or during a failure.
        /// </summary>
        private string downloadMPDFile(string url)
        {
            url = adjustSegmentUrl(url);
            int retryCount = 0;

            string result = null;
            while (!stopped)
            {
                try
                {
                    this.webClient.AutomaticZipSupport = true;
                    // Settings are reapplied before every try, each try allowing 2000 ms.
                    this.webClient.Timeout = 2000;
                    result = this.webClient.DownloadString(url);
                }
                catch (Exception ex)
                {
                    if (this.stopped)
                        return null;
                    Controller.MainController.writeDebug(this, "Error while downloading mpd file (try nr: "+retryCount+"): "+ex);
                    retryCount++;
                    if (retryCount > this.MaxDownloadRetries)
                        throw new Exceptions.StreamEndedException(url, Exceptions.StreamEndedException.Reason.Disconnected, this.FriendlyName);
                    else
                        continue; //retry
                }
                break; //success
            }
            return result;
        }

        #region Segment selection
        /// <summary>
        /// Rerturns the segments that are needed for buffering
        /// </summary>
        /// <param name="timeToBuffer"></param>
        /// <returns></returns>
        public List<MPDFile.MPDSegment> getNecessarySegments(MPDFile mpdFile, MPDFile.MPD_File_Path mpdPath, float timeToBuffer, bool bufferFromEnd, string lastUrl)
        {
            // Final manifests return every segment, ignoring lastUrl and
            // lastDownloadedSegmentIndex.
            if (mpdFile.isLast)
                return mpdFile.getAllSegments(mpdPath);

            List<MPDFile.MPDSegment> necessaryParts;

            // First live pass: the segments of the last SecondsToBuffer seconds; timeToBuffer is
            // not used here.
            if (bufferFromEnd)
            {
                necessaryParts = mpdFile.getSegmentsOfLastXSeconds(this.SecondsToBuffer, mpdPath);
            }
            else
            {

                // Walks back from the end collecting segments after lastUrl; Insert(0) keeps
                // manifest order. If lastUrl is not in the manifest, every segment is collected.
                List<MPDFile.MPDSegment> segments = new List<MPDFile.MPDSegment>();
                var segs = mpdFile.getAllSegments(mpdPath);
                for (var i = segs.Count() - 1; i >= 0; i--)
                {
                    var currSeg = segs[i]; ;
                    if (currSeg.URL == lastUrl)
                        break;
                    segments.Insert(0, currSeg);
                }

                necessaryParts = new List<MPDFile.MPDSegment>();
                float timeBuffered = 0;
                foreach (var currSegment in segments)
                {
                    // Takes only segments newer than the last queued index and stops once their
                    // durations reach timeToBuffer. Example: 2 second segments with 10 seconds to
                    // buffer give at most five.
                    if (currSegment.index > lastDownloadedSegmentIndex) //only download new ones
                    {
                        necessaryParts.Add(currSegment);
                        timeBuffered += currSegment.Duration;
                        if (timeBuffered >= timeToBuffer)
                            break;
                    }
                }

            }

            return necessaryParts;
        }
        #endregion


        #endregion

        #region Media Handling
        /// <summary>
        /// The first initial segment becomes HeadInfo and raises no events; every other segment,
        /// including a later initial one, is wrapped with its index, data, duration, IsLast and
        /// RecordingTime and passed to SegmentReceived.
        /// </summary>
        void SegmentQueue_SegmentDownloaded(MPDFile.MPDSegment s)
        {
            var newSeg = (MPDFile.MPDSegment)s;

            if(this.HeadInfo == null && newSeg.IsInitialSegment)
            {
                HeadInfo = s.Data;
            }else
            {
                Controller.StreamingPipeline.MediaSegment seg = new Controller.StreamingPipeline.MediaSegment(s.index, newSeg.Data, newSeg.Duration, newSeg.IsLast, newSeg.RecordingTime);
                // The queue's segment drops its data reference once the MediaSegment holds it.
                newSeg.Data = null;
                
                // StreamByteCountReceived is raised with 0 here, not with the segment's size.
                if(StreamByteCountReceived != null)
                    StreamByteCountReceived(0);
                if (SegmentReceived != null)
                    SegmentReceived(seg);
            }
        }
        #endregion

        /// <summary>
        /// Idempotent under locker: the client is cancelled and disposed, the queue unhooked and
        /// disposed, after which Paused reports true. Repeat calls return inside the lock, so
        /// "Disposed" is logged once.
        /// </summary>
        public void Dispose()
        {
            lock (locker)
            {
                if (this.disposed)
                    return;
                if (webClient != null)
                {
                    try
                    {
                        // The finally disposes and clears the client even if CancelAsync throws;
                        // that exception still leaves Dispose.
                        webClient.CancelAsync();
                    }
                    finally
                    {
                        webClient.Dispose();
                        webClient = null;
                    }
                }
                if (this.downloadQueue != null)
                {
                    // Only the segment handler is removed before the queue is disposed.
                    this.downloadQueue.SegmentDownloaded -= SegmentQueue_SegmentDownloaded;
                    this.downloadQueue.Dispose();
                    this.downloadQueue = null;
                }
                this.disposed = true;
            }
            Controller.MainController.writeDebug(this, "Disposed");
        }

        /// <summary>
        /// Pause the download, the download loop will hold until you call resume (will not work when ChangeIndex is called!)
        /// </summary>
        public void pauseStreaming()
        {
            // Marks the queue paused; the loop blocks at the top of its next pass, not during the
            // current sleep.
            this.Paused = true;
        }

        /// <summary>
        /// Resume the download
        /// </summary>
        public void resumeStreaming()
        {
            // The pause is cleared before the signal so the woken loop sees it unpaused. If the
            // loop was not waiting, the signal stays set and the next pause's first wait passes at
            // once.
            this.Paused = false;
            this.waitForResume.Set();
        }


        /// <summary>
        /// May not be called for a live stream!!!
        /// Changes segment index from which to download. Sets boundaries to 0 and new number of total segments
        /// </summary>
        /// <param name="index"></param>
        public void ChangeIndex(int index)
        {
            // Allowed only for a final manifest, and only after startStreaming created the queue;
            // reordering is left to the queue.
            if (MpdFile.isLast == false)
                throw new ArgumentException("Can not change index in live stream!");

            this.downloadQueue.reOrderQueue(index);
        }
    }
}
