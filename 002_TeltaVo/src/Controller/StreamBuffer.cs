/*
 * Buffers the media segments that a StreamSource downloads and hands them to any number of
 * StreamDestination consumers. startDownload hooks the source's events on a pool task. Each
 * arriving segment goes into an ordered dictionary keyed by segment index. The buffer is then
 * trimmed to its byte and time limits, the source may be paused for a lone slow consumer, and the
 * segment is forwarded to consumers on a separate task. Callers blocked in getSegment are woken
 * through an AutoResetEvent. locker serialises segment intake with consumer changes, and the
 * dictionary is also locked on itself for lookups, so stopDownload and Dispose must close the
 * event and null the dictionary last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using mattmc3.dotmore.Collections.Generic;

using LansaRio;

using TeltaVo.Model;
using TeltaVo.Exceptions;
using TeltaVo.Controller.StreamingPipeline;

namespace TeltaVo.Controller
{
    public class StreamBuffer : IDisposable
    {
        #region public events

        /// <summary>
        /// Raised from receivedSegment only when the whole-number percentage rises above the
        /// highest value already announced, so drops caused by trimming are never reported.
        /// </summary>
        public event Action<int> DownloadStatusChanged;
        public event Action<int> StreamLengthReceived;
        public event Action<Exception> DownloadFailed;
        
        public event Action<MediaSegment> MediaSegmentArrived;
        public event Action<MediaSegment> MediaSegmentRemoved;
        
        /// <summary>
        /// Raised by removeConsumer whenever a call leaves the consumer list empty.
        /// </summary>
        public event Action NoMoreDestinations;
        /// <summary>
        /// Raised when a segment marked IsLast arrives or the percentage reaches 100, right after
        /// stopDownload.
        /// </summary>
        public event Action BufferingComplete;
        
        public event Action<IEnumerable<StreamDestination>> ConsumersChanged;

        #endregion

        #region public properties 

        public StreamSource streamSource { get; private set; }
        /// <summary>
        /// Wraps the live list rather than a snapshot, and it is read without taking locker.
        /// </summary>
        public ReadOnlyCollection<StreamDestination> Consumers { get { 
            return new ReadOnlyCollection<StreamDestination>(consumers); } }

        public long DownloadedBytes { get { return streamSource.DownloadedBytes; } }
        public long BufferedBytesCount { get; private set; }
        public long CompleteByteCount { get; private set; }
        public long CompleteSegmentCount { get; private set; }
        /// <summary>
        /// Becomes true only once the source has reported a segment count above zero; until then
        /// percentages stay 0 and byte positions can't be mapped.
        /// </summary>
        public bool KnownSize { get { return CompleteSegmentCount > 0; } }

        public float BufferedTime { get; private set; }

        /// <summary>
        /// 2147483648 bytes is 2 GiB, and 3600 seconds is one hour; checkBufferSize trims against
        /// whichever limit is hit first.
        /// </summary>
        private const long DEFAULT_MaxBufferSize = 2147483648;
        private const int DEFAULT_MaxSecondsToBuffer = 3600;
        public long MaxBufferSize { get; private set; }
        public int MaxBufferSeconds { get; private set; }

        public bool Canceled { get; private set; }
        public bool IsDownloading { get; private set; }
        public string URL { get { return streamSource.URL; } }
        
        //easy accessible properties
        public int FinishedPercentage { get {
                // Counts the segments currently held, so it can fall after trimming. Example: 37
                // of 200 segments gives 18.5, which the cast truncates to 18.
                if (!KnownSize) { return 0; }
                if (bufferedSegments == null) { return 0; }
                try
                {
                    return (int)(((float)bufferedSegments.Count / (float)CompleteSegmentCount) * 100.0f);
                }
                catch (NullReferenceException)
                { return 0; }
            } }
        /// <summary>
        /// Returns a fraction from 0 to 1, not a percentage: 5 MB buffered of a 20 MB stream gives
        /// 0.25.
        /// </summary>
        public double FinishedPercentagePrecise { get {
                if (CompleteByteCount <= 0) { return 0; }
                if (BufferedBytesCount <= 0) { return 0; }
                try
                {
                    return ((double)BufferedBytesCount / (double)CompleteByteCount);
                }
                catch (NullReferenceException)
                { return 0; } } }
        public List<long> IndicesOfBufferedSegments { get {
                try
                {
                    if (bufferedSegments != null)
                    {
                        // Copies the keys under the dictionary's own lock so the caller gets a
                        // snapshot; any failure is shown to the user and an empty list is
                        // returned.
                        lock (bufferedSegments) { return bufferedSegments.Keys.ToList(); }
                    }
                }
                catch (Exception ex)
                { MainController.getInstance().informUser(new Message("Error occured", "In StreamBuffer: " + ex, Message.MessageType.Error)); }
                return new List<long>();
            } }

        public List<float> SegmentDurations { get { return streamSource.SegmentDurations; } }
        public Byte[] HeaderInfo { get { return (streamSource == null) ? null : (streamSource.HeadInfo); } }
        public List<string> ConsumerAdress
        {
            get
            {
                // Builds a fresh list under locker and skips consumers that have no address.
                lock (locker)
                {
                    List<string> adrList = new List<string>();
                    foreach (StreamDestination streamDest in consumers)
                    { if (streamDest.Address != null) { adrList.Add(streamDest.Address); } }
                    return adrList;
                }
            }
        }

        public int BufferedSemgnetCount { get {
                try
                { return (bufferedSegments == null) ? 0 : bufferedSegments.Count; }
                catch (Exception) { return 0; } } }

        public bool Complete { get { return ((KnownSize) && (bufferedSegments.Count == CompleteSegmentCount)); } }

        public long SegmentSize { get { return streamSource.SegmentSize; } }
        #endregion

        #region private members

        private List<StreamDestination> consumers = new List<StreamDestination>();
        private object locker = new object();
        /// <summary>
        /// Set by receivedSegment and stopDownload and waited on by getSegment. Close in
        /// stopDownload makes later waits throw ObjectDisposedException, which getSegment treats as
        /// the end of the download.
        /// </summary>
        private AutoResetEvent waitForNewSegments = new AutoResetEvent(false);       //wait for new segments from download thread
        /// <summary>
        /// Makes stopDownload run its body only once.
        /// </summary>
        bool stopProviding = false;
        /// <summary>
        /// Read by stopDownload to decide whether a stream of unknown size ended normally.
        /// </summary>
        bool receivedLastSegment = false;
        int lastFinishedPercentage = 0;
        /// <summary>
        /// Insertion order is kept, so position 0 is always the oldest buffered segment. The object
        /// doubles as its own lock, and Dispose sets it to null, which receivedSegment and
        /// tryGetBufferedSegment check for.
        /// </summary>
        OrderedDictionary<long, MediaSegment> bufferedSegments = new OrderedDictionary<long, MediaSegment>();
        HashSet<StreamDestination> sdsToRemove = new HashSet<StreamDestination>();
        #endregion

        #region public core functions

        /// <summary>
        /// Only stores settings; nothing is subscribed to the source until startDownload runs.
        /// </summary>
        public StreamBuffer(StreamSource ss, long maxBufferSize = DEFAULT_MaxBufferSize, int maxSecondsBuffer = DEFAULT_MaxSecondsToBuffer)
        {
            this.MaxBufferSize = maxBufferSize;
            this.MaxBufferSeconds = maxSecondsBuffer;
            this.streamSource = ss;
        }

        /// <summary>
        /// Unsubscribes itself after the first call, so only the first reported length is kept.
        /// </summary>
        private void ss_StreamByteCountReceived(long length)
        { CompleteByteCount = length; streamSource.StreamByteCountReceived -= ss_StreamByteCountReceived; }

        void streamSource_CompleteSegmentCount_Received(long count)
        { CompleteSegmentCount = count; }

        void StreamSource_RetrievedCompleteStreamTime(int seconds)
        {
            if (StreamLengthReceived != null) { StreamLengthReceived(seconds); }
        }

        void StreamSource_ErrorOccured(Exception ex)
        {
            if (DownloadFailed != null) { DownloadFailed(ex); }
        }

        /// <summary>
        /// The consumer is added and announced (with a copy of the list) under locker. With
        /// startProviding it runs sd.startProviding on a pool task and disposes sd when that call
        /// returns or throws, so the destination's life ends with its providing call.
        /// </summary>
        public void addStreamDestination(StreamDestination sd, bool startProviding = true)
        {
            lock (locker)
            {
                consumers.Add(sd);
                if (ConsumersChanged != null) { ConsumersChanged(new List<StreamDestination>(consumers)); }

                sd.Connected += sd_Connected;
                sd.Disconnected += sd_Disconnected;
                if (startProviding)
                {
                    Task.Run(() =>
                    {
                        if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Providing thread: " + sd; // pool threads keep their name on Mono
                        try
                        { sd.startProviding(); }
                        catch (Exception ex)
                        { MainController.writeDebug(this, "Error while starting provider: " + ex.Message);}
                        finally
                        { sd.Dispose(); }
                    });
                }
            }
        }
        void sd_Disconnected(StreamDestination sd)
        { removeConsumer(sd); }

        /// <summary>
        /// A consumer that connects after the source has finished, with every segment still
        /// buffered, gets the whole buffer replayed in key order on its own task; otherwise it is
        /// fed by forwardSegment as segments arrive.
        /// </summary>
        void sd_Connected(StreamDestination sd)
        {
            lock (locker)
            {
                if ((streamSource.Finished) && (Complete))
                {
                    Task.Run(() =>
                    {
                        if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "StreamBuffer providing all segments";
                        foreach (MediaSegment ms in bufferedSegments.Values)
                        { sd.writeSegment(ms); }
                    });
                }
            }
        }

        

        /// <summary>
        /// Position 0 maps to the oldest buffered key, or 0 when empty. Other positions return -1
        /// until the size is known, then use integer division: byte 1,500,000 with 512,000-byte
        /// segments gives segment 2.
        /// </summary>
        public long getSegmentFromBytePosition(long bytePosition)
        {
            //first segment
            if (bytePosition == 0) { return (bufferedSegments.Count > 0) ? bufferedSegments.First().Key : 0; }

            //need to know file/stream size
            if (!KnownSize) { return -1; }
            return bytePosition / streamSource.SegmentSize;
        }

        /// <summary>
        /// Starts from the total buffered time and subtracts every segment from the oldest key up
        /// to segmentIndex - 1. Example: keys 10 to 14 of 2 s each, total 10 s, and index 12
        /// subtracts keys 11 and 10, giving 6 s. Needs a non-empty buffer, since First throws on an
        /// empty one.
        /// </summary>
        public float getTimeToEnd(long segmentIndex)
        {
            float res = BufferedTime;
            long curIndex = segmentIndex - 1;
            while (curIndex > bufferedSegments.First().Key - 1)
            {
                res -= bufferedSegments.GetValue(curIndex).Length;
                curIndex--;
            }
            return res;            
        }

        /// <summary>
        /// Sums the lengths from the oldest key up to segmentIndex - 1: keys 10 to 14 of 2 s each
        /// with index 13 gives 6 s. Every key in that range must be buffered.
        /// </summary>
        public float getTimeFromStart(long segmentIndex)
        {
            float res = 0;
            for (int i = (int)bufferedSegments.First().Key; i < segmentIndex; i++)
            { res += bufferedSegments.GetValue(i).Length; }
            return res;
        }

        public MediaSegment getFirstSegment()
        {
            return (bufferedSegments.Count > 0) ? bufferedSegments.First().Value : null;
        }

        public MediaSegment getLastSegment()
        {
            return (bufferedSegments.Count > 0) ? bufferedSegments.Last().Value : null;
        }

        /// <summary>
        /// The index is checked against the stream end only once the size is known. A buffered
        /// segment returns at once. Otherwise, with possibleSkip, the source is first told to
        /// continue from that index, and the call then blocks until the segment arrives.
        /// </summary>
        public MediaSegment getSegment(long index, bool possibleSkip)
        {
            if ((index >= CompleteSegmentCount) && (KnownSize))
            { throw new ArgumentException("Given index " + index + " is greater then the maximal index of " + (CompleteSegmentCount - 1)); }

            #region return segment
            {
                MediaSegment buffered;
                if (tryGetBufferedSegment(index, out buffered))
                { return buffered; }

                if (possibleSkip)
                { streamSource.ChangeIndex((int)index); }

                //wait for segment to get downloaded
                MediaSegment res = null;
                // This polls every 100 ms as well as waking on the event, so a missed signal
                // cannot block forever. The wait ends with null once no consumers are left, or
                // once the download has stopped (event closed), as no segment can arrive then.
                while (!tryGetBufferedSegment(index, out res))
                {
                    try
                    { waitForNewSegments.WaitOne(100); }
                    catch (ObjectDisposedException)
                    { return tryGetBufferedSegment(index, out res) ? res : null; }
                    // Gives up with null as soon as every consumer has been removed.
                    if (this.Consumers.Count == 0) { return null; }
                }
                return res;
            }
            #endregion
        }
        /// <summary>
        /// Reads the field once into a local so that Dispose nulling it mid-call can't cause a null
        /// lock; a disposed buffer reports a miss.
        /// </summary>
        private bool tryGetBufferedSegment(long index, out MediaSegment res)
        {
            var segments = bufferedSegments;
            if (segments == null) { res = null; return false; }
            lock (segments) { return segments.TryGetValue(index, out res); }
        }

        /// <summary>
        /// Seconds are an offset back from the newest segment, so only zero or negative values are
        /// accepted. Lengths are summed from the newest key backwards until they cover the offset:
        /// keys 20 to 24 of 4 s each with -10 give 4, 8, 12, so 22 is returned. Any zero-length
        /// segment on the way returns null, and falling short returns the oldest key.
        /// </summary>
        public long? getSegmentIndex(int seconds)
        {
            //seconds are negative, convert into positive
            if ((seconds > 0) || (bufferedSegments.Count <= 0)) { return null; }
            long? res = null;
            float secondsCollected = 0;

            lock (locker)
            {
                long curIndex = bufferedSegments.Last().Key;
                while (curIndex > bufferedSegments.First().Key)
                {
                    MediaSegment curSeg = bufferedSegments[curIndex];
                    if (curSeg.Length == 0) //no time info provided by provider
                    {
                        return null;
                    }
                    secondsCollected += curSeg.Length;
                    if (secondsCollected >= -seconds)
                    {
                        return curSeg.Index;
                    }
                    curIndex--;
                }

                var res2 = bufferedSegments.GetItem(0);
                res = res2.Key;
            }
            return res;
        }

        /// <summary>
        /// Handler for the source's SegmentReceived event. The whole body runs under locker, so
        /// intake never overlaps with adding or removing consumers.
        /// </summary>
        public void receivedSegment(MediaSegment segment)
        {
            lock (locker)
            {
                #region add segment to the buffer
                if (bufferedSegments == null) { return; }

                lock (bufferedSegments)
                {
                    // A repeated index is logged and dropped before any counter changes.
                    if (bufferedSegments.ContainsKey(segment.Index))
                    {
                        MainController.writeDebug(this, "received segment twice, ignoring segment with index " + segment.Index);
                        return;
                    }
                    bufferedSegments.Add(segment.Index, segment);
                }

                BufferedBytesCount += segment.Data.Length;
                if (segment.Length > 0) { BufferedTime += segment.Length; }
                int curPercentage = FinishedPercentage;
                if (lastFinishedPercentage < curPercentage)
                {
                    if (DownloadStatusChanged != null) { DownloadStatusChanged(curPercentage); }
                    lastFinishedPercentage = curPercentage;
                }
                #endregion

                // Runs on the byte count that already includes the new segment, before trimming
                // lowers it.
                preventBufferUnderrun();
                checkBufferSize();

                //forward new segment to consumers
                Task.Run(() =>
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "StreamBuffer providerthread";
                    // Forwarding runs on a pool task so that slow consumers don't hold up the
                    // source's thread. A gap in the sequence stops the download and wakes any
                    // waiting getSegment.
                    try
                    { forwardSegment(segment); }
                    catch (SegmentNotAvailableException)
                    { stopDownload(); waitForNewSegments.Set(); }
                });

                
                // This branch doesn't raise MediaSegmentArrived for the final segment. Waiters are
                // still released, because stopDownload sets and then closes the event.
                if ((segment.IsLast) || (curPercentage == 100))
                {
                    receivedLastSegment = segment.IsLast;
                    stopDownload();
                    if (BufferingComplete != null) { BufferingComplete(); }
                }
                else
                {
                    // An AutoResetEvent releases one waiting thread per Set; any others notice the
                    // segment on their next 100 ms poll.
                    try
                    { waitForNewSegments.Set(); }
                    catch (ObjectDisposedException) { } // may be disposed if the buffer was cleared

                    foreach (StreamDestination sd in sdsToRemove)
                    { removeConsumer(sd); }
                    sdsToRemove.Clear();

                    if (MediaSegmentArrived != null)
                    { MediaSegmentArrived(segment); }
                }
            }
        }

        /// <summary>
        /// Acts only when size limits aren't ignored, the size is known, more than 15 MB is
        /// buffered, less than 10 MB of MaxBufferSize is left, and exactly one consumer exists. If
        /// that consumer is fewer than 5 segments past the oldest buffered one, the source is
        /// paused. A one-shot handler resumes it once the consumer sends a segment more than 5 past
        /// that oldest index: oldest 100 and last sent 102 pauses, and sending 106 resumes.
        /// </summary>
        void preventBufferUnderrun()
        {
            const long MAX_BUFFER = 15728640;//15MB
            const long MIN_SPACE = 10485760;//10MB

            if (MainSettings.getCurrent().BufferingSettings.IgnoreForFixedLengthStreams) { return; }
            if (!KnownSize) { return; }
            if ((BufferedBytesCount <= MAX_BUFFER) || (this.MaxBufferSize - BufferedBytesCount >= MIN_SPACE)) { return; }
            if (Consumers.Count != 1) { return; }

            var consumer = consumers.FirstOrDefault();
            if (consumer == null) { return; }
            // The int literal selects the positional indexer, so this is the oldest entry rather
            // than key 0.
            MediaSegment firstInBuffer = bufferedSegments[0];

            var lastSent = consumer.LastReceivedSegment;
            if (lastSent == null) { lastSent = firstInBuffer; }
            long distance = lastSent.Index - firstInBuffer.Index;
            // A consumer behind the oldest buffered segment counts as 5 segments ahead, which
            // avoids a pause.
            if (distance < 0) { distance = 5; }

            //not enough buffer space left (only the space to hold 5 segments)
            if (distance < 5)
            {
                //there are less then 5 segments, are we still able to pause?
                if (!streamSource.Paused)
                {
                    streamSource.pauseStreaming();
                    long indexToRemove = firstInBuffer.Index;
                    // Declared before assignment so that the lambda can unsubscribe itself.
                    Action<MediaSegment> handler = null;
                    handler = (obj) =>
                        {
                            //when consumer requests fifth segment, resume downloading (assumes that consumer requests segments incrementally)
                            if (obj.Index - indexToRemove > 5)
                            {
                                streamSource.resumeStreaming();
                                consumer.MediaSegmentSended -= handler;
                            }
                        };
                    consumer.MediaSegmentSended += handler;
                }
            }

        }

        /// <summary>
        /// Trimming is skipped only when the ignore setting is on and the size is known. Otherwise
        /// the oldest segments are dropped until both bytes and seconds are below their limits.
        /// With a 3600 s limit, reaching 3602 s drops the oldest segment, and MediaSegmentRemoved
        /// fires once per dropped segment.
        /// </summary>
        void checkBufferSize()
        {
            if ((MainSettings.getCurrent().BufferingSettings.IgnoreForFixedLengthStreams) && (KnownSize)) { return; }

            //buffer is too big
            while ((BufferedBytesCount >= MaxBufferSize) || (BufferedTime >= MaxBufferSeconds))
            {
                MediaSegment first = bufferedSegments[0];

                lock (bufferedSegments)
                { bufferedSegments.RemoveAt(0); }

                BufferedBytesCount -= first.Data.Length;
                BufferedTime -= first.Length;

                if (MediaSegmentRemoved != null)
                { MediaSegmentRemoved(first); }
            }
        }

        /// <summary>
        /// Consumers are walked by index without locker. Only consumers that are providing are
        /// served. One that has received nothing is sent its start segment (the oldest buffered one
        /// when its start index is 0 or less) once the new segment reaches that start. After that,
        /// a source without random access, or one that has finished, has every segment from the
        /// last one sent up to the new one written in order.
        /// </summary>
        void forwardSegment(MediaSegment segment)
        {
            for (int i = 0; i < consumers.Count; i++)
            {
                StreamDestination sd = null;
                try
                {
                    sd = consumers[i];
                }
                catch (IndexOutOfRangeException)
                { break; }

                if (sd.IsProviding)
                {
                    if ((sd.LastReceivedSegment == null) && (segment.Index >= sd.StartSegmentInfo.Index))
                    {
                        if (sd.StartSegmentInfo.Index <= 0)
                        { sd.writeSegment(bufferedSegments.First().Value); }
                        else
                        { sd.writeSegment(bufferedSegments[sd.StartSegmentInfo.Index]); }
                    }
                    if (sd.LastReceivedSegment != null)
                    {
                        if ((!streamSource.SupportRandomAccess) || (streamSource.Finished))  //provide all segments
                        {
                            long index = sd.LastReceivedSegment.Index + 1;
                            // The loop only ends as LastReceivedSegment advances past the written
                            // segments. A missing index stops it with
                            // SegmentNotAvailableException, which the task in receivedSegment
                            // handles.
                            while (sd.LastReceivedSegment.Index < segment.Index)
                            {
                                MediaSegment buffSeg = null;
                                if (!bufferedSegments.TryGetValue(index, out buffSeg))
                                {
                                    if (sd.IsProviding)
                                    {
                                        MainController.getInstance().informUser(
                                            new Message("Segment " + index + " is missing!", "At least one segment is missing in the stream, can't proceed",
                                        Message.MessageType.Error));
                                    } 

                                    throw new SegmentNotAvailableException(index);
                                }
                                sd.writeSegment(buffSeg);
                                index++;
                                continue;
                            }
                        }
                    }   //end sd already streaming    
                }   //end if provider active
            }   //end for sds
        }
        #endregion

        #region control download process
        
        /// <summary>
        /// Everything runs on a pool task. startStreaming's exceptions go to DownloadFailed, and
        /// once it returns or throws the download is stopped (if still running) and the source
        /// handlers are removed.
        /// </summary>
        public void startDownload()
        {
            Task.Run(() =>
                {
                    registerEvents();

                    IsDownloading = true;
                    try
                    {
                        Console.WriteLine("starting provider");
                        streamSource.startStreaming();
                    }
                    catch (Exception ex)
                    {
                        if (DownloadFailed != null) { DownloadFailed(ex); }
                    }
                    finally
                    {
                        if (IsDownloading)
                        { stopDownload(); }
                        unregisterStreamSource();
                    }
                });
        }

        /// <summary>
        /// A null argument removes every consumer. The targets are copied to a separate list first
        /// so that consumers can be changed while looping. Each one is unhooked, stopped if
        /// providing, disposed and removed, with ConsumersChanged raised after each removal.
        /// </summary>
        public void removeConsumer(StreamDestination sd = null)
        {
            lock(locker){
            List<StreamDestination> sdsToRemove = new List<StreamDestination>();

            //remove all consumers
            if (sd == null)
                foreach (StreamDestination _sd in consumers)
                { sdsToRemove.Add(_sd); }
            else
            { sdsToRemove.Add(sd); }

            foreach (StreamDestination dest in sdsToRemove)
            {
                dest.Connected -= sd_Connected;
                dest.Disconnected -= sd_Disconnected;

                if (dest.IsProviding)
                { dest.stopProviding(); }
                dest.Dispose();

                consumers.Remove(dest);
                if (this.ConsumersChanged != null) { ConsumersChanged(new List<StreamDestination>(consumers)); }
            }
            }
            // Checked outside the lock, so NoMoreDestinations handlers don't run while locker is
            // held.
            if ((consumers.Count == 0) && (NoMoreDestinations != null))
            { NoMoreDestinations(); }
        }

        /// <summary>
        /// Stops the source, removes its handlers, and wakes and then closes the event so that
        /// blocked getSegment calls return.
        /// </summary>
        public void stopDownload()
        {
            if (stopProviding) { return; }
            stopProviding = true;

            streamSource.stopStreaming();

            unregisterStreamSource();
            waitForNewSegments.Set();
            waitForNewSegments.Close();

            // A download that stops before 100 percent is marked as canceled, including one
            // stopped by a missing segment. One of unknown size is complete at its last segment.
            if (FinishedPercentage < 100 && (KnownSize || !receivedLastSegment)) { Canceled = true; }
            IsDownloading = false;
        }

        /// <summary>
        /// Mirrors unregisterStreamSource handler for handler; removing a handler that is not
        /// attached does nothing, so unregistering twice is harmless.
        /// </summary>
        void registerEvents()
        {
            streamSource.SegmentReceived += receivedSegment;
            streamSource.StreamByteCountReceived += ss_StreamByteCountReceived;
            streamSource.ErrorOccured += StreamSource_ErrorOccured;
            streamSource.CompleteSegmentCount_Received += streamSource_CompleteSegmentCount_Received;
            streamSource.RetrievedCompleteStreamTime += StreamSource_RetrievedCompleteStreamTime;
        }

        void unregisterStreamSource()
        {
            streamSource.SegmentReceived -= receivedSegment;
            streamSource.StreamByteCountReceived -= ss_StreamByteCountReceived;
            streamSource.ErrorOccured -= StreamSource_ErrorOccured;
            streamSource.CompleteSegmentCount_Received -= streamSource_CompleteSegmentCount_Received;
            streamSource.RetrievedCompleteStreamTime -= StreamSource_RetrievedCompleteStreamTime;
        }
        #endregion

        /// <summary>
        /// Builds a multi-line summary: the source type, its state and URL, then one tab-indented
        /// line per consumer.
        /// </summary>
        public override string ToString()
        {
            string res = "Streambuffer: " + this.URL + "\n";

            res += "streamSource: " + streamSource.GetType().Name; 
                
            res += " status: ";
            if (streamSource.Finished) { res += "finished"; }
            else { res += "running"; }
            res += " url:" + streamSource.URL + "\n";

            foreach (StreamDestination sd in consumers)
            {
                res += "\t\t" + sd.GetType().Name + " \t";

                res += sd.Address + " \t";

                if (sd.IsProviding) { res += "providing"; }
                else { res += "NOT providing"; }

                res += "\n";
            }
            return res;
        }

        private bool disposed = false;
        /// <summary>
        /// Runs once. It stops the download, removes every consumer, then clears the dictionary
        /// under both locks and nulls it, so that late callbacks see a disposed buffer. A
        /// background task then waits one second, forces a full collection and logs the memory in
        /// use.
        /// </summary>
        public void Dispose()
        {
            if (disposed) { return; }
            disposed = true;
            stopDownload();
            removeConsumer();
            try
            {
                lock (locker)
                {
                    if (bufferedSegments != null)
                    {
                        lock (bufferedSegments)
                        {
                            bufferedSegments.Clear();
                        }
                    }
                }
            }
            finally
            {
                bufferedSegments = null;
            }

            Task.Run(() =>
            {
                Thread.Sleep(1000);
                long memSize = GC.GetTotalMemory(true);
                MainController.writeDebug(this, "garbage collection executed, used bytes : " + memSize + " bytes (" + LansaRio.Common.SizeSuffix(memSize) + ")");
            });
        }
    }
}
