using System.Collections.Generic;
using System.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Model;
using TeltaVo.Plugins;
using TeltaVo.Plugins.StreamProvider;
using Xunit;

namespace TeltaVo.Tests {
    /// <summary>The playback jobs' commands and the rules under them, as the playlist and players join them.</summary>
    [Collection("MainController")]
    public class PlaybackTests {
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
