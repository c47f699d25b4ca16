using System;
using System.IO;
using System.Net;
using System.Threading;
using TeltaVo.Controller;
using TeltaVo.Controller.StreamingPipeline;

namespace TeltaVo.Plugins.StreamProvider
{
    /// <summary>
    /// Serves the buffer as one continuous HTTP response (like a file download) on a local
    /// HttpListener: every request gets the header info and then the segments in order, starting
    /// at StartSegmentInfo (0 or less means the oldest buffered segment). startProviding blocks
    /// until Dispose.
    /// </summary>
    public class HTTP_StreamProvider : StreamDestination, IDisposable
    {
        public event Action<StreamDestination> Connected;
        public event Action<StreamDestination> Disconnected;
        public event Action<MediaSegment> MediaSegmentSended;

        /// <summary>
        /// Scanning for a free TCP port starts here.
        /// </summary>
        public const int startPort = 55600;

        public bool DisconnectWhenNoConnectionLeft { get; set; }
        public MediaSegment StartSegmentInfo { get; set; }
        public MediaSegment LastReceivedSegment { get; private set; }
        public bool IsProviding { get; private set; }
        public string Address { get; private set; }

        /// <summary>
        /// Responses ask the client to save the stream as a file
        /// </summary>
        public bool ServeAsFile { get; private set; }

        private StreamBuffer streamBuffer;
        private HttpListener listener;
        private ManualResetEvent waitForStart = new ManualResetEvent(false);
        private ManualResetEvent waitForClose = new ManualResetEvent(false);
        private int connections;
        private bool firstSegmentSent;
        private bool disposed;

        /// <param name="address">listening address (HttpListener prefix), null for http://localhost:&lt;free port&gt;/</param>
        public HTTP_StreamProvider(StreamBuffer streamBuffer, long startSegmentIndex = 0, bool serveAsFile = false, string address = null)
        {
            this.streamBuffer = streamBuffer;
            StartSegmentInfo = new MediaSegment(startSegmentIndex, null, 0);
            ServeAsFile = serveAsFile;
            Address = address;
        }

        /// <summary>
        /// Segments are read from the buffer by the serving thread, so this only keeps track of
        /// what the buffer has handed in.
        /// </summary>
        public void writeSegment(MediaSegment segment)
        {
            LastReceivedSegment = segment;
        }

        public void startProviding()
        {
            try
            {
                listener = new HttpListener();
                if (Address == null)
                {
                    Address = "http://localhost:" + LansaRio.Net.Tools.getNextAvailableTCPPort(startPort) + "/";
                    listener.Prefixes.Add(Address.Replace("localhost", "127.0.0.1"));
                }
                listener.Prefixes.Add(Address.EndsWith("/") ? Address : Address + "/");
                listener.Start();
                IsProviding = true;
            }
            finally
            {
                waitForStart.Set();
            }

            listener.BeginGetContext(requestWait, null);
            waitForClose.WaitOne();
            IsProviding = false;
            listener.Close();

            if (Disconnected != null)
                Disconnected(this);
        }

        private void requestWait(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(requestWait, null);
            }
            catch (Exception)
            {
                return; // listener closed
            }

            if (Interlocked.Increment(ref connections) == 1 && Connected != null)
                Connected(this);
            try
            {
                serve(context);
            }
            catch (Exception ex)
            {
                // A player closing the connection ends up here
                if (!(ex is HttpListenerException || ex is IOException || ex is ObjectDisposedException))
                    MainController.writeDebug(this, "Error while serving " + Address + ": " + ex.Message);
            }
            finally
            {
                try { context.Response.Close(); }
                catch (Exception) { }

                if (Interlocked.Decrement(ref connections) == 0 && DisconnectWhenNoConnectionLeft)
                    Dispose();
            }
        }

        private void serve(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            response.ContentType = "application/octet-stream";
            if (ServeAsFile)
                response.AddHeader("Content-Disposition", "attachment");
            // A whole file of known size is served with its length, so players see a fixed length,
            // and a range of it from the segment that holds the range's first byte.
            long from = 0, index = StartSegmentInfo.Index;
            if (StartSegmentInfo.Index <= 0 && streamBuffer.HeaderInfo == null && streamBuffer.CompleteByteCount > 0)
            {
                string range = context.Request.Headers["Range"];
                if (range != null && range.StartsWith("bytes=") && long.TryParse(range.Substring(6).Split('-')[0], out from) && from < streamBuffer.CompleteByteCount)
                {
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + from + "-" + (streamBuffer.CompleteByteCount - 1) + "/" + streamBuffer.CompleteByteCount);
                    index = from / streamBuffer.SegmentSize;
                }
                else
                    from = 0;
                response.AddHeader("Accept-Ranges", "bytes");
                response.ContentLength64 = streamBuffer.CompleteByteCount - from;
            }
            if (context.Request.HttpMethod == "HEAD")
                return;

            Stream output = response.OutputStream;
            byte[] head = streamBuffer.HeaderInfo;
            if (head != null)
                output.Write(head, 0, head.Length);

            int skip = (int)(from % Math.Max(1, streamBuffer.SegmentSize));
            sendSegments(streamBuffer, index, () => disposed, seg =>
            {
                output.Write(seg.Data, skip, seg.Data.Length - skip);
                skip = 0;
                output.Flush();
                if (!firstSegmentSent)
                {
                    StartSegmentInfo = seg.getCopy(false);
                    firstSegmentSent = true;
                }
                if (MediaSegmentSended != null)
                    MediaSegmentSended(seg);
            });
        }

        /// <summary>
        /// Hands the segments of the buffer to send in order, starting at index (0 or less: the
        /// oldest buffered one), until the stream ends, the download stops or stopped returns true.
        /// </summary>
        public static void sendSegments(StreamBuffer streamBuffer, long index, Func<bool> stopped, Action<MediaSegment> send)
        {
            bool first = true;
            while (!stopped())
            {
                if (streamBuffer.KnownSize && index >= streamBuffer.CompleteSegmentCount)
                    break;

                // Live streams continue at the oldest segment still buffered.
                MediaSegment oldest = streamBuffer.getFirstSegment();
                if (index <= 0 || (!streamBuffer.KnownSize && oldest != null && index < oldest.Index))
                {
                    if (oldest == null)
                    {
                        if (!streamBuffer.IsDownloading)
                            break;
                        Thread.Sleep(100);
                        continue;
                    }
                    index = oldest.Index;
                }

                MediaSegment last = streamBuffer.getLastSegment();
                if (!streamBuffer.IsDownloading && (last == null || index > last.Index))
                    break;

                // Only the start may be a jump, which a random access source is told about.
                MediaSegment seg = streamBuffer.getSegment(index, first && streamBuffer.streamSource.SupportRandomAccess);
                first = false;
                if (seg == null || stopped())
                    break;

                send(seg);
                if (seg.IsLast)
                    break;
                index++;
            }
        }

        /// <summary>
        /// Blocks until the listener has started, returns null if it could not start.
        /// </summary>
        public string waitTillReadyToConnect()
        {
            waitForStart.WaitOne();
            return IsProviding ? Address : null;
        }

        public void stopProviding()
        {
            Dispose();
        }

        public void Dispose()
        {
            // startProviding closes the listener and raises Disconnected on its own thread.
            disposed = true;
            waitForClose.Set();
        }

        public override string ToString()
        {
            return "HTTP_StreamProvider";
        }
    }
}
