/*
 * Turns a page URL into a Playlist by running an external youtube-dl executable in JSON mode and
 * mapping its output to PlaylistEntry, StreamInformation and QualityEntry objects. resolveURL
 * first rewrites the URL with remapURL and runs the tool. On a failing exit code it hands the
 * output to tryParseError; otherwise parseResult builds one entry per distinct page URL through
 * parseEntry. parseEntry gets its format list from getQualities, which converts each JSON format
 * with qualityEntryFromJSON, enriches the entries, swaps DASH/MPD formats for qualities resolved
 * from their manifests, and appends merged audio+video entries. YDSettings is read throughout for
 * the executable path, default quality and title options, so calling initialize changes every
 * later result. getLinkList is a separate path that lists the items of a playlist without
 * resolving their streams.
 */
using LansaRio;
using LansaRio.Serialization;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Search;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins.EventSources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using Cmd = TeltaVo.Controller.Commands.Tasks;

namespace TeltaVo.Plugins.URLResolver
{
    public class Youtube_DL : URLResolverPlugin, IDisposable
    {
        public string Name { get { return PluginName; } }
        public static string PluginName = "Youtube-dl";
        /// <summary>
        /// Timeout for each blocking run of the tool, in both resolveURL and getLinkList; 30000 ms
        /// is 30 seconds.
        /// </summary>
        public const int TIMEOUT_MS = 30000;
        /// <summary>
        /// Set to the remapped URL before the executable check, so it changes even when resolveURL
        /// returns null.
        /// </summary>
        public string ResolvedURL { get; private set; }
        public PluginSettings Settings
        {
            get { return YDSettings; }
        }
        /// <summary>
        /// Replaced by initialize; until then it holds the default settings object created in the
        /// constructor.
        /// </summary>
        public Youtube_DLSettings YDSettings { get; set; }
        public string DefaultQuality
        {
            get { return YDSettings.DefaultQuality; }
        }

        public Youtube_DL()
        {
            YDSettings = new Youtube_DLSettings();
        }

        /// <summary>
        /// The cast throws InvalidCastException if the settings object is not a Youtube_DLSettings.
        /// </summary>
        public void initialize(PluginSettings settings)
        {
            this.YDSettings = (Youtube_DLSettings)settings;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns null when the executable is missing, when the tool exits with a positive code
        /// but prints no ERROR line, or when it prints nothing. It throws
        /// StreamNotAvailableException when an ERROR line is found.
        /// </summary>
        public Playlist resolveURL(string url)
        {
            url = remapURL(url);
            this.ResolvedURL = url;
            string executable = YDSettings.ExecutablePath;
            // Path.Combine with a single argument returns that argument unchanged, so this is a
            // plain fallback to the default path.
            if (string.IsNullOrEmpty(executable)) executable = Path.Combine(Youtube_DLSettings.DEFAULT_YTDL_FILE_PATH);
            if (!File.Exists(executable))
            {
                return null;
            }
            // -j makes the tool print JSON describing each item instead of downloading it, and
            // --no-playlist limits it to the single item the URL names.
            string arg = " -j --no-cache-dir --no-playlist ";
            MainSettings mainSettings = MainSettings.getCurrent();
            // A proxy is added only when both host and port are non-blank; for example, host
            // "proxy" and port "3128" give --proxy "proxy:3128".
            if (!string.IsNullOrWhiteSpace(mainSettings.DownloadSettings.ProxyHost) && !string.IsNullOrWhiteSpace(mainSettings.DownloadSettings.ProxyPort))
            {
                arg += " --proxy \"" + mainSettings.DownloadSettings.ProxyHost + ":" + mainSettings.DownloadSettings.ProxyPort + "\" ";
            }
            // "--" ends option parsing, so a URL that starts with a dash cannot be read as an
            // option. Item1 is the exit code, and Item2 holds the lines that both tryParseError
            // and parseResult read.
            Tuple<int, List<string>> result = Common.executeBlocking(executable, arg + "-- " + quoteArgument(url), TIMEOUT_MS, null, true);
            // Only a positive exit code counts as failure; zero or a negative code goes on to
            // parseResult.
            if (result.Item1 > 0)
            {
                var e = tryParseError(result.Item2, url);
                if (e == null) return null;
                else throw e;
            }
            return parseResult(result.Item2);
        }

        /// <summary>
        /// Quotes one argument so that Windows command-line parsing gives it back unchanged.
        /// Backslashes stay literal unless they come before a quote: n backslashes followed by a
        /// quote become 2n+1 backslashes and the quote, so a\"b becomes "a\\\"b". Trailing
        /// backslashes are doubled so the closing quote is not escaped, so c:\ becomes "c:\\". A
        /// null value becomes an empty quoted argument.
        /// </summary>
        private static string quoteArgument(string value)
        {
            if (value == null) return "\"\"";
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Doubling the pending backslashes and adding one more escapes the quote itself;
                // before any other character the backslashes are copied as they are.
                if (ch == '"') quoted.Append('\\', backslashes * 2 + 1);
                else quoted.Append('\\', backslashes);
                backslashes = 0;
                quoted.Append(ch);
            }
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Walks the lines in order. Each WARNING line is stored once, with its prefix removed, and
        /// any HTTP status code in it is recorded. The first ERROR line decides the exception, so
        /// later lines are never read. Returns null if no ERROR line occurs.
        /// </summary>
        private StreamNotAvailableException tryParseError(List<string> errorLines, string url)
        {
            List<string> errorLinesProcessed = new List<string>();
            List<int> errorCodes = new List<int>();
            foreach (string line in errorLines)
            {
                if (line.StartsWith("WARNING: "))
                {
                    string lineProcessed = line.Remove(0, "WARNING: ".Length);
                    if (!errorLinesProcessed.Contains(lineProcessed)) errorLinesProcessed.Add(lineProcessed);
                    int code = -1;
                    // For "HTTP Error 404: Not Found", the text between "HTTP Error " and ":" is
                    // parsed, which records 404. Text that is not an integer is skipped.
                    if (lineProcessed.Contains("HTTP Error ") && int.TryParse(Common.getTextBeween(lineProcessed, "HTTP Error ", ":"), out code))
                    {
                        errorCodes.Add(code);
                    }
                }
                else if (line.StartsWith("ERROR:"))
                {
                    // Warnings containing this message stay in errorLinesProcessed but are left
                    // out of the text of the fallback exception.
                    String ignore = "The url doesn't specify the protocol, trying with http";
                    string allWarnings = "";
                    foreach (string i in errorLinesProcessed)
                    {
                        if (!i.Contains(ignore))
                        {
                            allWarnings += i + "\n";
                        }
                    }
                    // The checks are tried in order: unavailable, offline, unsupported URL, not a
                    // URL, then the generic case. Only the generic case includes the collected
                    // warnings in its message.
                    if (line.ToLower().EndsWith("this video is unavailable."))
                    {
                        return new StreamNotAvailableException("No stream found at given url " + url)
                        {
                            ErrorCodes = errorCodes
                        };
                    }
                    if (line.ToLower().EndsWith(" is offline"))
                    {
                        StreamNotAvailableException r = new StreamNotAvailableException("Stream is currently offline " + url);
                        // The option is offered only with a full license and when no online-check
                        // task already exists for this URL, so choosing it cannot add a second
                        // watcher.
                        if (MainController.licenseManagment.HasFullLicense && StreamOnlineChecker.GetInformationTasks(url).Count <= 0)
                        {
                            r.AttachedOptions.Add(new MessageOption("Inform when online", () =>
                            {
                                // Selecting the option enqueues an AddTask with the default
                                // GoingOnline watcher for the URL.
                                var c = new AddTask(StreamOnlineChecker.GetDefaultTaskwrapper(url, StreamOnlineChecker.InformOnChange.GoingOnline), true);
                                MainController.getInstance().commandQueue.enqueueCommand(c);
                            }, "Inform when online"));
                        }
                        r.ErrorCodes = errorCodes;
                        return r;
                    }
                    if (line.Contains(" Unsupported URL: "))
                    {
                        return new StreamNotAvailableException("No stream found for '" + url + "'")
                        {
                            ErrorCodes = errorCodes
                        };
                    }
                    // Shown when the input is not a URL at all. The attached Search option opens
                    // the search GUI with the raw input text.
                    if (line.Contains("is not a valid URL. Set --default-search \"ytsearch\""))
                    {
                        return new StreamNotAvailableException("Can't resolve '" + url + "', do you want to search for it?")
                        {
                            ErrorCodes = errorCodes,
                            AttachedOptions =
                            {
                                new MessageOption("Search", () =>
                                {
                                    MainController.getInstance().commandQueue.enqueueCommand(new Search_showGUI(url));
                                },"Search")
                            }
                        };
                    }
                    // Fallback message: every kept warning, each ending in a newline, followed by
                    // the ERROR line itself, with the URL passed separately.
                    return new StreamNotAvailableException(allWarnings + line, url)
                    {
                        ErrorCodes = errorCodes
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Turns a channel profile-image address into that channel's page URL. The text between the
        /// known prefix and "-profile_image" is taken as the channel name, so
        /// "&lt;prefix&gt;somechannel-profile_image-300x300.png" becomes the page of "somechannel".
        /// Any other URL is returned unchanged.
        /// </summary>
        private string remapURL(string originalURL)
        {
            string result = originalURL;

            if (originalURL.StartsWith("https://static-cdn.jtvnw.net/jtv_user_pictures/"))
            {
                result = originalURL.Replace("https://static-cdn.jtvnw.net/jtv_user_pictures/", "");
                int loc = result.IndexOf("-profile_image");
                result = result.Substring(0, loc);
                result = "https://twitch.tv/" + result;

            }

            return result;
        }

        /// <summary>
        /// Stores the height as text, so 720 becomes "720". Entries with height 0, such as
        /// audio-only or unknown formats, leave the default unchanged.
        /// </summary>
        public void setAsDefault(QualityEntry qe)
        {
            if (qe.Height > 0)
            {
                YDSettings.DefaultQuality = "" + qe.Height;
            }
        }

        /// <summary>
        /// The lines are joined with no separator, and parseJSONList splits the joined text back
        /// into objects. Objects with no webpage_url, or with one already seen, are skipped. The
        /// playlist Name ends up as the title of the last entry added. Empty output gives null;
        /// output with no usable object gives an empty Playlist.
        /// </summary>
        private Playlist parseResult(List<string> output)
        {
            StringBuilder stringoutput = new StringBuilder(4096);

            foreach (string line in output)
            {
                stringoutput.Append(line);
            }
            string result = stringoutput.ToString();
            if (string.IsNullOrEmpty(result)) return null;            

            List<JObject> possibleResults =  JSON_Helper.parseJSONList(result);
            Playlist res = new Playlist();
            int count = 0;
            HashSet<string> hasURLs = new HashSet<string>();
            foreach (JObject result2 in possibleResults)
            {
                if (result2["webpage_url"] != null && ((JValue)result2["webpage_url"]).Value != null && !hasURLs.Contains(((JValue)result2["webpage_url"]).Value))
                {
                    var playlistEntry = parseEntry(result2);
                    res.Add(playlistEntry);
                    res.Name = playlistEntry.FriendlyName;
                    hasURLs.Add(((JValue)result2["webpage_url"]).Value.ToString());
                }
            }
            return res;
        }

        /// <summary>
        /// Builds a PlaylistEntry from one JSON object. The title, source URL and quality list come
        /// from the JSON, and the default quality is chosen from YDSettings.
        /// </summary>
        public PlaylistEntry parseEntry(JObject test)
        {
            string title = (string)test["title"];
            string originalURL = (string)test["webpage_url"];
            List<QualityEntry> qualities = getQualities(test);
            QualityEntry defaultQuality = StreamInformation.getDefaultQuality(qualities, this.YDSettings.DefaultQuality);
            // isLive is true when is_live is absent, null or false. The title rewriting below
            // therefore runs only for entries the tool marks with is_live true, and duration is
            // read only for the others.
            bool isLive = test["is_live"] == null || ((JValue)test["is_live"]).Value == null || !(bool)((JValue)test["is_live"]).Value;
            StreamInformation si;
            if (!isLive)
            {
                //strip a trailing date of 17 chars from the title
                int dateTimelength = 17;
                // The last 17 characters are removed only when DateTime.TryParse, under the
                // current culture, accepts them.
                if (title.Length > dateTimelength)
                {
                    string testDate = title.Substring(title.Length - dateTimelength);
                    DateTime dt;
                    if (DateTime.TryParse(testDate, out dt))
                    {
                        title = title.Remove(title.Length - dateTimelength);
                    }
                }
                JToken extractor = null;
                // For twitch extractors, a trailing " (live)" is always removed. When the
                // description option is on and a description exists, " - " and the description are
                // appended in its place.
                if (test.TryGetValue("extractor", out extractor) && extractor.ToString().Contains("twitch"))
                {
                    if (this.YDSettings.AddDescriptionToTwitchStreamTitle)
                    {
                        JToken des = null;
                        if (test.TryGetValue("description", out des))
                        {
                            if (title.EndsWith(" (live)")) title = title.Substring(0, title.Length - " (live)".Length);
                            title = title + " - " + des.ToString();
                        }
                    }
                    if (title.EndsWith(" (live)")) title = title.Substring(0, title.Length -  " (live)".Length);

                }
                // Both date options can apply, which puts the current local time at both ends of
                // the title.
                if (this.YDSettings.AddStartingDateTimeToStreamNames)
                {
                    title = title + " " + DateTime.Now.ToString();
                }

                if (this.YDSettings.PrependDateTimeToStreamNames)
                {
                    title = DateTime.Now.ToString() + " " + title;
                }
            }
            si = new StreamInformation(originalURL, title, Name, qualities, defaultQuality);
            if (isLive && test["duration"] != null)
            {
                // Convert.ToInt32 rounds a fractional duration to the nearest integer.
                si.TotalLength = Convert.ToInt32(((JValue)test["duration"]).Value);
            }
            // Both substring checks run, so a setting containing both "best" and "worst" ends up
            // selecting WorstQuality.
            if (this.YDSettings.DefaultQuality.ToLower().Contains("best"))
            {
                si.setSelectedQuality(si.BestQuality);
            }
            if (this.YDSettings.DefaultQuality.ToLower().Contains("worst"))
            {
                si.setSelectedQuality(si.WorstQuality);
            }

            return new PlaylistEntry(title, originalURL, si);
        }

        /// <summary>
        /// Uses the formats array when it is present; otherwise the top-level object is treated as
        /// the only format. Returns null when no entry survives. Only the entries taken from the
        /// formats array are sorted; the MPD and merged entries added later are appended in their
        /// own order.
        /// </summary>
        private List<QualityEntry> getQualities(JObject test)
        {
            List<QualityEntry> result = new List<QualityEntry>();

            if (test["formats"] != null)
            {
                foreach (JToken format in (JArray)test["formats"])
                {
                    QualityEntry entry = qualityEntryFromJSON((JObject)format);
                    // Formats whose protocol is not supported come back as null and are dropped,
                    // as are formats whose format_id contains "meta". A format missing a required
                    // key throws and aborts the whole resolve.
                    if (entry != null && !format["format_id"].ToString().Contains("meta"))
                    {
                        result.Add(entry);
                    }
                }
                result.Sort();
            }
            else
            {
                QualityEntry entry = qualityEntryFromJSON(test);
                if (entry != null) result.Add(entry);
            }
            if (result.Count == 0) return null;

            foreach (var qualityEntry in result)
            {
                addAvancedInformation(qualityEntry, test);
            }

            createMPDQualities(result);

            result.AddRange(createCombinedAudioVideoFormats(result));

            return result;
        }

        /// <summary>
        /// Does nothing when webpage_url is missing or empty. Otherwise it records the entry itself
        /// and the page URL in AdditionalValues, and pages whose URL starts with the YouTube prefix
        /// get extra data from Youtube_Enhanced.
        /// </summary>
        private void addAvancedInformation(QualityEntry qe, JToken result)
        {
            string originalURL = null;
            if (result["webpage_url"] != null && !string.IsNullOrEmpty((string)result["webpage_url"]))
            {
                originalURL = (string)result["webpage_url"];
            }

            if (originalURL != null)
            {
                if (qe.AdditionalValues == null)
                {
                    qe.AdditionalValues = new Dictionary<string, object>();
                }
                qe.AdditionalValues["original_quality_entry"] = qe;
                qe.AdditionalValues["OriginalUrl"] = originalURL;
                if (originalURL.ToLower().StartsWith("https://www.youtube.com"))
                {
                    Youtube_Enhanced.addAdditionalInfo(qe);
                }
            }
        }

        /// <summary>
        /// Groups the combined entries (neither audio-only nor video-only) by height and keeps the
        /// last entry of each group after sorting. It copies that entry into a new custom entry
        /// whose Format_code is "&lt;height&gt;p"; for example, two 720-pixel entries produce a
        /// single "720p" entry. Groups whose chosen entry is already custom produce nothing.
        /// </summary>
        public static IEnumerable<QualityEntry> createCustomFormats(List<QualityEntry> qualities)
        {
            List<QualityEntry> result = new List<QualityEntry>();
            List<QualityEntry> combinedQualities = qualities.FindAll(q => !q.AudioOnly && !q.VideoOnly);

            Dictionary<int, List<QualityEntry>> qualitiesByHeight = new Dictionary<int, List<QualityEntry>>();
            foreach (QualityEntry qe in combinedQualities)
            {
                if (!qualitiesByHeight.ContainsKey(qe.Height))
                {
                    qualitiesByHeight.Add(qe.Height, new List<QualityEntry>());
                }
                qualitiesByHeight[qe.Height].Add(qe);
            }
            foreach (var kvp in qualitiesByHeight)
            {
                kvp.Value.Sort();
                QualityEntry qe = kvp.Value.Last();
                if (!qe.IsCustom)
                {
                    // A blank entry that merge fills from the chosen entry before the custom flag,
                    // note and format code are overwritten.
                    QualityEntry c = new QualityEntry("empty", "", "0", "unknown", "", null, null, false, false, 0, 0, 0, 0, 0, null, null, null);
                    c.merge(qe);
                    c.changePropertyValue("IsCustom", true);
                    c.changePropertyValue("Note", "");
                    c.changePropertyValue("Format_code", c.Height + "p");
                    result.Add(c);
                }
            }
            return result;
        }

        /// <summary>
        /// Works in place on the list. It removes every DASH or MPD entry, resolves each distinct
        /// manifest URL once through MPD_Resolver, and adds each resolved quality whose Format_code
        /// is not already in the list.
        /// </summary>
        private void createMPDQualities(List<QualityEntry> qualities)
        {
            List<QualityEntry> mpdqualities = qualities.FindAll(qu =>
            {
                return qu.Protocol.ToLower() == "http_dash_segments"
                  || qu.Protocol.ToLower() == "mpd"
                  || qu.Format_code.ToLower().Contains("mpd"); ;
            }).ToList();
            List<string> mpdURLs = new List<string>();
            foreach (QualityEntry mpdquality in mpdqualities)
            {
                if (!mpdURLs.Contains(mpdquality.Stream_url))
                {
                    mpdURLs.Add(mpdquality.Stream_url);
                }
                // Removing from qualities is allowed here because the loop walks the separate list
                // returned by FindAll.
                qualities.Remove(mpdquality);
            }
            Playlist mpdlist = new Playlist();
            foreach (string mpdurl in mpdURLs)
            {
                mpdlist.AddRange(MPD_Resolver.resolveURL(mpdurl, true, null).Entries);
            }
            foreach (var mpdEntry in mpdlist.Entries)
            {
                foreach (var q in mpdEntry.StreamInformation.AvailableQualities)
                {
                    bool add = true;
                    foreach (var q2 in qualities)
                    {
                        // Matching is by Format_code only, and the list already contains qualities
                        // taken from earlier manifests, so the first occurrence across all
                        // manifests wins.
                        if (q2.Format_code == q.Format_code)
                        {
                            add = false;
                            break;
                        }
                    }

                    if (add)
                    {
                        qualities.Add(q);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs video-only entries with audio-only entries, counting only those with supported
        /// protocols. The result is empty when either kind is missing. The input list is not
        /// changed; the caller appends the result.
        /// </summary>
        public static IEnumerable<QualityEntry> createCombinedAudioVideoFormats(List<QualityEntry> qualities)
        {
            List<QualityEntry> result = new List<QualityEntry>();
            List<QualityEntry> videoQualities = new List<QualityEntry>();
            List<QualityEntry> audioQualities = new List<QualityEntry>();
            foreach (QualityEntry qualityEntry in qualities)
            {
                if (qualityEntry.VideoOnly && Stream_Factory.IsSupportedProtocol(qualityEntry.Protocol))
                {
                    videoQualities.Add(qualityEntry);
                }
                if (qualityEntry.AudioOnly && Stream_Factory.IsSupportedProtocol(qualityEntry.Protocol))
                {
                    audioQualities.Add(qualityEntry);
                }
            }

            if (audioQualities.Count <= 0 || videoQualities.Count <= 0) return result;

            audioQualities.Sort();
            videoQualities.Sort();
            Dictionary<int, List<QualityEntry>> qualitiesByHeight = new Dictionary<int, List<QualityEntry>>();
            foreach (QualityEntry qe in videoQualities)
            {
                int q = qe.Height;
                if (!qualitiesByHeight.ContainsKey(q))
                {
                    qualitiesByHeight.Add(q, new List<QualityEntry>());
                }
                qualitiesByHeight[q].Add(qe);
            }


            // With exactly one audio entry, every video entry is paired with it and named
            // "<height>p", with no codec or protocol check.
            if (audioQualities.Count == 1)
            {
                QualityEntry audioOnlyQuality = audioQualities.First();
                foreach (QualityEntry video in videoQualities)
                {
                    result.Add(QualityEntry.MergeVideoAudio("", video.Height + "p", video, audioOnlyQuality));
                }
                return result;
            }

            // Otherwise each video gets one audio track. A video without a codec gets the last
            // audio entry and keeps its own note and format code. Any other video uses only audio
            // whose codec matches its family, and it is skipped when nothing matches or when the
            // protocols differ.
            foreach (QualityEntry video in videoQualities)
            {
                if (video.VideoCodec == null)
                {
                    //no codec variable exist
                    result.Add(QualityEntry.MergeVideoAudio(video.Note, video.Format_code, video, audioQualities.Last()));
                    continue;
                }
                // avc1 video accepts mp4a, m4a or vorbis audio, and vp9 accepts opus or vorbis.
                // For any other codec the list is null, which lets every audio entry match.
                var avNames = getMatchingAcudioCodecs(video.VideoCodec);
                List<QualityEntry> matching_audio_medias = audioQualities.Where(q =>
                {
                    if (avNames == null) return true;
                    foreach (var codecName in avNames)
                    {
                        if (q.AudioCodec.ToLower().Contains(codecName))
                        {
                            return true;
                        }
                    }
                    return false;
                }).ToList();
                if (matching_audio_medias.Count == 0) continue;
                matching_audio_medias.Sort();
                QualityEntry matching_audio_media = null;
                // Below 240 pixels of height, the next-to-last of the sorted matches is used when
                // there are several. With matches [a1, a2, a3], a 144-pixel video gets a2 and a
                // 720-pixel video gets a3.
                if (video.Height < 240)
                {
                    if (matching_audio_medias.Count > 1)
                    {
                        matching_audio_media = matching_audio_medias[matching_audio_medias.Count - 2];
                    }
                    else
                    {
                        matching_audio_media = matching_audio_medias.Last();
                    }
                }
                else
                {
                    matching_audio_media = matching_audio_medias.Last();
                }
                if (video.Protocol.ToLower() != matching_audio_media.Protocol.ToLower()) continue;

                result.Add(QualityEntry.MergeVideoAudio("", video.Height + "p", video, matching_audio_media));
            }

            // Adds video entries taller than the tallest merged result, for example ones dropped
            // by the codec or protocol filter, each paired with the last audio entry. The
            // existence check looks only at result, so two extra videos of the same height are
            // both added.
            if (audioQualities.Count > 0)
            {
                List<QualityEntry> videoExtra = new List<QualityEntry>();
                //add higher quality videochannels without audiochannels
                int max = 0;
                foreach (QualityEntry qe in result)
                {
                    if (qe.Height > max)
                    {
                        max = qe.Height;
                    }

                }
                foreach (QualityEntry qe in videoQualities)
                {
                    if (qe.Height > max)
                    {
                        bool exist = false;
                        foreach (QualityEntry qe2 in result)
                        {
                            if (qe2.Height == qe.Height)
                            {
                                exist = true;
                                break;
                            }
                        }
                        if (!exist)
                        {
                            videoExtra.Add(qe);
                        }
                    }
                }
                foreach (QualityEntry qe in videoExtra)
                {
                    result.Add(QualityEntry.MergeVideoAudio("", qe.Height + "p", qe, audioQualities.Last()));
                }
            }

            return result;
        }

        private static IEnumerable<string> getMatchingAcudioCodecs(string videoCodec)
        {

            if (videoCodec.ToLower().Contains("avc1."))
            {
                return new List<string>() { "mp4a", "m4a", "vorbis" };
            }
            else if (videoCodec.ToLower().Contains("vp9"))
            {
                return new List<string>() { "opus", "vorbis" };
            }
            return null;
        }

        /// <summary>
        /// Throws a plain Exception when format, format_id, ext, protocol or url is missing, and
        /// returns null for an unsupported protocol. abr is read only when its text is all digits:
        /// "128" gives 128, "128.5" leaves 0, and a digit string too large for int gives 1.
        /// </summary>
        public QualityEntry qualityEntryFromJSON(JToken format)
        {
            if (format["format"] == null) throw new Exception("Missing parameter 'format'");
            if (format["format_id"] == null) throw new Exception("Missing parameter 'format_id'");
            if (format["ext"] == null) throw new Exception("Missing parameter 'ext'");
            if (format["protocol"] == null) throw new Exception("Missing parameter 'protocol'");
            if (format["url"] == null) throw new Exception("Missing parameter 'url'");

            int abr = 0;
            try
            {
                if (format["abr"] != null && ((JValue)format["abr"]).Value != null && ((JValue)format["abr"]).Value.ToString().All(char.IsDigit))
                {
                    abr = Convert.ToInt32(((JValue)format["abr"]).ToString());
                }
            }
            catch (OverflowException)
            {
                abr = 1;
            }
            string protocol = "unknown";
            // A protocol that is present but empty stays "unknown" and skips the support check.
            // The check itself is made on the lowercased name.
            if (format["protocol"] != null && !string.IsNullOrEmpty((string)format["protocol"]))
            {
                protocol = (string)format["protocol"];
                if (!Stream_Factory.IsSupportedProtocol(protocol.ToLower()))
                {
                    MainController.writeDebug(this, "Ignored unsupported protocol " + protocol);
                    return null;
                }
            }

            bool videoOnly = false;
            bool audioOnly = false;
            // A codec that is null or contains "none" counts as unset. Audio-only wins when the
            // format says "dash audio" or only an audio codec is set. Video-only applies when the
            // format says "dash video", or only a video codec is set and abr is 0. For example,
            // acodec "none", vcodec "avc1.4d401f" and abr 0 give video-only.
            bool audioCodecSet = format["acodec"] != null && format["acodec"].Type != JTokenType.Null && !((string)format["acodec"].ToString()).ToLower().Contains("none");
            bool videoCodecSet = format["vcodec"] != null && format["vcodec"].Type != JTokenType.Null && !((string)format["vcodec"].ToString()).ToLower().Contains("none");
            if (format["format"].ToString().ToLower().Contains("dash audio") || (audioCodecSet && !videoCodecSet))
            {
                audioOnly = true;
            }
            else if (format["format"].ToString().ToLower().Contains("dash video") || (!audioCodecSet && abr == 0 && videoCodecSet))
            {
                videoOnly = true;
            }


            int height = 0;
            var height_temp = (JValue)format["height"];
            if (format["height"] != null && ((JValue)format["height"]).Value != null)
            {
                // Convert.ToInt32 rounds fractional values, here and for width and fps.
                height = Convert.ToInt32(((JValue)format["height"]).Value);
            }

            int width = 0;
            if (format["width"] != null && ((JValue)format["width"]).Value != null)
            {
                width = Convert.ToInt32(((JValue)format["width"]).Value);
            }

            string note = "none";
            if (format["format_note"] != null && ((JValue)format["format_note"]).Value != null)
            {
                note = format["format_note"].ToString();
            }
            int fps = 0;
            if (format["fps"] != null && ((JValue)format["fps"]).Value != null)
            {
                fps = Convert.ToInt32(((JValue)format["fps"]).Value);
            }

            string audioCodec = null;
            if (format["acodec"] != null && ((JValue)format["acodec"]).Value != null)
            {
                audioCodec = format["acodec"].ToString();
            }

            string videoCodec = null;
            if (format["vcodec"] != null && ((JValue)format["vcodec"]).Value != null)
            {
                videoCodec = format["vcodec"].ToString();
            }

            string url = format["url"].ToString();
            // DASH and MPD formats keep the manifest URL instead of the per-format URL, so
            // createMPDQualities can group them by manifest.
            if (protocol.ToLower().Contains("http_dash_segments") || protocol.ToLower().Contains("mpd"))
            {
                if (format["manifest_url"] != null && ((JValue)format["manifest_url"]).Value != null)
                {
                    url = format["manifest_url"].ToString();
                }

            }

            // A plain HTTP(S) format that also has a manifest_url is recast as "mpd" with the
            // manifest URL, so createMPDQualities will replace it as well.
            if (protocol.ToLower() == "http" || protocol.ToLower() == "https")
            {
                if (format["manifest_url"] != null && ((JValue)format["manifest_url"]).Value != null)
                {
                    protocol = "mpd";
                    url = format["manifest_url"].ToString();
                }

            }

            string format_id = format["format_id"].ToString();
            string ext = format["ext"].ToString();
            Dictionary<string, string> hTTP_headers = null;
            // Header entries with a null value are skipped. JObject property names are unique, so
            // Add cannot meet a duplicate key.
            if (format["http_headers"] != null)
            {
                JObject headerlists = (JObject)format["http_headers"];
                hTTP_headers = new Dictionary<string, string>();
                foreach (var headerlist in headerlists)
                {
                    string key = headerlist.Key;
                    if (headerlist.Value != null)
                    {
                        string value = headerlist.Value.ToString();
                        hTTP_headers.Add(key, value);
                    }
                }
            }

            QualityEntry q = null;
            // Only the exact, lowercase protocol "lazy" produces a LazyQualityEntry; every other
            // protocol gets a plain QualityEntry.
            if (protocol == "lazy")
            {
                q = new LazyQualityEntry(url, note, format_id, protocol, ext, videoCodec, audioCodec, audioOnly,
              videoOnly, width, height, abr, 0, fps);
            }
            else
            {
                q = new QualityEntry(url, note, format_id, protocol, ext, videoCodec, audioCodec, audioOnly,
              videoOnly, width, height, abr, 0, fps, null, null, null);

            }


            // Every entry starts with a new dictionary holding "Extension". "HTTP_Header" is added
            // only when headers exist, and addAvancedInformation adds its keys to this same
            // dictionary later.
            q.AdditionalValues = new Dictionary<string, object>
            {
                {"Extension", ext }
            };
            if (hTTP_headers != null) q.AdditionalValues.Add("HTTP_Header", hTTP_headers);
            return q;
        }

        /// <summary>
        /// Lists the items of a playlist without resolving their streams. Unlike resolveURL, it
        /// uses ExecutablePath as it is set and passes no proxy. Returns null on a positive exit
        /// code, on empty output, or when no link is found.
        /// </summary>
        public List<Link> getLinkList(string playlistURL)
        {
            var returnCode_output = Common.executeBlocking(YDSettings.ExecutablePath, " --flat-playlist --yes-playlist -j -- " + quoteArgument(playlistURL), TIMEOUT_MS, null, false);
            if (returnCode_output.Item1 > 0)
            {
                return null;
            }
            StringBuilder output = new StringBuilder(4096);

            foreach (string line in returnCode_output.Item2)
            {
                output.Append(line);
            }
            string result = output.ToString();
            if (string.IsNullOrEmpty(result)) return null;
            List<JObject> possibleResults = JSON_Helper.parseJSONList(result);
            List<Link> links = new List<Link>();

            foreach (JObject result2 in possibleResults)
            {
                string url_link = (string)result2["url"];
                string id_link = (string)result2["id"];
                string title_link = (string)result2["title"];
                string ie_key_link = (string)result2["ie_key"];
                // An item needs both url and ie_key. When the youtube extractor reports a url
                // equal to the id, the value is a bare video id and is expanded into a watch URL.
                // Items without a title are named "<ie_key> <id>".
                if (url_link != null && ie_key_link != null)
                {
                    if (ie_key_link != null && ie_key_link.ToLower() == "youtube" && url_link == id_link)
                    {
                        url_link = "https://www.youtube.com/watch?v=" + url_link;
                    }
                    string title = null;
                    if (title_link != null)
                    {
                        title = title_link;
                    }
                    else
                    {
                        title = ie_key_link + " " + id_link;
                    }
                    links.Add(new Link(title, url_link));
                }
            }
            if (links.Count > 0) return links;
            else return null;
        }
    }
}
