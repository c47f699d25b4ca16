/*
 * Builds a StreamStatus description for a stream URL and caches it per URL. GetStreamInfo checks
 * the cache, then each StreamInfoPlugin, then the page's HTML metadata for absolute non-local
 * URLs, and finally playlist resolution. The HTML step prefers Open Graph tags, then schema.org
 * VideoObject microdata, and then the page title with its meta description. The cache is guarded
 * by _locker: a hit is only reused for 30 seconds, a sweep at most every 300 seconds drops entries
 * older than 600 seconds, and going over 100 entries evicts the 33 oldest. StreamStatusAdded is
 * raised on a pool task after each insertion. ExpandTemplateString fills file-name templates from
 * a status and the current time.
 */
using LansaRio;
using HtmlAgilityPack;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml;
using System.Linq;
using LansaRio.Net;

namespace TeltaVo.Controller.Tools
{
    public static class StreamInfoFactory
    {
        /// <summary>
        /// Keyed by the exact URL string. Values may be null when every lookup failed.
        /// </summary>
        private static Dictionary<string, StreamStatus> _infoCache = new Dictionary<string, StreamStatus>();
        private static object _locker = new object();
        /// <summary>
        /// Raised on a thread-pool thread, so subscribers must marshal to their own thread if they
        /// need to.
        /// </summary>
        public static event Action<string, StreamStatus> StreamStatusAdded;

        private static DateTime _lastCacheClear = DateTime.Now;
        private const int TIME_TILL_CACHE_CLEAR = 300; // after x seconds check if cache entries should be cleared
        private const int CACHE_TIME_TO_LIVE = 600; //10 minutes

        private const int CACHE_SECONDS = 30;

        private const int MAX_CACHE_SIZE = 100;

        /// <summary>
        /// Must be called with _locker held. GetStreamInfo is its only caller.
        /// </summary>
        private static void clearCacheIfNecessary()
        {
            if (_lastCacheClear.AddSeconds(TIME_TILL_CACHE_CLEAR) <= DateTime.Now)
            {
                // The keys are copied because entries are removed while iterating.
                var keys = new List<string>(_infoCache.Keys);
                StreamStatus ss = null;
                foreach (var key in keys) {
                    _infoCache.TryGetValue(key, out ss);
                    if (ss != null) {
                        // For example, an entry created 11 minutes ago is past the 600-second
                        // lifetime and is removed. A null entry falls through and is always
                        // removed.
                        if (ss.CreationTime.AddSeconds(CACHE_TIME_TO_LIVE) > DateTime.Now) continue;
                    }
                    _infoCache.Remove(key);
                }
                _lastCacheClear = DateTime.Now;
            }
        }

        /// <summary>
        /// A stale entry gives null but stays in the dictionary until it is overwritten, swept or
        /// evicted. A blank URL is always a miss.
        /// </summary>
        private static StreamStatus checkCache(string url)
        {
            StreamStatus ss = null;
            if (String.IsNullOrWhiteSpace(url)) return null;

            if (_infoCache.TryGetValue(url, out ss) && ss != null)
            {
                if (ss.CreationTime.AddSeconds(CACHE_SECONDS) >= DateTime.Now)
                {
                    return ss;
                }
                else
                {
                    return null;
                }
            }

            // Reached for an absent key or a stored null. Either way ss is null, so the caller
            // resolves the URL again.
            return ss;
        }

        /// <summary>
        /// Overwrites any earlier value for the same URL and resets its age through the new
        /// status's CreationTime.
        /// </summary>
        private static void addToCache(string url, StreamStatus si)
        {
            lock (_locker)
            { 
                _infoCache[url] = si;

                // For example, the 101st entry triggers a snapshot sorted oldest first, and the
                // first 33 are removed, leaving 68. Removing a fixed 33 needs at least 33 entries,
                // which a count above 100 guarantees.
                if (_infoCache.Count > MAX_CACHE_SIZE)
                {
                    List<Tuple<string, StreamStatus>> removeList = new List<Tuple<string, StreamStatus>>();
                    foreach (var kvp in _infoCache)
                    {
                        removeList.Add(new Tuple<string, StreamStatus>(kvp.Key, kvp.Value));
                    }
                    removeList.Sort(delegate (Tuple<string, StreamStatus> x, Tuple<string, StreamStatus> y)
                    {
                        // Null entries sort first, so they are evicted before any stored status.
                        if (x.Item2 == null || y.Item2 == null) return (x.Item2 == null ? 0 : 1) - (y.Item2 == null ? 0 : 1);
                        return x.Item2.CreationTime.CompareTo(y.Item2.CreationTime);
                    });

                    for (int i = 0; i < 33; i++)
                    {
                        _infoCache.Remove(removeList[i].Item1);
                    }


                }
                if (StreamStatusAdded != null)
                {
                    // The handler is checked again inside the task because subscribers can change
                    // before it runs. The task does not hold _locker while handlers run.
                    Task.Run(() =>
                    {
                        if (StreamStatusAdded != null)
                        {
                            StreamStatusAdded(url, si);
                        }
                    });
                }
            }
        }

        public static void RemoveCacheEntry(string url)
        {
            // A null key would make Dictionary.Remove throw, so it is ignored.
            if (url == null) return;
            lock (_locker)
            {
                _infoCache.Remove(url);
            }
        }

        /// <summary>
        /// Forces a new lookup. GetStreamInfo caches the new result again.
        /// </summary>
        public static StreamStatus RefreshCacheEntry(string url)
        {
            RemoveCacheEntry(url);
            return GetStreamInfo(url);
        }

        /// <summary>
        /// The callback runs on the pool thread that did the lookup.
        /// </summary>
        public static void RefreshCacheEntry_Async(string url, Action<string, StreamStatus> callback = null)
        {
            Task.Run(() =>
            {
                StreamStatus ss = RefreshCacheEntry(url);
                
                if(callback != null)
                {
                    callback(url, ss);
                }
            });
        }

        public static StreamStatus GetStreamInfo(String url)
        {
            StreamStatus ss = null;
            // The lock only covers the cache check. Plugin and network lookups run unlocked, so
            // two concurrent calls for the same URL may both resolve it, and the later insertion
            // wins.
            lock (_locker)
            {
                clearCacheIfNecessary();
                ss = checkCache(url);
                if (ss != null)
                {

                    return ss;
                }
            }
            // Plugins are tried in the order PluginFactory returns them, and the first non-null
            // result wins. Only the caching step is inside the try, so an exception from a
            // plugin's GetStreamInfo leaves this method.
            foreach (var plugin in PluginFactory.getInstance().getPluginsOfType<StreamInfoPlugin>())
            {
                ss = plugin.GetStreamInfo(url);
                try
                {
                    if (ss != null)
                    {
                        addToCache(url, ss);
                        return ss;
                    }
                }
                catch (Exception)
                {
                }
            }


            Uri uri;

            // HTML scraping is only tried for strings that are not valid local absolute paths and
            // that parse as absolute URIs. A local file path goes straight to playlist resolution.
            if (!Common.IsPathValidLocalAbsolutePath(url) && Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                ss = GenericHTMLStreamInfo(url);
                if (ss != null)
                {
                    addToCache(url, ss);
                    return ss;
                }

            }

            ss = GenericStreamInfo(url);
            // A null result is still stored. checkCache treats it as a miss, so the URL is
            // resolved again next time.
            addToCache(url, ss);
            return ss;
        }

        /// <summary>
        /// callback is required and is called exactly once on a pool thread, with null for a blank
        /// URL instead of running a lookup.
        /// </summary>
        public static void GetHTMLInfo_Async(String url, Action<StreamStatus> callback, bool excludePreview = false)
        {
            if (callback == null) throw new ArgumentNullException("callback");
            Task.Run(() =>
            {
                if (String.IsNullOrWhiteSpace(url))
                {
                    callback(null);
                    return;
                }
                callback(GetStreamInfo(url));
            });
        }

        public static StreamStatus GenericStreamInfo(String url)
        {
            // The URL is passed with a null companion value, and 15000 is passed as the resolver's
            // time limit.
            Playlist p = ResolverManager.resolveURLsOnly(new List<Tuple<string, string>>() { new Tuple<string, string>(url, null) }, 15000);

            if (p == null || p.Entries.Count == 0) return null;

            String title = p.Entries.First().FriendlyName;
            String info = null;
            if (p.Entries.Count == 1) info = getEntryText(p.Entries.First());
            // With several entries the info lists at most five of them. i counts 5, 4, 3, 2, 1
            // through the first five entries, the sixth sees 0 and breaks. Each line starts with
            // <br>, so the text begins with one.
            if (p.Entries.Count > 1)
            {
                title = "List of " + p.Entries.Count + " streams";
                int i = 5;
                info = "";
                foreach (PlaylistEntry entry in p.Entries)
                {
                    if ((i--) <= 0) break;
                    info += "<br>" + getEntryText(entry);
                }
            }

            return new StreamStatus(url, null, title, info);
        }

        /// <summary>
        /// A positive length is shown as a time string, a non-fixed-length stream with no length
        /// gets " - live", and a fixed-length entry with no length shows only its name.
        /// </summary>
        private static String getEntryText(PlaylistEntry entry)
        {
            String result = entry.FriendlyName;
            if (entry.Length > 0)
            {
                result += " - " + Common.secondsToTimeString(entry.Length);
            }
            else
            {
                if (!entry.StreamInformation.IsFixedLength) result += " - live";
            }
            return result;
        }

        public static StreamStatus GenericHTMLStreamInfo(String url, bool excludePreview = false)
        {
            // Delegates directly, so excludePreview does not change the result.
            return GetMetaDataFromURL(url);
        }

        public static StreamStatus GetMetaDataFromURL(String url)
        {
            // The page is fetched with a 5000 limit. A null fetch result gives null.
            string html = Common.getSite(url, 5000, null, true);
            if (html == null) return null;
            return GetMetaDataFromHTML(url, html);
        }

        public static StreamStatus GetMetaDataFromHTML(String url, String html)
        {
            HtmlDocument doc = new HtmlDocument();
            try
            {
                doc.LoadHtml(html);
            }
            catch (Exception)
            {
                return null;
            }

            // A complete Open Graph result is used alone. Otherwise VideoObject data is merged
            // into the partial Open Graph result, and the bare page title and description are used
            // only when neither source produced anything.
            StreamStatus s1 = GetOpenGraph(url, doc);
            if (s1 != null && s1.IsComplete) return s1;
            StreamStatus s2 = GetMetaVideoObject(url, doc);
            if (s1 != null && s2 != null)
            {
                s1.Merge(s2, false);
                return s1;
            }
            else if (s1 != null) return s1;
            else if (s2 != null) return s2;

            return GetGenericInfo(url, doc);
        }



        /// <summary>
        /// Only the first value of each og: key is used. Null is returned unless there is a
        /// non-blank title and a description, which may be empty.
        /// </summary>
        public static StreamStatus GetOpenGraph(String url, HtmlDocument doc)
        {
            Dictionary<String, List<string>> infos = NetworkTools.GetOpenGraphInfo(doc);
            if (infos == null) return null;
            string title = null;
            string info = null;
            string previewUrl = null;
            int length = -1;

            if (infos.ContainsKey("og:title"))
            {
                var list = infos["og:title"];
                if (list.Count > 0) title = list.First();
            }
            if (infos.ContainsKey("og:description"))
            {
                var list = infos["og:description"];
                if (list.Count > 0) info = list.First();
            }
            if (infos.ContainsKey("og:image"))
            {
                var list = infos["og:image"];
                if (list.Count > 0)
                {
                    previewUrl = list.First();
                    if (previewUrl.StartsWith("//"))
                    {
                        string s = "http:";
                        if (url.Contains("//"))
                        {
                            s = url.Substring(0, url.IndexOf("//"));
                        }
                        previewUrl = s + previewUrl;
                    }
                }
            }
            if (infos.ContainsKey("og:music:duration"))
            {
                var list = infos["og:music:duration"];
                if (list.Count > 0) int.TryParse(list.First(), out length);
            }
            // A video duration is read after a music duration and replaces it. A failed
            // int.TryParse sets length to 0, not -1.
            if (infos.ContainsKey("og:video:duration"))
            {
                var list = infos["og:video:duration"];
                if (list.Count > 0) int.TryParse(list.First(), out length);
            }

            if (String.IsNullOrWhiteSpace(title) || info == null)
            {
                return null;
            }

            return new StreamStatus(url, previewUrl, title, info, length);
        }

        /// <summary>
        /// Reads itemprop values from meta elements directly inside a schema.org VideoObject div.
        /// info starts empty, so a missing description does not reject the result.
        /// </summary>
        public static StreamStatus GetMetaVideoObject(String url, HtmlDocument doc)
        {
            Dictionary<String, List<string>> infos = NetworkTools.GetMetaNodeInfo(doc);
            if (infos == null) return null;
            string title = null;
            string info = "";
            string previewUrl = null;
            int length = -1;

            if (infos.ContainsKey("name"))
            {
                var list = infos["name"];
                if (list.Count > 0) title = list.First();
            }
            if (infos.ContainsKey("description"))
            {
                var list = infos["description"];
                if (list.Count > 0) info = list.First();
            }
            if (infos.ContainsKey("thumbnailUrl"))
            {
                var list = infos["thumbnailUrl"];
                if (list.Count > 0)
                {
                    previewUrl = list.First();
                    if (previewUrl.StartsWith("//"))
                    {
                        string s = "http:";
                        if (url.Contains("//"))
                        {
                            s = url.Substring(0, url.IndexOf("//"));
                        }
                        previewUrl = s + previewUrl;
                    }

                }
            }
            if (infos.ContainsKey("duration"))
            {
                var list = infos["duration"];
                if (list.Count > 0)
                {
                    try
                    {
                        // The duration is expected in ISO 8601 form. For example, "PT4M13S" gives
                        // 253 seconds. A bad value is logged and length stays -1.
                        length = (int)XmlConvert.ToTimeSpan(list.First()).TotalSeconds;
                    }
                    catch(Exception)
                    {
                        MainController.writeDebug("StreamInfoFactory", "Invalid MetaVideoObject duration foramt: '" + list.First() + "'");
                    }
                }
            }

            if (String.IsNullOrWhiteSpace(title) || info == null)
            {
                return null;
            }

            return new StreamStatus(url, previewUrl, title, info, length);
        }

        public static StreamStatus GetGenericInfo(String url, HtmlDocument doc)
        {
            string title = null;
            string info = "";

            // Only a title inside head counts. A page without one gives null, which is the final
            // fallback result of GetMetaDataFromHTML.
            var titleNode = doc.DocumentNode.SelectSingleNode("//head/title");
            if (titleNode == null)
            {
                return null;
            }
            title = titleNode.InnerText;

            var metaNodes = doc.DocumentNode.SelectNodes("//meta");

            if (metaNodes != null)
            {
                foreach (HtmlNode metaNode in metaNodes)
                {
                    if (metaNode.Attributes.Contains("name") && metaNode.Attributes.Contains("content"))
                    {
                        string key = metaNode.Attributes["name"].Value;
                        string value = metaNode.Attributes["content"].Value;
                        // The meta name is matched case-insensitively. If several description tags
                        // exist, the last one wins.
                        if (key.ToLower() == "description")
                        {
                            info = value;
                        }
                    }
                }
            }

            return new StreamStatus(url, null, title, info);

        }


        /// <summary>
        /// The icon defaults to 20×20. The download uses a 5000 limit, and download or decode
        /// failures are not caught here.
        /// </summary>
        public static Image GetIconImage(string logoURL, Size? iconSize = null)
        {
            if (iconSize == null) iconSize = new Size(20, 20);
            byte[] data;
            using (var wc = new EnhancedWebClient(5000))
            {
                data = wc.DownloadData(logoURL);
            }

            Image img = null;
            using (var stream = new MemoryStream(data))
            {
                img = Image.FromStream(stream);
            }

            return View.Tools.ResizeImage(img, iconSize.Value.Width, iconSize.Value.Height, true);
        }



        /// <summary>
        /// A template without "{" is returned before any stream lookup, so no network call is made.
        /// </summary>
        public static string ExpandTemplateString(string template, string url)
        {
            if (!template.Contains("{")) return template;
            var status = GetStreamInfo(url);
            return ExpandTemplateString(template, status);
        }

        public static string ExpandTemplateString(string template, StreamStatus status)
        {
            if (!template.Contains("{")) return template;
            // With no status, empty strings are used, so every placeholder expands to empty text.
            if (status == null) status = new StreamStatus("", "", "", "", -1, null, "");

            // The status's ChannelName fills the {info} placeholder.
            return ExpandTemplateString(template, status.Title, status.ChannelName, status.Description);
        }

        /// <summary>
        /// Each text field goes through getCleanFileName and is cut to 50 characters. For example,
        /// a 120-character cleaned title contributes only its first 50. {description_max} is the
        /// exception and uses the whole cleaned description.
        /// </summary>
        public static string ExpandTemplateString(string template, string title, string info, string description, DateTime? now = null)
        {
            if (!template.Contains("{")) return template;
            if (now == null) now = DateTime.Now;
            int maxLength = 50;
            string newFileName = template;
            if (title == null) title = "";
            string expansion = title;
            expansion = Common.getCleanFileName(expansion);
            expansion = expansion.Substring(0, Math.Min(expansion.Length, maxLength));
            newFileName = newFileName.Replace("{title}", expansion);
            if (info == null) info = "";
            expansion = info;
            expansion = Common.getCleanFileName(expansion);
            expansion = expansion.Substring(0, Math.Min(expansion.Length, maxLength));
            newFileName = newFileName.Replace("{info}", expansion);
            if (description == null) description = "";
            expansion = description;
            expansion = Common.getCleanFileName(expansion);
            newFileName = newFileName.Replace("{description_max}", expansion);
            expansion = description;
            expansion = Common.getCleanFileName(expansion);
            expansion = expansion.Substring(0, Math.Min(expansion.Length, maxLength));
            newFileName = newFileName.Replace("{description}", expansion);
            try
            {
                // {time} and {datetime} use a 12-hour clock with an AM/PM suffix. The 24 variants
                // use a 24-hour clock. All formatting uses the invariant culture.
                newFileName = newFileName.Replace("{date}", now.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                newFileName = newFileName.Replace("{time}", now.Value.ToString("hh-mm-sstt", CultureInfo.InvariantCulture));
                newFileName = newFileName.Replace("{time24}", now.Value.ToString("HH-mm-ss", CultureInfo.InvariantCulture));
                newFileName = newFileName.Replace("{datetime}", now.Value.ToString("yyyy-MM-dd hh-mm-sstt", CultureInfo.InvariantCulture));
                newFileName = newFileName.Replace("{datetime24}", now.Value.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture));
                int index = newFileName.IndexOf("{datetime:");
                // Each pass takes the text between the first "{datetime:" and the following "}" as
                // a .NET format string, formats now with it, and replaces every copy of that
                // placeholder. For example, "{datetime:yyyy}" becomes the four-digit year. The
                // loop ends when no "{datetime:" remains or none has a closing brace after it.
                while (index >= 0 && newFileName.IndexOf("}", index) > index)
                {
                    string format = Common.getTextBeween(newFileName, "{datetime:", "}");
                    var val = now.Value.ToString(format, CultureInfo.InvariantCulture);
                    val = Common.getCleanFileName(val);
                    newFileName = newFileName.Replace("{datetime:" + format + "}", val);
                    index = newFileName.IndexOf("{datetime:");
                }
            }
            catch (Exception e)
            {
                // A bad custom format is rethrown as ArgumentOutOfRangeException with the original
                // exception inside.
                throw new ArgumentOutOfRangeException("Failed to expand date " + now.Value.ToString(), e);
            }




            return newFileName;
        }



    }
}
