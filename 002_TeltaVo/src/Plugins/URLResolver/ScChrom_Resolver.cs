/*
 * Turns a page URL into a Playlist by running an external ScChrom executable with a script chosen
 * by matching the URL against each script's regex, then parsing what the script prints. resolveURL
 * calls GetScChromResult, which checks the per-instance cache, picks the script, builds arguments
 * and runs executeScChromScript. PlaylistFromScriptResult then treats the output as a plain URL
 * for the general resolver, a JSON array, an error, a playlist, or a single youtube-dl style
 * entry. Runs on one instance are serialized by an AutoResetEvent. A static, size-capped cache
 * keeps the StreamStatus built for each single entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TeltaVo.Model;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using LansaRio;
using mattmc3.dotmore.Collections.Generic;
using System.Threading;
using System.Net;

namespace TeltaVo.Plugins.URLResolver {
    /// <summary>
    /// URL resolver plugin that delegates the actual page work to ScChrom scripts and converts
    /// their text output into playlist entries.
    /// </summary>
    public class ScChrom_Resolver : URLResolverPlugin, Plugin, IDisposable {

        /// <summary>
        /// Cap for the static stream status cache only; the per-instance resolved URL cache uses
        /// its own limit of 300.
        /// </summary>
        const int MAX_CACHE_ENTRIES = 500;
        /// <summary>
        /// Static and shared by every instance; insertion order lets AddToCache drop the oldest
        /// entry with RemoveAt(0).
        /// </summary>
        private static OrderedDictionary<string, StreamStatus> _cacheStreamStatus = new OrderedDictionary<string, StreamStatus>();

        public static String PluginName {
            get { return "ScChrom resolver"; }
        }

        /// <summary>
        /// Set to the input URL at the start of resolveURL, not to the script's output, so
        /// SourceURL also reports the requested URL.
        /// </summary>
        public string ResolvedURL { get; private set; }
        public string SourceURL { get { return ResolvedURL; } }
        public string Name { get { return PluginName; } }
        /// <summary>
        /// When true, resolveURL rethrows parse errors instead of logging them and returning null.
        /// </summary>
        public bool Testing { get; set; } //for the optionsmanger to test if this plugin works
        public PluginSettings Settings { get; private set; }
        /// <summary>
        /// Casts Settings, so initialize must have been given a ScChrom_Resolver_Settings or every
        /// use of CRSettings throws InvalidCastException.
        /// </summary>
        public ScChrom_Resolver_Settings CRSettings { get { return (ScChrom_Resolver_Settings)Settings; } set { Settings = value; } }

        /// <summary>
        /// Starts signaled so the first run passes; each run's WaitOne consumes the signal and each
        /// exit path calls Set, so only one ScChrom process per instance runs at a time.
        /// </summary>
        private AutoResetEvent _waitForScChromToFinish = new AutoResetEvent(true);

        /// <summary>
        /// Keyed by the requested URL and holds the raw script output rather than a parsed
        /// playlist; capped at 300 entries by GetScChromResult.
        /// </summary>
        private OrderedDictionary<string, ResolvedUrl_CacheEntry> _cacheResolvedUrls = new OrderedDictionary<string, ResolvedUrl_CacheEntry>();

        public ScChrom_Resolver() {
            CRSettings = new ScChrom_Resolver_Settings();
        }

        public void initialize(PluginSettings settings) {
            Settings = settings;
        }

        public void setAsDefault(QualityEntry qe) {
            //nothing to do
        }

        /// <summary>
        /// Returns null when no script applies, execution failed, or the script printed the input
        /// URL back unchanged, which is treated as nothing to resolve.
        /// </summary>
        public Playlist resolveURL(String url) {
            ResolvedURL = url;
            String result = GetScChromResult(url);
            if (result == null) { return null; }
            if (result == url) {
                return null;
            } else {
                try {
                    return PlaylistFromScriptResult(result, url);
                }
                catch (Exception ex) {
                    // Drops the cached output so the same unparsable text is not served again from
                    // cache before its lifetime ends.
                    _cacheResolvedUrls.Remove(url);
                    if (Testing) { throw; }
                    MainController.writeDebug(this, "Error while parsing ScChrom result (" + result + "): " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Consumes the event's signal; the caller then holds the single run slot and must call Set
        /// afterwards or every later run blocks forever.
        /// </summary>
        public void BlockUntilNoScChromRunning() {
            _waitForScChromToFinish.WaitOne();
        }

        public void RemoveCacheEntry(String url) {
            _cacheResolvedUrls.Remove(url);
        }

        /// <summary>
        /// Clears the static stream status cache and the resolved URL cache of the instance the
        /// plugin factory returns under PluginName.
        /// </summary>
        public static void ClearCache() {
            _cacheStreamStatus.Clear();
            var instance = PluginFactory.getInstance().getPluginInstance(PluginName) as ScChrom_Resolver;
            instance._cacheResolvedUrls.Clear();
        }

        /// <summary>
        /// With 500 entries, adding a 501st new URL pushes Count to 501 and removes index 0, the
        /// oldest entry.
        /// </summary>
        public static void AddToCache(string url, StreamStatus ss) {
            _cacheStreamStatus[url] = ss;
            if (_cacheStreamStatus.Count > MAX_CACHE_ENTRIES) {
                _cacheStreamStatus.RemoveAt(0);
            }
        }

        public static StreamStatus GetStreamStatusFromCache(string url) {
            StreamStatus ss = null;
            _cacheStreamStatus.TryGetValue(url, out ss);
            return ss;
        }

        /// <summary>
        /// Base for cache entries whose expiry is fixed at construction: a 60 second lifetime
        /// created at time T is invalid from T plus 60 seconds; the default is one hour.
        /// </summary>
        public abstract class CacheEntry {
            public string Url { get; private set; }
            public string ResolvingScript { get; private set; }
            public DateTime CreationTime { get; private set; }
            public DateTime InvalidTime { get; private set; }
            public int CacheTime_seconds { get; private set; }

            /// <summary>
            /// Compares against the local clock, so an entry stops being valid the moment
            /// DateTime.Now reaches InvalidTime.
            /// </summary>
            public bool IsStillValid { get { return InvalidTime > DateTime.Now; } }

            public CacheEntry(string resolvingScript, string url, int cacheTimeSeconds = 3600) {
                ResolvingScript = resolvingScript;
                Url = url;
                CacheTime_seconds = cacheTimeSeconds;
                CreationTime = DateTime.Now;
                InvalidTime = CreationTime.AddSeconds(cacheTimeSeconds);
            }
        }

        public class StreamStatus_CacheEntry : CacheEntry {
            public StreamStatus Streamstatus { get; private set; }

            public StreamStatus_CacheEntry(string resolvingScript, string url, StreamStatus streamstatus, int maxCacheTime = 3600) : base(resolvingScript, url, maxCacheTime) {
                Streamstatus = streamstatus;
            }
        }

        public class ResolvedUrl_CacheEntry : CacheEntry {
            public string ResolvedUrl { get; private set; }

            public ResolvedUrl_CacheEntry(string resolvingScript, string url, string resolvedUrl, int maxCacheTime = 3600) : base(resolvingScript, url, maxCacheTime) {
                ResolvedUrl = resolvedUrl;
            }
        }

        /// <summary>
        /// Builds a StreamStatus from the optional "streaminfo" object of a single-entry result and
        /// stores it in the static cache; if "streaminfo" is absent nothing is cached.
        /// </summary>
        private static void addStreamStatus(String url, JObject obj) {
            if (obj["streaminfo"] == null) { return; }
            JToken streaminfo = obj["streaminfo"];
            string title = "";
            if (streaminfo["title"] != null) {
                title = streaminfo["title"].ToObject<String>();
            }
            string subtitle = "";
            if (streaminfo["subtitle"] != null) {
                subtitle = streaminfo["subtitle"].ToObject<String>();
            }
            string description = "";
            if (streaminfo["description"] != null) {
                description = streaminfo["description"].ToObject<String>();
            }
            // "previewUrl" fills imageurl and "iconUrl" fills preview_url; these are passed to
            // StreamStatus in that order.
            string imageurl = "";
            if (streaminfo["previewUrl"] != null) {
                imageurl = streaminfo["previewUrl"].ToObject<String>();
            }
            string preview_url = null;
            if (streaminfo["iconUrl"] != null) {
                preview_url = streaminfo["iconUrl"].ToObject<String>();
            }
            string duration = null;
            // Missing duration stays -1; "live" becomes 0; otherwise TryParse either yields the
            // number, e.g. "120" gives 120, or sets 0 when parsing fails.
            int intDuration = -1;
            if (streaminfo["duration"] != null) {
                duration = streaminfo["duration"].ToObject<String>();
                if (duration == "live") {
                    intDuration = 0;
                } else {
                    int.TryParse(duration, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intDuration);
                }
            }
            StreamStatus streamstatus = null;
            string infotype = "";
            if (streaminfo["infotype"] != null) {
                infotype = streaminfo["infotype"].ToObject<String>();
            }
            // "sidebyside" entries get an HTML description; a langs value such as "de,en" sets
            // both language flags because each is a substring test.
            if (infotype == "sidebyside") {
                string languages = "";
                if (streaminfo["langs"] != null) {
                    languages = streaminfo["langs"].ToObject<String>();
                }
                string episodenr = "";
                if (streaminfo["episodeNr"] != null) {
                    episodenr = streaminfo["episodeNr"].ToObject<String>();
                }
                string seasonnr = "";
                if (streaminfo["seasonNr"] != null) {
                    seasonnr = streaminfo["seasonNr"].ToObject<String>();
                }
                // Note the argument order: the subtitle is passed as seriesTitle and the title as
                // episodeTitle.
                streamstatus = GetStreamInfoHTML(url, imageurl, subtitle, title, description, episodenr, seasonnr, languages.Contains("de"), languages.Contains("en"));
            } else {
                streamstatus = new StreamStatus(url, imageurl, title, description, intDuration, preview_url, subtitle);
            }
            AddToCache(url, streamstatus);
        }

        /// <summary>
        /// Builds a StreamStatus whose display title is seriesTitle, " - S", padded season, "E",
        /// padded episode, then episodeTitle with no separator, plus an HTML description with
        /// language flag cells.
        /// </summary>
        public static StreamStatus GetStreamInfoHTML(string url, string previewURL, string seriesTitle, string episodeTitle, string description, string episode, string season, bool hasGer, bool hasEng) {
            int maxLength = 400;
            // A 450 character description becomes 400 characters plus "...", 403 in total; this
            // shortened text also becomes the StreamStatus description.
            if (description.Length > maxLength) {
                description = description.Substring(0, maxLength) + "...";
            }

            // Only chooses the text attribute of the preview image in the HTML below.
            bool isStoWebsite = url.Contains("https://bs.to");
            String seperatorTable = @"
            <table style=""width:320px;height:165px;""> 
             <tr> 
                <th style=""width:110px;height:165px;vertical-align:top;"">
                    <img style=""width:110px;height:165px;"" text=""" + (isStoWebsite ? "bs.to" : "s.to") + @""" src=""" + WebUtility.HtmlEncode(previewURL) + @"""></img>
                </th>
                <th style=""width:210px;height:165px;font-size:small;text-align:left;font-weight:normal;vertical-align:top;"">" + WebUtility.HtmlEncode(description) + @"</th>              
             </tr>
            
            </table>";

            // Pads to two characters only when shorter: "3" becomes "03", an empty string becomes
            // "0", "12" stays as it is.
            if (season.Length < 2) {
                season = "0" + season;
            }
            if (episode.Length < 2) {
                episode = "0" + episode;
            }

            StreamStatus streamstatus = new StreamStatus(url, previewURL, seriesTitle + " - S" + season + "E" + episode + episodeTitle, description, -1, null, null);

            // Counts the flag cells: none gives 0, one language gives 1, both give 2.
            int langcols = 0;
            if (hasGer | hasEng) { //set flags
                langcols = 1;
            }
            if (hasGer & hasEng) {
                langcols = 2;
            }

            // The title cell's width shrinks by 18px per flag cell, e.g. both flags give 320 - 36
            // = 284px.
            String info = @"
            <table style=""width:320px;height:18px;""> 
             <tr> 
                <th style=""width:" + (320 - langcols * 18) + @"px;text-align:left;"">
                    <b style=""font-size: small;"">" + WebUtility.HtmlEncode(seriesTitle + " - S" + season + "E" + episode) + @"</b>
                </th>";
            if (hasGer) {
                info += @"
                <th style=""width:" + 18 + @"px;vertical-align:top;"">
                    <img style=""width:14px;height:11px;"" src=""!icon_ger""></img>
                </th>";
            }
            if (hasEng) {
                info += @"
                <th style=""width:" + 18 + @"px;vertical-align:top;"">
                    <img style=""width:14px;height:11px;"" src=""!icon_eng""></img>
                </th>";
            }
            info += @"
                </tr>
            </table>";
            // The final HTML is the title and flags table, then the bold encoded episode title,
            // then the image and description table.
            streamstatus.setHtmlDescription(info + @"<br><b style=""font-size: large;"">" + WebUtility.HtmlEncode(episodeTitle) + @"</b>" + seperatorTable);
            return streamstatus;
        }

        /// <summary>
        /// Gets the result from the ScChrom script.
        /// May not return the finished url. Can also return a PSS request
        /// </summary>
        public string GetScChromResult(String url, bool useSettingsParams = true, string additionalParams = null) {
            // A cached entry is returned even when its stored output is null, so a failed run is
            // also cached for the script's cache time.
            ResolvedUrl_CacheEntry cacheEntry = null;

            if (_cacheResolvedUrls.TryGetValue(url, out cacheEntry)) {
                if (cacheEntry != null && cacheEntry.IsStillValid) {
                    return cacheEntry.ResolvedUrl;
                } else {
                    // Expired or null entries are removed so the script runs again below.
                    _cacheResolvedUrls.Remove(url);
                }
            }

            if (!CRSettings.checkSettings()) {
                return null;
            }
            if (string.IsNullOrWhiteSpace(CRSettings.ExecutablePath)) {
                return null;
            }

            List<ScChromResolver_Script> scriptFiles = CRSettings.getAvailableScripts(false);
            ScChromResolver_Script selectedScript = null;

            // The first script whose URL_Regex matches wins, so the order of the returned list
            // sets priority.
            foreach (ScChromResolver_Script s in scriptFiles) {
                if (System.Text.RegularExpressions.Regex.IsMatch(url, s.URL_Regex)) {
                    selectedScript = s;
                    break;
                }
            }

            if (selectedScript == null) {
                return null;
            }
          
            // Settings-based parameters come first, then additionalParams after a space.
            String formattedParameter = "";
            if (useSettingsParams) {
                formattedParameter = GetFormattedParameters(selectedScript, CRSettings.ScriptParameter);
            }
            if (!string.IsNullOrWhiteSpace(additionalParams)) {
                formattedParameter = formattedParameter + " " + additionalParams;
            }
            
            String result = executeScChromScript(selectedScript.Filename, url, formattedParameter);

            // Each entry lives for the selected script's own CacheTime_Seconds; the cap of 300
            // removes the oldest insertion once exceeded.
            _cacheResolvedUrls[url] = new ResolvedUrl_CacheEntry(selectedScript.Filename, url, result, selectedScript.CacheTime_Seconds);
            if (_cacheResolvedUrls.Count > 300) {
                _cacheResolvedUrls.RemoveAt(0);
            }
            return result;
        }

        /// <summary>
        /// Renders each parameter as  --key="value"; per-script values keyed by the script's file
        /// name take precedence and defaults fill in the remaining keys, e.g. overrides {quality:
        /// best} and defaults {quality: worst, lang: de} give  --quality="best" --lang="de".
        /// </summary>
        public static String GetFormattedParameters(ScChromResolver_Script selectedScript, Dictionary<String, Dictionary<String, String>> parameters) {
            String formattedParameter = "";
            List<String> usedParameters = new List<String>();
            String tmp = null;
            String curOption = selectedScript.getFilenameOnly();
            if (parameters.ContainsKey(curOption)) {
                Dictionary<String, String> specific = parameters[curOption];
                if (specific != null) {
                    foreach (KeyValuePair<String, String> p in specific) {
                        tmp += " --" + p.Key + "=\"" + p.Value + "\"";
                        usedParameters.Add(p.Key);
                    }
                } else {
                    // A null entry for this script is removed from the passed dictionary itself,
                    // so the caller's settings object changes.
                    parameters.Remove(curOption);
                }
            }
            // Without per-script values tmp is still null here; string concatenation below treats
            // null as empty, but with no defaults either the method returns null.
            formattedParameter = tmp;

            tmp = "";
            if (selectedScript.DefaultParameter != null) {
                foreach (KeyValuePair<String, String> p in selectedScript.DefaultParameter) {
                    if (!usedParameters.Contains(p.Key)) {
                        tmp = " --" + p.Key + "=\"" + p.Value + "\"";
                        formattedParameter += tmp;
                    }
                }
            }
            return formattedParameter;
        }

        /// <summary>
        /// Returns null when the factory's instance under PluginName is not this type.
        /// </summary>
        public static ScChrom_Resolver GetRunningInstance() {
            return PluginFactory.getInstance().getPluginInstance(PluginName) as ScChrom_Resolver;
        }

        public static Playlist PlaylistFromScriptResult(string result, string baseURL, bool dontResolveURLS = false) {
            if (string.IsNullOrWhiteSpace(result)) {
                MainController.writeDebug("ScChromResolver", "Receveid empty response from ScChrom for url: " + baseURL);
                return null;
            }
            // For multi-line output only the first non-blank line is kept and everything after it
            // is ignored.
            if (result.Contains("\n")) {
                foreach (string s in result.Split('\n')) {
                    if (string.IsNullOrWhiteSpace(s.Trim())) {
                        continue;
                    }
                    result = s;
                    break;
                }
            }
            Uri tmpResult = null;
            // An absolute URI means the script only located the media URL, which is then resolved
            // by the general resolver.
            if (Uri.TryCreate(result, UriKind.Absolute, out tmpResult)) {
                //its a plain url
                if (dontResolveURLS) {
                    if (result.Contains("\n")) {
                        throw new Exception("Invalid URI given");
                    }
                    // In test mode a placeholder playlist shows the output was valid without
                    // resolving anything further.
                    return new Playlist("Empty test list");
                }
                Playlist actualResult = ResolverManager.ResolvingTask.ResolveURL(result);
                if (actualResult.Entries.Count == 1) {
                    StreamInformation si = actualResult.Entries[0].StreamInformation;
                    QualityEntry selected = si.SelectedQuality;
                    // For a single entry whose selected quality has separate video and audio,
                    // switches to the first quality of the same resolution that is not video only.
                    if (selected.SeperatedVideoAndAudio) {
                        foreach (QualityEntry q in si.AvailableQualities) {
                            if (q.Resolution == selected.Resolution && !q.VideoOnly) {
                                si.setSelectedQuality(q);
                                break;
                            }
                        }
                    }
                }
                return actualResult;
            }

            // Collects entries from every branch below; returned only when it ends up non-empty.
            Playlist tmpList = new Playlist(null); //may only be a single entry
            if (result.StartsWith("[")) {
                //we have an array of data.
                JArray arr = JArray.Parse(result);
                foreach (JToken j in arr) {
                    // String elements are passed as their raw value and other tokens as compact
                    // JSON, so each element runs through the same parsing as a whole output.
                    Playlist gotList = PlaylistFromScriptResult(j.Type == JTokenType.String ? j.ToString() : j.ToString(Newtonsoft.Json.Formatting.None), baseURL, dontResolveURLS);
                    if (gotList != null && gotList.Entries.Count > 0) {
                        foreach (PlaylistEntry pE in gotList.Entries) {
                            tmpList.Add(pE);
                        }
                    }
                }
            } else {
                JObject jobj = JObject.Parse(result);
                // An "error" field is shown to the user and stops resolving this result.
                if (jobj["error"] != null) {
                    MainController.getInstance().informUser(new Message("Error in ScChrom resolver", "Following error occured while resolving '" + baseURL + "': " + jobj["error"].ToObject<String>(), Message.MessageType.Error));
                    return null;
                } else if (jobj["entries"] != null && jobj["title"] != null) {
                    //this is an playlist definition
                    tmpList.Name = jobj["title"].ToObject<string>();
                    JArray plentries = jobj["entries"] as JArray;
                    if (plentries == null) {
                        MainController.writeDebug("ScChromResolver", "'entries' field of result was no array, failed to resolve url " + baseURL);
                        return null;
                    }
                    foreach (JToken entry in plentries) {
                        if (entry["url"] != null) {
                            Playlist gotList = PlaylistFromScriptResult(entry.ToString(Newtonsoft.Json.Formatting.None), entry["url"].ToObject<string>(), dontResolveURLS);
                            if (gotList != null && gotList.Entries.Count > 0) {
                                foreach (PlaylistEntry pE in gotList.Entries) {
                                    tmpList.Add(pE);
                                }
                            }
                        }
                    }
                } else {
                    //we have an single entry with quality information
                    checkFormat(jobj, baseURL);
                    Youtube_DL yDl = new Youtube_DL();
                    PlaylistEntry pEntry = yDl.parseEntry(jobj);
                    addStreamStatus(pEntry.URL, jobj);
                    pEntry.StreamInformation.setResolvername(ScChrom_Resolver.PluginName);
                    if (pEntry != null) { tmpList.Add(pEntry); }
                }
            }
            // Empty results become null so callers can test one value.
            if (tmpList == null || tmpList.Entries.Count <= 0) {
                return null;
            }
            return tmpList;
        }

        /// <summary>
        /// Recurses into "formats" first with isFormat set, so format objects need no "url"; each
        /// element must be a JSON object or the cast throws.
        /// </summary>
        private static void checkFormat(JObject jobj, string baseURL, bool isFormat = false) {
            if (jobj["formats"] != null) {
                foreach (JToken entry in (JArray)jobj["formats"]) {
                    checkFormat((JObject)entry, baseURL, true);
                }
            }
            // A top-level object with neither "url" nor "formats" throws; resolveURL catches this
            // and drops the cache entry.
            if (jobj["url"] == null && !isFormat && jobj["formats"] == null) {
                throw new Exception("Missing parameter 'url'");
            }

            // Missing fields get fixed defaults, such as the base URL for "webpage_url" and "lazy"
            // for "protocol".
            if (jobj["webpage_url"] == null) {
                jobj["webpage_url"] = new JValue(baseURL);
            }
            if (jobj["format"] == null) {
                jobj["format"] = new JValue("default");
            }
            if (jobj["format_id"] == null) {
                jobj["format_id"] = new JValue("default");
            }
            if (jobj["ext"] == null) {
                jobj["ext"] = new JValue("");
            }
            if (jobj["protocol"] == null) {
                jobj["protocol"] = new JValue("lazy");
            }
        }

        /// <summary>
        /// Runs one script against one URL, waits up to timeout milliseconds, joins the output
        /// lines with "\n" and returns them, "" for no output, or null on a handled error.
        /// </summary>
        public string executeScChromScript(String scriptFile, String url, String additionalArgs = null, bool catchExceptions = true, int timeout = 30000) {
            BlockUntilNoScChromRunning();
            String parameter = "";
            parameter = parameter + " --config-file=\"" + scriptFile + "\"";
            if (additionalArgs != null) {
                parameter = parameter + " " + additionalArgs;
            }
            // Double quotes in the URL are replaced by %22 because the value sits inside a quoted
            // argument.
            parameter = parameter + " --url=\"" + (url == null ? url : url.Replace("\"", "%22")) + "\"";
            // The proxy is passed as host, or host|port when a port is configured.
            if (!string.IsNullOrWhiteSpace(MainSettings.getCurrent().DownloadSettings.ProxyHost)) {
                parameter += " --proxy-settings=" + MainSettings.getCurrent().DownloadSettings.ProxyHost;
                if (!string.IsNullOrWhiteSpace(MainSettings.getCurrent().DownloadSettings.ProxyPort)) {
                    parameter = parameter + "|" + MainSettings.getCurrent().DownloadSettings.ProxyPort;
                }
            }
            try {
                MainController.writeDebug(this, "Starting ScChrom with arguments: " + parameter);
                Tuple<int, List<String>> result = Common.executeBlocking(CRSettings.ExecutablePath, parameter, timeout);
                String returnValue = null;
                if (result.Item2 != null && result.Item2.Count > 0) {
                    bool first = true;
                    foreach (String line in result.Item2) {
                        if (!first) { returnValue += "\n"; }
                        returnValue += line;
                        first = false;
                    }
                }
                // Releases the run slot before a nonzero exit code is turned into an exception
                // carrying the output as its message.
                _waitForScChromToFinish.Set();
                if (result.Item1 != 0) {
                    throw new Exception(returnValue ?? "");
                }
                return returnValue == null ? "" : returnValue;
            }
            catch (Exception ex) {
                // Set again here in case the failure came before the Set above; a second Set on an
                // already signaled AutoResetEvent has no further effect.
                _waitForScChromToFinish.Set();
                // With catchExceptions false the caller receives the exception; otherwise the user
                // is informed and null is returned.
                if (!catchExceptions) { throw; }
                MainController.getInstance().informUser(new Message("Error while executing ScChrom", "Error while using '" + scriptFile + "' for url '" + url + "': " + ex.Message, Message.MessageType.Error));
                return null;
            }
        }

        /// <summary>
        /// Static entry point that finds the instance by type and runs ScChrom with a complete
        /// config rather than a script file.
        /// </summary>
        public static String ExecuteScChrom(String config, bool useRawTextInput = true, bool catchExceptions = true, int timeout = 30000) {
            return (PluginFactory.getInstance().getPluginInstance(typeof(ScChrom_Resolver)) as ScChrom_Resolver).executeScChrom(config, useRawTextInput, catchExceptions, timeout);
        }

        private String executeScChrom(String config, bool useRawTextInput = true, bool catchExceptions = true, int timeout = 30000) {
            BlockUntilNoScChromRunning();
            // The slot is released before throwing because BlockUntilNoScChromRunning already
            // consumed the signal.
            if (config.Length > 32768) {
                _waitForScChromToFinish.Set();
                throw new System.ArgumentException("config is too long to be used outside of a config file");
            }
            String parameter = config;
            // Base64 grows the argument by about four thirds, e.g. a 30000 character ASCII config
            // becomes a 40000 character value; the length check above is made before encoding.
            if (!useRawTextInput) {
                String base64config = Convert.ToBase64String(Encoding.UTF8.GetBytes(config));
                parameter = "--config-base64=" + base64config;
            }
            try {
                MainController.writeDebug(this, "Starting ScChrom with custom config");
                // Output handling, exit code rules and slot release match executeScChromScript.
                Tuple<int, List<String>> result = Common.executeBlocking(CRSettings.ExecutablePath, parameter, timeout);
                String returnValue = null;
                if (result.Item2 != null && result.Item2.Count > 0) {
                    bool first = true;
                    foreach (String line in result.Item2) {
                        if (!first) { returnValue += "\n"; }
                        returnValue += line;
                        first = false;
                    }
                }
                _waitForScChromToFinish.Set();
                if (result.Item1 != 0) {
                    throw new Exception(returnValue ?? "");
                }
                return returnValue == null ? "" : returnValue;
            }
            catch (Exception ex) {
                _waitForScChromToFinish.Set();
                if (!catchExceptions) { throw; }
                MainController.getInstance().informUser(new Message("Error while executing ScChrom", "Error while using custom config: " + ex.Message, Message.MessageType.Error));
                return null;
            }
        }

        public void Dispose() {
        }
    }
}
