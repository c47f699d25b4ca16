/*
 * Searches Vimeo by downloading its HTML search page, pulling the embedded configuration JSON out
 * of one script line, and reading the clip entries under api.initial_json.data into SearchResults.
 * Most failures along this path return null rather than an empty list, so callers must handle
 * both. The menu item resolves a video's owner page through the player config endpoint in
 * getChannelUrl and queues an AddFeed command for it.
 */
using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Model.Search;
using System;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Search {
    public class Search_Vimeo : SearchPlugin {

        public string DisplayName { get { return "Vimeo"; } }

        public string Name { get { return "Search_Vimeo"; } }

        public PluginSettings Settings { get; private set; }
                    
        public Search_Vimeo() {
            // Uses EmptyPluginSettings because this plugin keeps no options of its own; initialize
            // may replace it.
            Settings = new EmptyPluginSettings(typeof(Search_Vimeo));
        }

        public void initialize(PluginSettings settings) {
            Settings = settings;
        }

        public SearchResultList search(SearchRequest request, int timeout = 5000) {

            var result = new SearchResultList(DisplayName);
            // Whitespace-only queries return an empty list without a request.
            if (string.IsNullOrWhiteSpace(request.QueryString)) { return result; }

            // Search page:
            string searchPageUrl = "https://vimeo.com/search/page:1?q=" + Uri.EscapeDataString(request.QueryString);
            // The page is fetched with a fixed 2000 ms timeout and a browser user agent; the
            // timeout argument of search does not apply to this request.
            var searchPage = Common.getSite(searchPageUrl, 2000, "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:52.9) Gecko/20100101 Goanna/4.1 Firefox/52.9 PaleMoon/28.0.0");
            // A failed download returns null, not an empty list.
            if (searchPage == null) {
                return null;
            }
            var searchPageLines = searchPage.Split('\n');
            // The config is found by matching a line that, lowercased, begins with four spaces and
            // "vimeo.config ="; a line with any other indentation does not match.
            var rawJson = searchPageLines.FirstOrDefault(line => line.ToLower().StartsWith("    vimeo.config ="));
            
            if (rawJson == null) { // search page format has changed or is in different format (no ads)
                return null;
            }
            
            // The JSON spans from the first {" to the last closing brace, so the assignment prefix
            // and a trailing semicolon are dropped; e.g. `vimeo.config = {"a":1};` yields
            // `{"a":1}`.
            var jsonStart = rawJson.IndexOf("{\"");
            var jsonEnd = rawJson.LastIndexOf('}') + 1;

            // Rejects a line that has no object start, or whose last brace comes before that
            // start.
            if (jsonStart > jsonEnd || jsonStart < 0 || jsonEnd < 0) {
                return null;
            }

            rawJson = rawJson.Substring(jsonStart, jsonEnd - jsonStart);
            var json = LansaRio.Serialization.JSON_Helper.parseJSON(rawJson);

            if (!json.ContainsKey("api")) {
                return null;
            }

            var api = json["api"];
            if (api == null) {
                return null;
            }
            
            // The explicit casts expect api and initial_json to be objects; a different JSON shape
            // throws InvalidCastException instead of returning null.
            var initialJson = (Newtonsoft.Json.Linq.JObject)(((Newtonsoft.Json.Linq.JObject)api)["initial_json"]);
            if (initialJson == null) {
                return null;
            }
            var searchResults = (Newtonsoft.Json.Linq.JArray)initialJson["data"];
            if (searchResults == null) {
                return null;
            }
            foreach (Newtonsoft.Json.Linq.JObject searchResult in searchResults) {
                // Only entries typed "clip" become results; all other entry types are skipped.
                if (searchResult["type"].ToString() != "clip") {
                    continue;
                }
                var video = searchResult["clip"] as Newtonsoft.Json.Linq.JObject;
                if (video == null) {                    
                    continue;
                }
                
                string title = video["name"].ToString();                
                string link = video["link"].ToString();
                string creator = ((Newtonsoft.Json.Linq.JObject)(video["user"] as Newtonsoft.Json.Linq.JObject))["name"].ToString();
                // The thumbnail is the link of the first entry in pictures.sizes, so which size is
                // shown depends on the order the service returns.
                string thumbnailUrl = ((Newtonsoft.Json.Linq.JObject)(((Newtonsoft.Json.Linq.JArray)((Newtonsoft.Json.Linq.JObject)video["pictures"])["sizes"]).First))["link"].ToString();
                // Duration is parsed from its text form; a non-integer value throws and ends the
                // whole search.
                int duration = int.Parse(video["duration"].ToString());
                
                // Vimeo results carry an empty description.
                result.Add(new SearchResult(
                        link, title, creator, "", thumbnailUrl, duration, false, 0, null));
            }
            return result;
        }

        public string getSearchPageURL(SearchRequest request = null) {
            return null;
        }

        /// <summary>
        /// A lookup exception is only logged here; the user message appears for any null or blank
        /// URL, and a missing creator names the feed "new feed".
        /// </summary>
        public ToolStripMenuItem[] getAdditionalMenustripItems(SearchResult result) {
            var createChannelFeedMenuItem = new View.Controls.ToolStripMenuItemEx("Create feed for channel", null, (s, e) => {
                System.Threading.Tasks.Task.Run(() => {
                    string url = null;
                    try {
                        url = getChannelUrl(result.URL);
                    } catch (Exception ex) {
                        MainController.writeDebug(this, "Error while getting feed url '" + result.URL + "': " + ex.Message);
                    }
                    if (string.IsNullOrWhiteSpace(url)) {
                        MainController.getInstance().informUser(new Model.Message("Failed to create feed",
                            "Failed to retrieve Url for feed, check the log for details", Model.Message.MessageType.Error));
                        return;
                    }
                    MainController.getInstance().commandQueue.enqueueCommand(
                        new Controller.Commands.Feeds.AddFeed(url, result.Creator ?? "new feed"));
                });
            });

            return new ToolStripMenuItem[] { createChannelFeedMenuItem };
        }
        /// <summary>
        /// Derives the owner page from a video URL of the form host/&lt;id&gt;. The single path
        /// segment is taken as the video id, and video.owner.url in the player config JSON supplies
        /// the channel link. Any other URL shape, a failed download or a missing field returns
        /// null.
        /// </summary>
        private string getChannelUrl(string videoUrl) {
            Uri uri;
            if (!(Uri.TryCreate(videoUrl, UriKind.RelativeOrAbsolute, out uri))) {
                return null;
            }

            if (uri.Segments.Count() != 2) {
                return null;
            }
            var channelId = uri.Segments[1];
            // A trailing slash, as in "/12345/", leaves the segment "12345/", which is trimmed to
            // "12345".
            if (channelId.EndsWith("/")) {
                channelId = channelId.Substring(0, channelId.Length - 1);
            }

            var configUrl = "https://player.vimeo.com/video/" + channelId + "/config";
            var configAPI = Common.getSite(configUrl, 2000, "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:52.9) Gecko/20100101 Goanna/4.1 Firefox/52.9 PaleMoon/28.0.0");
            if (configAPI == null) {
                return null;
            }
            var config = LansaRio.Serialization.JSON_Helper.parseJSON(configAPI);
            if (!config.ContainsKey("video")) {
                return null;
            }
            var video = (Newtonsoft.Json.Linq.JObject)config["video"];
            if (video["owner"] == null) {
                return null;
            }
            
            var owner = ((Newtonsoft.Json.Linq.JObject)video["owner"]);
            if (owner["url"] == null) {
                return null;
            }
            return owner["url"].ToString();
        }

        public void Dispose() {
        }

    }
}
