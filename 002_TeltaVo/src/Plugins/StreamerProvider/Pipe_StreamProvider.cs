using TeltaVo.Controller;
using TeltaVo.Controller.StreamingPipeline;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Pipes;
using System.IO;

namespace TeltaVo.Plugins.StreamerProvider
{
    /// <summary>
    /// Reads a named pipe as the server side and cuts the bytes into 1 MB segments.
    /// </summary>
    public class Pipe_StreamProvider : StreamSource, IDisposable
    {
        public const int SEGMENT_SIZE = 1 << 20; //1048576

        /// <summary>
        /// 1.5 segments of room: a full segment plus up to one 10 KB read of overflow fits.
        /// </summary>
        public const int BUFFER_SIZE = 3 * SEGMENT_SIZE / 2;
        /// <summary>
        /// the url of the named pipe
        /// </summary>
        public string URL { get; private set; }

        public string PipeName { get; private set; }

        public bool Paused { get; private set; }

        public long SegmentSize { get { return 1024 * 1024; } }
        public bool SupportRandomAccess { get { return false; } }

        /// <summary>
        /// true: the end of the stream has been reached
        /// </summary>
        public bool Finished { get; set; }

        /// <summary>
        /// not really used with pipes, will return null
        /// </summary>
        public List<float> SegmentDurations { get { return null; } }
        public long DownloadedBytes { get { return 0; } }
        public byte[] HeadInfo { get { return null; } }


        /// <summary>
        /// event: a stream piece received
        /// </summary>
        public event Action<MediaSegment> SegmentReceived;

        /// <summary>
        /// event: the stream has ended and all data received
        /// </summary>
        public event Action<long> StreamByteCountReceived;

        public event Action<long> CompleteSegmentCount_Received;

        /// <summary>
        /// time of the complete stream in seconds (as int)
        /// </summary>
        public event Action<int> RetrievedCompleteStreamTime;

        /// <summary>
        /// an exception has been occured within streaming
        /// </summary>
        public event Action<Exception> ErrorOccured;

        private Dictionary<string, object> additionalInfo;

        #region namedpipe
        private NamedPipeServerStream namedPipe;
        private bool disposing = false;
        #endregion

        private long index;

        public Pipe_StreamProvider(string url, Dictionary<string, object> additionalInfo)
        {
            this.URL = url;
            // Everything before the ninth character of the url is dropped as the scheme prefix;
            // the rest is the pipe name.
            this.PipeName = url.Substring(9);
            this.additionalInfo = additionalInfo;
        }
        /// <summary>
        /// starts streaming data
        /// </summary>
        public void startStreaming()
        {
            Finished = false;
            namedPipe = new NamedPipeServerStream(PipeName, PipeDirection.In, -1, PipeTransmissionMode.Byte, PipeOptions.WriteThrough, SEGMENT_SIZE, SEGMENT_SIZE);
            try
            {
                // Disposing while waiting makes this throw; then streaming just returns.
                namedPipe.WaitForConnection();
            }
            catch (InvalidOperationException)
            {
                if (disposing)
                    return; //catching exception on purpose
            }

            MainController.writeDebug(this, "Named pipe '" + URL + "' connected");
            byte[] buffer = new byte[BUFFER_SIZE];

            try
            {
                MediaSegment prevSegment = null;

                int bytesRead = 0;

                long totalBytes = 0;

                MemoryStream ms = new MemoryStream(buffer);

                byte[] readBuff = new byte[1024 * 10];//10k read buffer
                byte[] backupBuff = new byte[1024 * 10];

                while ((bytesRead = namedPipe.Read(readBuff, 0, readBuff.Length)) > 0)
                {
                    ms.Write(readBuff, 0, bytesRead);
                    totalBytes += bytesRead;

                    // Once past one segment, the first SEGMENT_SIZE bytes form a segment and the
                    // overflow is moved to the front of the buffer. Example: at 1048576 + 3000
                    // bytes, 3000 bytes carry over.
                    if(ms.Position > SEGMENT_SIZE)
                    {
                        int extraBytes = (int)(ms.Position - SEGMENT_SIZE);
                        if (extraBytes > 0) Array.Copy(buffer, SegmentSize, backupBuff, 0, extraBytes);

                        byte[] segBytes = new byte[SEGMENT_SIZE];
                        Array.Copy(buffer, segBytes, SEGMENT_SIZE);

                        MediaSegment curSegment = new MediaSegment(index++, segBytes, 0, false, DateTime.Now);


                        // Each segment is held back one round, so that the final one can be sent
                        // with its end flag set.
                        if(prevSegment != null)
                        {
                            if(SegmentReceived != null)
                                SegmentReceived(prevSegment); //send the last segment that does not know that it was the last one (all but the last)
                        }

                        prevSegment = curSegment;

                        ms.Position = 0;

                        if (extraBytes > 0) ms.Write(backupBuff, 0, extraBytes);
                    }
                }

                // Any leftover bytes become the last segment; the held segment before it is sent
                // as not-last.
                if (ms.Position > 0)
                {
                    if (prevSegment != null && SegmentReceived != null)
                        SegmentReceived(prevSegment); //send the last segment that does not know that it was the last one (all but the last)

                    byte[] segBytes = new byte[ms.Position];
                    Array.Copy(buffer, segBytes, segBytes.Length);
                    prevSegment = new MediaSegment(index++, segBytes, 0, true, DateTime.Now);
                }

                // A pipe has no known duration, so -1 is reported.
                if (RetrievedCompleteStreamTime != null)
                    RetrievedCompleteStreamTime(-1);

                if (CompleteSegmentCount_Received != null)
                    CompleteSegmentCount_Received(index);

                if (StreamByteCountReceived != null)
                    StreamByteCountReceived(totalBytes);

                // Throws NullReferenceException when the pipe delivered no data, since no segment
                // was ever made; this is caught below.
                prevSegment = prevSegment.getCopy(true, true);

                if (SegmentReceived != null)
                    SegmentReceived(prevSegment); //set the last segment that really is the last one

            }
            catch (System.IO.IOException)
            {
                MainController.writeDebug(this, "Named pipe '" + URL + "' broke");
                return;
            }
            catch(NullReferenceException)
            {
                if (!disposing)
                    MainController.writeDebug(this, "Named pipe '" + URL + "' broke");
            }

            Finished = true;
            MainController.writeDebug(this, "Named pipe '" + URL + "' closed");
        }

        /// <summary>
        /// stops streaming
        /// </summary>
        public void stopStreaming()
        {
            Finished = true;

            if (namedPipe != null)
            {
                if(namedPipe.IsConnected)
                    namedPipe.Disconnect();
                namedPipe.Dispose();
                namedPipe = null;
            }
        }

        public void ChangeIndex(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// pauses streaming data from, does not free / block the stream, for example for waiting
        /// for the close within the nampedpipe c++ plugin
        /// </summary>
        public void pauseStreaming()
        {
            Paused = true;
        }

        /// <summary>
        /// resumes streaming
        /// </summary>
        public void resumeStreaming()
        {
            Paused = false;
        }

        /// <summary>
        /// frees resources,...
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
