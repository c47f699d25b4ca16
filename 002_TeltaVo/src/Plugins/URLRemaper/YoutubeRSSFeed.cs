using System;
using System.Linq;
using TeltaVo.Controller;

namespace TeltaVo.Plugins.URLRemaper {
    /// <summary>
    /// Turns a YouTube or youtu.be playlist, watch, user or channel address into its videos.xml
    /// feed address, and returns null otherwise.
    /// </summary>
    public class YoutubeRSSFeed : URLRemapper, Plugin {
        public string Name => "YoutubeRSSFeed_Remapper";
        public PluginSettings Settings { get; private set; }
        public YoutubeRSSFeed() {
            Settings = new EmptyPluginSettings(typeof(YoutubeRSSFeed));
        }
        public void Dispose() {

        }

        public void initialize(PluginSettings settings) {
            this.Settings = settings;
        }
        public string remap(string url) {
            string user;
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) {
                return null;
            }
            bool isYoutube = uri.Host.ToLower() == "youtube.com"||uri.Host.ToLower()=="www.youtube.com";
            if (!(uri.Host.ToLower() == "youtu.be"||uri.Host.ToLower()=="www.youtu.be") && !isYoutube) {
                return null;
            }
            //check for playlist
            if (uri.Segments.Count() == 2) {
                if (uri.Segments[1].ToLower() == "playlist" || uri.Segments[1].ToLower() == "watch") {//note: watch urls can have playlists, and i can not detect the difference between
                    //playlist link and other links
                    if (uri.Query != null && uri.Query.ToLower().Contains("list=")) {
                        // The playlist id runs from "list=" up to the next "&" or the end of the
                        // query. For example "?v=a1&list=PL9&index=2" gives "PL9".
                        int playlistStart = uri.Query.ToLower().IndexOf("list=") + "list=".Length;
                        string playlistId = uri.Query.Substring(playlistStart);
                        if (playlistId.Contains("&")) {
                            playlistId = playlistId.Substring(0, playlistId.IndexOf("&"));
                        }
                        return "https://www.youtube.com/feeds/videos.xml?playlist_id=" + playlistId;
                    }
                }
            }

            // Watch and playlist addresses without "list=" fall through to here, and with only two
            // segments they return null.
            if (uri.Segments.Count() < 3) {
                return null;
            }
            // Segments keep their trailing "/", so the first part is compared as "user/" or
            // "channel/". Parts after the id are ignored, so ".../channel/UC1/videos" gives
            // channel_id=UC1.
            user = uri.Segments[2].Replace("/", "");
            if (uri.Segments[1].ToLower() == "user/") {
                return "https://www.youtube.com/feeds/videos.xml?user=" + user;
            } else if (uri.Segments[1].ToLower() == "channel/") {
                string channelId = uri.Segments[2].Replace("/", "");
                return "https://www.youtube.com/feeds/videos.xml?channel_id=" + channelId;
            }
            return null;
        }
    }
}
