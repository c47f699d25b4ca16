using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Convert;
using TeltaVo.Controller.Commands.Download;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins.Converter;
using Xunit;

namespace TeltaVo.Tests {
    [Collection("MainController")]
    public class DownloadConvertTests : IDisposable {
        readonly string dir = Path.Combine(Path.GetTempPath(), "dlconv_" + Guid.NewGuid().ToString("N"));
        const string Mp3 = "Sound only 192 kb/s (.mp3)";

        public DownloadConvertTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        static string run(string exe, string args) {
            var p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        static PlaylistEntry entry(string url, string protocol = "http") {
            return new PlaylistEntry("test entry", url, new StreamInformation(url, "test entry", "test", new List<QualityEntry> { new QualityEntry(url, protocol: protocol, extension: "mp4") }));
        }

        static object waitFinished(Action<EventHandler<object>> subscribe, Action start, int ms = 30000) {
            var done = new TaskCompletionSource<object>();
            subscribe((s, e) => done.TrySetResult(e));
            start();
            Assert.True(done.Task.Wait(ms), "not finished");
            return done.Task.Result;
        }

        [Fact]
        public void DownloadSingleEntry_WritesServedFileWhole() {
            var data = new byte[300000];
            new Random(1).NextBytes(data);
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/clip.mp4";
            port.Stop();
            // served without byte ranges, as python's http.server does
            using (var listener = new HttpListener()) {
                listener.Prefixes.Add(url.Replace("clip.mp4", ""));
                listener.Start();
                Task.Run(() => {
                    while (listener.IsListening) {
                        HttpListenerContext ctx;
                        try { ctx = listener.GetContext(); } catch { return; }
                        Thread.Sleep(700); // answers later than half a second, as a distant server does
                        ctx.Response.ContentLength64 = data.Length;
                        if (ctx.Request.HttpMethod != "HEAD") ctx.Response.OutputStream.Write(data, 0, data.Length);
                        ctx.Response.Close();
                    }
                });
                var buffering = MainSettings.getCurrent().BufferingSettings;
                try {
                    foreach (bool whole in new[] { true, false }) { // false: written segment by segment
                        buffering.IgnoreForFixedLengthStreams = whole;
                        string file = Path.Combine(dir, "clip" + whole + ".mp4");
                        var com = new DownloadSingleEntry(entry(url), file, false);
                        waitFinished(h => com.Finished += h, () => MainController.getInstance().commandQueue.enqueueCommand(com));
                        com.Entry.streamJob.stopDownloading();
                        Assert.Equal(data, File.ReadAllBytes(file));
                    }
                } finally { buffering.IgnoreForFixedLengthStreams = true; }
            }
        }

        [Fact]
        public void ConvertFile_MergesAudioAndVideo() {
            string video = Path.Combine(dir, "v.mp4"), audio = Path.Combine(dir, "a.m4a");
            run("ffmpeg", "-v error -f lavfi -i testsrc=duration=2:size=160x120:rate=10 \"" + video + "\"");
            run("ffmpeg", "-v error -f lavfi -i sine=duration=2 \"" + audio + "\"");
            // the merge StartDownload_GUI starts for entries with separate audio
            var cs = ConverterSettings.MergeSettings().getCopy();
            cs.InputFile = video;
            cs.InputFile_Audio = audio;
            cs.OutputFile = Path.Combine(dir, "merged");
            var com = new ConvertFile(cs, entry(video, "local"), null, false);
            var result = waitFinished(h => com.Finished += h, () => MainController.getInstance().commandQueue.enqueueCommand(com));

            Assert.IsAssignableFrom<ConverterPlugin>(result);
            Assert.Equal(Path.Combine(dir, "merged.mkv"), cs.OutputFile);
            Assert.Equal("video\naudio", run("ffprobe", "-v error -show_entries stream=codec_type -of csv=p=0 \"" + cs.OutputFile + "\"").Trim());

            // as JSON_Handler creates it: without a filepath the file goes to the desktop
            var queue = MainController.getInstance().commandQueue;
            var e = entry(video, "local");
            Assert.Null(queue.executeBlocking(new AddPlaylistEntries(e), 30000));
            var json = new ConvertFile();
            json.JSON_Init(JObject.Parse("{\"index\":" + MainController.getInstance().playlistController.CurrentPlaylist.IndexOf(e) + ",\"converterSettingsName\":\"" + Mp3 + "\"}"));
            Assert.Null(queue.executeBlocking(new RemovePlaylistEntries(e), 30000));
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "test entry.mp3"), json.ConvSettings.OutputFile);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Conversion_Cancelled_StopsAndRemovesFile(bool viaEntryMenu) {
            string fifo = Path.Combine(dir, "never.fifo");
            run("mkfifo", "\"" + fifo + "\""); // ffmpeg waits on it for ever
            var manager = MainController.getInstance().converterManager;
            var cs = manager.getConverterSetting(Mp3).getCopy();
            cs.InputFile = fifo;
            cs.OutputFile = Path.Combine(dir, "out.mp3");
            var e = entry(fifo, "local");
            var com = new ConvertFile(cs, e, null, false);
            var removed = new TaskCompletionSource<ConverterPlugin>();
            Action<ConverterPlugin, PlaylistEntry> onRemoved = (c, pe) => { if (pe == e) removed.TrySetResult(c); };
            manager.ConverterRemoved += onRemoved;
            try {
                com.execute();
                Assert.True(SpinWait.SpinUntil(() => com.Converter.Started, 5000));
                if (viaEntryMenu) // the playlist grid's menu of the entry, as a right click opens it
                    using (var grid = new TeltaVo.View.Components.PlaylistManager())
                        ((System.Windows.Forms.ContextMenuStrip)typeof(TeltaVo.View.Components.PlaylistManager).GetMethod("createContextMenu", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .Invoke(grid, new object[] { new List<PlaylistEntry> { e } })).Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == "Cancel conversion").PerformClick();
                else
                    com.Cancel();
                Assert.True(removed.Task.Wait(10000));
            } finally { manager.ConverterRemoved -= onRemoved; }
            Assert.True(com.Canceled);
            Assert.False(com.Converter.Running);
            Assert.False(File.Exists(cs.OutputFile));
        }

        [Fact]
        public void FreeVersion_RefusesListsAndChatFormats() {
            var entries = new List<PlaylistEntry> { entry("http://127.0.0.1:1/a.mp4") };
            Assert.Throws<MissingFullLicenseException>(() => new DownloadList(entries, dir).execute());
            new DownloadList(entries, dir).Cancel(); // before execute: nothing to cancel
            // ConvertList as JSON_Handler creates it
            var convertList = new ConvertList();
            convertList.JSON_Init(JObject.Parse("{\"indices\":[],\"converterSettingName\":\"" + Mp3 + "\"}"));
            Assert.Throws<MissingFullLicenseException>(() => convertList.execute());

            var chat = new DownloadChat { Url = "https://www.twitch.tv/videos/123", DestinationPath = Path.Combine(dir, "chat"), Formats = "text,json" };
            var result = waitFinished(h => chat.Finished += h, chat.execute, 5000);
            Assert.Contains("full license", Assert.IsAssignableFrom<Exception>(result).Message);
            Assert.Empty(Directory.GetFiles(dir));
        }

        [Fact]
        public void ChatMessage_WritesTextCustomAndJson() {
            var m = new ChatMessage("c1", false, "ch", new DateTime(2020, 5, 17, 21, 3, 4), 62.5, "hello chat", "u1", "user", "User",
                new JArray(new JObject { ["_id"] = "sub" }), "#FF0000", null);

            Assert.Equal("17.05.2020 21:03:04 - User: hello chat", m.ToString());
            Assert.Equal("62.5|user|#FF0000|[{\"_id\":\"sub\"}]|2020|hello chat", m.GetCustomFormat("{offset}|{author_name}|{color}|{badges}|{datetime:yyyy}|{content}"));
            var json = m.GetJson();
            Assert.Equal(("c1", "User", "hello chat"), ((string)json["_id"], (string)json["author_displayname"], (string)json["content"]));
            Assert.Empty((JArray)json["emotes"]);
        }
    }
}
