using LansaRio;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Youtube resolver for playlist, user and channel pages: reads their video ids from the page
    /// and resolves each video with Youtube_DL.
    /// </summary>
    public class YoutubeExtractor : URLResolverPlugin
    {
        public string Name { get { return "YoutubeExtractor"; } }
        public PluginSettings Settings { get; private set; }
        public string ResolvedURL { get; private set; }

        public YoutubeExtractor()
        {
            Settings = new EmptyPluginSettings(typeof(YoutubeExtractor));
        }

        public Playlist resolveURL(string url)
        {
            ResolvedURL = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !(uri.Host.ToLower().EndsWith("youtube.com") || uri.Host.ToLower().EndsWith("youtu.be")))
                return null;
            // single videos are left to Youtube_DL
            if ((url.Contains("v=") || uri.Host.ToLower().EndsWith("youtu.be")) && !url.Contains("list="))
                return null;
            string page = Common.getSite(url, 5000);
            if (string.IsNullOrWhiteSpace(page)) return null;

            JObject json = Youtube_Enhanced.GetYtPageJson(page);
            var ytdl = (URLResolverPlugin)PluginFactory.getInstance().getPluginInstance(typeof(Youtube_DL));
            var result = new Playlist((string)json.SelectTokens("$.metadata..title").FirstOrDefault());
            var ids = new HashSet<string>();
            foreach (JProperty p in json.Descendants().OfType<JProperty>().Where(p => p.Name == "videoRenderer" || p.Name == "playlistVideoRenderer" || p.Name == "gridVideoRenderer").ToList())
            {
                string id = (string)p.Value["videoId"];
                if (id == null || !ids.Add(id)) continue;
                try
                {
                    Playlist video = ytdl.resolveURL("https://www.youtube.com/watch?v=" + id);
                    if (video != null && video.Entries.Count > 0) result.Add(video.Entries.First());
                }
                catch (Exception ex)
                {
                    MainController.writeDebug(this, "Skipped video " + id + ": " + ex.Message);
                }
            }
            return result.Entries.Count > 0 ? result : null;
        }

        public void setAsDefault(QualityEntry qe)
        {
        }

        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        public void Dispose()
        {
        }
    }
}
