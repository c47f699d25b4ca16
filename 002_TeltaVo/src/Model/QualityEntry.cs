/*
 * Describes one downloadable stream quality: its stream URLs, format, codecs, size, frame rate and
 * sound rate, plus a loose bag of extra values. Static helpers split, merge, filter and rank lists
 * of these entries, and CompareTo drives both the sort in the redundancy filter and which entry
 * survives per height. getSimpleJSON and the JObject constructor carry the display fields through
 * JSON, but not the URLs, codecs or extra values. LazyQualityEntry defers getting its real stream
 * URL until Stream_url is first read, then merges the resolved data into itself under a
 * per-instance lock.
 */
using LansaRio.Serialization;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Exceptions;
using TeltaVo.Plugins.URLResolver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace TeltaVo.Model
{
    /// <summary>
    /// Equality is structural and ordering ranks quality, so entries can be compared, deduplicated
    /// and sorted by how good they are.
    /// </summary>
    public class QualityEntry : IComparable<QualityEntry>, IEquatable<QualityEntry>
    {
        /// <summary>
        /// Keys in AdditionalValues that start with one of these prefixes apply to only the audio
        /// or only the video half when SplitQualities breaks an entry apart.
        /// </summary>
        public const string AUDIO_ONLY_PREFIX = "!AUDIO_";
        public const string VIDEO_ONLY_PREFIX = "!VIDEO_";
        public const string ORIGINAL_QUALITY_ENTRY = "original_quality_entry";
        public const string DEFAULT_QUALITY_NAME = "default";

        /// <summary>
        /// Returns the same instance twice when the entry has no AdditionalValues, or when none of
        /// its keys carries an audio or video prefix. Otherwise it builds two separate copies
        /// through GetCopy and gives each one its own dictionary. A key such as "!AUDIO_lang" is
        /// stored as "lang" with its prefix removed. If a dictionary ends up with both "lang" and
        /// "!AUDIO_lang", the second Add throws ArgumentException.
        /// </summary>
        public static Tuple<QualityEntry, QualityEntry> SplitQualities(QualityEntry qe)
        {
            var additionalValues = qe.AdditionalValues;
            var additionalValues_Audio = new Dictionary<string, object>();
            var additionalValues_Video = new Dictionary<string, object>();
            bool isSplitted = false;
            // With no extra values there is nothing to split, so no copies are made.
            if (additionalValues == null)
                return new Tuple<QualityEntry, QualityEntry>(qe, qe);
            foreach (var kvp in qe.AdditionalValues)
            {
                if (kvp.Key.StartsWith(AUDIO_ONLY_PREFIX))
                {
                    additionalValues_Audio.Add(kvp.Key.Substring(AUDIO_ONLY_PREFIX.Length), kvp.Value);
                    isSplitted = true;
                }
                else if (kvp.Key.StartsWith(VIDEO_ONLY_PREFIX))
                {
                    additionalValues_Video.Add(kvp.Key.Substring(VIDEO_ONLY_PREFIX.Length), kvp.Value);
                    isSplitted = true;
                }
                else
                {
                    // Keys without a prefix are shared, so both halves get them.
                    additionalValues_Audio.Add(kvp.Key, kvp.Value);
                    additionalValues_Video.Add(kvp.Key, kvp.Value);
                }
            }
            // No prefixed key was seen, so both dictionaries would match the original and the
            // original is reused.
            if (!isSplitted)
                return new Tuple<QualityEntry, QualityEntry>(qe, qe);

            var qe_audio = qe.GetCopy();
            qe_audio.AdditionalValues = additionalValues_Video;

            var qe_video = qe.GetCopy();
            qe_video.AdditionalValues = additionalValues_Audio;

            return new Tuple<QualityEntry, QualityEntry>(qe_audio, qe_video);
        }



        /// <summary>
        /// Writes the display fields plus the computed SimpleName and SeperatedAudioVideo. The
        /// JObject constructor reads back only the plain fields, so URLs, codecs, BitRate and
        /// AdditionalValues do not survive a round trip.
        /// </summary>
        public JObject getSimpleJSON()
        {
            return new JObject()
            {
                ["SimpleName"] = SimpleName,
                ["Format_code"] = Format_code,
                ["Extension"] = Extension,
                ["Extension_Audio"] = Extension_Audio,
                ["Note"] = Note,
                ["AudioOnly"] = AudioOnly,
                ["VideoOnly"] = VideoOnly,
                ["Protocol"] = Protocol,
                ["FPS"] = FPS,
                ["SoundRate"] = SoundRate,
                ["Width"] = Width,
                ["Height"] = Height,
                ["SeperatedAudioVideo"] = SeperatedVideoAndAudio
            };
        }
        /// <summary>
        /// a simple label for the resolution to display.
        /// </summary>
        public string SimpleName
        {
            // Example: Height 720, FPS 60, SoundRate 128, neither only-flag set gives "720p - 60
            // fps - 128 kb/s". An audio-only entry with SoundRate 160 gives " - 160 kb/s audio
            // only", because the resolution part is skipped.
            get
            {
                // Custom entries use the ToString label, which starts with the format code.
                if (IsCustom)
                    return ToString();
                
                
                string name = "";
                if (!AudioOnly)
                {
                    if (Height > 0)
                        name += Height + "p";
                    else if (String.IsNullOrEmpty(Format_code))
                        name += "unknwon resolution";
                    else
                        name += Format_code;
                }

                // Frame rates of 30 or less are treated as ordinary and left out of the label. The
                // same threshold is used in ToString and CompareTo.
                if (FPS > 30)
                    name += " - " + FPS + " fps";
                if (SoundRate > 0)
                    name += " - " + SoundRate + " kb/s";
                if (AudioOnly)
                    name += " audio only";
                if (VideoOnly)
                    name += " video only";
                return name;
            }
        }
        public virtual string Format_code { get; protected set; }
        public virtual string Extension { get; protected set; }
        public virtual string Extension_Audio { get; protected set; }
        /// <summary>
        /// Audio-only entries report their sound rate, for example "128 kb/s". Video entries with
        /// both sides give "1280x720", with only a height give "720p", and with no height give an
        /// empty string.
        /// </summary>
        public virtual string Resolution
        {
            get
            {
                if (AudioOnly)
                    return SoundRate + " kb/s";

                if (Height > 0)
                {
                    if (Width > 0)
                        return Width + "x" + Height;
                    else
                        return Height + "p";
                }
                else
                {
                    return "";
                }
            }
        }
        public virtual bool IsCustom { get; protected set; }
        public virtual string Note { get;  protected set; }
        public virtual string Stream_url { get; protected set; }
        public virtual string Stream_url_Audio { get; protected set; }
        public virtual bool AudioOnly { get; protected set; }
        public virtual bool VideoOnly { get; protected set; }
        public virtual string Protocol { get; protected set; }
        public virtual string Protocol_Audio { get; protected set; }
        public virtual string VideoCodec { get; protected set; }
        public virtual string AudioCodec { get; protected set; }
        public virtual int Width { get; protected set; }
        public virtual int Height { get; protected set; }
        public virtual int SoundRate { get; protected set; }
        public virtual int BitRate { get; protected set; }
        public virtual int FPS { get; protected set; }
        /// <summary>
        /// Publicly settable and null unless it is assigned. GetCopy and MergeVideoAudio build new
        /// dictionaries, but merge shares the other entry's reference.
        /// </summary>
        public virtual Dictionary<string, object> AdditionalValues { get; set; }
        /// <summary>
        /// Width times Height, for example 1920x1080 gives 2073600. It is the first key in
        /// CompareTo, so an entry of unknown size (0) ranks below every sized one.
        /// </summary>
        public virtual int PixelCount { get { return Width * Height; } }

        /// <summary>
        /// True only when both a main URL and a separate audio URL are set. MergeVideoAudio
        /// produces such entries.
        /// </summary>
        public virtual bool SeperatedVideoAndAudio { get { return Stream_url != null && Stream_url_Audio != null; } }

        /// <summary>
        /// AdditionalValues is not a parameter and stays null. The note must not be null, because
        /// ToLower is called on it.
        /// </summary>
        public QualityEntry(string stream_url, string note = "", string format_code = "0", string protocol = "unknown",
            string extension = "", string videoCodec = null, string audioCodec = null,
            bool audioOnly = false, bool videoOnly = false,
            int width = 0, int height = 0, int soundRate = 0, int bitrate = 0, int fps = 0,
            string stream_url_Audio = null, string extension_Audio = null, string protocol_Audio = null, bool isCustom = false)
        {
            this.Stream_url = stream_url;
            this.Stream_url_Audio = stream_url_Audio;
            this.Note = note;
            // A note of "none" in any letter case is stored as an empty string, so labels don't
            // show it.
            if (note.ToLower() == "none")
                this.Note = "";
            this.Format_code = format_code;
            this.Protocol = protocol;
            this.Extension = extension;
            this.AudioCodec = audioCodec;
            this.VideoCodec = videoCodec;
            this.AudioOnly = audioOnly;
            this.VideoOnly = videoOnly;
            this.Height = height;
            this.Width = width;
            this.SoundRate = soundRate;
            this.BitRate = bitrate;
            this.FPS = fps;
            this.Extension_Audio = extension_Audio;
            this.IsCustom = isCustom;
            this.Protocol_Audio = protocol_Audio;
        }

        /// <summary>
        /// Reads the keys written by getSimpleJSON. A missing key makes the indexer return null and
        /// the following call throw, except Extension_Audio, which tolerates absence via ?. and
        /// becomes null. Stream URLs, codecs, BitRate and IsCustom are not read and keep their
        /// defaults.
        /// </summary>
        public QualityEntry(JObject jobj)
        {
            this.Format_code = jobj["Format_code"].ToString();
            this.Extension = jobj["Extension"].ToString();
            this.Extension_Audio = jobj["Extension_Audio"]?.ToString();
            this.Note = jobj["Note"].ToString();
            this.AudioOnly = jobj["AudioOnly"].ToObject<bool>();
            this.VideoOnly = jobj["VideoOnly"].ToObject<bool>();
            this.Protocol = jobj["Protocol"].ToString();
            this.FPS = jobj["FPS"].ToObject<int>();
            this.SoundRate = jobj["SoundRate"].ToObject<int>();
            this.Width = jobj["Width"].ToObject<int>();
            this.Height = jobj["Height"].ToObject<int>();
        }

        public virtual string Description()
        {
            var sb = new StringBuilder();

            sb.Append("long description");


            return sb.ToString();
        }

        /// <summary>
        /// Finds a public property of the runtime type by exact, case-sensitive name and sets it by
        /// reflection. It returns false when no property matches or when the set throws, for
        /// example on a value of the wrong type.
        /// </summary>
        public bool changePropertyValue(string propertyName, object newValue)
        {
            foreach (var prop in GetType().GetProperties())
            {
                if (prop.Name == propertyName)
                {
                    try
                    {
                        prop.SetValue(this, newValue);
                        return true;
                    }
                    catch (Exception) { return false; }
                }
            }
            return false;
        }

        /// <summary>
        /// Orders by pixel count, then frame rate (only when either side exceeds 30 fps), then
        /// sound rate, then protocol, then audio codec. A higher value sorts later. Example:
        /// 1920x1080 against 1280x720 compares 2073600 with 921600 and returns positive. Other must
        /// not be null, and Protocol must be non-null on both sides once the earlier keys tie.
        /// </summary>
        public virtual int CompareTo(QualityEntry other)
        {
            var value = this.PixelCount.CompareTo(other.PixelCount);
            if (value != 0)
                return value;

            else
            {
                // Two entries at 25 and 30 fps count as equal here, while 60 against 30 is decided
                // by frame rate.
                if (this.FPS > 30 || other.FPS > 30)
                {
                    var xvalue = this.FPS.CompareTo(other.FPS);
                    if (xvalue != 0)
                        return xvalue;
                }

                var xvalue2 = this.SoundRate.CompareTo(other.SoundRate);
                if (xvalue2 != 0)
                    return xvalue2;

                // When protocols differ, plain http or https ranks above any other protocol,
                // compared case-insensitively. Two different non-http protocols fall through to
                // the next key.
                if ((this.Protocol.ToLower() != other.Protocol.ToLower()))
                {
                    if (this.Protocol.ToLower() == "https" || this.Protocol.ToLower() == "http")
                    {
                        return 1;
                    }
                    else if(other.Protocol.ToLower() == "https" || other.Protocol.ToLower() == "http")
                    {
                        return -1;
                    }
                }

                // Returns 1 only when this entry uses opus and the other does not.
                if(AudioCodec == "opus" && other.AudioCodec != "opus")
                {
                    return 1;
                }


                return 0;
            }
        }

        /// <summary>
        /// Overwrites this entry's fields with those of qe. On a LazyQualityEntry, assigning
        /// Stream_url stores the resolved URL in its backing field, which is how resolution takes
        /// effect.
        /// </summary>
        public virtual void merge(QualityEntry qe)
        {
            this.Stream_url = qe.Stream_url;
            this.Stream_url_Audio = qe.Stream_url_Audio;
            this.Note = qe.Note;
            this.Format_code = qe.Format_code;
            this.Protocol = qe.Protocol;
            this.Extension = qe.Extension;
            this.AudioCodec = qe.AudioCodec;
            this.VideoCodec = qe.VideoCodec;
            this.AudioOnly = qe.AudioOnly;
            this.VideoOnly = qe.VideoOnly;
            this.Height = qe.Height;
            this.Width = qe.Width;
            this.SoundRate = qe.SoundRate;
            this.FPS = qe.FPS;
            this.Extension_Audio = qe.Extension_Audio;
            this.IsCustom = qe.IsCustom;
            // The dictionary reference itself is taken, so both entries share one AdditionalValues
            // instance afterwards.
            this.AdditionalValues = qe.AdditionalValues;
            this.Protocol_Audio = qe.Protocol_Audio;
        }




        /// <summary>
        /// Builds a combined entry with video URL, codec, size and fps from vq, and audio URL,
        /// codec, extension, protocol, sound rate and bit rate from aq. It is marked custom, so its
        /// labels show the given format code instead of a resolution.
        /// </summary>
        public static QualityEntry MergeVideoAudio(string note, string formatcode, QualityEntry vq, QualityEntry aq)
        {
            var v = new QualityEntry(
                vq.Stream_url, note, formatcode, vq.Protocol, vq.Extension,
                vq.VideoCodec, aq.AudioCodec, false, false, vq.Width, vq.Height,
                aq.SoundRate, aq.BitRate, vq.FPS,
                aq.Stream_url, aq.Extension, aq.Protocol, true);
            // The result's AdditionalValues stays null only when both inputs have none.
            if (vq.AdditionalValues != null || aq.AdditionalValues != null)
            {
                v.AdditionalValues = new Dictionary<string, object>();
                if (vq.AdditionalValues != null)
                {
                    foreach (var kvp in vq.AdditionalValues)
                    {
                        v.AdditionalValues.Add(kvp.Key, kvp.Value);
                    }
                }
                if (aq.AdditionalValues != null)
                {
                    foreach (var kvp in aq.AdditionalValues)
                    {
                        // Video values are added first, so on a duplicate key the video entry's
                        // value wins.
                        if (!v.AdditionalValues.ContainsKey(kvp.Key))
                            v.AdditionalValues.Add(kvp.Key, kvp.Value);
                    }
                }
            }

            return v;
        }

        /// <summary>
        /// Reads the current window settings on every call, so a settings change applies to the
        /// next filtering.
        /// </summary>
        public static List<QualityEntry> FilterQualityEntries_Default(List<QualityEntry> allQualities)
        {
            return FilterQualityEntries(
                allQualities,
                MainSettings.getCurrent().WindowSettings.ShowAllQualities,
                MainSettings.getCurrent().WindowSettings.Qualities_HideVideoOnly,
                MainSettings.getCurrent().WindowSettings.Qualities_HideAudioOnly,
                MainSettings.getCurrent().WindowSettings.Qualities_HideCustom,
                MainSettings.getCurrent().WindowSettings.Qualities_HideRedundant);
        }

        /// <summary>
        /// Returns the input list itself when showAll is set or when it holds exactly one entry, so
        /// callers may get the same instance back. Otherwise a new list is returned.
        /// </summary>
        public static List<QualityEntry> FilterQualityEntries(List<QualityEntry> allQualities, bool showAll, bool hideVideoOnlyQualities, bool hideAudioOnlyQualities, bool hideCustomQualities, bool hideRedundantQualities)
        {


            if (showAll)
                return allQualities;



            // A single entry is never filtered away, so there is always something to choose.
            if (allQualities.Count == 1)
            {
                return allQualities;
            }


            List<QualityEntry> aviableQValities = new List<QualityEntry>();

            foreach (var qe in allQualities)
            {
                // An entry is kept unless one of its flags matches an active hide option.
                if (!(qe.AudioOnly && hideAudioOnlyQualities) &&
                    !(qe.VideoOnly && hideVideoOnlyQualities) &&
                    !(qe.IsCustom && hideCustomQualities))
                {
                    aviableQValities.Add(qe);
                }
            }

            // Groups the remaining entries by height and keeps the best of each. Example: 720p at
            // 30 fps, 720p at 60 fps and 1080p give the 60 fps 720p and the 1080p. Group order
            // follows the dictionary, not quality.
            if (hideRedundantQualities)
            {
                var qualitiesByHeightDict = new Dictionary<int, List<QualityEntry>>();
                foreach (var qe in aviableQValities)
                {
                    int height = qe.Height;
                    if (!qualitiesByHeightDict.ContainsKey(height))
                    {
                        qualitiesByHeightDict.Add(height, new List<QualityEntry>());
                    }

                    qualitiesByHeightDict[height].Add(qe);
                }

                // With zero or one height group, the list is returned without picking, so several
                // same-height entries can remain.
                if (qualitiesByHeightDict.Count <= 1)
                    return aviableQValities;

                aviableQValities.Clear();
                foreach (var kvp in qualitiesByHeightDict)
                {
                    // Sort uses CompareTo in ascending order, so Last picks the highest-ranked
                    // entry of the group.
                    kvp.Value.Sort();
                    aviableQValities.Add(kvp.Value.Last());
                }
            }
            return aviableQValities;
        }

        /// <summary>
        /// True when at least one entry is audio-only. The same Find-based check is used for the
        /// video-only and custom helpers below.
        /// </summary>
        public static bool HasAudioOnlyQualities(List<QualityEntry> qualities)
        {
            return qualities.Find((qu) => qu.AudioOnly) != null;
        }

        public static bool HasVideoOnlyQualities(List<QualityEntry> qualities)
        {
            return qualities.Find((qu) => qu.VideoOnly) != null;
        }

        public static bool HasCustomQualities(List<QualityEntry> qualities)
        {
            return qualities.Find((qu) => qu.IsCustom) != null;
        }

        /// <summary>
        /// Compares every other property through JSON_Helper and then handles AdditionalValues by
        /// hand, since that dictionary is left out of the helper call.
        /// </summary>
        public virtual bool Equals(QualityEntry other)
        {
            List<string> ignorePropertiesList = new List<string>() { "AdditionalValues" };
            if (!JSON_Helper.equalInJSON(this, other, ignorePropertiesList))
            {
                return false;
            }

            // Two missing dictionaries count as equal, while exactly one missing one makes the
            // entries differ.
            if (other.AdditionalValues == null && AdditionalValues == null)
                return true;

            if (other.AdditionalValues == null || AdditionalValues == null)
                return false;

            // After the counts match, each value of this dictionary must equal some value in the
            // other one.
            if (other.AdditionalValues.Count != AdditionalValues.Count)
                return false;

            foreach (var value in AdditionalValues.Values)
            {
                bool found = false;
                foreach (var other_value in other.AdditionalValues.Values)
                {
                    if (other_value.Equals(value))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gives a new entry with a fresh dictionary holding the same value objects, so adding or
        /// removing keys on the copy leaves the original untouched.
        /// </summary>
        public virtual QualityEntry GetCopy()
        {
            Dictionary<string, object> additionalValues = null;
            if (this.AdditionalValues != null)
            {
                additionalValues = new Dictionary<string, object>();
                foreach (var kvp in this.AdditionalValues)
                {
                    additionalValues.Add(kvp.Key, kvp.Value);
                }
            }

            // An object initializer sets AdditionalValues, because the constructor has no
            // parameter for it.
            return new QualityEntry(this.Stream_url, this.Note, this.Format_code, this.Protocol, this.Extension, this.VideoCodec, this.AudioCodec, this.AudioOnly,
                this.VideoOnly, this.Width, this.Height, this.SoundRate, this.BitRate, this.FPS, this.Stream_url_Audio,
                this.Extension_Audio, this.Protocol_Audio, this.IsCustom) { AdditionalValues = additionalValues };
        }

        /// <summary>
        /// Example: Format_code "22", Note "hd", 1280x720, SoundRate 128, neither only-flag set
        /// gives "22 - hd 1280x720 - 128 kb/s".
        /// </summary>
        public override string ToString()
        {
            string x = "";
            x += this.Format_code;
            if((!VideoOnly && !AudioOnly && !String.IsNullOrEmpty(Note)))
            {
                x += " - " + this.Note;
            }
            // Custom entries omit the resolution, so a merged entry shows only its format code and
            // extras.
            if(!IsCustom)
            {
                x += " " + Resolution;
            }
            if (FPS > 30)
                x += " - " + FPS + " fps";
            if (AudioOnly)
                x += " audio only";
            if (VideoOnly)
                x += " video only";
            if (!VideoOnly && !AudioOnly && SoundRate > 0)
                x += " - " + SoundRate + " kb/s";

            return x;
        }
    }

    /// <summary>
    /// Holds a placeholder URL at construction and resolves the playable one on the first read of
    /// Stream_url, using ResolveMethod when set or the default resolver otherwise.
    /// </summary>
    public class LazyQualityEntry : QualityEntry
    {
        /// <summary>
        /// Backing field for Stream_url. It holds the unresolved URL until resolution, and then the
        /// URL that merge wrote.
        /// </summary>
        private string _stream_url;

        [Newtonsoft.Json.JsonIgnore]
        public Action<QualityEntry, string> ResolveMethod { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool UrlResolved { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool CurrentlyResolving { get; set; }


        /// <summary>
        /// Raised with the resolved URL after each resolution. Handlers run on the thread pool, not
        /// on the thread that read Stream_url.
        /// </summary>
        public event Action<string> ActualUrlResolved;


        [Newtonsoft.Json.JsonIgnore]
        public override string Stream_url
        {
            // The whole check-and-resolve runs under _locker, so concurrent readers of one entry
            // wait for a single resolution instead of each starting their own.
            get
            {
                lock (_locker)
                {
                    // A cached URL is returned only when resolution has finished and produced a
                    // non-null URL. A null result causes resolution to run again on the next read.
                    if (UrlResolved && _stream_url != null)
                    {
                        return _stream_url;
                    }
                    else
                    {
                        // If the resolver throws, the exception leaves the getter, UrlResolved
                        // stays false and the next read tries again.
                        resolveActualURL();
                        UrlResolved = true;
                    }
                    return _stream_url;
                }
            }

            protected set
            {
                _stream_url = value;
            }
        }

        /// <summary>
        /// The resolver receives this entry and the current unresolved URL. It is expected to
        /// update the entry itself, as defaultResolveMethod does through merge.
        /// </summary>
        private void resolveActualURL()
        {
            CurrentlyResolving = true;
            if (ResolveMethod != null)
            {
                ResolveMethod.Invoke(this, _stream_url);
            }
            else
            {
                defaultResolveMethod(this, _stream_url);
            }
            CurrentlyResolving = false;
            UrlResolved = true;


            // The lambda reads _stream_url when the task runs, so it sees the value merge stored.
            if (ActualUrlResolved != null)
            {
                Task.Run(() => ActualUrlResolved.Invoke(_stream_url));
            }
        }

        /// <summary>
        /// Resolves the URL with the general resolver and picks that result's default quality
        /// according to the Youtube_DL plugin setting. It keeps this entry's own Format_code and
        /// merges the chosen quality into the entry.
        /// </summary>
        private static void defaultResolveMethod(QualityEntry entry, string stream_url)
        {
            StreamInformation info = resolveWithOtherResolver(stream_url);

            Youtube_DLSettings resolverSettings = MainSettings.getCurrent().getPluginSettingsFor(typeof(Youtube_DL)) as Youtube_DLSettings;

            QualityEntry q = StreamInformation.getDefaultQuality(info.AvailableQualities, resolverSettings.DefaultQuality);
            int height = 0;
            int width = 0;
            int fps = 0;
            QualityEntry resolved = new QualityEntry(q.Stream_url, q.Note, entry.Format_code, q.Protocol, q.Extension, null, null, q.AudioOnly, q.VideoOnly, width, height, fps, q.BitRate, q.FPS, q.Stream_url_Audio, q.Extension_Audio, q.Protocol_Audio);
            // The chosen quality's dictionary is shared by reference, and merge hands that same
            // reference to the entry.
            resolved.AdditionalValues = q.AdditionalValues;

            // merge assigns Stream_url, which for a lazy entry only sets the backing field, so no
            // further resolution is triggered.
            entry.merge(resolved);
        }

        /// <summary>
        /// Uses the first playlist entry only. An empty result at either level throws
        /// QualityNotAvailableException instead of returning nothing.
        /// </summary>
        private static StreamInformation resolveWithOtherResolver(string url)
        {
            Playlist playlist = ResolverManager.ResolvingTask.ResolveURL(url);
            if (playlist == null || playlist.Entries.Count <= 0)
            {
                throw new QualityNotAvailableException("Selected quality can't be resolved.");
            }
            StreamInformation info = playlist.Entries.First().StreamInformation;
            if (info.AvailableQualities == null || info.AvailableQualities.Count <= 0)
            {
                throw new QualityNotAvailableException("Selected quality can't be resolved.");
            }

            return info;
        }

        /// <summary>
        /// One lock object per instance, so entries resolve independently of each other.
        /// </summary>
        object _locker = new object();
        /// <summary>
        /// Same parameters as the base constructor plus an optional resolver. A null resolver makes
        /// resolution fall back to defaultResolveMethod.
        /// </summary>
        public LazyQualityEntry(string stream_url, string note = "", string format_code = "0", string protocol = "unknown",
            string extension = "", string videoCodec = null, string audioCodec = null,
            bool audioOnly = false, bool videoOnly = false,
            int width = 0, int height = 0, int soundRate = 0, int bitrate = 0, int fps = 0,
            string stream_url_Audio = null, string extension_Audio = null, string protocol_Audio = null,
            bool isCustom = false, Action<QualityEntry, string> resolveMethod = null) :
            base(stream_url, note, format_code, protocol, extension, videoCodec, audioCodec, audioOnly, videoOnly, width, height, soundRate, bitrate, fps, stream_url_Audio, extension_Audio, protocol_Audio, isCustom)
        {
            ResolveMethod = resolveMethod;
        }

        /// <summary>
        /// Gets if this quality has a seperated video and audio stream.
        /// </summary>
        public override bool SeperatedVideoAndAudio { get { return _stream_url != null && Stream_url_Audio != null; } }

        /// <summary>
        /// Reading this.Stream_url here triggers resolution when it has not happened yet, so a copy
        /// starts from the resolved URL.
        /// </summary>
        public override QualityEntry GetCopy()
        {
            Dictionary<string, object> additionalValues = null;
            if (this.AdditionalValues != null)
            {
                additionalValues = new Dictionary<string, object>();
                foreach (var kvp in this.AdditionalValues)
                {
                    additionalValues.Add(kvp.Key, kvp.Value);
                }
            }

            // The copy gets the same ResolveMethod and a fresh dictionary, but not event
            // subscribers or resolution flags.
            return new LazyQualityEntry(this.Stream_url, this.Note, this.Format_code, this.Protocol, this.Extension,
                this.VideoCodec, this.AudioCodec, this.AudioOnly, this.VideoOnly, this.Width, this.Height,
                this.SoundRate, this.BitRate, this.FPS, this.Stream_url_Audio, this.Extension_Audio, this.Protocol_Audio,
                this.IsCustom, this.ResolveMethod) { AdditionalValues = additionalValues };
        }

        /// <summary>
        /// Two lazy entries count as equal when their format codes match, regardless of their other
        /// fields.
        /// </summary>
        public override bool Equals(QualityEntry other)
        {
            if (!(other is LazyQualityEntry))
            {
                return false;
            }

            return Format_code == other.Format_code;
        }
    }
}
