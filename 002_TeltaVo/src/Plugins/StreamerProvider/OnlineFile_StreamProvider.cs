/*
 * Downloads a file over HTTP and hands it to listeners as numbered MediaSegment chunks.
 * startStreaming makes one request to learn the length and whether byte ranges are accepted,
 * raises the length and segment-count events, then blocks in one of two loops. The random-access
 * loop reads fixed-size segments from a ranged response and reopens the response at a new offset
 * when ChangeIndex requests a jump or a gap must be filled; segment bookkeeping is shared with
 * increaseCurIndex under a lock. The other loop reads the response sequentially. pauseStreaming,
 * resumeStreaming and Dispose steer either loop from other threads through flags and an event.
 */
using LansaRio.Net;
using TeltaVo.Controller;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TeltaVo.Plugins.StreamerProvider
{
    public class OnlineFile_StreamProvider : StreamSource, IDisposable
    {
        /// <summary>
        /// Number of reconnects allowed in a row after read errors in the random-access loop; a
        /// successful read resets the count.
        /// </summary>
        public const int MAX_RETRY_COUNT = 3;

        private EnhancedWebClient webclient;
        private object locker = new object();
        private System.IO.Stream stream;
        private WebResponse response;
        /// <summary>
        /// Indices of segments already emitted in the random-access loop, so each segment is read
        /// and counted once even after jumps.
        /// </summary>
        private readonly HashSet<long> downloadedSegments = new HashSet<long>();
        private bool stop = false;
        private int curIndex = 0;
        /// <summary>
        /// Index requested by ChangeIndex; -1 means no request is pending.
        /// </summary>
        private int newIndex = -1;
        /// <summary>
        /// Index of the segment most recently read from the currently open response, used to tell
        /// whether that response is already positioned at the next wanted segment.
        /// </summary>
        private long lastReadIndex = -1;

        private bool isDisposed = false;
        /// <summary>
        /// Signalled by resumeStreaming and by Dispose so that a loop blocked while Paused
        /// continues; Dispose signals it so the loop wakes and sees stop.
        /// </summary>
        private AutoResetEvent waitForResume = new AutoResetEvent(false);

        public event Action<MediaSegment> SegmentReceived;

        public event Action<long> StreamByteCountReceived;

        public event Action<long> CompleteSegmentCount_Received;

        /// <summary>
        /// an exception has been occured within streaming
        /// </summary>
        public event Action<Exception> ErrorOccured;

        /// <summary>
        /// time of the complete stream in seconds (as int)
        /// </summary>
        public event Action<int> RetrievedCompleteStreamTime;

        public event Action<List<float>> CompleteSegmentDurations_Received;

        /// <summary>
        /// true: the end of the stream has been reached
        /// </summary>
        public bool Finished { get; private set; }

        public string URL { get; private set; }

        public long byteLength { get; private set; }
        public long curByteCount { get; private set; }
        public bool SupportRandomAccess { get; private set; }
        public long SegmentSize { get { return 44194; } }

        /// <summary>
        /// the size of the stream what have been downloaded (not played)
        /// </summary>
        public long DownloadedBytes { get; private set; }

        public bool Paused { get; private set; }
        public Dictionary<string, string> HTTPHeader { get; set; }

        public long SegmentCount {
            get
            {
                // Ceiling division, e.g. byteLength 100000 gives 2 full segments of 44194 bytes
                // plus a remainder of 11612, so 3 segments; a length of 0 gives 0.
                long segmentCount = byteLength / SegmentSize;

                if(byteLength % SegmentSize > 0)
                    segmentCount++;

                return segmentCount;
            }
        }

        public byte[] HeadInfo { get { return null; } }

        /// <summary>
        /// not really used for Online of Temp files
        /// </summary>
        public List<float> SegmentDurations { get { return null; } }

        public OnlineFile_StreamProvider(string url, Dictionary<string, object> additionalInfo)
        {
            this.URL = url;
            this.Finished = false;

            if(additionalInfo != null)
            {
                // The `as` cast leaves HTTPHeader null when the value is not a string dictionary,
                // and addHeaderToRequest then adds nothing.
                if (additionalInfo.ContainsKey("HTTP_Header"))
                    this.HTTPHeader = additionalInfo["HTTP_Header"] as Dictionary<string, string>;
            }
        }

        /// <summary>
        /// starts streaming data
        /// </summary>
        public void startStreaming()
        {
            // Probe request: only its headers are used, to pick between the random-access and
            // sequential download paths.
            var req = Tools.CreateHTTPRequest(URL, true, 2000);
            addHeaderToRequest(ref req);

            req.ContentType = "keep-alive";
            req.Timeout = 10000;

            var response = req.GetResponse();
            response.Close();

            if (response.Headers.AllKeys.Contains("Accept-Ranges"))
                SupportRandomAccess = response.Headers["Accept-Ranges"] == "bytes";

            // Without Content-Length, byteLength stays 0, so the random-access path throws
            // StreamNotAvailableException and the sequential path falls back to raw 8 KiB reads.
            if(response.Headers.AllKeys.Contains("Content-Length"))
            {
                byteLength = Convert.ToInt64(response.Headers["Content-Length"]);
                if (StreamByteCountReceived != null)
                    StreamByteCountReceived(byteLength);

                if (CompleteSegmentCount_Received != null)
                    CompleteSegmentCount_Received(SegmentCount);
            }

            if (SupportRandomAccess)
                streamRandomAccessFile();
            else
                streamNonRandomAccessFile();
        }
        private void addHeaderToRequest(ref HttpWebRequest req)
        {
            // User-Agent, Accept and Referer are set through properties because HttpWebRequest
            // rejects them as restricted when added to Headers directly.
            if (HTTPHeader == null)
                return;

            foreach(var h in HTTPHeader)
            {
                switch(h.Key)
                {
                    case "User-Agent":
                        req.UserAgent = h.Value;
                        break;
                    case "Cookie":
                        req.Headers.Add(HttpRequestHeader.Cookie, h.Value);
                        break;
                    case "Accept":
                        req.Accept = h.Value;
                        break;
                    case "Referer":
                        req.Referer = h.Value;
                        break;
                    default:
                        req.Headers.Add(h.Key, h.Value);
                        break;
                }
            }
        }

        public void ChangeIndex(int index)
        {
            // Negative values pass this check but are ignored by increaseCurIndex, which only acts
            // on values above -1.
            if(index >= SegmentCount)
                throw new ArgumentException("index is too high");

            newIndex = index;
        }
        /// <summary>
        /// Picks the next segment to read and returns true when the open response is not positioned
        /// there and must be reopened. A pending ChangeIndex target always wins. Otherwise, once
        /// curIndex is downloaded, it scans forward for the first missing index and then wraps to
        /// 0. Example with 10 segments: after reading 0..2, the forward scan finds 3 and 3 ==
        /// lastReadIndex + 1, so false; after a jump that read 5..9, the forward scan from 9 finds
        /// nothing, the wrap finds 3, so true. It returns false when curIndex is still missing or
        /// every segment is done.
        /// </summary>
        private bool increaseCurIndex(long completeSegmentCount)
        {
            lock(locker)
            {
                if(newIndex > -1)
                {
                    curIndex = newIndex;
                    newIndex = -1;
                    // -2 makes lastReadIndex + 1 equal -1, which matches no segment index until
                    // the next read overwrites it.
                    lastReadIndex = -2;
                    return true;
                }
                else if (downloadedSegments.Contains(curIndex))
                {
                    for (var i = curIndex; i < completeSegmentCount; i++)
                    {
                        if (!downloadedSegments.Contains(i))
                        {
                            curIndex = i;
                            return i != lastReadIndex + 1;
                        }
                    }

                    for (var i = 0; i < completeSegmentCount; i++)
                    {
                        if (!downloadedSegments.Contains(i))
                        {
                            curIndex = i;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void streamRandomAccessFile()
        {
            // Segment count is captured once, so a later change of byteLength does not move the
            // loop's end.
            long c = this.SegmentCount;

            long startByte = 0;
            long total = 0;
            int RetryCount = 0;

            if(byteLength <= 0)
                throw new StreamNotAvailableException("The stream is not available, it's bytelength must not be 0 or lower.");

            // The first ranged response covers the whole file from byte 0; reads then continue
            // through it segment after segment until a jump or a gap forces a new request.
            this.response = this.getResponse(startByte, byteLength, 10000);
            this.stream = response.GetResponseStream();

            try
            {
                while(!stop)
                {
                    if(!downloadedSegments.Contains(curIndex))
                    {
                        int bytesToRead = (int)this.SegmentSize;
                        // Only the last segment can be short, e.g. 11612 bytes for a length of
                        // 100000.
                        if (curIndex == c - 1 && byteLength % SegmentSize > 0)
                            bytesToRead = (int)(byteLength % SegmentSize);

                        if (Paused)
                            waitForResume.WaitOne();

                        if (stop)
                            break;

                        byte[] d;
                        try
                        {
                            d = readBytesFromStream(stream, bytesToRead);
                            RetryCount = 0;
                        }
                        catch (Exception ex)
                        {
                            if (ex is System.IO.EndOfStreamException || ex is SocketException || ex is System.IO.IOException)
                            {
                                MainController.writeDebug(this, "Error while recceiving bytes (retrycount: "+RetryCount+"): " + ex.Message);
                                if (stop || RetryCount >= MAX_RETRY_COUNT)
                                    break;

                                RetryCount++;

                                this.stream.Dispose();
                                // Reconnects at the byte offset of the segment being read, so the
                                // partial data from the failed read is dropped and the segment is
                                // read again from its start.
                                this.response = this.getResponse(SegmentSize * curIndex, byteLength, 10000);
                                this.stream = response.GetResponseStream();

                                continue;
                            }
                            else
                                throw;
                        }

                        downloadedSegments.Add(curIndex);
                        lastReadIndex = curIndex;
 
                        total += d.Length;
                        DownloadedBytes = total;

                        // Because each segment is added once, the running total reaches byteLength
                        // exactly when the last missing segment arrives, whatever its index.
                        var isEnd = total == byteLength;

                        if (SegmentReceived != null)
                            SegmentReceived(new MediaSegment(curIndex, d, 0, isEnd, null));
                    }

                    if(increaseCurIndex(c))
                    {
                        if(stream != null)
                            stream.Dispose();
                        // The new response is stored only in the local variable; the loop keeps
                        // reading from the stream field it updates.
                        var resp = this.getResponse(SegmentSize * curIndex, byteLength, 10000);
                        stream = resp.GetResponseStream();
                    }

                    // Ends the loop once every segment index has been emitted, including those
                    // filled after a jump.
                    if (downloadedSegments.Count() >= c)
                        break;
                }
            }
            catch(Exception ex)
            {
                // IO and disposed-object errors end the loop without raising ErrorOccured, for
                // example when Dispose closes the stream while a read is blocked.
                if (ex is System.IO.IOException)
                    return;
                if (ex is ObjectDisposedException)
                    return;
                if (ErrorOccured != null)
                    ErrorOccured(ex);
                throw;
            }

        }
        /// <summary>
        /// Loops until exactly bytesToRead bytes are collected, since a single Read may return
        /// fewer. A WebException or a Read returning 0 becomes EndOfStreamException, which the
        /// random-access loop treats as retryable. When stop is set midway, the array is returned
        /// partly filled.
        /// </summary>
        private byte[] readBytesFromStream(System.IO.Stream stream, int bytesToRead)
        {
            byte[] buffer = new byte[bytesToRead];
            byte[] data = new byte[bytesToRead];

            using(var ms = new System.IO.MemoryStream(data))
            {
                while(ms.Position < bytesToRead && !stop)
                {
                    int remainingBytes = bytesToRead - (int)ms.Position;
                    int br = 0;
                    try
                    {
                        br = stream.Read(buffer, 0, remainingBytes);
                    }
                    catch (WebException)
                    {
                        throw new System.IO.EndOfStreamException();
                    }

                    if (br == 0)
                        throw new System.IO.EndOfStreamException();

                    ms.Write(buffer, 0, br);
                }
            }

            return data;
        }

        private WebResponse getResponse(long startbyte, long length, int timeout = 10000)
        {
            var request = Tools.CreateHTTPRequest(URL, true, 2000);
            addHeaderToRequest(ref request);

            // The HTTP range end is inclusive, so length - 1 requests everything from startbyte to
            // the last byte of the file.
            request.AddRange(startbyte, length - 1);

            request.ContentType = "keep-alive";
            request.Timeout = timeout;
            return request.GetResponse();
        }

        private void streamNonRandomAccessFile()
        {
            webclient = new EnhancedWebClient(10000); // as the length request and the range requests wait
            stream = webclient.OpenRead(URL);

            // This only updates the property; the sequential loop below is used either way.
            if (webclient.ResponseHeaders.AllKeys.Contains("Accept-Ranges") && webclient.ResponseHeaders["Accept-Ranges"] == "bytes")
                SupportRandomAccess = true;

            byte[] buffer = new byte[1024 * 8];
            try
            {
                while (!stop)
                {
                    if (Paused)
                        waitForResume.WaitOne();

                    int BytesReceived = 0;
                    try
                    {
                        if (stop)
                            break;
                        // With a known length, reads segment-sized chunks, capped at the bytes
                        // still missing. Once all are read the cap is 0, the empty result gives
                        // BytesReceived 0, and the loop ends. Without a length, it takes whatever
                        // a single Read returns, up to 8 KiB.
                        BytesReceived = byteLength > 0 ? (buffer = readBytesFromStream(stream, (int)Math.Min(SegmentSize, byteLength - curByteCount))).Length : stream.Read(buffer, 0, buffer.Length);
                    }
                    catch (System.IO.IOException)
                    {
                        break;
                    }

                    if (BytesReceived > 0)
                    {
                        curByteCount += BytesReceived;
                        DownloadedBytes = curByteCount;

                        byte[] outBuff = new byte[BytesReceived];
                        Buffer.BlockCopy(buffer, 0, outBuff, 0, BytesReceived);
                        if (SegmentReceived != null)
                            SegmentReceived(new MediaSegment(curIndex++, outBuff, 0, curByteCount == byteLength, null));
                    }
                    else
                        break;
                }
            }
            catch (Exception ex)
            {
                MainController.writeDebug(this, ex.Message);
            }
        }

        /// <summary>
        /// stops streaming
        /// </summary>
        public void stopStreaming()
        {
            // isDisposed makes repeated stop calls do nothing.
            if (!isDisposed)
                Dispose();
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
            waitForResume.Set();
        }

        /// <summary>
        /// frees resources,...
        /// </summary>
        public void Dispose()
        {
            // stop and the resume signal come first, so a loop that wakes from a pause or fails in
            // a read after the stream is disposed exits instead of retrying.
            this.stop = true;
            this.Finished = true;
            waitForResume.Set();
            if (stream != null)
                stream.Dispose();

            if (response != null)
                response.Close();

            if (webclient != null)
                webclient.Dispose();

            isDisposed = true;
        }
    }
}
