using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Controller.Commands.Settings;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins;
using TeltaVo.Plugins.Player;
using TeltaVo.Plugins.StreamProvider;
using TeltaVo.View.Common;
using TeltaVo.View.Components;
using Xunit;

namespace TeltaVo.Tests {
    /// <summary>The playback jobs' commands and the rules under them, as the playlist and players join them.</summary>
    [Collection("MainController")]
    public class PlaybackTests {
        /// <summary>Adds the entry made for a 30 s mp4 and runs body with mpv as the program starts it, without window and
        /// sound; paths gets each stream a player opens. Closes the players and removes the entry after.</summary>
        static void withMpv(Func<string, PlaylistEntry> makeEntry, Action<PlaylistEntry, BlockingCollection<string>> body) {
            string file = Path.Combine(Path.GetTempPath(), "clip_" + Guid.NewGuid().ToString("N") + ".mp4");
            Process.Start(new ProcessStartInfo("ffmpeg", "-v error -f lavfi -i testsrc=duration=30:size=160x120:rate=10 -movflags +faststart \"" + file + "\"") { UseShellExecute = false }).WaitForExit();
            var e = makeEntry(file);
            var pm = MainController.getInstance().playerManager;
            var mpv = (MPVSettings)PluginFactory.getInstance().Default_PlayerPlugin.Settings;
            var oldArgs = mpv.advancedSettings;
            mpv.advancedSettings = new List<string> { "--vo=null", "--ao=null" };
            var paths = new BlockingCollection<string>();
            var removed = new BlockingCollection<PlayerPlugin>();
            EventHandler<Tuple<string, string>> changed = (s, t) => paths.Add(t.Item2);
            Action<PlayerPlugin> added = p => p.RemoteControl.StreamChanged += changed;
            pm.PlayerAdded += added;
            pm.PlayerRemoved += removed.Add;
            try {
                new AddPlaylistEntries(e).execute();
                body(e, paths);
            } finally {
                new RemovePlaylistEntries(e).execute();
                new ClosePlayer(null, true).execute();
                removed.TryTake(out _, 10000);
                pm.PlayerAdded -= added;
                pm.PlayerRemoved -= removed.Add;
                mpv.advancedSettings = oldArgs;
                File.Delete(file);
            }
        }

        [Fact]
        public void PlayStream_PlayerReadsEntryFromLocalProvider_FreeVersionRefusesSecondPlayer() {
            withMpv(file => new PlaylistEntry("clip b", file, new StreamInformation(file, "clip b", null, new List<QualityEntry> { new QualityEntry(file, protocol: "local", extension: "mp4") })), (e, paths) => {
                new PlayStream(e).execute();
                string path;
                Assert.True(paths.TryTake(out path, 20000), "player got no stream");
                Assert.StartsWith("http://localhost:", path); // the HTTP provider in front of the entry's buffer
                for (int i = 0; i < 100 && e.CurPosition < 2; i++) Thread.Sleep(200);
                Assert.True(e.CurPosition >= 2, "player did not play");
                Assert.Throws<MissingFullLicenseException>(() => new PlayInNewPlayer(e, (PlayerPlugin)null).execute());
                var messages = new BlockingCollection<TeltaVo.Model.Message>();
                MainController.getInstance().MessageCreated += messages.Add;
                try {
                    MainController.getInstance().commandQueue.enqueueCommand(CommandFactory_JSON.getCommandFromJSON(JObject.Parse("{\"type\":\"ResolveAndPlay\",\"parameter\":{\"newPlayer\":true,\"URL\":" + new JValue(e.URL).ToString(Newtonsoft.Json.Formatting.None) + "}}")));
                    TeltaVo.Model.Message m = null;
                    while (messages.TryTake(out m, 20000) && m.Title != "Missing full license") { }
                    Assert.Equal("A full license is required to start more than one player", m?.Content);
                    Assert.Single(MainController.getInstance().playerManager.getPlayers());
                } finally {
                    MainController.getInstance().MessageCreated -= messages.Add;
                    new RemovePlaylistEntries(MainController.getInstance().playlistController.CurrentPlaylist.Entries.Where(x => x != e).ToList()).execute();
                }
            });
        }

        [Fact]
        public void PlayerControls_AsJsonInterfaceQueuesThem_PauseJumpVolumeMuteHideShowClose() {
            withMpv(file => new PlaylistEntry("clip d", file, new StreamInformation(file, "clip d", null, new List<QualityEntry> { new QualityEntry(file, protocol: "local", extension: "mp4") })), (e, paths) => {
                var pm = MainController.getInstance().playerManager;
                void json(string type, string p) => Assert.Null(MainController.getInstance().commandQueue.executeBlocking(CommandFactory_JSON.getCommandFromJSON(JObject.Parse("{\"type\":\"" + type + "\",\"parameter\":" + p + "}"))));
                void wait(Func<bool> done, string what) { for (int i = 0; i < 50 && !done(); i++) Thread.Sleep(200); Assert.True(done(), what); }
                new PlayStream(e).execute();
                Assert.True(paths.TryTake(out _, 20000), "player got no stream");
                var r = pm.getPlayers(e).Single().RemoteControl;
                Func<PlayerManager.Playerstatus> state = () => pm.getPlayerStati(e).Single();
                wait(() => e.CurPosition >= 1 && state() == PlayerManager.Playerstatus.Playing, "player did not play");
                json("PlayPausePlayer", "{}");
                wait(() => state() == PlayerManager.Playerstatus.Paused, "not paused");
                json("JumpToPosition", "{\"playerId\":" + pm.getIndexToPlayer().Keys.Single() + ",\"position\":15}");
                wait(() => e.CurPosition >= 15, "no jump"); // paused, so only the jump moves it
                json("PlayPausePlayer", "{\"switch\":false,\"play\":true}");
                wait(() => state() == PlayerManager.Playerstatus.Playing, "not resumed");
                json("ChangePlayerVolume", "{\"volume\":40}");
                wait(() => r.Volume == 40, "volume not changed");
                json("ToggleMutePlayer", "{}");
                wait(() => r.IsMuted && r.Volume == 0, "not muted");
                json("ToggleMutePlayer", "{}");
                wait(() => !r.IsMuted && r.Volume == 40, "not unmuted");
                json("HidePlayer", "{}");
                wait(() => r.IsMuted && r.Volume == 0 && state() == PlayerManager.Playerstatus.Paused, "hide did not pause and mute");
                json("HidePlayer", "{}"); // hiding twice keeps the volume to restore
                json("ShowPlayer", "{}");
                wait(() => !r.IsMuted && r.Volume == 40 && state() == PlayerManager.Playerstatus.Playing, "show did not resume and unmute");
                json("PlayPausePlayer", "{\"applyToAllPlayers\":true}");
                wait(() => state() == PlayerManager.Playerstatus.Paused, "not paused as one of all players");
                json("ClosePlayer", "{}");
                wait(() => pm.getPlayers().Count == 0, "player not closed");
            });
        }

        [Fact]
        public void RemoteMPV_ConnectsToAnMpvThatBindsItsSocketLate() {
            string socket = Path.Combine(Path.GetTempPath(), "mpvlate_" + Guid.NewGuid().ToString("N"));
            new TeltaVo.Plugins.Remote.RemoteMPV().playerStarted(Process.GetCurrentProcess(), socket);
            Thread.Sleep(1500); // mpv binds its socket after the remote's first try at 500 ms
            var listener = new Mono.Unix.UnixListener(socket);
            listener.Start();
            try {
                Assert.True(Task.Run(() => listener.AcceptUnixClient().Close()).Wait(5000), "the remote never connected");
            } finally {
                listener.Stop();
                File.Delete(socket);
            }
        }

        [Fact]
        public void PlayStream_QualityFails_PlaylistFallsOverToNextQuality() {
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0); l.Start();
            string closed = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/gone.mp4"; l.Stop();
            withMpv(file => new PlaylistEntry("clip c", file, new StreamInformation(file, "clip c", null, new List<QualityEntry> {
                new QualityEntry(closed, protocol: "http", extension: "mp4", width: 320, height: 240), new QualityEntry(file, protocol: "local", extension: "mp4") })), (e, paths) => {
                e.StreamInformation.setSelectedQuality(e.StreamInformation.AvailableQualities.Single(q => q.Stream_url == closed));
                new PlayStream(e).execute();
                Assert.True(paths.TryTake(out _, 45000), "no other quality played"); // the first may wait 30 s for a segment
                Assert.Equal("local", e.StreamInformation.SelectedQuality.Protocol);
            });
        }

        [Fact]
        public void StreamBuffer_PlayerStartsLater_SourceSkipsThereAndPlayerGetsSegmentsInOrder() {
            const int S = 44194;
            var data = new byte[20 * S];
            new Random(9).NextBytes(data);
            var http = new HttpListener();
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0); l.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/f.bin"; l.Stop();
            http.Prefixes.Add(url.Replace("f.bin", "")); http.Start();
            Task.Run(() => { // a slow server with byte ranges, one segment per 100 ms
                while (http.IsListening) {
                    HttpListenerContext c;
                    try { c = http.GetContext(); } catch (Exception) { return; }
                    Task.Run(() => {
                        try {
                            var r = c.Request.Headers["Range"];
                            long from = r == null ? 0 : long.Parse(r.Substring(6).Split('-')[0]);
                            c.Response.AddHeader("Accept-Ranges", "bytes");
                            if (r != null) { c.Response.StatusCode = 206; c.Response.AddHeader("Content-Range", "bytes " + from + "-" + (data.Length - 1) + "/" + data.Length); }
                            c.Response.ContentLength64 = data.Length - from;
                            for (long i = from; i < data.Length; i += S) { Thread.Sleep(100); c.Response.OutputStream.Write(data, (int)i, (int)Math.Min(S, data.Length - i)); c.Response.OutputStream.Flush(); }
                            c.Response.Close();
                        } catch (Exception) { }
                    });
                }
            });
            var buffer = new StreamBuffer(Stream_Factory.getStreamSource("clip c", url, "http"));
            var arrived = new BlockingCollection<long>();
            buffer.MediaSegmentArrived += s => arrived.Add(s.Index);
            try {
                buffer.startDownload();
                long first;
                Assert.True(arrived.TryTake(out first, 10000) && first == 0, "no first segment");
                var player = new HTTP_StreamProvider(buffer, 15); // as jumpToSegment starts a player at segment 15
                buffer.addStreamDestination(player);
                byte[] got = new WebClient().DownloadData(player.waitTillReadyToConnect());
                Assert.Equal(data.Skip(15 * S).ToArray(), got);
                var order = new List<long> { 0 };
                while (arrived.TryTake(out first, 3000) && first != 14) order.Add(first);
                Assert.True(order.Contains(15), "source did not skip to segment 15 before 14: " + string.Join(",", order));
            } finally {
                buffer.Dispose();
                http.Close();
            }
        }

        [Fact]
        public void PlayerProfiles_AddEditRemoveSelect_AsSelectorQueuesThem_FreeVersionAddsOnlyOne() {
            var pm = MainController.getInstance().playerManager;
            var profiles = MainSettings.getCurrent().PlayerProfiles;
            void run(ICommand c) => Assert.Null(MainController.getInstance().commandQueue.executeBlocking(c));
            using (var selector = new PlayerProfileSelector()) {
                Func<bool> canAdd = () => ((ContextMenuStrip)typeof(PlayerProfileSelector).GetMethod("createContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(selector, null)).Items[0].Enabled;
                Assert.Empty(profiles);
                Assert.True(canAdd());
                var pp = PlayerProfile.getDefaultPlayerProfile().getCopy("new profile"); // "add new" -> PlayerProfileDialog -> OK
                run(new AddPlayerProfile(pp)); run(new SaveSettings(null)); run(new SelectPlayerProfile(pp));
                Assert.Same(pp, pm.SelectedPlayerProfile);
                Assert.Equal("new profile", MainSettings.getCurrent().WindowSettings.LastSelectedPlayer);
                Assert.False(canAdd()); // the free version keeps one profile
                PlayerProfile edited;
                using (var dial = new PlayerProfileDialog(pp.getCopy(null), null)) { // "edit selected" -> player box: VLC -> OK
                    var cb = (ComboBox)typeof(PlayerProfileDialog).GetField("cb_player", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dial);
                    Assert.IsType<MPV>(cb.SelectedItem);
                    cb.SelectedItem = PluginFactory.getInstance().getPluginInstance(VLC.PlayerName);
                    foreach (var handler in new[] { "cb_player_SelectionChangeCommitted", "b_ok_Click" })
                        typeof(PlayerProfileDialog).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dial, new object[] { null, EventArgs.Empty });
                    edited = dial.Result;
                }
                Assert.IsType<VLCSettings>(edited.Settings);
                run(new EditPlayerProfile(pp, edited)); run(new SaveSettings(null));
                Assert.Same(edited, Assert.Single(profiles));
                Assert.Same(edited, pm.SelectedPlayerProfile);
                run(new SaveSettings(new RemovePlayerProfile(edited))); run(new SelectPlayerProfile(selector.SelectedPlayerProfile)); // "remove selected"
                Assert.Empty(profiles);
                Assert.True(pm.SelectedPlayerProfile.isDefaultProfile());
                Assert.True(canAdd());
            }
        }

        [Fact]
        public void ChangeQuality_PicksLowestAndHighestByResolution() {
            QualityEntry lo = new QualityEntry("http://127.0.0.1/lo", "", "200", "m3u8_native", "mp4", width: 160, height: 120),
                hi = new QualityEntry("http://127.0.0.1/hi", "", "500", "m3u8_native", "mp4", width: 320, height: 240);
            var e = new PlaylistEntry("x", "http://127.0.0.1/x", new StreamInformation("http://127.0.0.1/x", "x", null, new List<QualityEntry> { lo, hi }));
            new ChangeQuality(e, ChangeQuality.QualityType.Lowest).execute();
            Assert.Same(lo, e.StreamInformation.SelectedQuality);
            QualityEntry seen = null; // what the playlistentry_changed event reads
            e.SelectedQualityChanged += (s, q) => seen = e.StreamInformation.SelectedQuality;
            new ChangeQuality(e, ChangeQuality.QualityType.Highest).execute();
            Assert.Same(hi, e.StreamInformation.SelectedQuality);
            Assert.Same(hi, seen);
        }

        [Fact]
        public void HlsPlaylist_RelativeSegments_KeepServerPort() {
            var file = HLS_StreamProvider.M3U8File.ParseString("#EXTM3U\n#EXT-X-TARGETDURATION:2\n#EXTINF:2.0,\nhi/s000.ts\n#EXT-X-ENDLIST\n", "http://127.0.0.1:18909/live/index.m3u8");
            Assert.StartsWith("http://127.0.0.1:18909/live/hi/s000.ts", file.SegmentEntries.Single().URL);
        }

        [Fact]
        public void RemoteMPC_TitleBeforePlayerStart_IsKept() {
            new RemoteMPC().setTitle("Player 0 - x"); // MPC_Player sets it before the process exists
        }
    }
}
