using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Resolves twitch urls with Youtube_DL and offers the helpers for the twitch (kraken v5) API.
    /// </summary>
    public class Twitch_Enhanced : URLResolverPlugin
    {
        private const string API_HOST = "https://api.twitch.tv/kraken/";
        private const string CLIENT_ID = "YOUR_TWITCH_CLIENT_ID";

        public string Name { get { return "Twitch_Enhanced"; } }
        public PluginSettings Settings { get; private set; }
        public string ResolvedURL { get; private set; }

        public Twitch_Enhanced()
        {
            Settings = new EmptyPluginSettings(typeof(Twitch_Enhanced));
        }

        public Playlist resolveURL(string url)
        {
            ResolvedURL = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.Host.ToLower().EndsWith("twitch.tv"))
                return null;
            return ((URLResolverPlugin)PluginFactory.getInstance().getPluginInstance(typeof(Youtube_DL))).resolveURL(url);
        }

        /// <summary>
        /// GET apiHost + path with the query, returns the JSON object's properties or null on errors.
        /// </summary>
        public static Dictionary<string, object> GetRequestResult(string path, List<Tuple<string, string>> query, string apiHost, string clientId, int timeout)
        {
            string url = apiHost + path;
            if (query != null && query.Count > 0)
                url += "?" + string.Join("&", query.Select(q => Uri.EscapeDataString(q.Item1) + "=" + Uri.EscapeDataString(q.Item2 ?? "")));
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = timeout;
                request.Accept = "application/vnd.twitchtv.v5+json";
                request.Headers.Add("Client-ID", clientId);
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return JObject.Parse(reader.ReadToEnd()).Properties().ToDictionary(p => p.Name, p => (object)p.Value);
            }
            catch (Exception ex)
            {
                MainController.writeDebug("Twitch_Enhanced", "Request to '" + url + "' failed: " + ex.Message);
                return null;
            }
        }

        private static JObject getUser(string username, int timeout)
        {
            var res = GetRequestResult("users", new List<Tuple<string, string>> { new Tuple<string, string>("login", username.ToLower()) }, API_HOST, CLIENT_ID, timeout);
            if (res == null || !res.ContainsKey("users")) return null;
            return (res["users"] as JArray)?.FirstOrDefault() as JObject;
        }

        public static string GetUserId(string username, int timeout)
        {
            return getUser(username, timeout)?["_id"]?.ToString();
        }

        public static string GetDisplayName(string username)
        {
            return getUser(username, 2000)?["display_name"]?.ToString() ?? username;
        }

        /// <summary>
        /// Url of the newest recorded broadcast of the channel url, throws if there is none.
        /// </summary>
        public static string GetLastBroadcast(string channelUrl)
        {
            string channel = new Uri(channelUrl).Segments[1].Replace("/", "");
            string userId = GetUserId(channel, 2000);
            if (userId == null) throw new Exception("Unknown channel " + channel);
            var res = GetRequestResult("channels/" + userId + "/videos", new List<Tuple<string, string>>
            {
                new Tuple<string, string>("broadcast_type", "archive"),
                new Tuple<string, string>("sort", "time"),
                new Tuple<string, string>("limit", "1")
            }, API_HOST, CLIENT_ID, 2000);
            JArray videos = res == null ? null : res["videos"] as JArray;
            if (videos == null || videos.Count == 0) throw new Exception("No recording found for channel " + channel);
            return videos[0]["url"].ToString();
        }

        /// <summary>
        /// All chat messages of a video, fetched page by page.
        /// </summary>
        public static List<ChatMessage> GetCommentsOfVideo(string videoId)
        {
            var messages = new List<ChatMessage>();
            string cursor = null;
            do
            {
                var query = new List<Tuple<string, string>>();
                if (cursor != null) query.Add(new Tuple<string, string>("cursor", cursor));
                var res = GetRequestResult("videos/" + videoId + "/comments", query, API_HOST, CLIENT_ID, 10000);
                if (res == null) throw new Exception("Failed to receive the chat of video " + videoId);
                foreach (JToken c in (res["comments"] as JArray) ?? new JArray())
                {
                    JToken msg = c["message"], author = c["commenter"];
                    var emotes = new JArray(((msg["emoticons"] as JArray) ?? new JArray()).Select(e => new JObject { { "_id", e["_id"] }, { "start", e["begin"] }, { "end", e["end"] } }));
                    messages.Add(new ChatMessage((string)c["_id"], msg["is_action"] != null && (bool)msg["is_action"], (string)c["channel_id"],
                        (DateTime)c["created_at"], (double)c["content_offset_seconds"], (string)msg["body"], (string)author["_id"],
                        (string)author["name"], (string)author["display_name"], msg["user_badges"] as JArray, (string)msg["user_color"], emotes));
                }
                cursor = res.ContainsKey("_next") ? res["_next"].ToString() : null;
            } while (!string.IsNullOrEmpty(cursor));
            return messages;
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
