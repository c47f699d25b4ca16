/*
 * Resolves Twitch URLs (channel, clip and video links) into StreamStatus objects carrying an HTML
 * summary for display. GetStreamInfo normalises the URL, inspects its host and path segments, and
 * routes to GetClipInfoHTML, GetVideoInfoHTML or GetStreamInfoHTML. Each of these queries the
 * Twitch API through Twitch_Enhanced.GetRequestResult and builds the HTML. Two static caches are
 * shared by every instance: clips keep finished StreamStatus objects keyed by lower-cased URL, and
 * videos keep the raw API dictionary keyed by video id. GetVideoFromVideoId and
 * GetUseridFromVideoId read the video cache and fill it on a miss by calling GetVideoInfoHTML.
 */
using System;
using System.Collections.Generic;
using TeltaVo.Model;
using TeltaVo.Controller;
using TeltaVo.View;
using LansaRio;
using TeltaVo.Plugins.URLResolver;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace TeltaVo.Plugins.StreamInfoProvider
{
    public class StreamInfo_Twitch: StreamInfoPlugin
    {
        /// <summary>
        /// Base address that is passed with API_KEY and a 5000 ms timeout to every
        /// Twitch_Enhanced.GetRequestResult call in this class.
        /// </summary>
        private const string apihost = "https://api.twitch.tv/kraken/";
        private const string API_KEY = "YOUR_TWITCH_CLIENT_ID";

        public string Name
        {
            get { return "StreamInfo_Twitch"; }
        }
        public PluginSettings Settings { get; private set; }

        /// <summary>
        /// Starts with empty settings, so Settings is never null before initialize replaces it.
        /// </summary>
        public StreamInfo_Twitch()
        {
            this.Settings = new EmptyPluginSettings(typeof(StreamInfo_Twitch));
        }
        public void initialize(PluginSettings settings)
        {
            this.Settings = settings;
        }

        /// <summary>
        /// Clip results are stored as finished StreamStatus objects keyed by the lower-cased clip
        /// URL. Nothing in this class ever removes an entry, so a cached clip is returned unchanged
        /// for the lifetime of the process.
        /// </summary>
        private static Dictionary<string, StreamStatus> _clipCache = new Dictionary<string, StreamStatus>();
        /// <summary>
        /// Holds raw API dictionaries rather than StreamStatus objects. This lets
        /// GetVideoFromVideoId hand out fields such as user_id, and lets progress be recomputed on
        /// each GetVideoInfoHTML call.
        /// </summary>
        private static Dictionary<string, Dictionary<string, object>> _videoCache = new Dictionary<string, Dictionary<string, object>>();
        public StreamStatus GetStreamInfo(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;
            if (url.ToLower().StartsWith("twitch.tv/"))
                url = "https://" + url;
            if (url.ToLower().StartsWith("clips.twitch.tv/"))
                url = "https://" + url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                return null;
            if (!uri.Host.ToLower().Contains("twitch.tv"))
                return null;
            if (uri.Host.ToLower().Contains("clips.twitch.tv")) //Clips
            {
                return GetClipInfoHTML(uri);
            }
            else if (uri.Segments.Length >= 4 && uri.Segments[2] == "clip/")
            {
                string clipToken = uri.Segments[3];
                uri = new Uri("https://clips.twitch.tv/" + clipToken);
                return GetClipInfoHTML(uri);
            }
            else if (uri.Segments.Length == 3 && uri.Segments[1].Replace("/","").ToLower() == "videos") // Video
            {
                return GetVideoInfoHTML(uri);
            }
            else // Stream
            {
                // Only the stream branch is guarded. Errors here, including a URL with no path
                // segment after the host, become an "Offline" status with an error description
                // rather than an exception.
                try
                {
                    return GetStreamInfoHTML(uri);
                }
                catch (Exception e)
                {
                    MainController.writeDebug(this, "Error while getting Twitch streaminfo for " + uri + ": " + e.Message);
                    StreamStatus errorResult = new StreamStatus(url, null, "Offline", null, -1, null, null);
                    errorResult.setHtmlDescription("Error while receiving info for<br>"+url);
                    return errorResult;
                }
            }            
        }

        /// <summary>
        /// Looks in the clip cache first. On a miss it requests "clips/&lt;slug&gt;", where the
        /// slug is the URL path with slashes removed, reads thumbnail, title, broadcaster, curator,
        /// duration and creation time, and caches the finished status. Only the duration parse is
        /// guarded, so a missing field throws to the caller.
        /// </summary>
        public static StreamStatus GetClipInfoHTML(Uri uri)
        {
            StreamStatus cachedInfo = null;
            if (_clipCache.TryGetValue(uri.ToString().ToLower(), out cachedInfo))
            {
                return cachedInfo;
            }
            string str = uri.PathAndQuery;
            if (string.IsNullOrWhiteSpace(str))
                return null;
            str = str.Replace("/", "");
            if (string.IsNullOrWhiteSpace(str))
                return null;
            Dictionary<string, object> res = Twitch_Enhanced.GetRequestResult("clips/" + uri.AbsolutePath.Replace("/", ""), new List<Tuple<string, string>>(), apihost, API_KEY, 5000);
            if (res == null)
                return null;
            Dictionary<string, object> clip;
            clip = res;
            string preview = ((JObject)clip["thumbnails"])["medium"].ToString();
            string title = clip["title"].ToString();
            if (string.IsNullOrWhiteSpace(preview))
                preview = "https://vod-secure.twitch.tv/_404/404_processing_320x180.png";
            string username = Tools.removeHTMLTags(((JObject)clip["broadcaster"])["display_name"].ToString());
            string creator = ((JObject)clip["curator"])["display_name"].ToString();
            string nicelen = "clip";
            try
            {
                // Commas become dots and everything from the first dot is cut. For example "28.6"
                // becomes "28", which is 28 seconds. If parsing fails, the overlay text stays
                // "clip".
                string dur_str = clip["duration"].ToString().Replace(",", ".");
                if (dur_str.Contains("."))
                    dur_str = dur_str.Substring(0, dur_str.IndexOf("."));
                nicelen = Common.secondsToTimeString(Convert.ToInt32(dur_str, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
            }
            string tmp = "<b style=\"font-size: large;\">" + Tools.removeHTMLTags(title) + "</b><br>from <b>" + username + "</b><br><img style=\"width:320px;height:180px;\" text=\"" + nicelen + "\" src=\"" + preview + "\"></img><br>";
            tmp = tmp + "<b>Clipped by</b>: " + System.Web.HttpUtility.HtmlEncode(creator);
            if(clip["created_at"] != null) {
                tmp = tmp + "<br>at " + System.Web.HttpUtility.HtmlEncode(getTimeString(clip["created_at"].ToString()));
            }
            // The first argument of -1 appears to mean unknown length, matching the other
            // non-video results in this file.
            cachedInfo = new StreamStatus(uri.ToString(), preview, title, "Clipped by: " + creator, -1, null, username);
            cachedInfo.setHtmlDescription(tmp);
            _clipCache[uri.ToString().ToLower()] = cachedInfo;
            return cachedInfo;
        }

        /// <summary>
        /// Takes the channel name from the first path segment, resolves it to a user id, and
        /// queries "streams" with channel=&lt;id&gt;. An empty or missing stream list yields an
        /// "Offline" status that shows the channel's display name. Otherwise it builds a header
        /// table with avatar and game, then the preview image, title and viewer count.
        /// </summary>
        public static StreamStatus GetStreamInfoHTML(Uri uri)
        {
            string username = uri.Segments[1];
            if (string.IsNullOrWhiteSpace(username))
                return null;
            username = username.Replace("/", "");
            if (string.IsNullOrWhiteSpace(username))
                return null;

            string userid = Twitch_Enhanced.GetUserId(username, 2000);

            Dictionary<string, object> res = Twitch_Enhanced.GetRequestResult("streams", new List<Tuple<string, string>>() { new Tuple<string, string>("channel", userid) }, apihost, API_KEY, 5000);
            // The ContainsKey call is made on res directly, so a null response throws here and is
            // caught in GetStreamInfo.
            if (!res.ContainsKey("streams"))
                return null;

            var streamsObject = res["streams"] as JArray;
            if (streamsObject == null || streamsObject.Count < 1) // stream offline
            {
                string apiDisplayName = Twitch_Enhanced.GetDisplayName(username);
                StreamStatus offlineStreamResult = new StreamStatus(uri.ToString(), null, "Offline", null, -1, null, apiDisplayName);
                offlineStreamResult.setHtmlDescription("Stream offline<br>" + uri.ToString());
                return offlineStreamResult;
            }

            var firstStreamInfo = streamsObject[0];
            string is_live = "Live";
            
            string preview = firstStreamInfo["preview"]["medium"].ToString();
            if (string.IsNullOrWhiteSpace(preview))
                preview = "https://vod-secure.twitch.tv/_404/404_processing_320x180.png";
            string disp_name = Tools.removeHTMLTags(firstStreamInfo["channel"]["display_name"].ToString());
            string num_viewers = firstStreamInfo["viewers"].ToString();
            string stream_title = firstStreamInfo["channel"]["status"].ToString();
            string avatarUrl = firstStreamInfo["channel"]["logo"].ToString();
            string chglame = firstStreamInfo["channel"]["game"].ToString();
            // Reruns get the overlay text "rerun" instead of "Live" on the preview image.
            if (firstStreamInfo["broadcast_platform"].ToString() == "rerun")
            {
                is_live = "rerun";
            }

            string prehtml = @"
            <table style=""width:100%;height:52px;"">               
                <tr>
                    <td rowspan=""2"" style=""width:52px;"">
                        <img style=""width:50px;height:50px;padding:1px;"" src=""" + avatarUrl + @"""></img>
                    </td>
                    <td>
                        <b style=""font-size: large;"">" + Tools.removeHTMLTags(disp_name) + @"</b>
                    </td>
                </tr>
                <tr>
                    <td>
                        <b>" + Tools.removeHTMLTags(chglame) + @"</b>
                    </td>                    
                </tr>
            </table>";
            // Line breaks are removed from the verbatim table markup before it is concatenated
            // with the preview image and title.
            string tmp = prehtml.Replace("\r\n", "") + @"<img style=""width:320px;height:180px;padding:1px;"" text=""" + is_live + @""" src=""" + preview + @"""></img><br style=""font-size:5px"">" + Tools.removeHTMLTags(stream_title) +
                 @"<br><br style=""font-size:5px""><b>Viewers</b>: " + num_viewers;

            StreamStatus res2 = new StreamStatus(uri.ToString(), preview, chglame, stream_title, -1, avatarUrl, disp_name);
            res2.setHtmlDescription(tmp);
            return res2;
        }

        /// <summary>
        /// The lower-cased third path segment is the video id and the cache key. The API is called
        /// only on a cache miss, and the result is cached only after every required field has been
        /// read. Any missing channel, title or length field returns null and leaves the cache
        /// untouched.
        /// </summary>
        public static StreamStatus GetVideoInfoHTML(Uri uri)
        {
            string videoId = uri.Segments[2].ToLower().Replace("/", "");
            if (string.IsNullOrWhiteSpace(videoId))
                return null;
            videoId = videoId.Replace("/", "");
            if (string.IsNullOrWhiteSpace(videoId))
                return null;

            Dictionary<string, object> res = null;
            if (!_videoCache.TryGetValue(videoId, out res))
            {
                res = Twitch_Enhanced.GetRequestResult("videos/" + videoId, new List<Tuple<string, string>>(), apihost, API_KEY, 5000);
                if (res == null)
                    return null;
            }
            string preview, title, description, created_at, length, displayname;
            int len = 0;
            try
            {
                displayname = ((JObject)res["channel"])["display_name"].ToString();
                // Thumbnail lookup has its own fallbacks: first entry of thumbnails.medium, then
                // preview.medium, then the fixed placeholder image on any error.
                try
                {
                    var thumbnails = (JArray)((JObject)res["thumbnails"])["medium"];
                    if (thumbnails.Count > 0)
                        preview = thumbnails[0]["url"].ToString();
                    else
                        preview = ((JValue)((JObject)res["preview"])["medium"]).ToString();
                }
                catch (Exception)
                {
                    preview = "https://vod-secure.twitch.tv/_404/404_processing_320x180.png";
                }
                if (res["description"] != null)
                    description = res["description"].ToString();
                else
                    description = "";
                if (description.Length > 200)
                    description = description.Substring(0, 200);

                if (res["created_at"] != null)
                    created_at = getTimeString(res["created_at"].ToString());
                else
                    created_at = "";

                title = res["title"].ToString();
                length = res["length"].ToString();
                // len keeps the raw seconds for progress and the StreamStatus length; length is
                // reformatted for display.
                if (!string.IsNullOrWhiteSpace(length))
                    length = Common.secondsToTimeString(len = Convert.ToInt32(length));
            }
            catch (Exception)
            {
                return null;
            }
            string progHtml = "progerss=\"-1\"";
            // The progress fraction is position divided by length. For example, 300 s played of a
            // 1200 s video gives progress="0.25". It is written with the invariant culture so the
            // decimal separator is always a dot.
            var position = MainController.getInstance().playerManager.GetPlaybackPosition(uri.ToString());
            if (position.HasValue && len > 0)
            {
                float val = ((float)position.Value / (float)len);
                progHtml = "progress=\"" + val.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\"";
            }
            string html = "<b style=\"font-size: large;\">" + System.Web.HttpUtility.HtmlEncode(title) + "</b><br><img style=\"width:320px;height:180px;\" time=\"" + length + "\" text=\"" + length + "\" " + progHtml + " src=\"" + preview + "\"></img><br>";
            
            if (!string.IsNullOrWhiteSpace(description))
                html = html + System.Web.HttpUtility.HtmlEncode(description) + "<br><br>";
            html = html + "<b>Created by</b>: " + System.Web.HttpUtility.HtmlEncode(displayname);
            if (!string.IsNullOrWhiteSpace(created_at))
                html = html + "<br>at " + System.Web.HttpUtility.HtmlEncode(created_at);
            StreamStatus res2 = new StreamStatus(uri.ToString(), preview, title, description, len, null, displayname);
            res2.setHtmlDescription(html);
            _videoCache[videoId] = res;
            return res2;
        }

        /// <summary>
        /// Lets other code seed the video cache with an already fetched API dictionary, so
        /// GetVideoFromVideoId can skip a request.
        /// </summary>
        public static void AddVideoToVideoIdCache(string videoId, Dictionary<string, object> vid)
        {
            _videoCache[videoId] = vid;
        }

        /// <summary>
        /// On a cache miss it calls GetVideoInfoHTML only for its side effect of filling
        /// _videoCache, then looks up the cache again. It returns null if that fetch failed.
        /// </summary>
        public static Dictionary<string, object> GetVideoFromVideoId(string videoId)
        {
            Dictionary<string, object> vid = null;
            if (!_videoCache.TryGetValue(videoId, out vid))
            {
                GetVideoInfoHTML(new Uri("https://www.twitch.tv/videos/"+videoId));
                if (!_videoCache.TryGetValue(videoId, out vid))
                {
                    return null;
                }
            }
            return vid;
        }

        /// <summary>
        /// Prefers the "user_id" field and falls back to channel.name. It returns null when the
        /// video cannot be loaded or neither field exists.
        /// </summary>
        public static string GetUseridFromVideoId(string videoId)
        {
            var vid = GetVideoFromVideoId(videoId);
            if (vid == null)
                return null;
            if (vid.ContainsKey("user_id"))
                return vid["user_id"].ToString();
            else if(vid.ContainsKey("channel") && ((JObject)vid["channel"])["name"] != null)
                return ((JObject)vid["channel"])["name"].ToString();
            return null;
        }

        /// <summary>
        /// Shifts the parsed time by the gap between local time and UTC. For example, at UTC+2 the
        /// gap ts is -2 h, so two hours are added. Input that fails to parse is returned unchanged,
        /// and blank input returns null.
        /// </summary>
        private static string getTimeString(string rawTimeString)
        {
            if (string.IsNullOrWhiteSpace(rawTimeString))
                return null;
            string tmp = rawTimeString;
            try
            {
                DateTime now = DateTime.Now;
                TimeSpan ts = now.ToUniversalTime() - now;
                DateTime createDate = DateTime.Parse(tmp);
                createDate = createDate - ts;
                tmp = createDate.ToString();
            }
            catch (Exception)
            {

            }
            return tmp;
        }

        /// <summary>
        /// Parses forms like "1h2m3s" in order of hours, minutes and seconds: 3600 + 120 + 3 =
        /// 3723. A missing unit contributes nothing, and a part that does not parse as a number
        /// counts as zero.
        /// </summary>
        private static int GetSecondsFromString(string timespan)
        {
            timespan = timespan.ToLower();
            int resInt = 0;
            if (timespan.Contains("h"))
            {
                string hourStr = timespan.Substring(0, timespan.IndexOf("h"));
                int hourInt = 0; Int32.TryParse(hourStr, out hourInt);
                resInt = resInt + (3600 * hourInt); 
                timespan = timespan.Split('h')[1];
            }
            if (timespan.Contains("m"))
            {
                string minStr = timespan.Substring(0, timespan.IndexOf("m"));
                int minInt = 0; Int32.TryParse(minStr, out minInt);
                resInt = resInt + (60 * minInt);
                timespan = timespan.Split('m')[1];
            }
            if (timespan.Contains("s"))
            {
                timespan = timespan.Replace("s", "");
                int secInt = 0; Int32.TryParse(timespan, out secInt);
                resInt = resInt + secInt;
            }
            return resInt;
        }

        public void Dispose()
        {
            
        }
    }
}
