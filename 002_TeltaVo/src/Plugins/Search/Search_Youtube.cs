/*
 * Searches Twitch and builds the extra context-menu entries for its results, with a settings class
 * at the end. An empty or whitespace query returns the 25 streams the API lists. Any other query
 * combines the streams of the first two matching games with a direct stream search, keeps one
 * entry per channel URL and sorts by live viewers, highest first. Up to three videos from a
 * channel named exactly like the query are then placed at the top, or just below that channel's
 * own live stream. For a chosen result, getAdditionalMenustripItems offers notify, play and
 * download tasks, feed creation, and removal of the tasks already stored for that channel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model.Tasks;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Plugins.EventSources;
using TeltaVo.View.Controls;
using TeltaVo.Model.Search;

namespace TeltaVo.Plugins.Search
{
    /// <summary>
    /// Search plugin for twitch
    /// </summary>
    public class Search_Twitch : SearchPlugin, Plugin, IDisposable
    {
        /// <summary> Name used in the program to display this plugin </summary>
        public String DisplayName { get { return "Twitch"; } }

        /// <summary>
        /// The ID of this plugin, in case no visible name is configured, this ID will be used in gui elements and  error messages(!).
        /// The ID is also used as the key inside the settings .xml file. 
        /// Non-ASCII and whitespace characters are not allowed. Try to keep this as unique as possible.
        /// </summary>
        public String Name { get { return "Search_Twitch"; } }

        /// <summary>
        /// Shall return the settings for this plugin, that can be serialized to XML or null.
        /// </summary>
        public PluginSettings Settings { get; private set; }

        /// <summary>
        /// Activate default settings
        /// </summary>
        public Search_Twitch()
        {
            // Defaults are in place from construction, so Settings is usable before initialize is
            // called.
            Settings = new Search_Twitch_Settings();
        }
        
        /// <summary>
        /// Provide the plugin with its saved settings
        /// </summary>
        /// <param name="settings"></param>
        public void initialize(PluginSettings settings)
        {
            // The saved object replaces the default one from the constructor, and later reads of
            // Settings return this instance.
            Settings = settings;
        }

        /// <summary>
        /// Send a search request. May throw exceptions!
        /// </summary>
        /// <param name="request">The search request object</param>
        /// <param name="timeout">Request timeout</param>
        /// <returns></returns>
        public SearchResultList search(SearchRequest request, int timeout = 5000)
        {
            // Keyed by channel URL so a streamer found both through a game and through the stream
            // search appears once; the first occurrence wins, and game streams are collected
            // first.
            HashSet<String> addedStreamers = new HashSet<string>();
            
            //if NO query string is set, search for the most watched live streams
            if (String.IsNullOrWhiteSpace(request.QueryString))
            {
                // Whitespace counts as empty, so a query of "  " also yields the top-streams list.
                return getMostViewedChannels(timeout);
            }
            var searchResultList = new SearchResultList(DisplayName);
            // Each result is paired with an int sort key: live viewers for streams, watch count
            // for the video entries added later.
            List<Tuple<int, SearchResult>> results = new List<Tuple<int, SearchResult>>();

            //1. Get the streams of the top 2 matching games
            JArray items = new JArray();
            // Exceptions from these requests are not caught here and reach the caller, as the
            // summary warns.
            var gamesArray = URLResolver.Twitch_Enhanced.GetRequestResult("search/games", new List<Tuple<string, string>> 
            { 
                new Tuple<string, string>("query", request.QueryString),
            },
            "https://api.twitch.tv/kraken/", "YOUR_TWITCH_CLIENT_ID", timeout);
            if (gamesArray.ContainsKey("games"))
            {
                var gamesList = gamesArray["games"] as JArray;
                if (gamesList != null)
                {
                    // Counts games so that only the first two are used: with three matches, ++i
                    // gives 1 and 2 for the first two, and 3 breaks the loop.
                    int i = 0;
                    foreach (JToken obj in gamesList)
                    {
                        if (++i > 2)
                            break;
                        // The game's name becomes the filter for a second streams request, so each
                        // matching game costs one more API call.
                        string gameName = obj["name"].ToString();
                        var streamsArray = URLResolver.Twitch_Enhanced.GetRequestResult("streams", new List<Tuple<string, string>> 
                        { 
                            new Tuple<string, string>("game", gameName) 
                        },
                        "https://api.twitch.tv/kraken/", "YOUR_TWITCH_CLIENT_ID", timeout);
                        // Streams of both games go into the shared items array ahead of the direct
                        // search results, which fixes which duplicate is kept.
                        if (streamsArray.ContainsKey("streams"))
                        {
                            foreach (JToken res in streamsArray["streams"] as JArray)
                            {
                                items.Add(res);
                            }
                        }
                    }
                }
            }

            //2. Search for streams
            var searchArray = URLResolver.Twitch_Enhanced.GetRequestResult("search/streams", new List<Tuple<string, string>> 
            { 
                new Tuple<string, string>("query", request.QueryString) 
            },
            "https://api.twitch.tv/kraken/", "YOUR_TWITCH_CLIENT_ID", timeout);
            // Direct search hits are appended after the game streams in the same array.
            if (searchArray.ContainsKey("streams"))
            {
                foreach (JToken res in searchArray["streams"] as JArray)
                {
                    items.Add(res);
                }
            }
            
            // Each stream is parsed inside a try, so an entry missing any of the fields read below
            // is silently skipped instead of failing the search.
            foreach (JToken res in items)
            {
                try
                {
                    string url = res["channel"]["url"].ToString();
                    string title = res["game"].ToString();
                    string creator = res["channel"]["display_name"].ToString();
                    string description = res["channel"]["status"].ToString();
                    // The marker is appended without a separator, e.g. status "Speedrun" becomes
                    // "Speedrun[RERUN]".
                    if (res["broadcast_platform"].ToString() == "rerun")
                        description += "[RERUN]";
                    string thumbnailURL = res["preview"]["medium"].ToString();
                    int viewers = res["viewers"].ToObject<int>();

                    // The duplicate check runs after parsing, so a duplicate with malformed fields
                    // is dropped by the catch before reaching it.
                    if (addedStreamers.Contains(url))
                        continue;
                    // Viewers are both the sort key and the result's watch count; the 0 in
                    // duration position matches how GetVideos passes duration.
                    results.Add(new Tuple<int, SearchResult>(viewers,
                        new SearchResult(url, title, creator, description, thumbnailURL, 0, false, 0, null, viewers)));
                    addedStreamers.Add(url);
                }
                catch (Exception)
                {
                }
            }

            //sort them by more live viewers
            results.Sort((a, b) => b.Item1 - a.Item1);

            //3. Add the vods of the channel named like the query
            List<SearchResult> videoResults = GetVideos(request.QueryString, 3);
            // GetVideos returns null for multi-word queries or when the provider finds nothing,
            // and then only stream results are returned.
            if (videoResults != null && videoResults.Count > 0)
            {
                List<Tuple<int, SearchResult>> videoEntries = new List<Tuple<int, SearchResult>>();
                foreach (var entry in videoResults)
                {
                    // Watch counts are cast to int for the key, but these entries are inserted
                    // after the sort, so the key does not reorder them.
                    videoEntries.Add(new Tuple<int, SearchResult>((int)entry.WatchCount, entry));
                }

                if (results.Count > 0)
                {
                    //inject vods after the 1st result if it is the live stream of the same creator
                    int insertIndex = 0;
                    // Case-insensitive match against the first video's creator: if the top stream
                    // is live from "Foo" and the videos are by "foo", the videos go to index 1 so
                    // the stream stays first; otherwise they go to index 0.
                    if (results[0].Item2.IsLive &&
                        results[0].Item2.Creator.ToLower() == videoResults[0].Creator.ToLower())
                    {
                        insertIndex = 1;
                    }
                    results.InsertRange(insertIndex, videoEntries);
                }
                else
                {
                    // With no stream results the videos become the whole list.
                    results.AddRange(videoEntries);
                }
            }

            // The sort keys are dropped; the list keeps the order built above.
            foreach (var entry in results)
            {
                searchResultList.Add(entry.Item2);
            }

            return searchResultList;
        }

        /// <summary>
        /// Resolves all videos for a given channel name
        /// </summary>
        /// <param name="channelName">The channel name</param>
        /// <returns>At most maxVids videos for a given channel name</returns>
        private static List<SearchResult> GetVideos(string channelName, int maxVids = 3)
        {
            // A query containing a space cannot be treated as a channel name, so no video lookup
            // is made.
            if (channelName.Contains(" "))
                return null;
            // One more video than needed is requested, and the list is trimmed to maxVids at the
            // end.
            JArray resultsArray = LinkProvider.TwitchVOD_LinkProvider.ProvideVideos("https://www.twitch.tv/" + channelName.ToLower(), channelName, maxVids + 1, false);
            if (resultsArray == null)
            {
                return null;
            }
           
            var results = new List<SearchResult>();
            // Unlike thumbnail and length, the url, title, channel, description and views lookups
            // are outside a try, so a video missing one of them throws out of GetVideos and out of
            // search.
            foreach (JToken video in resultsArray)
            {
                string URL = video["url"].ToString();
                String Title = video["title"].ToString();
                String Creator = video["channel"]["display_name"].ToString();
                String thumbnailURL = "";
                try 
                {
                    // A missing thumbnails or medium field throws and is caught, leaving the
                    // thumbnail as an empty string.
                    var altThumbnails = video["thumbnails"]["medium"];
                    // An empty medium list skips the whole video, not just its thumbnail.
                    if (altThumbnails.Count() <= 0)
                        continue;
                    thumbnailURL = altThumbnails[0]["url"].ToString();
                } catch (Exception e) { }
                int? time = null;
                try
                {
                    // A missing or non-numeric length leaves duration null.
                    time = Convert.ToInt32(video["length"].ToString());
                }
                catch (Exception e) { }
                String Description = video["description"].ToString();
                string viewerCount = video["views"].ToString();
                long viewerCountL = -1;
                // TryParse sets its out value to 0 on failure, so the -1 start value is
                // overwritten and a non-numeric views field gives a watch count of 0.
                long.TryParse(viewerCount, out viewerCountL);
                
                SearchResult result = new SearchResult(
                        url: URL,
                        title: Title,
                        creator: Creator,
                        description: Description,
                        thumbnailURL: thumbnailURL,
                        duration: time,
                        false,
                        0,
                        null,
                        watchCount: viewerCountL);
                results.Add(result);
            }

            // E.g. the provider returns 4 videos for maxVids 3, and GetRange keeps the first 3.
            if (results.Count > maxVids)
            {
                results = results.GetRange(0, maxVids);
            }

            return results;
        }

        /// <summary>
        /// Get the most viewed live streams
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private SearchResultList getMostViewedChannels(int timeout)
        {
            var result = new SearchResultList(DisplayName);
            
            var parameters = new List<Tuple<string, string>>();
            // Asks the API for 25 streams.
            parameters.Add(new Tuple<string, string>("first", "25"));
            var json = URLResolver.Twitch_Enhanced.GetRequestResult("streams", parameters, "https://api.twitch.tv/kraken/", "YOUR_TWITCH_STREAMS_CLIENT_ID", timeout);

            // Unlike search, a stream that fails to parse is logged through writeDebug before
            // being skipped.
            foreach (JToken channel in json["streams"] as JArray)
            {
                try
                {
                    string title = channel["game"].ToString();
                    string username = channel["channel"]["name"].ToString();
                    string description = channel["channel"]["status"].ToString();
                    string thumbnailURL = channel["preview"]["medium"].ToString();
                    int watchCount = channel["viewers"].ToObject<int>();
                    string channelname = username;
                    // The URL is built from the channel's login name rather than its url field,
                    // and that name also serves as the creator instead of the display name.
                    result.Add(new SearchResult("https://twitch.tv/" + channelname, title,
                                                username, description, thumbnailURL, 0, false, 0, null, watchCount));
                }
                catch (Exception e)
                {
                    MainController.writeDebug(this, "Failed to parse search result (ignored). Error was: " + e.Message);
                }
            }
            return result;
        }

        public string getSearchPageURL(SearchRequest request = null)
        {
            // A null request or query yields an empty term; other text is percent-encoded, e.g.
            // "dark souls" becomes "dark%20souls".
            return "https://www.twitch.tv/search?term=" + Uri.EscapeDataString(request?.QueryString ?? "");
        }

        public ToolStripMenuItem[] getAdditionalMenustripItems(SearchResult result)
        {
            List<ToolStripMenuItem> additionalMenuItems = new List<ToolStripMenuItem>();

            //init
            string contentID = result.URL.Substring(result.URL.LastIndexOf("/") + 1);
            // The creator only labels task and feed names; the task targets come from the URL.
            string channelname = result.Creator;
            string streamUrl = result.URL;

            //check result type: vod or livestream
            if (!result.IsLive)
            {
                // A non-live result whose URL has no "/videos/" segment gets no menu entries at
                // all.
                if (!streamUrl.Contains("/videos/"))
                    return additionalMenuItems.ToArray();
                // The text after "/videos/" is taken as the video id, e.g. "…/videos/123" gives
                // "123", and resolved to the owner's user id so the tasks below target the channel
                // rather than the video.
                string userId = StreamInfoProvider.StreamInfo_Twitch.GetUseridFromVideoId(streamUrl.Substring(streamUrl.IndexOf("/videos/") + "/videos/".Length));
                streamUrl = "https://twitch.tv/" + userId;
            }
            StreamOnlineChecker.GetStatusForUrl(streamUrl);
            
            //menu "add task"
            var taskItem = new ToolStripMenuItemEx("Add task");
            // The handlers below capture streamUrl after it may have been rewritten, so they
            // always act on a channel URL.
            var addEvent = new ToolStripMenuItemEx("Notify me when");
            
            addEvent.DropDownItems.Add(new ToolStripMenuItemEx("Stream goes online", null, (s, e) =>
                {
                    TaskWrapper onlineTaskw = StreamOnlineChecker.GetDefaultTaskwrapper(streamUrl, StreamOnlineChecker.InformOnChange.GoingOnline);
                    // Tasks are added through the controller's command queue instead of being
                    // created directly.
                    MainController.getInstance().commandQueue.enqueueCommand(new AddTask(onlineTaskw, true));
                })
            );
            addEvent.DropDownItems.Add(new ToolStripMenuItemEx("Stream status changes", null, (s, e) =>
            {
                TaskWrapper onlineTaskw = StreamOnlineChecker.GetDefaultTaskwrapper(streamUrl, StreamOnlineChecker.InformOnChange.StatusChange);
                MainController.getInstance().commandQueue.enqueueCommand(new AddTask(onlineTaskw, true));
            })
            );
            addEvent.DropDownItems.Add(new ToolStripMenuItemEx("Stream goes offline", null, (s, e) =>
            {
                TaskWrapper onlineTaskw = StreamOnlineChecker.GetDefaultTaskwrapper(streamUrl, StreamOnlineChecker.InformOnChange.GoingOffline);
                MainController.getInstance().commandQueue.enqueueCommand(new AddTask(onlineTaskw, true));
            })
            );
            taskItem.DropDownItems.Add(addEvent);
            taskItem.DropDownItems.Add(new ToolStripMenuItemEx("Play when online", null, (s, e) =>
            {
                TaskWrapper playOnlineTaskw = StreamOnlineChecker.GetPlayTaskwrapper(streamUrl, $"Play stream {channelname}", false);
                MainController.getInstance().commandQueue.enqueueCommand(new AddTask(playOnlineTaskw, true));
            })
            );
            taskItem.DropDownItems.Add(new ToolStripMenuItemEx("Download whenever online", null, (s, e) =>
            {
                // Cancelling the folder dialog returns without queuing a download task.
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.Description = "Select the destination folder for the stream recordings";
                if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                // The separator is appended so the target path handed to the task ends with a
                // directory separator.
                string targetPath = folderBrowserDialog.SelectedPath + Path.DirectorySeparatorChar;
                TaskWrapper downloadTaskw = StreamOnlineChecker.GetDownloadTaskwrapper(streamUrl, $"Save stream {channelname}", targetPath, false);
                MainController.getInstance().commandQueue.enqueueCommand(new AddTask(downloadTaskw, true));
            }));
            additionalMenuItems.Add(taskItem);

            // menu "add feed"
            var feedItem = new ToolStripMenuItemEx("Create feed for");
            // contentID is the last URL segment: the channel name for live streams, but the video
            // id for videos (e.g. "123"), which then appears in place of a channel in these feed
            // URLs.
            feedItem.DropDownItems.Add(FeedManager.GetFeedCreationItem("https://www.twitch.tv/" + contentID + "/videos", "All Videos", channelname + " - videos"));
            feedItem.DropDownItems.Add(FeedManager.GetFeedCreationItem("https://www.twitch.tv/" + contentID + "/videos?filter=highlights", "Highlights", channelname + " - highlights"));
            feedItem.DropDownItems.Add(FeedManager.GetFeedCreationItem("https://www.twitch.tv/" + contentID + "/clips?filter=clips&range=7d", "Clips", channelname + " - clips"));
            feedItem.DropDownItems.Add(FeedManager.GetFeedCreationItem("https://www.twitch.tv/" + contentID + "/videos?filter=uploads&sort=time", "Uploads", channelname + " - uploads"));

            additionalMenuItems.Add(feedItem);

            //removement
            var currentTasks = StreamOnlineChecker.GetAllFeedsForUrl(streamUrl);
            // The removal menu appears only when tasks already exist for streamUrl, one entry per
            // task.
            if (currentTasks.Count > 0)
            {
                var removetask = new ToolStripMenuItemEx("Remove task");
                foreach (var task in currentTasks)
                {
                    // Each handler captures its own loop variable, so clicking an entry removes
                    // exactly that task.
                    removetask.DropDownItems.Add(new ToolStripMenuItemEx(task.Name, null, (s, e) =>
                    {
                        MainController.getInstance().commandQueue.enqueueCommand(new RemoveTask(task, true));
                    })
                    );
                }
                additionalMenuItems.Add(removetask);
            }

            return additionalMenuItems.ToArray();
        }
        /// <summary>
        /// The class holds only its settings object, so Dispose has nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A setting class with everything set to default values
    /// </summary>
    [Serializable]
    public class Search_YT_Settings : PluginSettings
    {
        /// <summary>
        /// Create a default settings.
        /// </summary>
        public Search_YT_Settings() : base(typeof(Search_YT), true)
        {
        }
    }
}
