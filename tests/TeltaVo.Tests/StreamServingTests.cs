using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Download;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Controller.Commands.Provider;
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
            using (var listener = new HttpListener()) {
                listener.Prefixes.Add(prefix);
                listener.Start();
                Task.Run(() => {
                    while (listener.IsListening) {
                        HttpListenerContext ctx;
                        try { ctx = listener.GetContext(); } catch { return; }
                        string file = Path.Combine(media, ctx.Request.Url.AbsolutePath.TrimStart('/'));
                        requests.Enqueue(Path.GetFileName(file));
                        if (File.Exists(file)) {
                            var data = File.ReadAllBytes(file);
                            ctx.Response.OutputStream.Write(data, 0, data.Length);
                        } else
                            ctx.Response.StatusCode = 404;
                        ctx.Response.Close();
                    }
                });
                var entry = MPD_Resolver.resolveURL(prefix + "out.mpd", false).Entries.Single();
                var si = entry.StreamInformation;
                si.setSelectedQuality(si.BestQuality); // video with the separate audio
                Assert.True(si.SelectedQuality.SeperatedVideoAndAudio);
                string video = Path.Combine(dir, "v.mp4");
                var com = new DownloadSingleEntry(entry, video, false);
                var done = new TaskCompletionSource<object>();
                com.Finished += (s, e) => done.TrySetResult(e);
                MainController.getInstance().commandQueue.enqueueCommand(com);
                Assert.True(done.Task.Wait(30000), "download not finished");
                entry.streamJob.stopDownloading();

                var listed = Directory.GetFiles(media, "*.m4s").Select(Path.GetFileName).OrderBy(f => f);
                Assert.Equal(listed, requests.Where(r => r.EndsWith(".m4s")).OrderBy(f => f));
                Assert.Equal(cat(media, "init-stream0.m4s", "chunk-stream0-00001.m4s"), File.ReadAllBytes(video));
                Assert.Equal(cat(media, "init-stream1.m4s", "chunk-stream1-00001.m4s", "chunk-stream1-00002.m4s", "chunk-stream1-00003.m4s",
                    "chunk-stream1-00004.m4s", "chunk-stream1-00005.m4s"), File.ReadAllBytes(Path.Combine(dir, "v_audio.mp4")));
            }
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
