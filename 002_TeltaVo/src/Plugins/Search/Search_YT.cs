/*
 * Implements a YouTube search plugin. search builds a results-page or start-page URL from a
 * SearchRequest, downloads it with Common.getSite, and passes the page to handleNewPage or
 * handleEmptySearch. Both of those pull the JSON assigned to ytInitialData out of the page through
 * getJsonInitData, walk its renderer tree, and turn video, shelf and playlist nodes into
 * SearchResult objects through HandleVideo, handleShelf and handlePlaylist. Each candidate is
 * filtered by _keepEntry against the request's VOD, livestream and playlist switches, and added
 * through addIfNotDouble, which drops repeated URLs. handleOldPage and getEntry read an HTML
 * result list with HtmlAgilityPack instead of JSON, and getAdditionalMenustripItems builds
 * context-menu entries that queue feed and task commands on the MainController.
 */
using LansaRio;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Feeds;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Exceptions;
using TeltaVo.Model.Search;
using TeltaVo.Plugins.EventSources;
using TeltaVo.Plugins.URLResolver;
using TeltaVo.View.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Search
{
    /// <summary>
    /// Besides Settings the plugin keeps no state, so every search call downloads and parses a
    /// fresh page and shares nothing with earlier calls.
    /// </summary>
    public class Search_YT : SearchPlugin, Plugin, IDisposable
    {
        /// <summary>
        /// The name of this plugin that will be displayed to the user
        /// </summary>
        public string DisplayName
        {
            get
            {
                return "Youtube";
            }
        }

        /// <summary>
        /// The overall name of the plugin
        /// </summary>
        public string Name
        {
            get
            {
                return "Search_YT";
            }
        }

        /// <summary>
        /// The settings used for this plugin
        /// </summary>
        public PluginSettings Settings { get; private set; }

        /// <summary>
        /// Creates a new instance of the plugin
        /// </summary>
        public Search_YT()
        {
            // Default settings are in place until initialize replaces them, so Settings is not
            // null right after construction.
            Settings = new Search_YT_Settings();
        }

        /// <summary>
        /// Initializes the plugin
        /// </summary>
        /// <param name="settings">The settings to use for this plugin</param>
        public void initialize(PluginSettings settings)
        {
            // The passed object replaces the default one as it is; passing null leaves Settings
            // null.
            Settings = settings;
        }

        /// <summary>
        /// Builds the request URL, fetches the page and picks the parser by whether a query text
        /// was given; the result list is named after DisplayName.
        /// </summary>
        public SearchResultList search(SearchRequest request, int timeout = 5000)
        {
            // The query is percent-encoded so spaces and symbols stay inside the search_query
            // parameter, e.g. "lofi radio" becomes "lofi%20radio".
            string query = "https://www.youtube.com/results?search_query=" + Uri.EscapeDataString(request.QueryString);

            // Only livestreams requested
            if (!request.IncludeVODs && !request.IncludePlaylists && request.IncludeLivestreams)
                query += "&sp=EgJAAQ%253D%253D";

            // An empty or whitespace-only query discards the search URL, including any livestream
            // filter added above, and falls back to the start page.
            if (string.IsNullOrWhiteSpace(request.QueryString))
                query = "https://www.youtube.com";

            // There might be intermediate errors because youtube sometimes changes the page-layout and if that happens in the middle of a read we get
            // an error. So just retry a few times before quitting.
            for (int retry = 0; retry < 3; retry++)
            {
                try
                {
                    // Each attempt downloads the page again, so a retry after a failure parses a
                    // new copy of the page rather than the one that failed.
                    string pageContent = Common.getSite(query, 2000, "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/65.0.3400.0 Iron Safari/537.36", false);

                    // A non-empty query goes to the search-result parser and an empty one to the
                    // start-page parser.
                    if (!string.IsNullOrEmpty(request.QueryString))
                    {
                        return handleNewPage(request, pageContent);
                    }
                    else
                    {
                        return handleEmptySearch(request, pageContent);
                    }
                }
                catch (NullReferenceException)
                {
                    // Only NullReferenceException leads to a retry. A missing key in a JToken
                    // indexer chain yields null and the next indexer throws this type, so layout
                    // differences show up here. The first two failures loop again and the third is
                    // rethrown. Any other exception type leaves search at once.
                    if (retry < 2)
                        continue;
                    throw;
                }
            }

            // will never end up here but just to be sure...
            return null;
        }

        /// <summary>
        /// Handles the results of querying the youtube-start-page
        /// </summary>
        /// <param name="request"></param>
        /// <param name="pageContent"></param>
        /// <returns></returns>
        private SearchResultList handleEmptySearch(SearchRequest request, string pageContent)
        {
            SearchResultList results = new SearchResultList(DisplayName);

            // big data-block is defined as following:
            // var ytInitialData = JSON_DATA;

            JObject json = JObject.Parse(getJsonInitData(pageContent));

            // Fixed path into the start-page JSON. A missing key anywhere on it throws
            // NullReferenceException, which search retries. If the last node is not an array,
            // items is null and the foreach throws the same.
            JArray items = json["contents"]["twoColumnBrowseResultsRenderer"]["tabs"][0]["tabRenderer"]["content"]["richGridRenderer"]["contents"] as JArray;
            foreach (JToken item in items)
            {
                // Only grid items that wrap a videoRenderer are converted; every other item kind
                // is skipped.
                if(item["richItemRenderer"] != null && item["richItemRenderer"]["content"] != null && item["richItemRenderer"]["content"]["videoRenderer"] != null)
                {
                    // HandleVideo exceptions are not caught here, so a video without viewCountText
                    // raises StreamNotAvailableException, which ends the whole start-page parse
                    // and is not retried by search.
                    SearchResult res = HandleVideo(item["richItemRenderer"]["content"]["videoRenderer"]);
                    if (_keepEntry(request, res))
                        addIfNotDouble(results, res);
                }
            }
            return results;
        }

        /// <summary>
        /// Handles the results of querying the youtube-search-page
        /// </summary>
        /// <param name="request"></param>
        /// <param name="pageContent"></param>
        private SearchResultList handleNewPage(SearchRequest request, string pageContent)
        {
            SearchResultList results = new SearchResultList(DisplayName);

            // big data-block is defined as following:
            // var ytInitialData = JSON_DATA;

            string bigJSON_data = getJsonInitData(pageContent);
            // A null from getJsonInitData becomes a plain Exception with a readable message;
            // search does not retry this type.
            if (bigJSON_data == null)
                throw new Exception("No valid youtube page for parsing found");
            

            JObject json = JObject.Parse(bigJSON_data);

            // The results list is a series of sections. A missing key on this path throws
            // NullReferenceException, which search retries.
            foreach (JToken item in json["contents"]["twoColumnSearchResultsRenderer"]["primaryContents"]["sectionListRenderer"]["contents"] as JArray)
            {
                JArray childItems = null;

                // Problems reading one section are logged and that section is skipped, so the rest
                // of the page is still parsed.
                try
                {
                    if (item["itemSectionRenderer"] == null)
                        continue;
                    childItems = item["itemSectionRenderer"]["contents"] as JArray;
                }
                catch (Exception ex)
                {
                    MainController.writeDebug(this, "Error while parsing itemSectionRenderer: " + ex.Message);
                    continue;
                }

                // Inside are video, playlist or other return with channel-infos

                foreach (JToken childItem in childItems)
                {
                    // Holds the single result of this child. It stays null when the child is
                    // neither a video nor a playlist, or when its parser threw.
                    SearchResult res = null;
                    // Handle shelf
                    JToken shelf = childItem["shelfRenderer"];
                    // A shelf yields several videos, each filtered and added on its own. The
                    // continue skips the single-result handling below. A shelf whose item path is
                    // missing is logged and dropped as a whole.
                    if (shelf != null)
                    {
                        try
                        {
                            foreach (SearchResult _res in handleShelf(shelf))
                            {
                                if (_keepEntry(request, _res))
                                    addIfNotDouble(results, _res);
                            }
                        }
                        catch (Exception ex)
                        {
                            MainController.writeDebug(this, "Error while parsing playlist: " + ex.Message);
                        }
                        continue;
                    }

                    // Handle video
                    JToken video = childItem["videoRenderer"];
                    if (video != null)
                    {
                        try
                        {
                            // Failures such as StreamNotAvailableException are logged and res
                            // stays null, so this child adds nothing to the results.
                            res = HandleVideo(video);
                        }
                        catch (Exception ex)
                        {
                            MainController.writeDebug(this, "Error while parsing video: " + ex.Message);
                        }
                    }

                    // Handle playlist
                    JToken playlist = childItem["playlistRenderer"];
                    // If a child carried both renderers, the playlist result would replace the
                    // video result, because it is assigned second.
                    if (playlist != null)
                    {
                        try
                        {
                            res = handlePlaylist(playlist);
                        }
                        catch (Exception ex)
                        {
                            MainController.writeDebug(this, "Error while parsing playlist: " + ex.Message);
                        }
                    }

                    // Do post-handling
                    if (res != null && _keepEntry(request, res))
                        addIfNotDouble(results, res);

                }
            }
            return results;
        }

        /// <summary>
        /// Cuts the JSON object literal assigned to ytInitialData out of the page. The first
        /// attempt scans from the "var" marker and counts braces until the depth returns to zero.
        /// If that finds nothing, the fallback takes the text between the window["ytInitialData"]
        /// marker and a semicolon-newline. Returns null when neither attempt yields text.
        /// </summary>
        private string getJsonInitData(string pageContent)
        {
            string bigJSON_data = null;

            int dataStart = pageContent.IndexOf("var ytInitialData = ");
            try
            {
                if (dataStart > -1)
                {
                    // dataStart now points at the first character after the marker. That character
                    // has to be "{": otherwise the depth is still zero after it, and a
                    // one-character string is returned.
                    dataStart += "var ytInitialData = ".Length;
                    // Find the end of our JSON block
                    int openCount = 0;
                    int dataEnd = -1;
                    char[] chars = pageContent.ToCharArray();

                    // Worked case: for {"a":{"b":1}}; the depth runs 1, then 2 at the inner brace,
                    // 1, then 0 at the second "}". dataEnd lands there, and the substring of
                    // length dataEnd - dataStart + 1 keeps both closing braces and drops the
                    // semicolon.
                    for (int i = dataStart; i < pageContent.Length; i++)
                    {
                        char c = chars[i];
                        if (c == '{')
                            openCount++;
                        if (c == '}')
                            openCount--;
                        if (openCount == 0)
                        {
                            dataEnd = i;
                            break;
                        }
                    }
                    // dataEnd stays -1 when the braces never balance before the page ends; then
                    // the fallback below runs instead.
                    if (dataEnd > 0)
                    {
                        bigJSON_data = pageContent.Substring(dataStart, dataEnd - dataStart + 1);
                        return bigJSON_data;
                    }
                }
            }
            catch(Exception)
            {
                // Nothing to do. Just try the next attempt below
            }



            // Reached when the first marker is absent, its braces never balance, or the scan
            // threw.
            if (bigJSON_data == null)
            {
                try
                {
                    if (pageContent.Contains("window[\"ytInitialData\"] = "))
                    {
                        // The fallback text is whatever Common.getTextBeween returns between the
                        // marker and a semicolon followed by a newline.
                        bigJSON_data = Common.getTextBeween(pageContent, "window[\"ytInitialData\"] = ", ";\n");
                    }
                }
                catch(Exception)
                {
                }
            }

            // handleNewPage turns a null here into an exception; handleEmptySearch passes the
            // value straight to JObject.Parse.
            return bigJSON_data;
        }

        /// <summary>
        /// Converts each videoRenderer in a shelf's vertical list into a SearchResult and skips
        /// other item kinds. A video that fails is logged and the rest continue. A missing path to
        /// items throws to handleNewPage, which drops the whole shelf.
        /// </summary>
        private List<SearchResult> handleShelf(JToken shelf)
        {
            List<SearchResult> res = new List<SearchResult>();
            JArray shelfItems = shelf["content"]["verticalListRenderer"]["items"] as JArray;
            foreach (JToken listItem in shelfItems)
            {
                if (listItem["videoRenderer"] != null)
                {
                    try
                    {
                        res.Add(HandleVideo(listItem["videoRenderer"]));
                    }
                    catch (Exception ex)
                    {
                        MainController.writeDebug(this, "Error while parsing video inside of shelf: " + ex.Message);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Flattens a text node that holds either a single simpleText or a runs array of fragments.
        /// For runs [{text:"Live "},{text:"now"}] it returns "Live now", and fragments without text
        /// are skipped. It returns null for a null token, for a node with neither key, and when
        /// runs is not an array.
        /// </summary>
        public static string GetTextFromYTJsonNode(JToken token)
        {
            if (token == null)
                return null;

            // simpleText is used when both keys are present.
            if (token["simpleText"] != null)
            {
                return token["simpleText"].ToString();
            }
            else if (token["runs"] != null)
            {
                JArray lines = token["runs"] as JArray;
                string ret = "";
                if (lines != null)
                {
                    foreach (JToken line in lines)
                    {
                        if (line["text"] != null)
                        {
                            ret += line["text"].ToString();
                        }
                    }
                    return ret;
                }
            }
            return null;
   
        }

        /// <summary>
        /// Builds a non-playlist SearchResult from a videoRenderer node. URL and thumbnail come
        /// from videoId alone; a missing videoId throws NullReferenceException. Title and creator
        /// pass through GetTextFromYTJsonNode, so a missing one becomes null, while a missing
        /// description becomes an empty string.
        /// </summary>
        public static SearchResult HandleVideo(JToken video)
        {
            string id = video["videoId"].ToString();

            string url = "https://www.youtube.com/watch?v=" + id;
            string title = GetTextFromYTJsonNode(video["title"]);
            string description = GetTextFromYTJsonNode(video["descriptionSnippet"]);
            if(description == null)
                description = "";


            string creator = GetTextFromYTJsonNode(video["ownerText"]);
            string thumbnail = "https://img.youtube.com/vi/" + id + "/mqdefault.jpg";

            // Both stay 0 when the matching text is missing or, for the count, when nothing in it
            // parses.
            int duration = 0;
            long viewerCount = 0;
            

            if (video["lengthText"] != null)
            {
                // Parse Duration
                string[] split = GetTextFromYTJsonNode(video["lengthText"]).Replace(",", "").Replace(".", "").Split(':');
                // Commas and dots are removed before splitting on ":". "1:02:03" gives 3600 + 120
                // + 3 = 3723 seconds; "4:05" takes the two-part branch and gives 245.
                if (split.Length == 3)
                {
                    duration += 3600 * int.Parse(split[0]);
                    duration += 60 * int.Parse(split[1]);
                    duration += int.Parse(split[2]);
                }
                else
                {
                    duration += 60 * int.Parse(split[0]);
                    duration += int.Parse(split[1]);
                }
            }


            // A video without viewCountText is rejected by throwing. handleNewPage and handleShelf
            // log it and skip the video, while handleEmptySearch lets the exception end its parse.
            if(video["viewCountText"] == null)
            {
                // Unsure what kind of info that is...
                throw new StreamNotAvailableException("The video-type is not supported.", url);
            }
            else if (video["viewCountText"]["simpleText"] != null)
            {
                // Uses the first space-separated word that parses to a positive number after "."
                // and "," are removed, so "1,234,567 views" gives 1234567. A failed TryParse
                // resets viewerCount to 0, so the count ends at 0 when no word qualifies.
                foreach (string possibleCount in video["viewCountText"]["simpleText"].ToString().Split(' '))
                {
                    if (long.TryParse(possibleCount.Replace(".", "").Replace(",", ""), out viewerCount))
                    {
                        if (viewerCount > 0)
                            break;
                    }
                }

            }
            else
            {
                // The same rule applied to the text of each runs fragment; a fragment without text
                // throws NullReferenceException.
                foreach (JToken item in video["viewCountText"]["runs"] as JArray)
                {
                    if (long.TryParse(item["text"].ToString().Replace(".", "").Replace(",", ""), out viewerCount))
                    {
                        if (viewerCount > 0)
                            break;
                    }
                }
            }

            // false and 0 mark the result as a non-playlist without an item count.
            return new SearchResult(url, title, creator, description, thumbnail, duration, false, 0, null, viewerCount);
        }

        // Playlist
        private SearchResult handlePlaylist(JToken playlist)
        {
            // Get all infos
            string id = playlist["playlistId"].ToString();

            // A missing playlistId throws NullReferenceException, which handleNewPage logs before
            // skipping the playlist.
            string url = "https://www.youtube.com/playlist?list=" + id;
            // Unlike videos, playlist titles are read only from simpleText; a title given as runs
            // throws here.
            string title = playlist["title"]["simpleText"].ToString();
            // int.Parse needs videoCount to be plain digits; text such as "1,234" throws
            // FormatException, and the playlist is skipped.
            int videocount = int.Parse(playlist["videoCount"].ToString());
            // Reads the url of the first inner thumbnail of the first outer thumbnails entry; an
            // empty array makes First throw.
            string thumbnail = ((((playlist["thumbnails"] as JArray).First())["thumbnails"] as JArray).First())["url"].ToString();
            // The query part is cut off, so "a.jpg?x=1" becomes "a.jpg".
            if (thumbnail.Contains("?"))
                thumbnail = thumbnail.Substring(0, thumbnail.IndexOf("?"));

            string creatorname = "";
            // Byline fragments are joined without separators; when shortBylineText is absent the
            // creator stays empty.
            if(playlist["shortBylineText"] != null)
            {
                foreach (JToken part in playlist["shortBylineText"]["runs"] as JArray)
                {
                    creatorname += part["text"].ToString();
                }
            }

            // true and videocount mark a playlist; its duration is 0 and its viewer count is -1.
            return new SearchResult(url, title, creatorname, "", thumbnail, 0, true, videocount, null, -1);
        }




        /// <summary>
        /// Handles the results of querying youtube for a search term
        /// </summary>
        /// <param name="request"></param>
        /// <param name="content"></param>
        /// <returns>The SearchResultList or null if an error occured.</returns>
        private SearchResultList handleOldPage(SearchRequest request, string content)
        {
            // Parses an HTML result list. The container id depends on whether the query is blank;
            // inside it, the first ol whose class is exactly item-section is used, and only the
            // first child of each li is examined. First throws InvalidOperationException when no
            // such list exists.
            SearchResultList results = new SearchResultList(DisplayName);
            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(content);
            var nodes = doc.GetElementbyId(string.IsNullOrWhiteSpace(request.QueryString) ? "feed-main-what_to_watch" : "results")
                .Descendants(0)
                .Where(n => n.Name == "ol" && n.GetAttributeValue("class", "") == "item-section")
                .First()
                .ChildNodes
                .Where(n => n.Name == "li")
                .Select(node => node.ChildNodes.First());


            // creator carries state between sibling nodes: a channel node sets it, and the next
            // feed-item-container stamps it on every entry it yields and then clears it.
            string creator = null;
            foreach (HtmlNode node in nodes)
            {
                if (node.GetAttributeValue("class", "").Contains("yt-lockup-channel"))
                {
                    creator = node.Descendants(0)
                        .Where(n => n.Name == "h3")
                        .First()
                        .ChildNodes
                        .First()
                        .InnerText;
                }
                else if (node.GetAttributeValue("class", "").Contains("feed-item-container"))
                {
                    // A feed container can hold several lockups, and each becomes its own entry.
                    var playlistNodes = node.Descendants(0)
                        .Where(n => n.GetAttributeValue("class", "").Contains("yt-lockup-content"));
                    foreach (HtmlNode playlistNode in playlistNodes)
                    {
                        var entry = getEntry(playlistNode);
                        if (_keepEntry(request, entry))
                        {
                            // Creator is set only on entries that pass the filter.
                            entry.Creator = creator;
                            addIfNotDouble(results, entry);
                        }
                    }
                    creator = null;
                }
                else
                {
                    // An ordinary item uses only its first yt-lockup-content descendant; an item
                    // without one adds nothing.
                    var descriptions = node.Descendants(0)
                        .Where(n => n.GetAttributeValue("class", "").Contains("yt-lockup-content"));
                    if (descriptions.Count() > 0)
                    {
                        var descriptionNode = descriptions.First();
                        var entry = getEntry(descriptionNode);
                        if (_keepEntry(request, entry))
                            addIfNotDouble(results, entry);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// A linear scan with exact, case-sensitive URL comparison. The first entry with a given
        /// URL wins, and adding n results costs up to n²/2 comparisons.
        /// </summary>
        private void addIfNotDouble(SearchResultList list, SearchResult res)
        {
            foreach (SearchResult entry in list)
            {
                if (entry.URL == res.URL)
                {
                    return;
                }
            }
            list.Add(res);
        }

        /// <summary>
        /// Null entries are always dropped. Every non-live entry other than a playlist also needs
        /// IncludeVODs.
        /// </summary>
        private bool _keepEntry(SearchRequest request, SearchResult entry)
        {
            if (entry == null)
                return false;
            // An entry that is both a playlist and live has to pass both checks. Example: a
            // request with only IncludeLivestreams keeps live entries and drops ordinary videos
            // and playlists.
            if (entry.IsPlaylist && !request.IncludePlaylists)
                return false;
            if (entry.IsLive && !request.IncludeLivestreams)
                return false;
            if (!entry.IsPlaylist && !entry.IsLive && !request.IncludeVODs)
                return false;
            return true;
        }

        /// <summary>
        /// Returns a result entry from the given HTML node
        /// </summary>
        /// <param name="resultItemNode"></param>
        /// <returns></returns>
        public SearchResult getEntry(HtmlNode resultItemNode)
        {
            // The first link gives the title and href, and the second link's text gives the
            // creator. A block with fewer than two links yields null, as do the filtered href
            // kinds below, and _keepEntry then drops it.
            var subRes = resultItemNode.Descendants(0).Where(n => n.Name == "a").ToList();

            if (subRes.Count <= 1)
                return null;

            var titleNode = subRes.First();
            var href = titleNode.GetAttributeValue("href", "");

            //URLs, that are being ignored
            if (href.ToLower().Contains("googleadservices")) return null; // Ads
            if (href.Contains("start_radio=1")) return null; // Special youtube part
            if (href.Contains("/results?")) return null; // Search
            if (href.Contains("/channel")) return null; // Channel
            if (href.Contains("/user/")) return null; // Userpage


            string URL = "https://www.youtube.com" + href;


            string videoId = "";
            // The id runs from "/watch?v=" to the first "&", so "/watch?v=abc&list=PL1" gives
            // "abc". Any other href leaves the id empty, and the thumbnail URL then has no id in
            // it.
            if (href.ToLower().StartsWith("/watch?v="))
            {
                if (href.ToLower().Contains("&"))
                    videoId = Common.getTextBeween(href, "/watch?v=", "&");
                else
                    videoId = href.Replace("/watch?v=", "");
            }

            var creator = subRes[1].InnerText;
            var thumbnail = "https://img.youtube.com/vi/" + videoId + "/mqdefault.jpg";
            int? duration = null;
            // Stays -1 for playlists and for videos without a meta-info block.
            long viewers = -1;

            // The ";list=" test expects the URL in HTML-encoded form (&amp;list=).
            bool isPlaylist = URL.Contains(";list=");

            int playlistLength = 0;

            //Extract data from the html code
            if (isPlaylist)
            {
                // The item count is read from the bold text of a formatted-video-count-label
                // element under the parent. When that text is not a plain integer, only its digits
                // are kept, so "1,234" becomes 1234.
                var playlistItemCountNodes = resultItemNode.ParentNode.Descendants(0)
                .Where(n => n.GetAttributeValue("class", "").Contains("formatted-video-count-label"));
                if (playlistItemCountNodes.Count() > 0)
                {
                    var playlistLengthNode = playlistItemCountNodes.First();
                    string contentString = playlistLengthNode.InnerHtml;
                    contentString = Common.getTextBeween(contentString, "<b>", "</b>");
                    if (!int.TryParse(contentString, out playlistLength))
                    {
                        playlistLength = int.Parse(new string(contentString.Where(c => char.IsDigit(c)).ToArray()));
                    }
                }
                // The id is whatever follows the last "list=", cut at the first "&". For
                // "/watch?v=a&amp;list=PL9&amp;x=1" the split gives "PL9&amp;x=1", which is
                // trimmed to "PL9".
                string playlistID = URL.Split(new string[] { "list=" }, StringSplitOptions.RemoveEmptyEntries).Last();
                if (playlistID.Contains("&"))
                    playlistID = playlistID.Substring(0, playlistID.IndexOf("&"));

                URL = "https://www.youtube.com/playlist?list=" + playlistID;
                thumbnail = thumbnail + "?playlist";
            }
            else
            {
                var videolengthnodes = resultItemNode.ParentNode.Descendants(0)
                .Where(n => n.GetAttributeValue("class", "").Contains("video-time"));
                if (videolengthnodes.Count() > 0)
                {
                    duration = 0;
                    // The parts are reversed so that index i is worth 60^i seconds: "1:02:03"
                    // gives 3 + 2·60 + 1·3600 = 3723.
                    var timeParts = videolengthnodes.First().InnerText.Split(':');
                    timeParts = Enumerable.Reverse(timeParts).ToArray<string>();
                    for (int i = 0; i < timeParts.Count<string>(); i++)
                    {
                        duration = duration + (int.Parse(timeParts[i]) * (int)Math.Pow(60, i));
                    }

                }
                else
                {
                    duration = 0;
                }

                var viewnodes = resultItemNode.Descendants(0)
                .Where(n => n.GetAttributeValue("class", "").Contains("yt-lockup-meta-info"));
                if (viewnodes.Count() > 0)
                {
                    var viewNodes = viewnodes.First().ChildNodes.ToArray();
                    int childCount = viewNodes.Length;
                    HtmlNode viewnode = null;
                    if (childCount > 0)
                    {
                        // Look at the parent: If this has a next sibling this means that this is the channel name for a more spefiic channel. So the data might be in the second child
                        if (viewnodes.First().ParentNode.NextSibling != null)
                        {
                            // Looks like a "blog" or "category" channel...
                            viewnode = viewNodes.Last();
                        }
                        else
                        {
                            // Looks like the correct channel-type. So parse the first element
                            viewnode = viewNodes[0];
                        }
                    }
                    if (viewnode != null)
                    {
                        string parseA = viewnode.InnerText;

                        // Splits on non-breaking spaces when any are present, otherwise on spaces,
                        // and takes the first word that parses after "," and "." are removed;
                        // "12,345 views" gives 12345. A failed TryParse sets viewers to 0, so when
                        // no word parses the count is 0 rather than -1.
                        string[] parts = parseA.Split(' ');
                        if (parseA.Contains("\u00A0"))
                            parts = parseA.Split('\u00A0');
                        foreach (string part in parts)
                        {
                            if (long.TryParse(part.Replace(",", "").Replace(".", ""), NumberStyles.Any, CultureInfo.InvariantCulture, out viewers))
                                break;
                        }
                    }
                }
            }

            var title = titleNode.InnerText;

            string description = null;
            var descriptionNodes = resultItemNode.Descendants(0)
                .Where(n => n.GetAttributeValue("class", "").Contains("yt-lockup-description"));
            // A playlist without a description node gets "Playlist (n)" with its item count; a
            // video without one keeps null.
            if (descriptionNodes.Count() > 0)
            {
                description = descriptionNodes.First().InnerText;
            }
            else if (isPlaylist)
            {
                description = "Playlist (" + playlistLength + ")";
            }
            SearchResult res = new SearchResult(URL, title, creator, description, thumbnail, duration, isPlaylist, playlistLength, null, viewers);

            return res;
        }

        public string getSearchPageURL(SearchRequest request = null)
        {
            // Always throws, so a caller cannot get a search-page URL from this plugin.
            throw new NotSupportedException("Search page URLs are not supported by this plugin.");
        }
        
        public ToolStripMenuItem[] getAdditionalMenustripItems(SearchResult result)
        {
            // The status lookup runs before the menu is built, and its return value is not used
            // here.
            StreamOnlineChecker.GetStatusForUrl(result.URL);

            List<ToolStripMenuItemEx> items = new List<ToolStripMenuItemEx>();

            // A playlist gets only a feed item for its own URL. Any other result gets the task
            // submenu followed by a channel-feed item.
            if (result.IsPlaylist)
            {
                items.Add(FeedManager.GetFeedCreationItem(result.URL, "Create feed for playlist", result.Title));
            }
            else
            {
                ToolStripMenuItemEx addfeed = new ToolStripMenuItemEx("Create feed for channel", null, (s, e) =>
                {
                    // The channel lookup runs on a thread-pool task, so the click handler returns
                    // at once. On failure the user is told and the error is logged, and no feed is
                    // queued.
                    Task.Run(() =>
                    {
                        ChannelInfo info = null;
                        try
                        {
                            info = Youtube_Enhanced.GetChannelInfoFromVideoUrl(result.URL);
                        }
                        catch (Exception ex)
                        {
                            MainController.getInstance().informUser(new Model.Message("Failed to create feed", "Failed to retrieve Url for feed, check the log for details", Model.Message.MessageType.Error));
                            MainController.writeDebug(this, "Error while getting feed url '" + result.URL + "': " + ex.Message);
                            return;
                        }
                        string url = info.ChannelUrl;
                        // A null channel name falls back to "new feed".
                        string feedname = info.ChannelName == null ? "new feed" : info.ChannelName;
                        MainController.getInstance().commandQueue.enqueueCommand(new AddFeed(url, feedname));
                    });
                });

                ToolStripMenuItemEx addtask = new ToolStripMenuItemEx("Add task", null);

                // result.Creator is concatenated into the label; a null creator shows as an empty
                // gap.
                ToolStripMenuItemEx invertask = new ToolStripMenuItemEx("When " + result.Creator + " streams live", null);

                invertask.DropDownItems.Add(new ToolStripMenuItemEx("Notify me", null, (s, e) =>
                {
                    var task = StreamOnlineChecker.GetDefaultTaskwrapper(result.URL, StreamOnlineChecker.InformOnChange.GoingOnline);
                    // The notify task is queued with false as AddTask's second argument, while
                    // play and record below pass true.
                    MainController.getInstance().commandQueue.enqueueCommand(new AddTask(task, false));
                }));

                invertask.DropDownItems.Add(new ToolStripMenuItemEx("Play stream", null, (s, e) =>
                {
                    var task = StreamOnlineChecker.GetPlayTaskwrapper(result.URL, "Play stream " + result.Creator, false);
                    MainController.getInstance().commandQueue.enqueueCommand(new AddTask(task, true));
                }));

                invertask.DropDownItems.Add(new ToolStripMenuItemEx("Record stream", null, (s, e) =>
                {
                    FolderBrowserDialog fbd = new FolderBrowserDialog();
                    fbd.Description = "Select the destination folder for the stream recordings";
                    // Closing the dialog with anything other than OK queues no task.
                    DialogResult result_dialog = fbd.ShowDialog();
                    if (result_dialog != DialogResult.OK)
                        return;
                    string destfolder = fbd.SelectedPath;
                    // Make sure that last char is a backslash
                    destfolder = destfolder + Path.DirectorySeparatorChar;
                    // The recording task gets the chosen folder with a directory separator
                    // appended.
                    var task = StreamOnlineChecker.GetDownloadTaskwrapper(result.URL, "Save stream " + result.Creator, destfolder, false);
                    MainController.getInstance().commandQueue.enqueueCommand(new AddTask(task, true));
                }));
                addtask.DropDownItems.Add(invertask);
                items.Add(addtask);


                items.Add(addfeed);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Empty: the plugin releases nothing when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
