/*
 * Represents one playlist item: a name and URL, the StreamInformation that resolves its stream and
 * qualities, and at most one StreamJob that downloads it. createStreamJob resolves the selected
 * quality and falls back to other available qualities when one fails. It then reuses the current
 * job or builds and starts a new one from one or two stream sources. The job and the stream
 * information are swapped only through their property setters, which move this entry's event
 * subscriptions to the new object. The job's progress, finish, length and trimming events become
 * this entry's StatusChanged, FinishedBuffering, stored length and CurPosition updates.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Exceptions;
using TeltaVo.Controller;
using TeltaVo.Controller.StreamingPipeline;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Model
{
    public class PlaylistEntry : IDisposable
    {
        public enum Status { None, StreamJobChanged };

        /// <summary>
        /// Re-entry guard for the public createStreamJob. It is set while that method runs and
        /// cleared again before it returns or rethrows.
        /// </summary>
        private bool currentlyCreatingStreamJob = false;
        private StreamInformation streamInformation;

        public bool CurrentlyCreatingStreamJob { get; private set; }

        public event EventHandler<Status> StatusChanged;
        public event EventHandler<Int32> CurPositionChanged;
        public event EventHandler<QualityEntry> SelectedQualityChanged;
        public event Action<PlaylistEntry> FinishedBuffering;

        public String FriendlyName { get; private set; }
        public String URL { get; private set; }
        /// <summary>
        /// A fixed-length stream reports its known total. Otherwise the length is the seconds
        /// buffered so far by the main buffer, truncated to whole seconds, or 0 while there is no
        /// job.
        /// </summary>
        public Int32 Length
        {
            get
            {
                if (streamInformation.IsFixedLength)
                {
                    return streamInformation.TotalLength;
                }
                else
                {
                    if (_streamJob != null)
                    {
                        return (Int32)_streamJob.MainStreamBuffer.BufferedTime;
                    }
                    return 0;
                }
            }
        }
        private int curPosition = 0;
        public Int32 CurPosition
        {
            // The change event fires before the new value is stored, so a handler reading
            // CurPosition still sees the old value. Assigning the same value stores it without an
            // event.
            set
            {
                if (value != curPosition)
                {
                    if (this.CurPositionChanged != null)
                    {
                        this.CurPositionChanged(this, value);
                    }
                }
                curPosition = value;
            }
            get
            {
                return curPosition;
            }
        }

        public Boolean IsDownloading
        {
            get
            {
                if (this.streamJob == null)
                {
                    return false;
                }
                return this.streamJob.IsDownloading;
            }
        }

        public Boolean IsUploading
        {
            get
            {
                if (this.streamJob == null)
                {
                    return false;
                }
                return this.streamJob.IsUploading;
            }
        }

        public float BufferedTime
        {
            get
            {
                //we have no job -> we cannot have buffered any time
                if (this.streamJob == null)
                {
                    return 0;
                }

                //we cannot have buffered anything if we dont have anything
                if (this.streamJob.MainStreamBuffer == null)
                {
                    return 0;
                }

                var buffer = this.streamJob.MainStreamBuffer;

                var bufferedTime = buffer.BufferedTime;
                if (bufferedTime > 0) //we know exactly how many seconds we have buffered (filecontainer supports it)
                {
                    return bufferedTime;
                }
                else //lets estimate how many seconds we have buffered
                {
                    //no bytes, 0 seconds
                    if (buffer.BufferedBytesCount == 0)
                    {
                        return 0;
                    }
                    else
                    {
                        //no fixed length -> we cannot guess, we need a length for the stream
                        if (!this.StreamInformation.IsFixedLength)
                        {
                            return 0;
                        }

                        //use the percentage to calculate the buffered seconds
                        //no need to have 100% precise number
                        return (float)(buffer.FinishedPercentagePrecise * this.StreamInformation.TotalLength);
                    }
                }
            }
        }

        public long DownloadedBytes
        {
            get
            {
                if (this.streamJob != null)
                {
                    return this.streamJob.DownloadedBytes;
                }
                return 0;
            }
        }

        private StreamJob _streamJob;
        /// <summary>
        /// Moves this entry's subscriptions from the old job to the new one. Setting the same job
        /// unsubscribes and resubscribes it, so handlers are not doubled. StatusChanged with
        /// StreamJobChanged is raised for every assignment, null included. The old job is not
        /// disposed here; createStreamJob and Dispose do that.
        /// </summary>
        public StreamJob streamJob
        {
            set
            {
                if (_streamJob != null)
                {
                    this.unregisterEventsStreamJob(_streamJob);
                }
                _streamJob = value;
                if (value != null)
                {
                    this.registerEventsStreamJob(value);
                }

                if (this.StatusChanged != null)
                {
                    this.StatusChanged(this, Status.StreamJobChanged);
                }
            }
            get
            {
                return _streamJob;
            }
        }

        /// <summary>
        /// Same hand-over of subscriptions as streamJob, but without raising StatusChanged.
        /// </summary>
        public StreamInformation StreamInformation
        {
            set
            {
                if (this.streamInformation != null)
                {
                    this.unregisterEventsStreamInformation(this.streamInformation);
                }
                this.streamInformation = value;
                if (value != null)
                {
                    this.registerEventsStreamInformation(value);
                }
            }
            get
            {
                return this.streamInformation;
            }
        }

        /// <summary>
        /// True when either the main or the audio buffer of the current job has at least one
        /// consumer. A missing buffer or consumer list counts as none.
        /// </summary>
        public bool HasConsumers
        {
            get
            {
                if (this.streamJob == null)
                {
                    return false;
                }
                if (this.streamJob.MainStreamBuffer != null && this.streamJob.MainStreamBuffer.Consumers != null && this.streamJob.MainStreamBuffer.Consumers.Count > 0)
                {
                    return true;
                }
                if (this.streamJob.AudioStreamBuffer != null && this.streamJob.AudioStreamBuffer.Consumers != null && this.streamJob.AudioStreamBuffer.Consumers.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        private void registerEventsStreamInformation(StreamInformation si)
        {
            si.QualityEntryChanged += this.si_QualityEntryChanged;
        }

        /// <summary>
        /// Re-raises the stream information's quality change with this entry as sender, which
        /// Playlist then turns into its own SelectedQualityChanged.
        /// </summary>
        private void si_QualityEntryChanged(QualityEntry qe)
        {
            if (SelectedQualityChanged != null)
            {
                SelectedQualityChanged(this, qe);
            }
        }

        private void unregisterEventsStreamInformation(StreamInformation si)
        {
            si.QualityEntryChanged -= this.si_QualityEntryChanged;
        }

        private void registerEventsStreamJob(StreamJob sj)
        {
            sj.BufferedStatusChanged += this._streamJob_BufferedStatusChanged;
            sj.JobFinished += this._streamJob_JobFinished;
            sj.StreamLengthReceived += this._streamJob_StreamLengthReceived;
            sj.RemovedBufferedSeconds += Sj_RemovedBufferedSeconds;
        }

        /// <summary>
        /// The job reports seconds it removed from its buffer, and the play position moves back by
        /// that amount, truncated. A position of 120 with 30.7 removed gives 90.
        /// </summary>
        void Sj_RemovedBufferedSeconds(float obj)
        {
            this.CurPosition -= (int)obj;
        }

        private void unregisterEventsStreamJob(StreamJob sj)
        {
            sj.BufferedStatusChanged -= this._streamJob_BufferedStatusChanged;
            sj.JobFinished -= this._streamJob_JobFinished;
            sj.StreamLengthReceived -= this._streamJob_StreamLengthReceived;
            sj.RemovedBufferedSeconds -= Sj_RemovedBufferedSeconds;
        }

        /// <summary>
        /// The length learned by the job is stored on the stream information, where Length and
        /// BufferedTime read it.
        /// </summary>
        void _streamJob_StreamLengthReceived(int seconds)
        {
            this.StreamInformation.TotalLength = seconds;
        }

        void _streamJob_JobFinished()
        {
            if (this.StatusChanged != null)
            {
                this.StatusChanged(this, Status.None);
            }
        }

        /// <summary>
        /// Every progress report raises StatusChanged with None. FinishedBuffering fires only on a
        /// report of exactly 100.
        /// </summary>
        void _streamJob_BufferedStatusChanged(int finishedPercentage)
        {
            if (this.StatusChanged != null)
            {
                this.StatusChanged(this, Status.None);
            }

            if (finishedPercentage == 100 && FinishedBuffering != null)
            {
                FinishedBuffering(this);
            }
        }

        /// <summary>
        /// Without an audio URL, one source is built from the selected quality's additional values.
        /// With one, the quality is split into a video part and an audio part, and each source gets
        /// its part's values. The audio source is named with an "_audio" suffix and created with
        /// the extra true argument. The job still receives the combined quality.
        /// </summary>
        private StreamJob createStreamJob(String friendlyName, String url, String protocol, QualityEntry qe, String audioURL = null)
        {
            if (String.IsNullOrEmpty(audioURL))
            {
                StreamSource ss = Stream_Factory.getStreamSource(friendlyName, url, protocol, qe.AdditionalValues);
                return createStreamJob(ss, qe, null);
            }
            else
            {
                var qualities = QualityEntry.SplitQualities(qe);
                var qeVideo = qualities.Item1;
                var qeAudio = qualities.Item2;
                StreamSource ssVideo = Stream_Factory.getStreamSource(friendlyName, url, protocol, qeVideo.AdditionalValues);
                StreamSource ssAudio = Stream_Factory.getStreamSource(friendlyName + "_audio", audioURL, protocol, qeAudio.AdditionalValues, true);
                return createStreamJob(ssVideo, qe, ssAudio);
            }
        }

        /// <summary>
        /// startJob is called before the job is handed back.
        /// </summary>
        private StreamJob createStreamJob(StreamSource streamSource, QualityEntry qe, StreamSource audioStreamSource = null)
        {
            var sj = new StreamJob(streamSource, qe, audioStreamSource);
            sj.startJob();
            return sj;
        }

        /// <summary>
        /// A call made while another is still creating a job returns at once and changes nothing.
        /// </summary>
        public void createStreamJob()
        {
            if (currentlyCreatingStreamJob)
            {
                return;
            }
            currentlyCreatingStreamJob = true;

            String resolvedURL = null;
            String protocol = null;
            String resolvedAudioURL = null;

            MainController.writeDebug(this, "starting creation StreamJob for url: " + this.URL);

            // Retrying goes on only while all of these hold: the TryNextQualityOnFailure setting
            // is on, no quality has resolved yet, fewer qualities have been tried than are
            // available, and the entry is still in the current playlist.
            var testedQualityEntries = new List<QualityEntry>();
            var count = this.StreamInformation.AvailableQualities.Count;
            bool successfull = false;
            // Each pass first records the selected quality as tested, then reads the resolved URLs
            // and protocol, and reading them can raise QualityNotAvailableException. With
            // qualities q1, q2, q3 where the first two fail, the passes select q1, then q2, then
            // q3, ending successful with tested = [q1, q2, q3].
            do
            {
                try
                {
                    testedQualityEntries.Add(this.StreamInformation.SelectedQuality);

                    resolvedURL = this.StreamInformation.ResolvedURL;
                    protocol = this.StreamInformation.SelectedQuality.Protocol;
                    resolvedAudioURL = this.StreamInformation.ResolvedURL_Audio;
                    successfull = true;
                }
                catch (QualityNotAvailableException exc)
                {
                    // Once as many qualities have been tried as are available, the loop stops
                    // instead of picking another.
                    if (testedQualityEntries.Count >= count)
                    {
                        break;
                    }

                    // The next pass uses the first available quality not yet tested, and the user
                    // is told which one.
                    var qes = new List<QualityEntry>(this.StreamInformation.AvailableQualities);
                    qes.RemoveAll(element => testedQualityEntries.Contains(element));

                    this.StreamInformation.setSelectedQuality(qes.First());
                    MainController.getInstance().informUser(
                        new Message(
                            "Quality not available, trying next '" + this.StreamInformation.SelectedQuality.Format_code + "'",
                            "Error while loading quality: " + exc.Message,
                            Message.MessageType.Error));
                }
                catch (Exception)
                {
                    // Clearing the guard before rethrowing keeps later calls from being turned
                    // away.
                    this.currentlyCreatingStreamJob = false;
                    throw;
                }
            } while (MainSettings.getCurrent().WindowSettings.TryNextQualityOnFailure && !successfull && testedQualityEntries.Count < count && MainController.getInstance().playlistController.CurrentPlaylist.Entries.Contains(this));

            // No quality resolved: the user is told, the guard is cleared and the current job is
            // left untouched.
            if (!successfull)
            {
                MainController.getInstance().informUser(new Message("No quality is available, canceling job", "No quality available for '" + FriendlyName + "' with url: " + URL, Message.MessageType.Error));
                this.currentlyCreatingStreamJob = false;
                return;
            }

            StreamJob sj = null;

            //if qualities are the same
            if (this.streamJob != null
                && !this.streamJob.MainStreamBuffer.Canceled
                && this.StreamInformation.ResolvedURL == this.streamJob.MainStreamBuffer.URL
                && this.StreamInformation.SelectedQuality == this.streamJob.CorrespondingQuality)
            {
                // A job that is not canceled and already streams this URL in this quality is kept,
                // so calling again does not restart its download.
                sj = this.streamJob;
            }
            else //create new
            {
                try
                {
                    // If building or starting the job throws, the user is told and sj stays null,
                    // so the entry ends up with no job.
                    sj = createStreamJob(FriendlyName, resolvedURL, protocol, this.StreamInformation.SelectedQuality, resolvedAudioURL);
                }
                catch (Exception exc)
                {
                    MainController.getInstance().informUser(new Message("Error occured while creating the StreamSource for '" + FriendlyName + "'", "Error occured while creating the StreamSource: " + exc.Message, Message.MessageType.Error));
                    if (sj != null)
                    {
                        sj.Dispose();
                        sj = null;
                    }
                }
            }

            StreamJob oldJob = this.streamJob;
            // The new job is assigned before the old one is disposed. The setter therefore
            // unsubscribes this entry first, and no events from the old job's disposal reach it.
            this.streamJob = sj;
            // A replaced job is disposed only when nothing reads from it any more; one that still
            // feeds a download, a share or a player keeps running for that consumer.
            if (oldJob != null && oldJob != sj
                && (oldJob.MainStreamBuffer == null || oldJob.MainStreamBuffer.Consumers.Count == 0)
                && (oldJob.AudioStreamBuffer == null || oldJob.AudioStreamBuffer.Consumers.Count == 0))
            {
                oldJob.Dispose();
            }
            currentlyCreatingStreamJob = false;

            MainController.writeDebug(this, "finished creation of StreamJob for url: " + this.URL);
        }

        /// <summary>
        /// Position in the main controller's current playlist, or -1 when the entry is not in it.
        /// </summary>
        public Int32 getIndex()
        {
            return MainController.getInstance().playlistController.CurrentPlaylist.IndexOf(this);
        }

        /// <summary>
        /// Snapshot for the simple JSON view. Index and Length are computed at call time, and the
        /// StreamJob key appears only while a job exists.
        /// </summary>
        public JObject getSimpleJSON()
        {
            JObject jObject = new JObject();
            jObject["Index"] = getIndex();
            jObject["CurPosition"] = CurPosition;
            jObject["FriendlyName"] = FriendlyName;
            jObject["IsDownloading"] = IsDownloading;
            jObject["Length"] = Length;
            jObject["URL"] = URL;
            if (streamJob != null)
            {
                jObject["StreamJob"] = streamJob.getSimpleJSON_Object();
            }
            jObject["StreamInformation"] = this.StreamInformation.get_SimpleJSON_Object(true);

            return jObject;
        }

        /// <summary>
        /// The stream information goes through its setter, so its quality event is hooked from the
        /// start.
        /// </summary>
        public PlaylistEntry(String friendlyName, String url, StreamInformation streamingInformation = null)
        {
            this.FriendlyName = friendlyName;
            this.URL = url;
            this.StreamInformation = streamingInformation;
        }

        public void SetFriendlyname(string friendlyName)
        {
            this.FriendlyName = friendlyName;
        }

        /// <summary>
        /// The length and the resolver name below are stored on the stream information, not on the
        /// entry.
        /// </summary>
        public void SetLength(Int32 seconds)
        {
            streamInformation.TotalLength = seconds;
        }

        public void SetResolvername(string resolverName)
        {
            streamInformation.setResolvername(resolverName);
        }

        /// <summary>
        /// The job is detached first, which unsubscribes this entry and raises StatusChanged with
        /// StreamJobChanged, and only then disposed. The stream information and its subscription
        /// stay in place.
        /// </summary>
        public void Dispose()
        {
            if (this.streamJob != null)
            {
                StreamJob sj = this.streamJob;
                this.streamJob = null;
                sj.Dispose();
            }
        }
    }
}
