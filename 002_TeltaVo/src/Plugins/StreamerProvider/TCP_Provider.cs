/*
 * Reads raw bytes from a TCP server given as host:port and passes on each read as one segment,
 * with no framing. The constructor parses the address. startStreaming connects and then loops on
 * the calling thread: it waits at the pause gate, reads, and raises SegmentReceived with the time
 * since the previous read as the segment length. pauseStreaming and resumeStreaming close and open
 * the gate. stopStreaming and Dispose set the disposing flag, open the gate and close the
 * connection, so the loop ends or its read fails, and errors raised then are not reported.
 */
using TeltaVo.Controller.StreamingPipeline;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TeltaVo.Plugins.StreamerProvider
{
    class TCP_Provider : StreamSource, IDisposable
    {
        public event Action<MediaSegment> SegmentReceived;

        public event Action<long> StreamByteCountReceived;


        public event Action<long> CompleteSegmentCount_Received;

        public event Action<Exception> ErrorOccured;

        public event Action<int> RetrievedCompleteStreamTime;


        public string URL { get; private set; }

        public string Host { get; private set; }

        public int Port { get; private set; }

        public long DownloadedBytes
        {
            get
            {
                return 0;
            }
        }

        public System.Collections.Generic.List<float> SegmentDurations
        {
            get
            {
                return null;
            }
        }

        public bool SupportRandomAccess
        {
            get
            {
                return false;
            }
        }

        public byte[] HeadInfo
        {
            get
            {
                return null;
            }
        }

        public long SegmentSize
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public void ChangeIndex(int index)
        {
            throw new NotImplementedException();
        }

        public bool Finished
        {
            get
            {
                return false; //endlessly buffered
            }
        }

        public bool Paused { get; private set; }

        /// <summary>
        /// Starts signalled, so reads are not gated until pauseStreaming is called.
        /// </summary>
        private ManualResetEvent waitEndOfPause = new ManualResetEvent(true);
        private bool disposing;
        private const int RECEIVE_TIMEOUT = 2000;
        private const int PACKET_LENGTH_MS = 1000;
        /// <summary>
        /// Upper bound for one read. Each read becomes one segment, so segment sizes vary from 1
        /// byte up to 1 MiB.
        /// </summary>
        private const int MAX_SEGMENT_SIZE = 1024 * 1024;

        public TCP_Provider(string url)
        {
            this.URL = url;
            if (url.ToLower().StartsWith("tcp://"))
            {
                url = url.Substring(6);
            }
            if (url.Contains(':'))
            {
                var l = url.Split(@":".ToArray());
                Host = l[0];
                Port = int.Parse(l[1]);
            }
            else
            {
                throw new ArgumentException("The given url must contain a port, append after a : in the end");
            }
        }

        private Stopwatch sw;
        private TcpClient listener;

        public void startStreaming()
        {
            // The connection is made before the try block, so a connect failure reaches the caller
            // instead of ErrorOccured.
            listener = new TcpClient(Host, Port);
            var endpoint = (IPEndPoint)listener.Client.RemoteEndPoint;
            var stream = new BufferedStream(listener.GetStream(), 1024 * 8);
            sw = new Stopwatch();
            long index = 0;
            byte[] buffer = new byte[TCP_Provider.MAX_SEGMENT_SIZE];
            byte[] contentBuffer = null;
            try
            {
                while (!disposing)
                {
                    // Blocks while paused. stopStreaming opens the gate, so a paused loop wakes
                    // and sees disposing.
                    waitEndOfPause.WaitOne();
                    // Only the first pass starts the watch; after that it runs continuously, so
                    // time spent paused or waiting for data counts toward the next segment's
                    // length.
                    if (!sw.IsRunning) sw.Restart();
                    int read = stream.Read(buffer, 0, TCP_Provider.MAX_SEGMENT_SIZE);
                    // A zero-byte read means the server closed the connection, which ends the loop
                    // normally.
                    if (read == 0)
                    {
                        break;
                    }
                    // The receive buffer is reused, so each segment gets its own copy of exactly
                    // the bytes read.
                    contentBuffer = new byte[read];
                    Array.Copy(buffer, contentBuffer, read);
                    float seconds = sw.ElapsedMilliseconds / (float)1000;
                    // Reads within the same millisecond would give 0 s; float.Epsilon keeps the
                    // length positive.
                    if (seconds == 0)
                    {
                        seconds = float.Epsilon;
                    }
                    if (SegmentReceived != null)
                    {
                        SegmentReceived(new MediaSegment(index++, contentBuffer, seconds, false, DateTime.Now));
                    }
                    sw.Restart();
                }
                sw.Stop();
                if (listener != null)
                {
                    listener.Close();
                }
            }
            catch (TimeoutException e)
            {
                // Errors are forwarded only when not disposing. These returns skip the connection
                // close above.
                if (!disposing && ErrorOccured != null) ErrorOccured(e);
                return;
            }
            catch (System.Net.Sockets.SocketException e)
            {
                if (!disposing && ErrorOccured != null) ErrorOccured(e);
                return;
            }
            catch (IOException e)
            {
                if (!disposing && ErrorOccured != null) ErrorOccured(e);
                return;
            }
            catch (ObjectDisposedException e)
            {
                if (!disposing && ErrorOccured != null) ErrorOccured(e);
                return;
            }

        }

        /// <summary>
        /// A read that is already blocked is not interrupted; the gate is checked before the next
        /// read.
        /// </summary>
        public void pauseStreaming()
        {
            waitEndOfPause.Reset();
        }

        public void resumeStreaming()
        {
            waitEndOfPause.Set();
        }

        /// <summary>
        /// Sets disposing and opens the gate so a paused loop can exit. Closing the client ends the
        /// connection the loop reads from.
        /// </summary>
        public void stopStreaming()
        {
            this.disposing = true;
            waitEndOfPause.Set();
            if (sw != null && sw.IsRunning)
            {
                sw.Stop();
            }
            if (listener != null)
            {
                listener.Close();
            }
            listener = null;
        }

        /// <summary>
        /// stopStreaming sets disposing itself, so Dispose after stopStreaming does nothing more.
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
