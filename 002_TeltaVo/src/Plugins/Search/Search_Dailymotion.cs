/*
 * Queries the Dailymotion video API for a search request and turns each returned video into a
 * SearchResult. It also adds a context-menu entry that resolves a result's channel and queues an
 * AddFeed command for it. The settings class only binds itself to the plugin type. The search
 * method builds the request URL, fetches it with the caller's timeout, parses the JSON and reads
 * its "list" array.
 */
using LansaRio.Serialization;
using TeltaVo.Controller;
using TeltaVo.Model.Search;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Search {
    /// <summary>
    /// Carries no fields of its own; the base constructor links it to the Search_Dailymotion type.
    /// </summary>
    [Serializable]
    public class Search_Dailymotion_Settings : PluginSettings {
        public Search_Dailymotion_Settings() :
            base(typeof(Search_Dailymotion), true) {
        }
    }

    public class Search_Dailymotion : SearchPlugin {

        public string DisplayName { get { return "Dailymotion"; } }

        public string Name { get { return "Search_Dailymotion"; } }

        public TeltaVo.Controller.PluginSettings Settings { get; private set; }
                    
        /// <summary>
        /// Starts with default settings so Settings has a value before initialize replaces it with
        /// stored ones.
        /// </summary>
        public Search_Dailymotion() {
            Settings = new Search_Dailymotion_Settings();
        }

        public void initialize(PluginSettings settings) {
            Settings = settings;
        }

        public TeltaVo.Model.Search.SearchResultList search(SearchRequest request, int timeout = 5000) {

            SearchResultList result = new SearchResultList(DisplayName);
            // An empty or whitespace query returns the empty, named list without any network call.
            if (String.IsNullOrWhiteSpace(request.QueryString)) { return result; }
                        
            // At most 20 results. Spaces become '+', and other reserved characters of the query are
            // escaped.
            string site = LansaRio.Common.getSite("https://api.dailymotion.com/videos?fields=description,duration,id,owner.username,thumbnail_360_url,title,&limit=20&search="+ WebUtility.UrlEncode(request.QueryString), timeout);

            // An empty response is treated as an outage and raised as WebException, whereas an
            // empty query just returns an empty list.
            if (String.IsNullOrWhiteSpace(site)) {
                throw new WebException("Service unavailable");
            }
            var json = JSON_Helper.parseJSON(site);
            // A response without a "list" key yields an empty list rather than an error.
            if (json.ContainsKey("list")) {
                foreach (Newtonsoft.Json.Linq.JToken video in json["list"] as Newtonsoft.Json.Linq.JArray) {

                    string link = "https://www.dailymotion.com/video/" + video["id"].ToString();

                    string desc = video["description"].ToString();
                    // Descriptions longer than 103 characters are cut to 100 plus "...", so the
                    // result is at most 103 characters; e.g. 150 characters become 103, while
                    // exactly 103 stay untouched.
                    if (desc.Length > 103) {
                        desc = desc.Substring(0, 100) + "...";
                    }

                    string title = video["title"].ToString();
                    string imgurl = video["thumbnail_360_url"].ToString();
                    string creator = video["owner.username"].ToString();
                    // A video lacking any of these fields makes its lookup fail, and the exception
                    // leaves search, so no partial list is returned.
                    int duration = video["duration"].ToObject<int>();
                    
                    result.Add(new SearchResult(
                        link, title, creator, desc, imgurl, duration, false, 0, null));
                }
            }
            return result;
        }

        /// <summary>
        /// No browser search page is offered for this source, so null is returned for any request.
        /// </summary>
        public string getSearchPageURL(SearchRequest request = null) {
            return null;
        }

        public ToolStripMenuItem[] getAdditionalMenustripItems(SearchResult result) {
            // The click handler runs on a thread-pool task so resolving the channel link does not
            // block the UI thread.
            var createChannelFeedMenuItem = new View.Controls.ToolStripMenuItemEx("Create feed for channel", null, (s, e) => {
                Task.Run(() => {
                    string url = null;
                    try {
                        // On failure the user gets an error message and the cause goes to the
                        // debug log; no feed command is queued.
                        url = LinkProvider.DailymotionFeed_LinkProvider.GetProfileLinkFromVideoUrl(result.URL);
                    } catch (Exception ex) {
                        MainController.getInstance().informUser(new Model.Message("Failed to create feed",
                            "Failed to retrieve Url for feed, check the log for details", Model.Message.MessageType.Error));
                        MainController.writeDebug(this, "Error while getting feed url '" + result.URL + "': " + ex.Message);
                        return;
                    }
                    // The feed itself is created later by the command queue, named after the
                    // result's creator.
                    MainController.getInstance().commandQueue.enqueueCommand(
                        new Controller.Commands.Feeds.AddFeed(url, result.Creator));
                });
            });

            return new ToolStripMenuItem[] { createChannelFeedMenuItem };
        }

        public void Dispose() {
        }

    }
}
