using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins;
using TeltaVo.Plugins.Player;
using TeltaVo.Plugins.StreamProvider;
using Xunit;

namespace TeltaVo.Tests {
    /// <summary>The playback jobs' commands and the rules under them, as the playlist and players join them.</summary>
    [Collection("MainController")]
    public class PlaybackTests {
        [Fact]
        public void PlayStream_PlayerReadsEntryFromLocalProvider_FreeVersionRefusesSecondPlayer() {
            string file = Path.Combine(Path.GetTempPath(), "p9b_" + Guid.NewGuid().ToString("N") + ".mp4");
            Process.Start(new ProcessStartInfo("ffmpeg", "-v error -f lavfi -i testsrc=duration=30:size=160x120:rate=10 -movflags +faststart \"" + file + "\"") { UseShellExecute = false }).WaitForExit();
            var e = new PlaylistEntry("p9b", file, new StreamInformation(file, "p9b", null, new List<QualityEntry> { new QualityEntry(file, protocol: "local", extension: "mp4") }));
            var pm = MainController.getInstance().playerManager;
            var mpv = (MPVSettings)PluginFactory.getInstance().Default_PlayerPlugin.Settings;
            var oldArgs = mpv.advancedSettings;
            mpv.advancedSettings = new List<string> { "--vo=null", "--ao=null" }; // mpv as the program starts it, without window and sound
            var paths = new BlockingCollection<string>();
            var removed = new BlockingCollection<PlayerPlugin>();
            EventHandler<Tuple<string, string>> changed = (s, t) => paths.Add(t.Item2);
            Action<PlayerPlugin> added = p => p.RemoteControl.StreamChanged += changed;
            pm.PlayerAdded += added;
            pm.PlayerRemoved += removed.Add;
            try {
                new AddPlaylistEntries(e).execute();
                new PlayStream(e).execute();
                string path;
                Assert.True(paths.TryTake(out path, 20000), "player got no stream");
                Assert.StartsWith("http://localhost:", path); // the HTTP provider in front of the entry's buffer
                for (int i = 0; i < 100 && e.CurPosition < 2; i++) System.Threading.Thread.Sleep(200);
                Assert.True(e.CurPosition >= 2, "player did not play");
                Assert.Throws<MissingFullLicenseException>(() => new PlayInNewPlayer(e, (PlayerPlugin)null).execute());
            } finally {
                new ClosePlayer(null, true).execute();
                removed.TryTake(out _, 10000);
                pm.PlayerAdded -= added;
                pm.PlayerRemoved -= removed.Add;
                mpv.advancedSettings = oldArgs;
                new RemovePlaylistEntries(e).execute();
                File.Delete(file);
            }
        }

        [Fact]
        public void ChangeQuality_PicksLowestAndHighestByResolution() {
            QualityEntry lo = new QualityEntry("http://127.0.0.1/lo", "", "200", "m3u8_native", "mp4", width: 160, height: 120),
                hi = new QualityEntry("http://127.0.0.1/hi", "", "500", "m3u8_native", "mp4", width: 320, height: 240);
            var e = new PlaylistEntry("x", "http://127.0.0.1/x", new StreamInformation("http://127.0.0.1/x", "x", null, new List<QualityEntry> { lo, hi }));
            new ChangeQuality(e, ChangeQuality.QualityType.Lowest).execute();
            Assert.Same(lo, e.StreamInformation.SelectedQuality);
            new ChangeQuality(e, ChangeQuality.QualityType.Highest).execute();
            Assert.Same(hi, e.StreamInformation.SelectedQuality);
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
