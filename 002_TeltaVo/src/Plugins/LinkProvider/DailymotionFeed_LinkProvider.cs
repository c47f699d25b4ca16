/*
 * Turns Dailymotion URLs into lists of links by querying the public Dailymotion REST API.
 * GetProfileLinkFromVideoUrl maps a video page URL to its owner's profile URL with one API call.
 * provideLinkList maps a profile URL to the owner's videos with two calls: username to user id,
 * then id to video list. Both return null on any URL, network or JSON mismatch, while a reply
 * without a video list yields an empty list. Settings hold an empty settings object until
 * initialize replaces it.
 */
using LansaRio;
using LansaRio.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;

namespace TeltaVo.Plugins.LinkProvider
{
    public class DailymotionFeed_LinkProvider : LinkListProviderPlugin
    {

        public static string PluginName = "DailymotionFeed_LinkProvider";

        /// <summary>
        /// Gets the profile link to a dailymotion video url.
        /// </summary>
        /// <param name="videoUrl">A dailymotion video url</param>
        /// <returns></returns>
        public static string GetProfileLinkFromVideoUrl(string videoUrl)
        {
            Uri parsed = null;
            
            // RelativeOrAbsolute lets TryCreate accept almost any string, so the real filtering
            // happens in the checks below.
            if (!Uri.TryCreate(videoUrl, UriKind.RelativeOrAbsolute, out parsed))
            {
                return null;
            }

            // Only an absolute URI has a host; a relative URI is rejected
            // here.
            if (!parsed.IsAbsoluteUri || !parsed.Host.ToLower().Contains("dailymotion.com"))
            {
                return null;
            }

            if (parsed.Segments.Length != 3 || parsed.Segments[1].ToLower() != "video/")
            {
                return null;
            }

            // The last segment is the video id; a trailing slash, as in .../video/x7abc/, is
            // trimmed before the id goes into the API path.
            string videoID = parsed.Segments[2];
            if (videoID.EndsWith("/"))
            {
                videoID = videoID.Substring(0, videoID.Length - 1);
            }

            // Requests only the owner.username field; an empty or whitespace reply counts as
            // failure.
            string response = Common.getSite("https://api.dailymotion.com/video/" + videoID + "?fields=owner.username", 2000);
            if (string.IsNullOrWhiteSpace(response))
            {
                return null;
            }
            Dictionary<string, object> infoDic = JSON_Helper.parseJSON(response);
            // The key is looked up as the literal dotted name "owner.username", so the flat
            // dictionary from parseJSON must carry it under that name.
            if(!infoDic.ContainsKey("owner.username"))
            {
                return null;
            }
            string username = infoDic["owner.username"].ToString();
            return "https://www.dailymotion.com/" + username;

        }

        public string Name
        {
            get
            {
                return PluginName;
            }
        }

        public string ProtocolName
        {
            get
            {
                return "Dailymoetion";
            }
        }

        public PluginSettings Settings
        {
            get; private set;
        }

        public DailymotionFeed_LinkProvider()
        {
            this.Settings = new EmptyPluginSettings(typeof(DailymotionFeed_LinkProvider));
        }



        public void initialize(PluginSettings settings)
        {
            this.Settings = settings;
        }

        public List<Model.Link> provideLinkList(string url, int maximumLinkCount, bool reverse = false)
        {
            Uri parsed = null;

            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out parsed))
            {
                return null;
            }

            if (!parsed.IsAbsoluteUri || !parsed.Host.ToLower().Contains("dailymotion.com"))
            {
                return null;
            }

            if (parsed.Segments.Length > 2 || parsed.Segments.Length == 1)
            {
                return null;
            }

            string username = parsed.Segments[1];
            if (username.EndsWith("/"))
            {
                username = username.Substring(0, username.Length - 1);
            }

            // The username is first resolved to the user id, because the video query below filters
            // by owner id.
            string response = Common.getSite("https://api.dailymotion.com/user/" + username, 2000);
            if (string.IsNullOrWhiteSpace(response))
            {
                return null;
            }

            Dictionary<string, object> infoDic = JSON_Helper.parseJSON(response);
            if (!infoDic.ContainsKey("id"))
            {
                return null;
            }

            string userID = infoDic["id"].ToString();

            // maximumLinkCount is sent as the API limit and is also applied locally below.
            response = Common.getSite("https://api.dailymotion.com/videos?owners=" + userID + "&limit=" + maximumLinkCount, 2000);

            if (string.IsNullOrWhiteSpace(response))
            {
                return null;
            }

            JObject parsedObject = null;
            try
            {
                parsedObject = JObject.Parse(response);
            }
            catch (Exception err)
            {
                MainController.writeDebug(this, "Unable to parse videolist for user with id " + userID + " : " + err.Message);
                return null;
            }

            List<Model.Link> links = new List<Model.Link>();

            // A reply without a list field is not an error: an empty list is returned, unlike the
            // null returned for failures above.
            if (parsedObject["list"] == null)
            {
                return links;
            }

            foreach (JToken token in (JArray)parsedObject["list"])
            {
                links.Add(new Model.Link((string)token["title"], "https://www.dailymotion.com/video/" + (string)token["id"]));
            }

            if (reverse)
            {
                links.Reverse();
            }

            // The cap runs after the optional reversal, so with reverse set the kept links are the
            // first entries of the reversed order; zero or less means no cap.
            if (maximumLinkCount > 0 && links.Count > maximumLinkCount)
            {
                links = links.GetRange(0, maximumLinkCount);
            }

            return links;
            
        }

        public void Dispose()
        {

        }
    }
}
