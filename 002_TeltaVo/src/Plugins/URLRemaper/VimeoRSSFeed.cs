using System;
using System.Linq;
using TeltaVo.Controller;

namespace TeltaVo.Plugins.URLRemaper {
    /// <summary>
    /// Turns a vimeo.com user, channel or album page address into its feed address, and returns
    /// null for any other address.
    /// </summary>
    public class VimeoRSSFeed : URLRemapper, Plugin {
        public string Name => "VimeoRSSFeed_Remapper";
        public PluginSettings Settings { get; private set; }
        public VimeoRSSFeed() {
            Settings = new EmptyPluginSettings(typeof(VimeoRSSFeed));
        }
        public void Dispose() {

        }

        public void initialize(PluginSettings settings) {
            this.Settings = settings;
        }
        public string remap(string url) {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) {
                return null;
            }
            if (uri.Host.ToLower() != "vimeo.com") {
                return null;
            }
            if (uri.Segments.Count() < 2) {
                return null;
            }
            if (uri.Segments.Count() == 2) {
                return "https://vimeo.com/" + uri.Segments[1].ToLower().Replace("/", "") + "/videos/rss";
            }
            if (uri.Segments.Count() == 3) {
                // Path parts keep their trailing "/" and are lowercased, so both are stripped
                // before comparing and building the address.
                if (uri.Segments[1].ToLower().Replace("/", "") == "channels") {
                    return "https://vimeo.com/channels/" + uri.Segments[2].ToLower().Replace("/", "") + "/videos/rss";
                } else if (uri.Segments[1].ToLower().Replace("/", "") == "album") {
                 return "https://vimeo.com/album/" + uri.Segments[2].ToLower().Replace("/", "") + "/rss";
                }
            }
            return null;
      }
    }
}
