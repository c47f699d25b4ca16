/*
 * Builds StreamStatus objects for YouTube channel pages and YouTube subtitle tracks. GetStreamInfo
 * fetches a channel page through _getPageContent, reads its embedded JSON via Youtube_Enhanced,
 * and combines channel metadata with the current stream info. _getPageContent keeps a shared
 * five-minute page cache that both GetStreamInfo and GetAvailableSubtitles write; only
 * GetAvailableSubtitles reads from it. The subtitle path runs in order: GetAvailableSubtitles
 * lists tracks with download URLs, GetSubtitle downloads one, and ConvertYoutubeSubToVTT turns the
 * XML transcript into WebVTT. GetStreamInfoHTML and GetVideoInfoHTML are static builders that turn
 * an already fetched result dictionary into HTML.
 */
using System;
using System.IO;
using System.Xml;
using System.Web;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using TeltaVo.Model;
using TeltaVo.Controller;
using LansaRio;
using LansaRio.Serialization;
using Newtonsoft.Json.Linq;
using TeltaVo.View;
using TeltaVo.Plugins.URLResolver;
using System.Globalization;

namespace TeltaVo.Plugins.StreamInfoProvider
{
    public class StreamInfo_Youtube: StreamInfoPlugin
    {
        public string Name
        {
            get { return "StreamInfo_Youtube"; }
        }
        public PluginSettings Settings { get; private set; }

        public StreamInfo_Youtube()
        {
            this.Settings = new EmptyPluginSettings(typeof(StreamInfo_Youtube));
        }

        
        public void initialize(PluginSettings settings)
        {
            this.Settings = settings;
        }

        public StreamStatus GetStreamInfo(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;
            Uri uri = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                return null;

            // Only these four exact hosts are accepted; other subdomains such as m.youtube.com
            // return null.
            bool youtubeURLPrefix = uri.Host.ToLower() == "youtube.com" || uri.Host.ToLower() == "www.youtube.com";
            if (uri.Host.ToLower() != "youtu.be" && uri.Host.ToLower() != "www.youtu.be" && !youtubeURLPrefix)
                return null;

            // Only channel and user pages are handled here; plain video links return null.
            if (!url.ToString().ToLower().Contains("/channel/") && !url.ToString().ToLower().Contains("/user/"))
                return null;


            // The cache is bypassed so live state is always fresh, but the fetched page is still
            // stored for later subtitle lookups.
            string pageContent = _getPageContent(url, true);
            if (string.IsNullOrWhiteSpace(pageContent))
                return null;

            // Both metadata and channelMetadataRenderer must be present; otherwise the page is not
            // treated as a channel and null is returned.
            JObject jsonContent = Youtube_Enhanced.GetYtPageJson(pageContent);
            if (jsonContent["metadata"] == null)
                return null;
            if (jsonContent["metadata"]["channelMetadataRenderer"] == null)
                return null;

            var metadataRenderer = jsonContent["metadata"]["channelMetadataRenderer"];
            TeltaVo.Plugins.URLResolver.Info streamInfo = TeltaVo.Plugins.URLResolver.Youtube_Enhanced.GetStreamInfoFromJSON(jsonContent);
            

            string desc = null;
            string username = metadataRenderer["title"].ToString();
            string name = null;
            string preview = null;
            string vid = null;
            string goto_url = null;
            string pp_url = null;

            if (streamInfo != null)
            {
                desc = streamInfo.Description;
                name = streamInfo.Title;
                goto_url = streamInfo.URL;
            }

            if (metadataRenderer["avatar"] != null)
            {
                if (metadataRenderer["avatar"]["thumbnails"] != null)
                {                    
                    var thumbs = metadataRenderer["avatar"]["thumbnails"] as JArray;
                    if (thumbs != null && thumbs.Count > 0)
                    {
                        var firstThumbnail = thumbs.First();
                        pp_url = firstThumbnail["url"].ToString();

                        string width = firstThumbnail["width"].ToString();
                        // Rewrites the size token in the avatar URL. For example, with width 48,
                        // "=s48-" becomes "=s200-", requesting a 200-pixel image.
                        pp_url = pp_url.Replace("=s" + width + "-", "=s200-");
                    }
                }
            }

            // The video id is the text after "v=" up to the next "&". For example,
            // "watch?v=abc&t=1" gives "abc", which is used to build the medium-quality thumbnail
            // URL.
            if (!string.IsNullOrWhiteSpace(goto_url) && goto_url.ToLower().Contains("v="))
            {
                vid = goto_url.Substring(goto_url.ToLower().IndexOf("v=") + 2);
                if (vid.Contains("&"))
                    vid = vid.Substring(0, vid.IndexOf("&"));

                preview = "https://img.youtube.com/vi/" + vid + "/mqdefault.jpg";
            }

            // The length is passed as 0. Title, description and preview stay null when no stream
            // info or video id was found.
            return new StreamStatus(url, preview, name, desc, 0, pp_url, username);
        }

        

        /// <summary>
        /// Cached pages count as fresh for five minutes, measured against the local clock at the
        /// time they were stored.
        /// </summary>
        private static TimeSpan MAX_CACHE_TIME = new TimeSpan(0, 5, 0);
        private static Dictionary<string, Tuple<DateTime, string>> _cachedPages = new Dictionary<string, Tuple<DateTime, string>>();

        /// <summary>
        /// Entries are keyed by the exact URL string and overwritten on each fetch, even when the
        /// fetch returned empty content. With ignoreCached set, the lookup is skipped but the store
        /// still happens.
        /// </summary>
        private static string _getPageContent(string url, bool ignoreCached = false)
        {
            if (!ignoreCached)
            {
                Tuple<DateTime, string> cachedItem = null;
                if (_cachedPages.TryGetValue(url, out cachedItem))
                {
                    if ((DateTime.Now - cachedItem.Item1) < MAX_CACHE_TIME)
                        return cachedItem.Item2;
                }
            }

            // Uses a 4000 ms timeout and a desktop browser user agent.
            string pageContent = Common.getSite(url, 4000, "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/65.0.3400.0 Iron Safari/537.36", false);
            _cachedPages[url] = new Tuple<DateTime, string>(DateTime.Now, pageContent);
            return pageContent;
        }


        /// <summary>
        /// Expects a "stream" object inside the result. A null value yields an "Offline" status.
        /// The preview URL is derived from the lower-cased channel name, and the title is the
        /// channel status. Any missing key or field, including an absent "stream" key, returns null
        /// through the catch.
        /// </summary>
        public static StreamStatus GetStreamInfoHTML(string url, Dictionary<string,object> result)
        {
            string previewURL;
            string username;
            string viewers;
            string game;
            string isdead;
            try
            {                
                JObject streamObject = (JObject)result["stream"];
                if (streamObject == null) // stream offline
                {
                    StreamStatus offlineStreamResult = new StreamStatus(url, null, "Offline", null, -1, null, null);
                    offlineStreamResult.setHtmlDescription("Stream offline<br>" + url);
                    return offlineStreamResult;
                }
                
                username = ((JObject)result["stream"])["channel"]["display_name"].ToString();
                string channelDisplayname = ((JObject)((JObject)result["stream"])["channel"])["name"].ToString();
                previewURL = "https://static-cdn.jtvnw.net/previews-ttv/live_user_" + channelDisplayname.ToLower() + "-320x180.jpg";
                isdead = ((JObject)result["stream"])["channel"]["status"].ToString();
                viewers = ((JObject)result["stream"])["viewers"].ToString();
                game = ((JObject)result["stream"])["game"].ToString();
                string avatarUrl = ((JObject)((JObject)result["stream"])["channel"])["logo"].ToString();
                string headerHTML = @"
            <table style=""width:100%;height:52px;"">               
                <tr>
                    <td rowspan=""2"" style=""width:52px;"">
                        <img style=""width:50px;height:50px;padding:1px;"" src=""" + avatarUrl + @"""></img>
                    </td>
                    <td>
                        <b style=""font-size: large;"">" + System.Web.HttpUtility.HtmlEncode(username) + @"</b>
                    </td>
                </tr>
                <tr>
                    <td>
                        <b>" + System.Web.HttpUtility.HtmlEncode(game) + @"</b>
                    </td>                    
                </tr>
            </table>";
                            string tmp = headerHTML.Replace("\r\n", "") + @"<img style=""width:320px;height:180px;padding:1px;"" text=""Live"" src=""" + previewURL + @"""></img><br style=""font-size:5px"">" + System.Web.HttpUtility.HtmlEncode(isdead) +
                             @"<br><br style=""font-size:5px""><b>Viewers</b>: " + System.Web.HttpUtility.HtmlEncode(viewers);

                StreamStatus res = new StreamStatus(url, previewURL, game, isdead, -1, avatarUrl, username);
                res.setHtmlDescription(tmp);
                return res;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Converts an already fetched video dictionary into a status. The description is cut to
        /// 200 characters, "320x240.jpg" previews are switched to "320x180.jpg", and length is kept
        /// both as raw seconds and as formatted text. A missing channel, preview, game, title or
        /// length returns null.
        /// </summary>
        public static StreamStatus GetVideoInfoHTML(string url, Dictionary<string, object> result)
        {
            string preview, title, description, created_at, game, length, username;
            int len = 0;
            try
            {
                username = ((JObject)result["channel"])["display_name"].ToString();
                preview = result["preview"].ToString();
                preview = preview.Replace("320x240.jpg", "320x180.jpg");

                if (result["description"] != null)
                    description = result["description"].ToString();
                else
                    description = "";
                if (description.Length > 200)
                    description = description.Substring(0, 200);

                if (result["created_at"] != null)
                    created_at = result["created_at"].ToString();
                else
                    created_at = "";

                game = result["game"].ToString();
                title = result["title"].ToString();
                length = result["length"].ToString();
                int.TryParse(result["length"].ToString(), out len);
            }
            catch (Exception)
            {
                return null;
            }
            string nicelen = "";
            // nicelen stays empty when length is not an integer, so the overlay shows no time
            // while the time attribute keeps the raw text.
            if (length != null)
            {
                int lt=0;
                if (Int32.TryParse(length, out lt))
                {
                    nicelen = Common.secondsToTimeString(lt);
                }
            }
            string html = "<b style=\"font-size: large;\">" + System.Web.HttpUtility.HtmlEncode(title) + "</b><br><b>" + System.Web.HttpUtility.HtmlEncode(game) + "</b><br><img style=\"width:320px;height:180px;\" time=\"" + length +"\" text=\"" + nicelen + "\" src=\"" + preview + "\"></img><br>";

            if (!string.IsNullOrWhiteSpace(description))
                html = html + System.Web.HttpUtility.HtmlEncode(description) + "<br><br>";
            html = html + "<b>Created by</b>: " + System.Web.HttpUtility.HtmlEncode(username);
            if (!string.IsNullOrWhiteSpace(created_at))
                html = html + "<br>at " + System.Web.HttpUtility.HtmlEncode(created_at);
            StreamStatus res = new StreamStatus(url, preview, title, description, len, null, username);
            res.setHtmlDescription(html);

            return res;
        }


        /// <summary>
        /// Uses the cached page when it is less than five minutes old. It finds "captionTracks" in
        /// the raw page, trying an escaped form next, and cuts out the first "[{...}]" block after
        /// it. It then unescapes the block and parses it as a JSON list. Each track with a baseUrl
        /// becomes a subtitle entry, and a fixed set of common languages missing from that list is
        /// added as machine-translated entries.
        /// </summary>
        public static List<Subtitle> GetAvailableSubtitles(string url)
        {
            Uri uri = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                return null;
           
            if (!uri.Host.ToLower().Contains("youtube.com") && !uri.Host.ToLower().Contains("youtu.be"))
                return null;

            var subs = new List<Subtitle>();
            string pageContent = _getPageContent(url, false);
            if (string.IsNullOrWhiteSpace(pageContent))
                return null;
            int captionIndex = pageContent.IndexOf("\"captionTracks\"");
            // A result of -1 (not found) and a match at position 0 are both treated as no
            // captions.
            if (captionIndex < 1)
            {
                captionIndex = pageContent.IndexOf("\\\"captionTracks\"\\");
                if (captionIndex < 1)
                    return null;
            }
            pageContent = pageContent.Substring(captionIndex + 1);
            pageContent = "[{" + Common.getTextBeween(pageContent, "[{", "}]") + "}]";
            pageContent = pageContent.Replace("\\\"", "\"").Replace("\\u0026", "&").Replace("\\", "");
            var capTracks = JSON_Helper.parseJSONList(pageContent);

            string transUrl = null;
            foreach (var track in capTracks)
            {
                if (track["baseUrl"] != null)
                {
                    string baseurl = track["baseUrl"].ToString();
                    // The first track's baseUrl, with tlang= added at the end, becomes the
                    // template for every translated entry; the language code is appended later.
                    if (transUrl == null)
                        transUrl = baseurl + @"&fmt=srv1&xorb=2&xobt=3&xovt=3&tlang=";
                    string trackType = "User created";
                    if (baseurl.Contains("kind=asr"))
                        trackType = "Automatic created";
                    string trackLanguage = "unknwown";
                    if (baseurl.Contains("lang="))
                    {
                        // Reads the value after the first "lang=" up to the next "&". For example,
                        // "...&lang=de&..." gives "de".
                        string langQuery = baseurl.Substring(baseurl.IndexOf("lang=") + 5);
                        if (langQuery.Contains("&"))
                            langQuery = langQuery.Split('&')[0];
                        trackLanguage = langQuery;
                    }
                    string param = baseurl;
                    subs.Add(new Subtitle(url, trackType, trackLanguage, null, param));
                }
            }
            var defaultsubs = new List<string>() { "en", "de", "es", "fr", "ja", "nl", "ru" };
            foreach (var sub in subs)
            {
                // Removal is an exact, case-sensitive match, so a track tagged "en-GB" does not
                // remove "en" from the list.
                defaultsubs.Remove(sub.Language);
            }
            foreach (var l in defaultsubs)
            {
                string trackType = "Translated"; 
                string language = l;
                string param = transUrl + l;
                subs.Add(new Subtitle(url, trackType, language, null, param));
            }

            
            return subs;
            
        }

        /// <summary>
        /// Downloads the subtitle's Parameter URL with a 2000 ms timeout, converts the result to
        /// WebVTT, and stores it in Content on the same object it returns. It returns null when the
        /// download is empty.
        /// </summary>
        public static Subtitle GetSubtitle(Subtitle subtitle)
        {
            var cont = Common.getSite(subtitle.Parameter, 2000, null, false);
            if (string.IsNullOrWhiteSpace(cont))
                return null;

            subtitle.Content = StreamInfo_Youtube.ConvertYoutubeSubToVTT(cont, subtitle.Language, true);
            return subtitle;
        }

        /// <summary>
        /// Input that already starts with WEBVTT is returned as is. Otherwise each child of the
        /// transcript element must carry start and dur values in invariant-culture decimals, or it
        /// is skipped. Each kept child becomes one cue, with its text HTML-decoded.
        /// </summary>
        public static string ConvertYoutubeSubToVTT(string youtubeString, string languageCode, bool preventoverlapping=true)
        {
            if (youtubeString.StartsWith("WEBVTT"))
                return youtubeString;
            var xmldoc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the downloaded XML are not
            // fetched.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(youtubeString);

            var root = xmldoc.SelectNodes("transcript")[0];

            StringBuilder sb = new StringBuilder(youtubeString.Length / 2);
            sb.AppendLine("WEBVTT");
            sb.AppendLine("Kind: captions");
            sb.AppendLine("Language: " + languageCode);

            for (int i = 0; i < root.ChildNodes.Count; i++)
            {
                var node = root.ChildNodes[i];

                double dur;
                double start;
                if (Double.TryParse(node.Attributes["dur"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out dur) &&
                    Double.TryParse(node.Attributes["start"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out start))
                {
                    double end = start + dur;
                    double next;
                    // With overlap prevention, a cue ends no later than the next cue's start. For
                    // example, start 1.0 with dur 3.5 would end at 4.5, but a next start of 4.0
                    // clamps it to 4.0.
                    if (preventoverlapping && i < (root.ChildNodes.Count - 1) && Double.TryParse(root.ChildNodes[i + 1].Attributes["start"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out next))
                    {
                        end = Math.Min(end, next);
                    }
                    double endtime = end;
                    string subTitle = System.Web.HttpUtility.HtmlDecode(node.InnerText);

                    sb.AppendLine("");

                    string timecode = getSecondsToString(start);
                    string timecodeEnd = getSecondsToString(endtime);
                    sb.Append(timecode).Append(" --> ").AppendLine(timecodeEnd);

                    sb.AppendLine(subTitle);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Formats seconds as HH:MM:SS.mmm, truncating rather than rounding the milliseconds. For
        /// example, 3723.5 gives "01:02:03.500". Hours are padded to at least two digits but not
        /// capped.
        /// </summary>
        private static string getSecondsToString(double seconds)
        {
            int secs = (int)seconds;
            int ms = (int)((seconds - (double)secs) * 1000.0);
            int hour = secs / 3600;
            int rest = secs % 3600;
            int minutes = rest / 60;
            int resSeconds = rest % 60;
            return ((hour < 10) ? ("0" + hour.ToString()) : hour.ToString()) + ":"
                + ((minutes < 10) ? ("0") : "") + minutes.ToString() + ":"
                + ((resSeconds < 10) ? ("0") : "") + resSeconds.ToString() + "."
                + (ms.ToString("000"));
        }

        public void Dispose()
        {
            
        }
    }
}
