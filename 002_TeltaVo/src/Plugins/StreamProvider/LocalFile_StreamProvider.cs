using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TeltaVo.Controller.StreamingPipeline;

namespace TeltaVo.Plugins.StreamProvider
{
    /// <summary>
    /// Streams a local file as fixed-size numbered segments. Reading starts at the beginning and
    /// can jump to another segment with ChangeIndex.
    /// </summary>
    public class LocalFile_StreamProvider : StreamSource, IDisposable
    {
        public event Action<MediaSegment> SegmentReceived;
        public event Action<long> StreamByteCountReceived;
        public event Action<long> CompleteSegmentCount_Received;
        public event Action<Exception> ErrorOccured;
        public event Action<int> RetrievedCompleteStreamTime;

        public string URL { get; private set; }
        public long DownloadedBytes { get; private set; }
        public List<float> SegmentDurations { get { return null; } }
        public bool SupportRandomAccess { get { return true; } }
        public byte[] HeadInfo { get { return null; } }
        public long SegmentSize { get { return 1024 * 1024; } }
        public bool Finished { get; private set; }
        public bool Paused { get; private set; }

        private FileStream stream;
        private bool stop;
        private int newIndex = -1;
        private readonly HashSet<long> readSegments = new HashSet<long>();
        private AutoResetEvent waitForResume = new AutoResetEvent(false);

        public LocalFile_StreamProvider(string path)
        {
            this.URL = path;
        }

        public void ChangeIndex(int index)
        {
            newIndex = index;
        }

        public void startStreaming()
        {
            try
            {
                stream = new FileStream(URL, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                long length = stream.Length;
                long count = (length + SegmentSize - 1) / SegmentSize;
                if (StreamByteCountReceived != null)
                    StreamByteCountReceived(length);
                if (CompleteSegmentCount_Received != null)
                    CompleteSegmentCount_Received(count);

                long index = 0;
                while (!stop && readSegments.Count < count)
                {
                    if (Paused)
                        waitForResume.WaitOne();
                    if (stop)
                        break;

                    // A requested jump is taken once; otherwise the next unread segment follows,
                    // wrapping to the first gap at the end.
                    if (newIndex > -1)
                    {
                        index = newIndex;
                        newIndex = -1;
                    }
                    index %= count;
                    while (readSegments.Contains(index))
                        index = (index + 1) % count;

                    int size = (int)Math.Min(SegmentSize, length - index * SegmentSize);
                    byte[] data = new byte[size];
                    stream.Position = index * SegmentSize;
                    int read = 0;
                    while (read < size)
                    {
                        int br = stream.Read(data, read, size - read);
                        if (br == 0)
                            throw new EndOfStreamException("File " + URL + " ended early");
                        read += br;
                    }

                    readSegments.Add(index);
                    DownloadedBytes += size;
                    if (SegmentReceived != null)
                        SegmentReceived(new MediaSegment(index, data, 0, readSegments.Count == count));
                    index++;
                }
            }
            catch (Exception ex)
            {
                if (stop && (ex is ObjectDisposedException || ex is IOException))
                    return;
                if (ErrorOccured != null)
                    ErrorOccured(ex);
                throw;
            }
            finally
            {
                Finished = true;
            }
        }

        public void pauseStreaming()
        {
            Paused = true;
        }

        public void resumeStreaming()
        {
            Paused = false;
            waitForResume.Set();
        }

        public void stopStreaming()
        {
            Dispose();
        }

        public void Dispose()
        {
            stop = true;
            Finished = true;
            waitForResume.Set();
            if (stream != null)
                stream.Dispose();
        }
    }
}
