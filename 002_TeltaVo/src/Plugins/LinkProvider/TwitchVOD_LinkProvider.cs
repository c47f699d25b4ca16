/*
 * Lists a Twitch channel's videos or top clips as links through the Kraken API, using helpers on
 * Twitch_Enhanced. provideLinkList reads the channel name from the first path segment and hands
 * the URL query to ProvideVideos, which chooses clips or a broadcast type. It then converts the
 * returned JSON array into links, caching each qualifying video record in StreamInfo_Twitch along
 * the way. The settings field is static, so all instances share it, and each constructor call or
 * initialize replaces it for every instance.
 */
using LansaRio;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Plugins.StreamInfoProvider;
using TeltaVo.Plugins.URLResolver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.LinkProvider
{
    public class TwitchVOD_LinkProvider_Settings : PluginSettings
    {
        public TwitchVOD_LinkProvider_Settings() : base(typeof(TwitchVOD_LinkProvider), true)
        {

        }
    }

    public class TwitchVOD_LinkProvider : LinkListProviderPlugin
    {
        private const string TWITCH_API_URL = "https://api.twitch.tv/kraken/";
        private const string TWITCH_CLIENT_ID = "YOUR_TWITCH_CLIENT_ID";

        static TwitchVOD_LinkProvider_Settings twitchVODLP_Settings;
        public string Name
        {
            get
            {
                return "TwitchVOD_LinkProvider";
            }
        }

        public string ProtocolName
        {
            get
            {
                return "custom";
            }
        }

        public PluginSettings Settings
        {
            get
            {
                return twitchVODLP_Settings;
            }
        }

        public TwitchVOD_LinkProvider()
        {
            twitchVODLP_Settings = new TwitchVOD_LinkProvider_Settings();
        }

        public void initialize(PluginSettings settings)
        {
            twitchVODLP_Settings = (TwitchVOD_LinkProvider_Settings)settings;
        }

        public List<Link> provideLinkList(string uri, int maximumLinkCount = 0, bool reverse = false)
        {
            Uri url = null;
            if (!Uri.TryCreate(uri, UriKind.Absolute, out url))
            {
                return null;
            }
            if (!url.Host.Contains("twitch.tv"))
            {
                return null;
            }
            if (url.Segments.Count() < 2)
            {
                return null;
            }

            string userName = url.Segments[1].Replace("/", "");

            // For a path like /videos/123 the first segment is "videos", which is not taken as a
            // channel name.
            if (userName == "videos")
            {
                return null;
            }

            JArray content = ProvideVideos(url.Query, userName, maximumLinkCount, reverse);

            // ProvideVideos returns null for an empty result, and this method passes that on as
            // null rather than an empty list.
            if (content == null || content.Count == 0)
            {
                return null;
            }

            List<Link> ret = new List<Link>();
            foreach (JToken token in content)
            {
                JObject data = token as JObject;
                string title = (string)data["title"];
                string vodUrl = (string)data["url"];
                // Entries lacking a title or url are skipped. Entries that also carry id,
                // user_name and user_id are handed whole, as a dictionary, to StreamInfo_Twitch
                // keyed by user_id.
                if (title != null && vodUrl != null)
                {
                    if (data["id"] != null && data["user_name"] != null)
                    {
                        if (data["user_id"] != null)
                        {
                            StreamInfo_Twitch.AddVideoToVideoIdCache((string)data["user_id"], data.ToObject<Dictionary<string, object>>());
                        }
                    }
                    ret.Add(new Link(title, vodUrl));
                }
            }
            // Only the order is changed here; there is no local cap, so the list length depends on
            // the limit sent to the API.
            if (reverse)
            {
                ret.Reverse();
            }

            return ret;

        }

        /// <summary>
        /// Picks the API call by substring tests on the raw query string. A query containing
        /// filter=clips asks clips/top by channel name. Anything else resolves the channel name to
        /// a user id and asks for that channel's videos sorted by time; for example,
        /// ?filter=archive adds broadcast_type=archive. Both paths return null for a missing or
        /// empty array, and maximumLinkCount is sent as the limit even when it is 0.
        /// </summary>
        public static JArray ProvideVideos(string query, string channelName, int maximumLinkCount = 0, bool reverse = false)
        {
            if (!string.IsNullOrWhiteSpace(query) && query.Contains("filter=clips"))
            {
                JArray clips = Plugins.URLResolver.Twitch_Enhanced.GetRequestResult("clips/top", new List<Tuple<string, string>>
                {
                    new Tuple<string, string>("channel", channelName),
                    new Tuple<string, string>("limit", maximumLinkCount.ToString())
                }, TWITCH_API_URL, TWITCH_CLIENT_ID, 2000)["clips"] as JArray;

                if (clips == null || clips.Count() == 0)
                {
                    return null;
                }
                return clips;
            }

            string userId = Plugins.URLResolver.Twitch_Enhanced.GetUserId(channelName, 2000);
            if (userId == null)
            {
                return null;
            }

            List<Tuple<string, string>> parameters = new List<Tuple<string, string>>
            {
                new Tuple<string, string>("sort", "time"),
                new Tuple<string, string>("limit", maximumLinkCount.ToString())
            };

            // The three checks are independent, so a query matching more than one pattern adds one
            // broadcast_type parameter per match.
            if (!string.IsNullOrWhiteSpace(query) && query.Contains("filter="))
            {
                if (query.Contains("=highlight"))
                {
                    parameters.Add(new Tuple<string, string>("broadcast_type", "highlight"));
                }
                if (query.Contains("=archive"))
                {
                    parameters.Add(new Tuple<string, string>("broadcast_type", "archive"));
                }
                if (query.Contains("=upload"))
                {
                    parameters.Add(new Tuple<string, string>("broadcast_type", "upload"));
                }
            }

            JArray videos = Plugins.URLResolver.Twitch_Enhanced.GetRequestResult("channels/" + userId + "/videos", parameters, TWITCH_API_URL, TWITCH_CLIENT_ID, 2000)["videos"] as JArray;

            if (videos == null || videos.Count() == 0)
            {
                return null;
            }
            return videos;
        }

        public void Dispose()
        {

        }
    }
}
