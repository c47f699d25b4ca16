/*
 * Streams any input that ffmpeg can open by running ffmpeg so that it writes into a named pipe
 * this class serves, then slicing the piped bytes into fixed-size segments. startStreaming checks
 * the converter plugin settings, creates the pipe server and launches ffmpeg on a background task
 * after a short delay. It then blocks on the calling thread until ffmpeg connects and the pipe
 * ends. Meanwhile ffmpeg's stderr lines are parsed into FFMPEG_state to learn the duration and an
 * approximate total size. Segments are held in waitingSegments until that information arrives and
 * are then released in order. stopStreaming and Dispose release the process and the pipe.
 */
using TeltaVo.Controller;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using Message = TeltaVo.Model.Message;
using TeltaVo.Plugins.Converter;
using TeltaVo.View;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Plugins.StreamerProvider
{
    public class FFMPEG_StreamProvider : StreamSource, IDisposable
    {
        public event Action<MediaSegment> SegmentReceived;

        public event Action<long> StreamByteCountReceived;


        public event Action<long> CompleteSegmentCount_Received;

        public event Action<int> RetrievedCompleteStreamTime;


        public event Action<Exception> ErrorOccured;

        public string URL { get; private set; }

        public string PipeName { get; private set; }

        public bool Paused { get; private set; }

        /// <summary>
        /// Every segment except possibly the last has exactly this many bytes. BUFFER_SIZE is 1.5
        /// times that (66291 bytes), which holds one full segment plus the at most 10240 bytes of
        /// overflow a single read can add before a cut.
        /// </summary>
        public const int SEGMENT_SIZE = 44194;
        public const int BUFFER_SIZE = (SEGMENT_SIZE * 3) / 2;

        /// <summary>
        /// Next segment number. It is incremented for each segment created and reported at the end
        /// as the complete count.
        /// </summary>
        private long index;

        private Process ffmpeg_Process;

        /// <summary>
        /// Latest parsed stderr state. Each new line builds a new state seeded from this one, so
        /// values survive lines that don't mention them.
        /// </summary>
        private FFMPEG_state currentState;

        /// <summary>
        /// Once true, queued and new segments go straight to SegmentReceived. It is never reset.
        /// </summary>
        private bool SegmentCountReceived;

        /// <summary>
        /// Set by Dispose before stopStreaming, so exceptions from tearing the pipe down are not
        /// logged as a broken pipe.
        /// </summary>
        private bool disposing;

        public long SegmentSize
        {
            get
            {
                return SEGMENT_SIZE;
            }
        }

        public bool SupportRandomAccess
        {
            get
            {
                return false;
            }
        }

        public bool Finished { get; set; }

        public List<float> SegmentDurations
        {
            get
            {
                return null;
            }
        }

        public long DownloadedBytes { get; private set; }

        public byte[] HeadInfo
        {
            get
            {
                return null;
            }
        }

        private Dictionary<string, object> additionalInfo;
        private NamedPipeServerStream namedPipe;

        public FFMPEG_StreamProvider(string url, Dictionary<string,object> additionalInfo)
        {
            this.URL = url;
            this.additionalInfo = additionalInfo;
        }

        /// <summary>
        /// Builds the ffmpeg arguments whose output target is the pipe: \\.\pipe\&lt;name&gt; on
        /// Windows, or a quoted unix: socket path on Linux. A url starting with ffmpeg: (any case)
        /// has that prefix removed and the rest used as raw arguments. Any other url becomes the
        /// quoted -i input, with double quotes escaped and streams copied without re-encoding. For
        /// example, "ffmpeg:-i a.ts -f matroska" with pipe P gives " -i a.ts -f matroska
        /// -hide_banner -y \\.\pipe\P" on Windows.
        /// </summary>
        public static string getParameter(string url,string pipeName)
        {
            string parameters = "";
            //On Linux the named pipe is a Unix socket in the temp folder, which ffmpeg writes to through its unix: protocol
            string output = LansaRio.Common.RunningOnLinux ? "\"unix:" + Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + pipeName) + "\"" : "\\\\.\\pipe\\" + pipeName;
            if (url.ToLower().StartsWith("ffmpeg:"))
            {
                var ffmpegParameter = url.Remove(0, "ffmpeg:".Count());
                //FFMPEG-Args are provided by url
                parameters = " " + ffmpegParameter + " -hide_banner -y " + output;
            }
            else
            {
                parameters = "-i \"" + url.Replace("\"", "\\\"") + "\" -hide_banner -y -c copy " + output;
            }
            return parameters;
        }

        /// <summary>
        /// Most recent stderr line that was neither null nor error-prefixed; it is logged when
        /// ffmpeg exits with a non-zero code.
        /// </summary>
        private string ffmpegs_LastLine = "";

        public void startStreaming()
        {
            this.Finished = false;
            var cv = (FFMPEG_Converter)PluginFactory.getInstance().getPluginInstance(typeof(FFMPEG_Converter));
            // When ffmpeg is not configured, a yes/no dialog offering the setup wizard is queued
            // on the main window's UI thread. The exception is thrown at once without waiting for
            // the answer, so this start fails even if the user accepts.
            if (!cv.FFMPEG_ConverterSettings.checkSettings())
            {
                MainWindow.WindowInstance.BeginInvoke(new Action(() =>
                {
                    if (MessageBox.Show("FFMPEG is necessary to buffer this stream, should TeltaVo set it up for you?", "FFMPEG not yet set up",
                                       MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {

                        cv.FFMPEG_ConverterSettings.checkSettings_WithWizard();
                    }
                }));
                throw new PluginNotAvilableException(cv.Name, "FFMPEG must be set up to buffer this stream.");
            }
            string ffmpegPath = cv.FFMPEG_ConverterSettings.ExecutablePath;

            // The random name is requested with a .mkv ending, and the ending is enforced again on
            // whatever free name comes back.
            PipeName = LansaRio.Common.getNextFreeNamedPipeName("FFMPEG_TeltaVo_" + LansaRio.Common.getRandomStr()+ ".mkv");
            if(!PipeName.ToLower().EndsWith(".mkv")) PipeName+= ".mkv";

            // Inbound-only server pipe with unlimited instances, byte mode, and in and out buffers
            // of one segment each. It exists before ffmpeg is launched, so ffmpeg has something to
            // connect to.
            namedPipe = new NamedPipeServerStream(PipeName, PipeDirection.In, -1, PipeTransmissionMode.Byte,
                                      PipeOptions.WriteThrough, SEGMENT_SIZE, SEGMENT_SIZE);

            // ffmpeg starts on a background task so this thread can go on to block in
            // WaitForConnection. The process handlers run on other threads and share currentState,
            // SegmentCountReceived and ffmpegs_LastLine with the read loop.
            Task.Run(new Action( () =>
            {

                System.Threading.Thread.Sleep(200); //Give the Named Pipe some more time to set up, seems like FFMPEG sometimes is too fast.

                string parameters = getParameter(URL, PipeName);


                MainController.writeDebug(this, "Starting FFMPEG with args: " + parameters);

                ffmpeg_Process = LansaRio.Common.executeNonBlocking(cv.FFMPEG_ConverterSettings.ExecutablePath, parameters, true);
                // ffmpeg writes its stream info and progress to stderr, so this handler is where
                // duration and size come from. A line starting with "error" (any case) is reported
                // as a disconnect and not parsed.
                ffmpeg_Process.ErrorDataReceived += new DataReceivedEventHandler((obj, e) =>
                {

                    try
                    {
                        if (e.Data == null)
                        {
                            return;
                        }
                        if (e.Data != null &&  e.Data.ToLower().StartsWith("error"))
                        {
                            //check error messages
                            if (ErrorOccured != null)
                            {
                                ErrorOccured(new StreamEndedException(URL, StreamEndedException.Reason.Disconnected));
                            }
                            return;
                        }

                        ffmpegs_LastLine = e.Data;


                        // The previous size estimate and state are captured before currentState is
                        // replaced, so the changes below can be detected.
                        long oldSize = 0;
                        FFMPEG_state oldState = null;
                        if (this.currentState != null)
                        {
                            oldSize = currentState.ProximateTotalSize;
                            oldState = this.currentState;
                        }


                        this.currentState = new FFMPEG_state(e.Data, currentState);



                        // On the first Duration line: if the length is unknown (N/A or zero), no
                        // count can ever be computed, so segments are released right away instead
                        // of waiting.
                        if (currentState.ReceivedTotalLength && (oldState == null || !oldState.ReceivedTotalLength))
                        {
                            if (currentState.TotalTime == null)
                            {
                                this.SegmentCountReceived = true;
                            }
                        }
                        long currentSize = currentState.ProximateTotalSize;
                        // With a known length, each change in the size estimate reports the count
                        // of whole segments that fit into it and releases queued segments. For
                        // example, 1,000,000 bytes / 44194 = 22.6, which reports 22.
                        if (oldSize != currentSize && currentState.ReceivedTotalLength)
                        {
                            //report changed segment Size
                            long segmentCount = (long)Math.Floor(currentSize / (double)SEGMENT_SIZE);
                            if (CompleteSegmentCount_Received != null)
                            {
                                CompleteSegmentCount_Received(segmentCount);
                            }

                            SegmentCountReceived = true;
                        }
                    }
                    catch (Exception exp)
                    {
                        // Parse failures are shown to the user and forwarded through ErrorOccured;
                        // they are not rethrown into the process reader.
                        MainController.getInstance().informUser(new Message("Error from FFMPEG", "Error while reading FFMPEG output, error was: " + exp.Message, Message.MessageType.Error));
                        if (ErrorOccured != null)
                        {
                            ErrorOccured(exp);
                        }
                    }
                });
                ffmpeg_Process.OutputDataReceived += new DataReceivedEventHandler((obj, e) =>
                  {
                      if (e.Data != null)
                      {

                      }
                  });
                // Asynchronous line reading starts only after the handlers are attached.
                ffmpeg_Process.BeginErrorReadLine();
                ffmpeg_Process.BeginOutputReadLine();
                // Only a non-zero exit code is reported as a disconnect. A normal exit leaves the
                // end of the stream to the pipe read returning 0.
                ffmpeg_Process.Exited += new EventHandler((sender, e) =>
                   {
                       try
                       {
                           if (ffmpeg_Process.ExitCode != 0)
                           {
                               MainController.writeDebug(this, "Last line of FFMPEG was: " + ffmpegs_LastLine);
                               if (ErrorOccured != null)
                               {
                                   ErrorOccured(new StreamEndedException(URL, StreamEndedException.Reason.Disconnected));
                               }
                           }

                       }
                       catch (Exception exp)
                       {
                           MainController.getInstance().informUser(new Message("Error from FFMPEG", "Error while reading FFMPEG output, error was: " + exp.Message, Message.MessageType.Error));
                           if (ErrorOccured != null)
                           {
                               ErrorOccured(exp);
                           }
                       }
                   });



            }));

            try
            {
                // Blocks until ffmpeg opens the pipe. An InvalidOperationException during disposal
                // ends the call; otherwise execution continues to the read loop.
                namedPipe.WaitForConnection();
            }
            catch (InvalidOperationException)
            {
                if (disposing)
                {
                    return;
                }
            }
            MainController.writeDebug(this, "Named pipe '" + URL + "' connected");
            if (disposing) return;
            byte[] buffer = new byte[FFMPEG_StreamProvider.BUFFER_SIZE];
            try
            {
                MediaSegment cur = null;
                int read = 0;
                long allBytes = 0;
                // The memory stream writes into the fixed buffer and cannot grow past BUFFER_SIZE;
                // bytes are staged there until more than one segment's worth is held. Each read
                // takes up to 10 KB.
                MemoryStream ms = new MemoryStream(buffer);
                byte[] recBuffer = new byte[1024 * 10];
                byte[] rest = new byte[1024 * 10];
                while ((read = namedPipe.Read(recBuffer, 0, recBuffer.Length)) > 0)
                {
                    ms.Write(recBuffer, 0, read);
                    allBytes += read;
                    // The cut happens only once the position exceeds SEGMENT_SIZE, so the overflow
                    // is 1 to 10240 bytes. For example, position 50,000 gives a 44,194-byte
                    // segment and 5,806 bytes of overflow to carry forward.
                    if (ms.Position > FFMPEG_StreamProvider.SEGMENT_SIZE)
                    {
                        var restSize = ms.Position - FFMPEG_StreamProvider.SEGMENT_SIZE; //Characters after segment
                        if (restSize > 0)
                        {
                            Array.Copy(buffer, SegmentSize, rest, 0, restSize);
                        }
                        //Takeover segments
                        byte[] bytes = new byte[FFMPEG_StreamProvider.SEGMENT_SIZE];
                        Array.Copy(buffer, bytes, FFMPEG_StreamProvider.SEGMENT_SIZE);
                        // Segments carry length 0 and the time they were cut. The new segment is
                        // not emitted yet: it becomes cur and the previous cur is emitted, so one
                        // segment is always held back to be marked last at the end.
                        MediaSegment seg = new MediaSegment(index++, bytes, 0, false, DateTime.Now);

                        DownloadedBytes += (long)SegmentSize;

                        // Before the count is known, held-back segments queue in waitingSegments.
                        // Once it is known, the queue is flushed before the previous segment,
                        // which keeps index order.
                        if (SegmentCountReceived)
                        {
                            //process waiting segments
                            if (waitingSegments.Count > 0)
                            {
                                foreach (var s in waitingSegments)
                                {
                                    if (SegmentReceived != null && s != null)
                                    {
                                        SegmentReceived(s);
                                    }
                                }
                                waitingSegments.Clear();
                            }

                            if (cur != null)
                            {
                                if (SegmentReceived != null)
                                {
                                    SegmentReceived(cur);
                                }
                            }
                        }
                        else {
                            if (cur != null)
                            {
                                waitingSegments.Add(cur);
                            }
                        }
                        cur = seg;
                        // Rewinding and writing the overflow at the start makes the next segment
                        // begin right after the cut.
                        ms.Position = 0;
                        if (restSize > 0)
                        {
                            ms.Write(rest, 0, (int)restSize);
                        }
                    }
                }
                // After the pipe ends, queued segments are flushed even if the count never
                // arrived.
                foreach (var s in waitingSegments)
                {
                    if (SegmentReceived != null && s != null)
                    {
                        SegmentReceived(s);
                    }
                }
                waitingSegments.Clear();
                // Leftover bytes shorter than a full segment form one final short segment, and the
                // full segment held back is emitted first. With no leftover, the held-back full
                // segment is the one marked last.
                if (ms.Position > 0)
                {
                    //report last segment
                    if (SegmentReceived != null && cur != null)
                    {
                        SegmentReceived(cur);
                    }

                    byte[] bytes = new byte[ms.Position];
                    Array.Copy(buffer, bytes, bytes.Length);
                    cur = new MediaSegment(index++, bytes, 0, true, DateTime.Now);
                }

                // index equals the number of segment numbers assigned, including the short tail.
                if (CompleteSegmentCount_Received != null)
                {
                    CompleteSegmentCount_Received(index);
                }

                if (StreamByteCountReceived != null)
                {
                    StreamByteCountReceived(allBytes);
                }
                // The held-back segment is emitted as a copy marked last, after the totals events.
                cur = cur.getCopy(isLast: true);
                if (this.SegmentReceived != null)
                {
                    this.SegmentReceived(cur);
                }

            }
            catch (IOException)
            {
                // Returns before Finished is set, so Finished stays false after this kind of
                // break.
                MainController.writeDebug(this, "Named pipe '" + URL + "' broke");
                return;
            }
            catch (NullReferenceException)
            {
                // Null or invalid-state errors are logged only when not disposing; in both cases
                // execution continues and Finished is set.
                if (!disposing)
                {
                    MainController.writeDebug(this, "Named pipe '" + URL + "' broke");
                }
                //else ignore due to  unclear reality (its just too messy to check for all of those)
            }
            catch (InvalidOperationException)
            {
                //ignore
                if (!disposing)
                {
                    MainController.writeDebug(this, "Named pipe '" + URL + "' broke");
                }
            }
            this.Finished = true;
            MainController.writeDebug(this, "Named pipe '" + URL + "' closed");

        }

        /// <summary>
        /// Segments cut before the segment count is known, in index order.
        /// </summary>
        List<MediaSegment> waitingSegments = new List<MediaSegment>();
        public void ChangeIndex(int index)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Only sets the flag; the read loop does not consult Paused.
        /// </summary>
        public void pauseStreaming()
        {
            this.Paused = true;
        }

        public void resumeStreaming()
        {
            this.Paused = false;
        }

        /// <summary>
        /// Finished is set first. Process.Close releases this object's handle to the process rather
        /// than terminating it. Both references are nulled, so a repeated call does nothing more.
        /// </summary>
        public void stopStreaming()
        {
            this.Finished = true;
            if (ffmpeg_Process != null)
            {
                if (!ffmpeg_Process.HasExited)
                {
                    ffmpeg_Process.Close();
                }
                ffmpeg_Process = null;
            }
            if (namedPipe != null)
            {
                if (namedPipe.IsConnected)
                {
                    namedPipe.Disconnect();
                }
                namedPipe.Dispose();
                namedPipe = null;
            }
        }




        //Class definition for all relevant parsing values, for example time and total time (end of the pipe stream), when reading the output of ffmpeg.
        private class FFMPEG_state
        {
            /// <summary>
            /// Copies every value from the previous state, then overrides what this one line
            /// reveals. On a progress line, the text between "time=" and " bitra" is parsed as a
            /// TimeSpan, and the size in kB is multiplied by 1024 (2048 kB gives 2,097,152 bytes).
            /// An unparsable size keeps the old one.
            /// </summary>
            public FFMPEG_state(string line, FFMPEG_state oldState = null)
            {

                if (oldState != null)
                {
                    this.applyValues(oldState);
                }
                if (line.Contains("time="))
                {
                    string timeStr = LansaRio.Common.getTextBeween(line, "time=", " bitra");
                    this.CurTime = TimeSpan.Parse(timeStr, System.Globalization.CultureInfo.InvariantCulture);

                    if (line.Contains("size= "))
                    {
                        string sizeStr = LansaRio.Common.getTextBeween(line, "size= ", "kB ");
                        long _curSize = 0;
                        if (!long.TryParse(sizeStr, out _curSize))
                        {
                            return;
                        }
                        this.CurSize = _curSize * 1024;
                    }
                }
                else
                {
                    string lowL = line.ToLower();
                    // "N/A" means an unknown length. With a comma, the text before the first comma
                    // is parsed as a TimeSpan, so "Duration: 00:01:30.00, start: 0" gives 90 s.
                    // Without a comma, the rest is read as seconds, and unparsable text gives 0.
                    // ReceivedTotalLength is set either way.
                    if (lowL.Trim().StartsWith("duration"))
                    {
                        // length of stream
                        if (lowL.Contains("duration: n/a"))
                        {
                            this.TotalTime = null;
                        }
                        else
                        {
                            string timeStr = "";
                            if (line.Contains(","))
                            {
                                timeStr = line.Trim().ToLower().Replace("duration: ", "");
                                timeStr = timeStr.Remove(timeStr.IndexOf(','));

                                this.TotalTime = TimeSpan.Parse(timeStr, System.Globalization.CultureInfo.InvariantCulture);

                            }
                            else
                            {
                                timeStr = line.ToLower().Replace("duration", "").Trim();
                                double seconds = 0;
                                double.TryParse(timeStr, out seconds);
                                this.TotalTime = TimeSpan.FromSeconds(seconds);
                            }
                            if (this.TotalTime == TimeSpan.Zero)
                            {
                                this.TotalTime = null; // a live input (e.g. flv) reports 00:00:00.00: no length
                            }

                        }
                        this.ReceivedTotalLength = true;
                    }
                }

            }

            public bool ReceivedTotalLength { get; private set; }

            public long CurSize { get; private set; }

            /// <summary>
            /// Extrapolates the current size to the whole stream and rounds down to a multiple of
            /// 100. For example, 2,097,152 bytes at progress 0.25 gives 2,097,152 / 25 = 83,886,
            /// times 100 = 8,388,600. It returns 0 with no size yet or an unknown length.
            /// </summary>
            public long ProximateTotalSize
            {
                get
                {
                    if (this.CurSize == 0 || this.EndlessStream)
                    {
                        return 0; //Illegal
                    }
                    return (long)(this.CurSize / (Progress * 100)) * 100;
                }
            }

            public TimeSpan? TotalTime { get; private set; }

            public TimeSpan? CurTime { get; private set; }

            /// <summary>
            /// Returns -1 when the length is unknown and 0 without a current time; otherwise the
            /// current time over the total, so 10 s of 40 s gives 0.25.
            /// </summary>
            public float Progress
            {
                get
                {
                    if (TotalTime == null)
                    {
                        return -1;
                    }
                    if (CurTime == null)
                    {
                        return 0;
                    }

                    return (float)(CurTime.Value.TotalMilliseconds / TotalTime.Value.TotalMilliseconds);
                }
            }

            /// <summary>
            /// True exactly when the total time is unknown, because only that case makes Progress
            /// negative.
            /// </summary>
            public bool EndlessStream
            {
                get
                {
                    return this.Progress < 0;
                }
            }

            public void applyValues(FFMPEG_state other)
            {
                this.TotalTime = other.TotalTime;
                this.CurTime = other.CurTime;
                this.ReceivedTotalLength = other.ReceivedTotalLength;
                this.CurSize = other.CurSize;
            }




        }

        /// <summary>
        /// Sets disposing before stopping so the catch blocks stay quiet; later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!disposing)
            {
                disposing = true;
                stopStreaming();
            }
        }
    }
}
