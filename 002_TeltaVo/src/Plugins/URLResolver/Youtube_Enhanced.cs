using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using System.IO.Compression;
using TeltaVo.Helper;
using TeltaVo.Exceptions;
using TeltaVo.Controller;
using System.Net.Http;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Youtube_Enhanced is a wrapped class which uses Youtube_DL and YoutubeExtractor (in this order)
    /// Use this class because Youtube_DL may fail sometimes and YoutubeExtractor has support for UserPLs and Channels
    /// This Wrapped class will simplify usage for the user and plugins
    /// </summary>
    public class Youtube_Enhanced : URLResolverPlugin
    {
        public string Name { get { return "Youtube_Enhanced"; } }
        public PluginSettings Settings { get; private set; }
        public string ResolvedURL { get; private set; }

        public Youtube_Enhanced()
        {
            Settings = new Youtube_Enhanced_Settings();
        }

        /// <summary>
        /// Analyzes the given URL and returns a valid playAble URL. Throws and exception if URL can not be resolved
        /// </summary>
        /// <param name="url">Unresolved URL provided by the user</param>
        /// <returns>Playable Playlist</returns>
        /// <exception cref="ArgumentException">Thrown if URL could not be resolved</exception>       
        public Playlist resolveURL(string url)
        {
            PlaylistEntry pe = null;
            Playlist pl = null;

            try
            {
                Logger.Verbose("Enhanced. Resolving with YT-DL");
                pe = resolveWithYTDL(url);

                var qes = removeDoubles(pe.StreamInformation.AvailableQualities); //Some streams have different qualities available with multiple times the same height. Remove the heigher bitrates because we will never use them anyway
                // The entry is rebuilt so this plugin's Name is the source and the first remaining
                // quality is the default. qes.First() throws on an empty list, which also leads to
                // the fallback.
                pe = new PlaylistEntry(pe.FriendlyName, pe.URL, new StreamInformation(pe.StreamInformation.ResolvedURL, pe.FriendlyName, this.Name, qes, qes.First()));
                pl = new Playlist();
                pl.Add(pe);

                return pl;
            }
            catch (Exception exc)
            {
                Logger.Verbose("Enhanced. YT-DL Failed with " + exc.Message);
            }

            Logger.Verbose("Enhanced. Resolving with YoutubeExtractor");

            // A link the fallback can't take is not this resolver's either.
            pl = ((URLResolverPlugin)PluginFactory.getInstance().getPluginInstance(typeof(YoutubeExtractor))).resolveURL(url);
            if (pl == null)
                return null;
            resolveWithBackup(pl);

            return pl;
        }

        /// <summary>
        /// Resolves the url given by the user/youtube with YT-DL
        /// </summary>
        private PlaylistEntry resolveWithYTDL(string url)
        {
            var tmpPl = ((URLResolverPlugin)PluginFactory.getInstance().getPluginInstance(typeof(Youtube_DL))).resolveURL(url);

            if (tmpPl == null || tmpPl.Entries.Count == 0)
            {
                throw new QualityNotAvailableException("Stream not available", false);
            }

            var tmpPe = tmpPl.Entries.First();

            return tmpPe;
        }

        /// <summary>
        /// Resolves the current Playlist with YT-DL
        /// </summary>
        private void resolveWithBackup(Playlist tmpPl)
        {
            // Invalid entries are removed first so that every remaining Url can be resolved by
            // Youtube_DL.
            tmpPl.removeInvalidPlaylistEntries();

            foreach (var pe in tmpPl.Entries)
            {
                // Any entry Youtube_DL cannot resolve throws, so the whole fallback fails and no
                // partial playlist is returned.
                var si = resolveWithYTDL(pe.URL).StreamInformation;
                var tmpQes = removeDoubles(si.AvailableQualities);
                // StreamInformation is replaced on the same entry, so the returned playlist is the
                // object YoutubeExtractor gave back, changed in place.
                pe.StreamInformation = new StreamInformation(si.ResolvedURL, pe.FriendlyName, this.Name, tmpQes, tmpQes.First());
            }
        }

        /// <summary>
        /// Removes QE's with the same height
        /// </summary>
        private List<QualityEntry> removeDoubles(List<QualityEntry> allQes)
        {
            var result = new List<QualityEntry>();

            var tmpHeights = new List<int>();

            foreach (var qe in allQes)
            {
                if (!tmpHeights.Contains(qe.Height))
                {
                    result.Add(qe);
                    tmpHeights.Add(qe.Height);
                }
            }

            return result;
        }

        public void setAsDefault(TeltaVo.Model.QualityEntry qe)
        {
            //we don't store this setting
        }

        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        public void Dispose()
        {
            //nothing to dispose here
        }

        /// <summary>
        /// Stores when a youtube stream url expires, so the stream providers renew it five minutes before.
        /// </summary>
        public static void addAdditionalInfo(QualityEntry qe)
        {
            if (qe is LazyQualityEntry || qe.Stream_url == null) return;
            var m = System.Text.RegularExpressions.Regex.Match(qe.Stream_url, @"expire[=/](\d+)");
            if (!m.Success) return;
            long secondsLeft = long.Parse(m.Groups[1].Value) - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (qe.AdditionalValues == null) qe.AdditionalValues = new Dictionary<string, object>();
            qe.AdditionalValues[StreamProvider.HLS_StreamProvider.Seconds_Between_Renewels] = (int)Math.Max(60, secondsLeft - 300);
        }

        /// <summary>
        /// The ytInitialData object of a youtube page, an empty object if the page has none.
        /// </summary>
        public static JObject GetYtPageJson(string pageContent)
        {
            var m = System.Text.RegularExpressions.Regex.Match(pageContent ?? "", @"ytInitialData""?\]?\s*=\s*\{");
            if (!m.Success) return new JObject();
            using (var reader = new JsonTextReader(new System.IO.StringReader(pageContent.Substring(m.Index + m.Length - 1))))
                return JObject.Load(reader);
        }

        /// <summary>
        /// The featured (live) video of a channel page, else its first video; null if there is none.
        /// </summary>
        public static Info GetStreamInfoFromJSON(JObject json)
        {
            JToken vr = json.SelectTokens("$..channelFeaturedContentRenderer..videoRenderer").FirstOrDefault() ?? json.SelectTokens("$..videoRenderer").FirstOrDefault();
            if (vr == null || vr["videoId"] == null) return null;
            return new Info() { URL = "https://www.youtube.com/watch?v=" + vr["videoId"], Title = getText(vr["title"]), Description = getText(vr["descriptionSnippet"]) };
        }

        private static string getText(JToken t)
        {
            if (t == null) return null;
            return (string)t["simpleText"] ?? string.Concat(((t["runs"] as JArray) ?? new JArray()).Select(r => (string)r["text"]));
        }

        /// <summary>
        /// Channel of a video from its page; null if the page names none.
        /// </summary>
        public static ChannelInfo GetChannelInfoFromVideoUrl(string url)
        {
            string page = LansaRio.Common.getSite(url, 5000);
            if (page == null) throw new System.Net.WebException("Failed to load " + url);
            var id = System.Text.RegularExpressions.Regex.Match(page, "\"channelId\":\"([\\w-]+)\"");
            if (!id.Success) return null;
            var author = System.Text.RegularExpressions.Regex.Match(page, "\"author\":\"(.*?)\"");
            return new ChannelInfo() { ChannelUrl = "https://www.youtube.com/channel/" + id.Groups[1].Value, ChannelName = author.Success ? System.Text.RegularExpressions.Regex.Unescape(author.Groups[1].Value) : null };
        }
    }

    public class Info
    {
        public string URL { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public Info() { /*nothing here*/ }
    }

    public class ChannelInfo
    {
        public string ChannelName { get; set; }
        public string ChannelUrl { get; set; }

        public ChannelInfo() { /*nothing here*/ }
    }
}
