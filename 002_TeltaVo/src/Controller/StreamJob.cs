/*
 * Coordinates the download of one stream, or of a video stream plus a separate audio stream, by
 * wrapping one or two StreamBuffer instances and turning their events into job-level events. The
 * constructor sizes the buffers from the current settings and subscribes to their events, and
 * startJob then starts the downloads and attaches the failure and no-destination handlers.
 * Progress from the buffers is averaged into BufferedStatusChanged, and the job's own handler for
 * it stores the value and pauses whichever buffer runs more than three points ahead. Segment
 * arrival and buffering completion set an AutoResetEvent that waitForSegments blocks on. Dispose
 * sets and closes that event, detaches handlers, stops the downloads and disposes the buffers.
 */
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TeltaVo.Exceptions;
using System.Threading;
using Newtonsoft.Json.Linq;
using TeltaVo;
using TeltaVo.Controller.StreamingPipeline;


namespace TeltaVo.Controller
{
    /// <summary>
    /// Manages the downloading process of streaming data.
    /// Can be used with audio - video - single stream sources
    /// </summary>

    public class StreamJob: IDisposable
    {
        /// <summary>
        /// Lets Dispose run its teardown once; ErrorWhileBuffering calls Dispose, so a later
        /// explicit Dispose returns early.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Raised when buffering completes (with two buffers only once both report 100 percent) and
        /// also by every stopDownloading call, which includes Dispose.
        /// </summary>
        public event Action JobFinished;
        /// <summary>
        /// Raised on a thread-pool task, after the job has already been disposed because a buffer
        /// reported DownloadFailed.
        /// </summary>
        public event Action<Exception> JobFailed;

        /// <summary>
        /// Carries the combined percentage; the job subscribes to it itself to record
        /// BufferedStatus and balance the two downloads.
        /// </summary>
        public event Action<int> BufferedStatusChanged;


        public QualityEntry CorrespondingQuality { get; private set; }

        /// <summary>
        /// true if this jobs stop downloading when it is consumed by no destinations, false it the job download finishes no matter if it has any destinations
        /// </summary>
        public bool CancelDownloadWhenNoDestination { get; set; }
        /// <summary>
        /// True while at least one of the buffers is still downloading.
        /// </summary>
        public bool IsDownloading
        {
            get
            {
                if (AudioStreamBuffer == null)
                {
                    return MainStreamBuffer.IsDownloading;
                }
                else
                {
                    return MainStreamBuffer.IsDownloading || AudioStreamBuffer.IsDownloading;
                }

            }
        }
        public bool IsUploading
        {
            get
            {
                // Only ContactStream_Sender consumers of the main buffer are checked; other
                // destination types and the audio buffer's consumers never make this true.
                List<Plugins.StreamConsumer.ContactStream_Sender> contactStreamSenders = MainStreamBuffer.Consumers.Where((StreamDestination con) => con is Plugins.StreamConsumer.ContactStream_Sender).Cast<Plugins.StreamConsumer.ContactStream_Sender>().ToList();

                foreach (var item in contactStreamSenders)
                {
                    if (item.IsProviding)
                    {
                        return true;
                    }
                }


                return false;
            }
        }
        
        public StreamBuffer MainStreamBuffer { get; private set; }
        public StreamBuffer AudioStreamBuffer { get; private set; }
        

        public int BufferedStatus { get; private set; }


        private int streamLength;
        public int StreamLength {
            get {
                return streamLength;
            }
            // Every assignment raises StreamLengthReceived again, even when the value does not
            // change; the job assigns it only from the main buffer's StreamLengthReceived event.
            private set {
                streamLength = value;
                if (StreamLengthReceived!=null)
                {
                    StreamLengthReceived(streamLength);
                }
            } 
        }

        /// <summary>
        /// Fires with the Length of each segment the main buffer removes.
        /// </summary>
        public event Action<float> RemovedBufferedSeconds;

        public event Action<int> StreamLengthReceived;

        /// <summary>
        /// BufferedStatus is a truncated average when there are two buffers, so this is only true
        /// when both are at 100: 100 and 99 give 99.5, stored as 99.
        /// </summary>
        public bool BufferingComplete
        {
            get
            {
                return this.BufferedStatus == 100;
            }
        }

        public bool UsingSeperateAudioStream
        {
            get
            {
                return AudioStreamBuffer != null;
            }
        }

        public long DownloadedBytes
        {
            get
            {
                long ret;
                ret = MainStreamBuffer.DownloadedBytes;
                if (AudioStreamBuffer != null)
                {
                    ret += AudioStreamBuffer.DownloadedBytes;
                }
                return ret;
            }
        }

        public bool Canceled { get; private set;  }


        /// <summary>
        /// Builds a JSON snapshot of the job's state; CorrespondingQuality must not be null, since
        /// getSimpleJSON is called on it unconditionally, and the segment indices are sorted before
        /// being written.
        /// </summary>
        public JObject getSimpleJSON_Object()
        {
            var ret = new JObject();


            ret["BufferedStatus"] = this.BufferedStatus;
            ret["BufferingComplete"] = this.BufferingComplete;
            ret["Canceled"] = this.Canceled;
            ret["CorrespondingQuality"] = this.CorrespondingQuality.getSimpleJSON();
            ret["IsDownloading"] = this.IsDownloading;
            ret["StreamLength"] = this.StreamLength;
            ret["UsingSeperateAudioStream"] = this.UsingSeperateAudioStream;
            if (this.MainStreamBuffer != null)
            {
                var indices = MainStreamBuffer.IndicesOfBufferedSegments;
                indices.Sort();
                ret["IndicesOfBufferedSegments"] = new JArray(indices.ToArray());
                ret["CompleteSegmentCount"] = MainStreamBuffer.CompleteSegmentCount;
            }





            return ret;
        }

        /// <summary>
        /// Starts unsignalled; set by each arriving segment and by Dispose so waitForSegments
        /// can wake up.
        /// </summary>
        private AutoResetEvent waitForSegment = new AutoResetEvent(initialState: false);

        /// <summary>
        /// Builds the buffers and subscribes to their events but starts nothing; call startJob to
        /// begin downloading.
        /// </summary>
        public StreamJob(StreamSource ss, QualityEntry correspondingQuality, StreamSource additionalAudioSource = null)
        {

            this.CorrespondingQuality = correspondingQuality;

            // Settings are in megabytes and minutes: for example 200 MB becomes 200*1024*1024 =
            // 209715200 bytes, and 10 minutes become 600 seconds.
            long bufferSize = MainSettings.getCurrent().BufferingSettings.MaxMegaBytesPerStream*1024L*1024L;
            int bufferTime = MainSettings.getCurrent().BufferingSettings.MaxMinutesPerStream  * 60;

            this.MainStreamBuffer = new StreamBuffer(ss, bufferSize, bufferTime);
            if (additionalAudioSource != null)
            {
                // The audio buffer gets half the main buffer's byte limit (104857600 bytes in the
                // example above) but the same time limit.
                this.AudioStreamBuffer = new StreamBuffer(additionalAudioSource,bufferSize/2,bufferTime);
            }
            // Must run after both buffers exist, because registerEvents decides from
            // AudioStreamBuffer whether to attach the audio handlers.
            registerEvents();



            this.CancelDownloadWhenNoDestination = true;

        }

        /// <summary>
        /// Shared handler for the BufferingComplete event of both buffers.
        /// </summary>
        private void MainStreamBuffer_BufferingComplete()
        {
            // The last segment arrives without MediaSegmentArrived; it also ends waitForSegments.
            try { waitForSegment.Set(); } catch (ObjectDisposedException) { }

            // With a separate audio stream, JobFinished waits until both buffers are at 100
            // percent, so whichever buffer completes second triggers it.
            if (UsingSeperateAudioStream)
            {
                if (MainStreamBuffer.FinishedPercentage==100&&AudioStreamBuffer.FinishedPercentage==100&&JobFinished!=null)
                {
                    JobFinished();
                }
            }
            else
            {
                if (JobFinished!=null)
                {
                    JobFinished();
                }
                
            }
            
        }

        private void registerEvents()
        {
            // The job listens to its own event so that BufferedStatus and the pause balancing
            // update even when no outside subscriber exists.
            BufferedStatusChanged += new Action<int>(StreamJob_BufferedStatusChanged);
            MainStreamBuffer.DownloadStatusChanged += new Action<int>(VideoStreamBuffer_DownloadStatusChanged);
            MainStreamBuffer.MediaSegmentArrived += new Action<MediaSegment>(MainStreamBuffer_MediaSegmentArrived);
            MainStreamBuffer.BufferingComplete += new Action(MainStreamBuffer_BufferingComplete);
            MainStreamBuffer.StreamLengthReceived += MainStreamBuffer_StreamLengthReceived;
            MainStreamBuffer.MediaSegmentRemoved += MainStreamBuffer_MediaSegmentRemoved;

            if (UsingSeperateAudioStream)
            {
                AudioStreamBuffer.DownloadStatusChanged += new Action<int>(AudioStreamBuffer_DownloadStatusChanged);
                AudioStreamBuffer.BufferingComplete += MainStreamBuffer_BufferingComplete;

            }
        }
        /// <summary>
        /// Detaches the handlers from the job's own event and the buffers; Dispose calls it before
        /// stopDownloading.
        /// </summary>
        private void unregisterEvents()
        {
            BufferedStatusChanged -= StreamJob_BufferedStatusChanged;
            MainStreamBuffer.DownloadStatusChanged -= VideoStreamBuffer_DownloadStatusChanged;
            MainStreamBuffer.MediaSegmentArrived -= MainStreamBuffer_MediaSegmentArrived;
            MainStreamBuffer.BufferingComplete -= MainStreamBuffer_BufferingComplete;
            MainStreamBuffer.StreamLengthReceived -= MainStreamBuffer_StreamLengthReceived;
            MainStreamBuffer.MediaSegmentRemoved -= MainStreamBuffer_MediaSegmentRemoved;

            if (UsingSeperateAudioStream)
            {
                AudioStreamBuffer.DownloadStatusChanged -= AudioStreamBuffer_DownloadStatusChanged;
            }
        }

        /// <summary>
        /// Because the event is auto-reset, each Set releases one waiting thread, and several Sets
        /// before anyone waits collapse into one wake-up.
        /// </summary>
        private void MainStreamBuffer_MediaSegmentArrived(MediaSegment ms)
        {
            try
            {
                this.waitForSegment.Set();
            }
            catch (ObjectDisposedException)
            {
                // The job was disposed while the segment arrived; nobody waits any more.
            }
        }

        private void MainStreamBuffer_MediaSegmentRemoved(MediaSegment seg)
        {
            if (RemovedBufferedSeconds!=null)
            {
                RemovedBufferedSeconds(seg.Length);
            }
        }

        private void MainStreamBuffer_StreamLengthReceived(int seconds)
        {
            this.StreamLength = seconds;
        }

        private void StreamJob_BufferedStatusChanged(int percentage)
        {
            this.BufferedStatus = percentage;

            // Both buffers are paused or resumed by comparing their progress: with audio at 50 and
            // video at 46, 50 - 3 = 47 > 46 pauses audio, and once video reaches 47 the check
            // fails and a paused audio source is resumed; the same rule runs the other way for the
            // main buffer.
            if (UsingSeperateAudioStream && MainSettings.getCurrent().BufferingSettings.IgnoreForFixedLengthStreams)
            {
                if (AudioStreamBuffer.FinishedPercentage - 3 > MainStreamBuffer.FinishedPercentage)
                {
                    AudioStreamBuffer.streamSource.pauseStreaming();
                }
                else if (AudioStreamBuffer.streamSource.Paused)
                {
                    AudioStreamBuffer.streamSource.resumeStreaming();
                }


                if (MainStreamBuffer.FinishedPercentage - 3 > AudioStreamBuffer.FinishedPercentage)
                {
                    MainStreamBuffer.streamSource.pauseStreaming();
                }
                else
                {
                    if (MainStreamBuffer.streamSource.Paused)
                    {
                        MainStreamBuffer.streamSource.resumeStreaming();
                    }
                }
            }
        }

        private void VideoStreamBuffer_DownloadStatusChanged(int percentage)
        {
            if (UsingSeperateAudioStream)
            {
                // Reports the truncated average with the audio progress: 80 and 61 give 70.5,
                // reported as 70.
                percentage = (int)((percentage + AudioStreamBuffer.FinishedPercentage) / 2f);
            }

            if (this.BufferedStatusChanged!=null)
            {
                BufferedStatusChanged(percentage);
            }
        }
        private void AudioStreamBuffer_DownloadStatusChanged(int percentage)
        {
            // Same averaging as for the main buffer, seen from the audio side.
            percentage = (int)((percentage + MainStreamBuffer.FinishedPercentage) / 2f);

            if (this.BufferedStatusChanged != null)
            {
                BufferedStatusChanged(percentage);
            }
        }
            
        
        /// <summary>
        /// Starts the main buffer, then the audio buffer if present, and attaches
        /// ErrorWhileBuffering and handle_NoMoreDestinations to each started buffer.
        /// </summary>
        public void startJob()
        {
            MainStreamBuffer.startDownload();
            MainStreamBuffer.DownloadFailed += new Action<Exception>(ErrorWhileBuffering);
            if (UsingSeperateAudioStream)
            {
                AudioStreamBuffer.startDownload();
                AudioStreamBuffer.DownloadFailed += ErrorWhileBuffering;
            }

            MainStreamBuffer.NoMoreDestinations += handle_NoMoreDestinations;

            if (UsingSeperateAudioStream)
            {
                AudioStreamBuffer.NoMoreDestinations += handle_NoMoreDestinations;
            }
        }

        private void handle_NoMoreDestinations() 
        {
            // Does nothing when CancelDownloadWhenNoDestination is off or no buffer is still
            // downloading.
            if (!CancelDownloadWhenNoDestination || !IsDownloading)
            {
                return;
            }

                

            if (this.MainStreamBuffer.Consumers.Count>0)
            {
                return;

            }
            // Detaches itself from the main buffer before stopping; every early return leaves the
            // handler attached so a later NoMoreDestinations event checks again.
            this.MainStreamBuffer.NoMoreDestinations -= handle_NoMoreDestinations;

            if (UsingSeperateAudioStream)
            {
                //special case: if the only destination is a local http server, leave it downloading
                if (AudioStreamBuffer.Consumers.Count > 0)
                {
                    // The loop walks a fixed copy of the consumer list.
                    var consumerCopy = new List<StreamDestination>(AudioStreamBuffer.Consumers);
                    // Starts from the total and subtracts each local HTTP server; if every audio
                    // consumer is such a server the count reaches zero and the download is
                    // stopped, and any other consumer keeps it running.
                    int nonLocalHostConsumer = consumerCopy.Count;
                    foreach (var consumer in consumerCopy)
                    {
                        // Only the exact HTTP_StreamProvider type matches, so subclasses are
                        // counted as ordinary consumers.
                        if (consumer.GetType()==typeof(Plugins.StreamProvider.HTTP_StreamProvider)&&consumer.Address!=null&& consumer.Address.StartsWith("http://localhost:" ))
                        {
                            //found localhost http server, check if this is the only consumer
                            nonLocalHostConsumer--;
                        }

                    }
                    if (nonLocalHostConsumer > 0)
                    {
                        return;
                    }

                }



                this.AudioStreamBuffer.NoMoreDestinations -= handle_NoMoreDestinations;
                
            }

            this.stopDownloading();
        }

        /// <summary>
        /// Disposes the job first, which stops the downloads and raises JobFinished, then hands the
        /// exception to JobFailed on a separate task so this call does not wait for the
        /// subscribers.
        /// </summary>
        public void ErrorWhileBuffering(Exception ex)
        {
            Dispose();
            if (this.JobFailed!=null)
            {
                Task.Run(() => { this.JobFailed(ex); });
            }
        }

        /// <summary>
        /// Blocks until the main buffer holds at least segmentCount segments and checks the count
        /// again after each wake-up; a count of zero or less returns at once.
        /// </summary>
        public void waitForSegments(int segmentCount = 1)
        {
            while (this.MainStreamBuffer.IndicesOfBufferedSegments.Count < segmentCount)
            {
                int waitTime = 30000;

                if (this.streamLength>0)
                {
                    //streamlnegth available, thus this is a vod and all segments should be there asap
                    waitTime = 30000;
                }


                // A wake-up only rechecks the count, so each segment needs its own signal within
                // 30 s; every arriving segment sets the event, as does Dispose.
                bool signalled;
                try
                {
                    signalled = waitForSegment.WaitOne(waitTime);
                }
                catch (ObjectDisposedException)
                {
                    signalled = false;
                }
                // A 30 s timeout, or the closed event after Dispose, ends the wait with
                // StreamEndedException marked Disconnected.
                if (!signalled)
                {
                    throw new StreamEndedException("No Segment received in time",StreamEndedException.Reason.Disconnected);
                }
            }
        }

        /// <summary>
        /// Raises JobFinished just like normal completion, so subscribers must check Canceled to
        /// tell a stopped job from a finished one.
        /// </summary>
        public void stopDownloading() 
        {
            this.MainStreamBuffer.stopDownload();

            if (this.UsingSeperateAudioStream)
            {
                this.AudioStreamBuffer.stopDownload();
            }

            this.Canceled = true;

            if (this.JobFinished!=null)
            {
                this.JobFinished();
            }
        }

        /// <summary>
        /// Only the main buffer's consumers are removed; the audio buffer's consumers stay.
        /// </summary>
        public void stopProviding()
        {
            //removes all stream destinations
            this.MainStreamBuffer.removeConsumer();
        }


        /// <summary>
        /// Multi-line debug text listing the download state and each buffer's own ToString output.
        /// </summary>
        public override string ToString()
        {
            String ret = "StreamJob\n";

            ret += this.IsDownloading? "is Downloading\n" : "NOT downloading\n";
            ret+="MainStreamBuffer: \n";
            ret+=MainStreamBuffer.ToString();
            if (AudioStreamBuffer!=null)
            {
                ret += "\nAudioStreamBuffer: \n";
                ret += AudioStreamBuffer.ToString();
            }


            return ret;
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;

            // Set comes before Close so a thread in waitForSegments wakes up; if its count is
            // still short, its next WaitOne hits the closed event and throws StreamEndedException.
            waitForSegment.Set();
            waitForSegment.Close();

            unregisterEvents();
            stopDownloading();
            // Errors from disposing each buffer are reported to the user as debug messages instead
            // of propagating, so the audio buffer is still disposed when the main one fails.
            try
            {
                MainStreamBuffer.Dispose();
            }
            catch (Exception ex)
            {
                MainController.getInstance().informUser(new Message("Error while disposing", "Error while deposing main streamjob, error was: " + ex.Message, Message.MessageType.Debug));
            }

            if (UsingSeperateAudioStream)
            {
                try
                {
                    AudioStreamBuffer.Dispose();
                }
                catch (Exception ex)
                {
                    MainController.getInstance().informUser(new Message("Error while disposing", "Error while deposing audio streamjob, error was: " + ex.Message, Message.MessageType.Debug));
                }
            }
        }

    }

}
