using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Controller.Tools;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins.URLResolver;
using Xunit;

namespace TeltaVo.Tests {
    /// <summary>The resolvers as ResolverManager joins them; youtube-dl and phantomjs are scripts printing what the test gives.</summary>
    [Collection("MainController")]
    public class ResolverTests : IDisposable {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ResolverTests_" + Guid.NewGuid().ToString("N"))).FullName;
        readonly Youtube_DLSettings yd = (Youtube_DLSettings)PluginFactory.getInstance().getPluginInstance(typeof(Youtube_DL)).Settings;
        readonly string oldYd;
        HttpListener http;

        public ResolverTests() {
            oldYd = yd.ExecutablePath;
            yd.ExecutablePath = script("youtube-dl", "for a; do u=$a; done\ncat \"$0.err\" >&2\nsed \"s|@URL@|$u|g\" \"$0.out\"\nexit $(cat \"$0.code\")");
        }

        public void Dispose() {
            yd.ExecutablePath = oldYd;
            if (http != null) http.Close();
            Directory.Delete(dir, true);
        }

        string script(string name, string body) {
            string p = Path.Combine(dir, name);
            File.WriteAllText(p, "#!/bin/sh\n" + body + "\n");
            LansaRio.Common.executeBlocking("chmod", "+x \"" + p + "\"", 5000);
            return p;
        }

        void answer(string json, string err = "", int code = 0) {
            File.WriteAllText(yd.ExecutablePath + ".out", json);
            File.WriteAllText(yd.ExecutablePath + ".err", err);
            File.WriteAllText(yd.ExecutablePath + ".code", code.ToString());
        }

        static string video(string id, string formats) {
            return "{\"title\":\"Clip " + id + "\",\"webpage_url\":\"@URL@#" + id + "\",\"formats\":[" + formats + "]}\n";
        }

        static string format(string id, string protocol, string vcodec, string acodec, int height) {
            return "{\"format\":\"" + id + "\",\"format_id\":\"" + id + "\",\"ext\":\"mp4\",\"protocol\":\"" + protocol + "\",\"url\":\"http://v.test/" + id
                + "\",\"vcodec\":\"" + vcodec + "\",\"acodec\":\"" + acodec + "\",\"height\":" + height + ",\"width\":" + height * 16 / 9 + "}";
        }

        static readonly string Formats = string.Join(",", format("720v", "https", "avc1.4d401f", "none", 720), format("audio", "https", "none", "mp4a.40.2", 0),
            format("360", "https", "avc1.42001e", "mp4a.40.2", 360), format("hls-480", "m3u8_native", "avc1.4d401e", "mp4a.40.2", 480));

        static Playlist resolve(string url, string resolver = null) { return ResolverManager.ResolvingTask.ResolveURL(url, resolver); }

        string serve(string body) {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
            l.Stop();
            http = new HttpListener();
            http.Prefixes.Add(prefix);
            http.Start();
            new Thread(() => {
                try {
                    while (true) {
                        var c = http.GetContext();
                        byte[] b = Encoding.UTF8.GetBytes(body);
                        c.Response.ContentType = "text/html; charset=utf-8";
                        c.Response.OutputStream.Write(b, 0, b.Length);
                        c.Response.Close();
                    }
                } catch (Exception) { }
            }) { IsBackground = true }.Start();
            return prefix;
        }

        [Fact]
        public void ResolveUrlCommands_AddEntriesAndHistory() {
            var ws = MainSettings.getCurrent().WindowSettings;
            bool keep = ws.KeepInHistory;
            ws.KeepInHistory = true;
            string[] files = { Path.Combine(dir, "a.mp4"), Path.Combine(dir, "b.mkv"), Path.Combine(dir, "c.webm") };
            foreach (var f in files) File.WriteAllText(f, "x");
            var queue = MainController.getInstance().commandQueue;
            var pc = MainController.getInstance().playlistController;
            var added = new System.Collections.Concurrent.ConcurrentQueue<string>();
            Action<List<PlaylistEntry>> onAdded = l => l.ForEach(e => added.Enqueue(e.URL));
            pc.EntriesAdded += onAdded;
            string missing = Path.Combine(dir, "missing.mp4"), failed = null;
            ResolverManager.FinishedResolving_Delegate onList = (t, r, f, ex) => { if (ex != null) failed = t.FriendlyName; };
            MainController.getInstance().resolverManager.FinishedResolving_List += onList;
            try {
                queue.enqueueCommand(new ResolveURL(files[0]));
                Assert.True(SpinWait.SpinUntil(() => added.Contains(files[0]), 30000));
                Assert.Equal(files[0], ws.History.Last());
                queue.enqueueCommand(new ResolveURLs(files.Skip(1).Append(missing).ToList()));
                Assert.True(SpinWait.SpinUntil(() => files.All(added.Contains) && failed != null, 30000));
                Assert.Equal(missing, failed); // the error names the link that failed
            } finally {
                pc.EntriesAdded -= onAdded;
                MainController.getInstance().resolverManager.FinishedResolving_List -= onList;
                ws.KeepInHistory = keep;
                ws.History.Remove(files[0]);
                queue.enqueueCommand(new ClearPlaylist());
                SpinWait.SpinUntil(() => pc.CurrentPlaylist.Entries.Count == 0, 5000);
            }
        }

        [Fact]
        public void YoutubeDL_FormatsBecomeQualities_PlaylistGivesEntries() {
            // c: a direct media link, whose codecs and audio bitrate yt-dlp leaves unknown (vcodec and abr null, no acodec)
            answer(video("a", Formats) + video("b", Formats) + video("c", "{\"format\":\"mp4 - unknown\",\"format_id\":\"mp4\",\"ext\":\"mp4\",\"protocol\":\"http\",\"url\":\"http://v.test/c\",\"vcodec\":null,\"abr\":null}"),
                "WARNING: [generic] Falling back on generic information extractor\n");
            var pl = resolve("http://site.test/list", Youtube_DL.PluginName);

            Assert.Equal(new[] { "http://site.test/list#a", "http://site.test/list#b", "http://site.test/list#c" }, pl.Entries.Select(e => e.URL));
            Assert.False(pl.Entries[2].StreamInformation.AvailableQualities.Single().VideoOnly);
            var q = pl.Entries[0].StreamInformation.AvailableQualities;
            Assert.Equal(new[] { 0, 360, 480, 720, 720 }, q.Select(x => x.Height));
            Assert.Equal(720, q.Single(x => x.SeperatedVideoAndAudio).Height);
            Assert.Equal("m3u8_native", q.Single(x => x.Height == 480).Protocol);
        }

        [Fact]
        public void YoutubeDL_Errors_OfferSearch_CarryHttpCodes_StopTheSearch() {
            answer("", "WARNING: unable to download webpage: HTTP Error 429: Too Many Requests\nERROR: 'some words' is not a valid URL. Set --default-search \"ytsearch\" (or run  yt-dlp \"ytsearch:some words\" ) to search YouTube\n", 1);
            var ex = Assert.Throws<StreamNotAvailableException>(() => resolve("some words"));
            Assert.Equal("Search", Assert.Single(ex.AttachedOptions).Name);
            Assert.Equal(new List<int> { 429 }, ex.ErrorCodes);

            // "inform when online" needs the full licence
            answer("", "ERROR: [twitch:stream] someone: someone is offline\n", 1);
            Assert.Empty(Assert.Throws<StreamNotAvailableException>(() => resolve("http://site.test/someone")).AttachedOptions);

            answer("", "ERROR: [generic] Unable to download webpage: HTTP Error 404: Not Found\n", 1);
            Assert.Contains("HTTP Error 404", Assert.Throws<StreamNotAvailableException>(() => resolve("http://site.test/gone")).Message);
        }

        [Fact]
        public void Http429_RunsConfiguredCommand() {
            var rs = MainSettings.getCurrent().ResolverSettings;
            string old = rs.CommandFor429Error, mark = Path.Combine(dir, "429");
            rs.CommandFor429Error = "touch \"" + mark + "\"";
            try {
                MainController.getInstance().resolverManager.HandleResolvingErrors(new List<int> { 403 });
                Thread.Sleep(500);
                Assert.False(File.Exists(mark));
                MainController.getInstance().resolverManager.HandleResolvingErrors(new List<int> { 429 });
                Assert.True(SpinWait.SpinUntil(() => File.Exists(mark), 5000));
            } finally {
                rs.CommandFor429Error = old;
            }
        }

        [Fact]
        public void PhantomJS_PlaylistAnswer_GivesEntries_ScChromIsOffOnLinux() {
            var pj = (PhantomJS_Resolver_Settings)PluginFactory.getInstance().getPluginInstance(PhantomJS_Resolver.PluginName).Settings;
            string oldExe = pj.ExecutablePath, js = Path.Combine(PhantomJS_Resolver_Settings.getScriptDirectory(), "0_resolvertest.js");
            Directory.CreateDirectory(Path.GetDirectoryName(js));
            File.WriteAllText(js, "//{\"URL_Regex\":\"pjs\\\\.test\"}\nvar page;\nphantom.exit();\n");
            string entry(int i) { return "{\"url\":\"http://v.test/" + i + ".mp4\",\"title\":\"Part " + i + "\",\"formats\":[{\"url\":\"http://v.test/" + i + ".mp4\",\"ext\":\"mp4\",\"protocol\":\"http\"}]}"; }
            pj.ExecutablePath = script("phantomjs", "echo '{\"title\":\"Page\",\"entries\":[" + entry(1) + "," + entry(2) + "]}'");
            try {
                pj.getAvailableScripts(true);
                var pl = resolve("http://pjs.test/page");
                Assert.Equal(new[] { "Part 1", "Part 2" }, pl.Entries.Select(e => e.FriendlyName));
                Assert.Equal(PhantomJS_Resolver.PluginName, pl.Entries[0].StreamInformation.ResolverName);
                Assert.Null(((URLResolverPlugin)PluginFactory.getInstance().getPluginInstance(ScChrom_Resolver.PluginName)).resolveURL("http://pjs.test/page"));
            } finally {
                pj.ExecutablePath = oldExe;
                File.Delete(js);
                pj.getAvailableScripts(true);
            }
        }

        [Fact]
        public void Mpd_GivesVideoAudioAndCombinedQualities() {
            string url = serve("<?xml version=\"1.0\"?><MPD xmlns=\"urn:mpeg:dash:schema:mpd:2011\" type=\"static\" mediaPresentationDuration=\"PT10.0S\"><Period id=\"0\" start=\"PT0.0S\">"
                + "<AdaptationSet contentType=\"video\"><Representation id=\"0\" mimeType=\"video/mp4\" codecs=\"avc1.f4000d\" bandwidth=\"36299\" width=\"320\" height=\"240\">"
                + "<SegmentTemplate timescale=\"10\" initialization=\"init$RepresentationID$.m4s\" media=\"c$RepresentationID$-$Number$.m4s\" startNumber=\"1\"><SegmentTimeline><S t=\"0\" d=\"50\" r=\"1\"/></SegmentTimeline></SegmentTemplate></Representation></AdaptationSet>"
                + "<AdaptationSet contentType=\"audio\"><Representation id=\"1\" mimeType=\"audio/mp4\" codecs=\"mp4a.40.2\" bandwidth=\"69227\">"
                + "<SegmentTemplate timescale=\"10\" initialization=\"init$RepresentationID$.m4s\" media=\"c$RepresentationID$-$Number$.m4s\" startNumber=\"1\"><SegmentTimeline><S t=\"0\" d=\"50\" r=\"1\"/></SegmentTimeline></SegmentTemplate></Representation></AdaptationSet></Period></MPD>") + "manifest.mpd";
            var si = Assert.Single(resolve(url).Entries).StreamInformation;

            Assert.Equal((MPD_Resolver.PLUGINNAME, 10), (si.ResolverName, si.TotalLength));
            Assert.Equal(new[] { "audio", "video", "both" }, si.AvailableQualities.Select(q => q.AudioOnly ? "audio" : q.VideoOnly ? "video" : q.SeperatedVideoAndAudio ? "both" : "?"));
            Assert.All(si.AvailableQualities, q => Assert.Equal("mpd", q.Protocol));
            Assert.True(si.SelectedQuality.SeperatedVideoAndAudio); // played directly with picture and sound
        }

        [Fact]
        public void GermanIptv_MapsChannelToItsStream() {
            answer("{\"title\":\"live\",\"webpage_url\":\"@URL@\",\"formats\":[" + format("hls-720", "m3u8_native", "avc1.64001f", "mp4a.40.2", 720) + "]}\n");
            var e = Assert.Single(resolve("https://www.zdf.de/live-tv").Entries);

            Assert.Equal(("ZDF Live TV", "https://www.zdf.de/live-tv"), (e.FriendlyName, e.URL));
            Assert.Equal("https://zdf-hls-01.akamaized.net/hls/live/2002460/de/high/master.m3u8", e.StreamInformation.SourceURL);
            Assert.Equal("720p", e.StreamInformation.AvailableQualities.Single().Format_code);
        }

        [Fact]
        public void YoutubeEnhanced_TakesFirstEntryWithOneQualityPerHeight() {
            answer(video("a", Formats + "," + format("720b", "https", "avc1.4d401f", "none", 720)) + video("b", Formats));
            var e = Assert.Single(resolve("http://site.test/video").Entries);

            Assert.Equal(("Youtube_Enhanced", "http://site.test/video#a"), (e.StreamInformation.ResolverName, e.URL));
            Assert.Equal(new[] { 0, 360, 480, 720 }, e.StreamInformation.AvailableQualities.Select(q => q.Height));
        }

        [Fact]
        public void LocalFiles_FolderGivesItsMediaFiles() {
            foreach (var f in new[] { "a.mp4", "b.mkv", "notes.txt" }) File.WriteAllText(Path.Combine(dir, f), "x");
            var pl = resolve(dir);

            Assert.Equal(new[] { "a.mp4", "b.mkv" }, pl.Entries.Select(e => e.FriendlyName).OrderBy(n => n));
            Assert.All(pl.Entries, e => Assert.Equal("local", e.StreamInformation.SelectedQuality.Protocol));
            Assert.Null(new LocalFiles().resolveURL(Path.Combine(dir, "notes.txt")));
        }

        [Theory]
        [InlineData("tcp://127.0.0.1:5000", "TCP 127.0.0.1:5000", "tcp")]
        [InlineData("udp://127.0.0.1:5000", "UDP 127.0.0.1:5000", "udp")]
        [InlineData("\\\\.\\pipe\\cam", "Namepipe cam", "pipe")]
        [InlineData("ffmpeg: -f lavfi -i testsrc", "testsrc", "ffmpeg")]
        [InlineData("desktop", "$DISPLAY", "ffmpeg")] // x11grab records the X display
        public void RawInputs_GetTheirProtocol(string url, string name, string protocol) {
            var e = Assert.Single(resolve(url).Entries);
            Assert.Equal((name.Replace("$DISPLAY", Environment.GetEnvironmentVariable("DISPLAY")), protocol), (e.FriendlyName, e.StreamInformation.SelectedQuality.Protocol));
        }

        [Fact]
        public void StreamInfo_ReadsOpenGraphOfPage() {
            string url = serve("<html><head><title>T</title><meta property=\"og:title\" content=\"OG Title\"><meta property=\"og:description\" content=\"OG text\"></head></html>");
            var info = StreamInfoFactory.GetStreamInfo(url);
            Assert.Equal(("OG Title", "OG text"), (info.Title, info.Description));
        }
    }
}
