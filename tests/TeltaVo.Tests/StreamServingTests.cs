using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Download;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Controller.Commands.Provider;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Model;
using TeltaVo.Plugins.StreamProvider;
using TeltaVo.Plugins.URLResolver;
using Xunit;

namespace TeltaVo.Tests {
    [Collection("MainController")]
    public class StreamServingTests : IDisposable {
        readonly string dir = Path.Combine(Path.GetTempPath(), "serve_" + Guid.NewGuid().ToString("N"));

        public StreamServingTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        static string freeAddress() {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>Serves the folder's files at prefix till disposed; the name of each requested file is queued.</summary>
        static HttpListener serveFolder(string folder, string prefix, ConcurrentQueue<string> requests) {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() => {
                while (listener.IsListening) {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    string file = Path.Combine(folder, ctx.Request.Url.AbsolutePath.TrimStart('/'));
                    requests.Enqueue(Path.GetFileName(file));
                    if (File.Exists(file)) {
                        var data = File.ReadAllBytes(file);
                        ctx.Response.OutputStream.Write(data, 0, data.Length);
                    } else
                        ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>Downloads the entry to file through the queue, as the playlist's download item does.</summary>
        static void download(PlaylistEntry entry, string file) {
            var com = new DownloadSingleEntry(entry, file, false);
            var done = new TaskCompletionSource<object>();
            com.Finished += (s, e) => done.TrySetResult(e);
            MainController.getInstance().commandQueue.enqueueCommand(com);
            Assert.True(done.Task.Wait(30000), "download not finished");
            entry.streamJob.stopDownloading();
        }

        static byte[] cat(string folder, params string[] files) {
            return files.SelectMany(f => File.ReadAllBytes(Path.Combine(folder, f))).ToArray();
        }

        [Fact]
        public void MpdProvider_FetchesExactlyTheListedSegments_WrittenWhole() {
            string media = Path.Combine(dir, "dash");
            Directory.CreateDirectory(media);
            Process.Start(new ProcessStartInfo("ffmpeg", "-v error -f lavfi -i testsrc=duration=10:size=320x240:rate=25 -f lavfi -i sine=duration=10 -map 0 -map 1 -c:v libx264 -c:a aac -f dash -seg_duration 2 out.mpd") { WorkingDirectory = media, UseShellExecute = false }).WaitForExit();
            string prefix = freeAddress();
            var requests = new ConcurrentQueue<string>();
            using (serveFolder(media, prefix, requests)) {
                var entry = MPD_Resolver.resolveURL(prefix + "out.mpd", false).Entries.Single();
                var si = entry.StreamInformation;
                si.setSelectedQuality(si.BestQuality); // video with the separate audio
                Assert.True(si.SelectedQuality.SeperatedVideoAndAudio);
                string video = Path.Combine(dir, "v.mp4");
                download(entry, video);

                var listed = Directory.GetFiles(media, "*.m4s").Select(Path.GetFileName).OrderBy(f => f);
                Assert.Equal(listed, requests.Where(r => r.EndsWith(".m4s")).OrderBy(f => f));
                Assert.Equal(cat(media, "init-stream0.m4s", "chunk-stream0-00001.m4s"), File.ReadAllBytes(video));
                Assert.Equal(cat(media, "init-stream1.m4s", "chunk-stream1-00001.m4s", "chunk-stream1-00002.m4s", "chunk-stream1-00003.m4s",
                    "chunk-stream1-00004.m4s", "chunk-stream1-00005.m4s"), File.ReadAllBytes(Path.Combine(dir, "v_audio.mp4")));
            }
        }

        [Fact]
        public void MpdSegmentListWithTimeline_FetchesItsSegmentUrls() {
            string media = Path.Combine(dir, "list");
            Directory.CreateDirectory(media);
            foreach (var f in new[] { "init.m4s", "a.m4s", "b.m4s" })
                File.WriteAllText(Path.Combine(media, f), f);
            File.WriteAllText(Path.Combine(media, "list.mpd"), "<?xml version=\"1.0\"?><MPD xmlns=\"urn:mpeg:dash:schema:mpd:2011\" type=\"static\" mediaPresentationDuration=\"PT4.0S\"><Period id=\"0\" start=\"PT0.0S\">"
                + "<AdaptationSet contentType=\"video\"><Representation id=\"0\" mimeType=\"video/mp4\" codecs=\"avc1.f4000d\" bandwidth=\"36299\" width=\"320\" height=\"240\">"
                + "<SegmentList timescale=\"10\"><Initialization sourceURL=\"init.m4s\"/><SegmentTimeline><S t=\"0\" d=\"20\" r=\"1\"/></SegmentTimeline>"
                + "<SegmentURL media=\"a.m4s\"/><SegmentURL media=\"b.m4s\"/></SegmentList></Representation></AdaptationSet></Period></MPD>");
            string prefix = freeAddress();
            using (serveFolder(media, prefix, new ConcurrentQueue<string>())) {
                string file = Path.Combine(dir, "list.mp4");
                download(MPD_Resolver.resolveURL(prefix + "list.mpd", false).Entries.Single(), file);
                Assert.Equal("init.m4sa.m4sb.m4s", File.ReadAllText(file));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)] // a live stream's leading ad is dropped and the rest renumbered; the IVs stay the sequence numbers
        public void HlsProvider_DecryptsAes128Segments_WithoutHttpHeaders(bool startsWithAd) {
            string media = Path.Combine(dir, "hls");
            Directory.CreateDirectory(media);
            var key = new byte[16];
            new Random(3).NextBytes(key);
            File.WriteAllBytes(Path.Combine(media, "key.bin"), key);
            var plain = new List<byte>();
            string m3u8 = "#EXTM3U\n#EXT-X-TARGETDURATION:2\n#EXT-X-MEDIA-SEQUENCE:0\n#EXT-X-KEY:METHOD=AES-128,URI=\"key.bin\"\n";
            for (int i = 0; i < 3; i++) {
                var data = new byte[1000 + i];
                new Random(i).NextBytes(data);
                if (!startsWithAd || i > 0) plain.AddRange(data);
                using (var aes = Aes.Create()) {
                    aes.Key = key;
                    aes.IV = new byte[15].Concat(new[] { (byte)i }).ToArray(); // the media sequence number
                    File.WriteAllBytes(Path.Combine(media, "s" + i + ".ts"), aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
                }
                m3u8 += "#EXTINF:2.0,\n" + (startsWithAd && i < 2 ? (i == 0 ? "#EXT-X-SCTE35-OUT:2\n" : "#EXT-X-SCTE35-IN\n") : "") + "s" + i + ".ts\n";
            }
            File.WriteAllText(Path.Combine(media, "index.m3u8"), m3u8 + (startsWithAd ? "" : "#EXT-X-ENDLIST\n"));
            string url = freeAddress() + "index.m3u8";
            using (serveFolder(media, url.Replace("index.m3u8", ""), new ConcurrentQueue<string>())) {
                string file = Path.Combine(dir, "hls.ts");
                var entry = new PlaylistEntry("hls", url, new StreamInformation(url, "hls", "test", new List<QualityEntry> { new QualityEntry(url, protocol: "m3u8_native", extension: "ts") }));
                if (startsWithAd) { // live: stopped once the segments are written
                    MainController.getInstance().commandQueue.enqueueCommand(new DownloadSingleEntry(entry, file, false));
                    SpinWait.SpinUntil(() => File.Exists(file) && new FileInfo(file).Length >= plain.Count, 30000);
                    entry.streamJob.stopDownloading();
                } else
                    download(entry, file);
                Assert.Equal(plain, File.ReadAllBytes(file));
            }
        }

        [Fact]
        public void HlsMasterPlaylist_WithHeaderTagsAndRelativeStreams_IsReadAsVariant() {
            var master = HLS_StreamProvider.M3U8File.ParseString("#EXTM3U\n#EXT-X-VERSION:3\n#EXT-X-STREAM-INF:BANDWIDTH=800000,RESOLUTION=640x360\nlow/index.m3u8\n", "http://127.0.0.1:8765/hls/master.m3u8");
            Assert.Equal(HLS_StreamProvider.M3U8File.PlaylistType.Variant, master.PlayListType);
            Assert.Equal("http://127.0.0.1:8765/hls/low/index.m3u8", master.AvailableQualities.Single().url);
        }

        [Fact]
        public void UdpProvider_EndsWhenTheSenderFallsSilent() {
            int port;
            using (var probe = new UdpClient(0)) port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            string url = "udp://127.0.0.1:" + port, file = Path.Combine(dir, "udp.ts");
            var entry = new PlaylistEntry("udp", url, new StreamInformation(url, "udp", "test", new List<QualityEntry> { new QualityEntry(url, protocol: "udp", extension: "ts") }));
            var sent = new List<byte>();
            var sender = Task.Run(() => {
                Assert.True(SpinWait.SpinUntil(() => System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Any(e => e.Port == port), 10000));
                using (var client = new UdpClient())
                    for (int i = 0; i < 5; i++) {
                        var data = new byte[5000];
                        new Random(i).NextBytes(data);
                        sent.AddRange(data);
                        client.Send(data, data.Length, "127.0.0.1", port);
                        Thread.Sleep(50);
                    }
            });
            download(entry, file);
            sender.Wait();
            Assert.Equal(sent, File.ReadAllBytes(file));

            // stopped before it streams, as a download cancelled at once is: it ends without an error
            var early = new PlaylistEntry("udp", url, entry.StreamInformation);
            early.createStreamJob();
            var failed = new ManualResetEventSlim();
            early.streamJob.MainStreamBuffer.DownloadFailed += ex => failed.Set();
            early.streamJob.MainStreamBuffer.stopDownload();
            early.streamJob.MainStreamBuffer.startDownload();
            Assert.False(failed.Wait(2000));
        }

        /// <summary>A source of unknown size, as a live stream is: two segments, the last flagged.</summary>
        class UnsizedSource : StreamSource {
            public event Action<MediaSegment> SegmentReceived;
            public event Action<long> StreamByteCountReceived, CompleteSegmentCount_Received;
            public event Action<Exception> ErrorOccured;
            public event Action<int> RetrievedCompleteStreamTime;
            public string URL => "unsized";
            public long DownloadedBytes => 2;
            public List<float> SegmentDurations => null;
            public bool SupportRandomAccess => false;
            public byte[] HeadInfo => null;
            public long SegmentSize => 1;
            public bool Finished => true;
            public bool Paused => false;
            public void startStreaming() {
                for (int i = 0; i < 2; i++) SegmentReceived(new MediaSegment(i, new byte[1], 0, i == 1));
            }
            public void ChangeIndex(int index) { }
            public void pauseStreaming() { }
            public void resumeStreaming() { }
            public void stopStreaming() { }
            public void Dispose() { }
        }

        [Fact]
        public void StreamOfUnknownSize_EndingAtItsLastSegment_IsNotCanceled() {
            var buffer = new StreamBuffer(new UnsizedSource());
            var complete = new ManualResetEventSlim();
            buffer.BufferingComplete += complete.Set;
            buffer.startDownload();
            Assert.True(complete.Wait(5000));
            Assert.False(buffer.Canceled);
        }

        [Fact]
        public void ProvidedStreamAndServedFile_FetchedFromLocalHttp() {
            var data = new byte[300000];
            new Random(2).NextBytes(data);
            string file = Path.Combine(dir, "clip.mp4");
            File.WriteAllBytes(file, data);
            var entry = new PlaylistEntry("clip", file, new StreamInformation(file, "clip", "test", new List<QualityEntry> { new QualityEntry(file, protocol: "local", extension: "mp4") }));
            entry.createStreamJob();
            var buffer = entry.streamJob.MainStreamBuffer;
            try {
                string address = freeAddress();
                new StartProvideViaHttpFile(buffer, address).execute();
                using (var wc = new WebClient()) {
                    Assert.Equal(data, wc.DownloadData(address));
                    Assert.StartsWith("attachment", wc.ResponseHeaders["Content-Disposition"]);
                }

                new StartStreamConsumer(buffer, false, true).execute();
                string consumer = buffer.Consumers.OfType<HTTP_StreamProvider>().Last().Address;
                using (var wc = new WebClient())
                    Assert.Equal(data, wc.DownloadData(consumer.Replace("localhost", "127.0.0.1"))); // as another device on this machine
                var range = (HttpWebRequest)WebRequest.Create(consumer);
                range.AddRange(123456); // as a player reads an index at the file's end
                using (var response = (HttpWebResponse)range.GetResponse())
                using (var part = new MemoryStream()) {
                    response.GetResponseStream().CopyTo(part);
                    Assert.Equal((HttpStatusCode.PartialContent, "bytes 123456-299999/300000"), (response.StatusCode, response.Headers["Content-Range"]));
                    Assert.Equal(data.Skip(123456), part.ToArray());
                }
            } finally { entry.streamJob.stopDownloading(); }

            string url = freeAddress() + "file/";
            new ServeFileViaHTTP(url, file, "served.mp4", 10000).execute();
            byte[] served = null;
            Assert.True(SpinWait.SpinUntil(() => {
                try { using (var wc = new WebClient()) served = wc.DownloadData(url); return true; } catch (WebException) { Thread.Sleep(50); return false; }
            }, 5000));
            Assert.Equal(data, served);
        }
    }
}
