/*
 * Receives a UDP datagram stream on a local port and turns it into numbered media segments for the
 * streaming pipeline. startStreaming blocks its calling thread. It appends each datagram to one
 * reusable buffer and cuts a segment once more than SEGMENT_SIZE bytes have gathered. Each segment
 * is held back until the next one exists, so the final segment can be flagged as last.
 * pauseStreaming and resumeStreaming gate the loop through a shared ManualResetEvent.
 * stopStreaming and Dispose, called from another thread, set the disposing flag and close the
 * socket to end it.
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
    class UDP_Provider : StreamSource, IDisposable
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

        /// <summary>
        /// Only the threshold for cutting a segment: a segment holds everything gathered once this
        /// is exceeded, so with 1500-byte datagrams the first cut comes after six of them, giving
        /// 9000 bytes.
        /// </summary>
        public long SegmentSize
        {
            get
            {
                return SEGMENT_SIZE;
            }
        }

        public void ChangeIndex(int index)
        {
            throw new NotImplementedException();
        }

        public bool Finished { get; private set; }

        public bool Paused { get; private set; }

        /// <summary>
        /// Starts signalled, so streaming runs unpaused; a reset blocks the receive loop before its
        /// next Receive call.
        /// </summary>
        private ManualResetEvent waitEndOfPause = new ManualResetEvent(true);
        private bool disposing = false;
        private const int RECEIVE_TIMEOUT = 2000;
        private const int PACKET_LENGTH_MS = 1000;

        public UDP_Provider(string url)
        {
            this.URL = url;
            if (url.ToLower().StartsWith("udp://"))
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

        private const int SEGMENT_SIZE = 8192;

        private Stopwatch sw;
        private UdpClient listener;


        public void startStreaming()
        {
            this.Finished = false;
            // The loop keeps its own reference, as stopStreaming clears the field from another thread.
            var listener = this.listener = new UdpClient(Port);
            listener.Client.ReceiveTimeout = RECEIVE_TIMEOUT;
            var endpoint = new IPEndPoint(IPAddress.Any, 0);
            sw = new Stopwatch();
            long index = 0;
            // A fixed array of 1,048,576 bytes reused for every segment; the MemoryStream over it
            // cannot grow, and each segment's bytes are copied out before a new stream is opened
            // over the same array.
            byte[] buffer = new byte[SEGMENT_SIZE * 128];

            try
            {
                MediaSegment cur = null;
                long allBytes = 0;
                MemoryStream ms = new MemoryStream(buffer);
                byte[] recBuffer = new byte[1024 * 10];
                while (!disposing)
                {
                    waitEndOfPause.WaitOne();
                    // A sender that stays silent for the receive timeout has ended the stream.
                    try { recBuffer = listener.Receive(ref endpoint); }
                    catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut && allBytes > 0) { break; }
                    ms.Write(recBuffer, 0, recBuffer.Length);
                    allBytes += recBuffer.Length;
                    // Once this holds, the new segment becomes cur and the previously held one is
                    // emitted, keeping one segment back so the end of the stream can still mark it
                    // as last.
                    if (ms.Position > SEGMENT_SIZE)
                    {
                        var restSize = ms.Position;
                        byte[] bytes = new byte[restSize];
                        Array.Copy(buffer, bytes, restSize);
                        MediaSegment seg = new MediaSegment(index++, bytes, 0, false, DateTime.Now);

                        //output curremt
                        if (cur != null)
                        {
                            if (SegmentReceived != null)
                            {
                                SegmentReceived(cur);
                            }
                        }
                        cur = seg;
                        ms = new MemoryStream(buffer);
                    }
                }
                // Leftover bytes below the threshold: the held segment goes out as is, and the
                // leftover becomes the new held segment, already flagged as last.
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
                if (RetrievedCompleteStreamTime != null)
                {
                    //unclear
                    RetrievedCompleteStreamTime(-1);
                }

                if (CompleteSegmentCount_Received != null)
                {
                    // index counts every segment created, including the leftover one, so it equals
                    // the number SegmentReceived will have delivered after the final emit below;
                    // for example, three cuts plus a leftover give 4.
                    CompleteSegmentCount_Received(index);
                }

                if (StreamByteCountReceived != null)
                {
                    StreamByteCountReceived(allBytes);
                }

                //signal end of stream, unless nothing was received
                cur = cur?.getCopy(isLast: true);
                if (this.SegmentReceived != null && cur != null)
                {
                    this.SegmentReceived(cur);
                }
            }
            catch (TimeoutException)
            {

            }
            catch (SocketException)
            {

            }
            catch (ObjectDisposedException)
            {

            }
            // Also reached when an exception ends the loop early, such as a timeout before any
            // byte arrived or stopStreaming closing the socket during Receive; those paths skip
            // the end-of-stream events and the final last-flagged segment.
            this.Finished = true;
        }

        /// <summary>
        /// A Receive already in progress still completes; the loop then blocks before calling
        /// Receive again.
        /// </summary>
        public void pauseStreaming()
        {
            waitEndOfPause.Reset();
        }

        public void resumeStreaming()
        {
            waitEndOfPause.Set();
        }

        public void stopStreaming()
        {
            disposing = true;
            this.Finished = true;
            // Releases a paused loop so it can see disposing, while closing the socket interrupts
            // a Receive that is blocked.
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
        public void Dispose()
        {
            // Prevents a second stop through Dispose; calling stopStreaming directly always runs
            // all of its steps.
            if (!disposing)
            {
                disposing = true;
                stopStreaming();
            }
        }
    }
}
