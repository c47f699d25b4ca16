/*
 * Holds the download and conversion options: the proxy, the parallel limits and the subtitle and
 * merge flags, with defaults set in the constructor. toJSON writes them as an indented JSON
 * string. When reading, RemoveEntryAfterDownload and the two parallel counts are required, and
 * every other key falls back to the constructor default when absent.
 */
using LansaRio.Serialization;
using Newtonsoft.Json.Linq;

namespace TeltaVo.Model.Settings
{
    public class DownloadSettings
    {
        public bool RemoveEntryAfterDownload { get; set; }
        public int ParallelBatchDownloadsCount { get; set; }
        public int ParallelBatchConvertsCount { get; set; }
        public string ProxyHost { get; set; }
        public string ProxyPort { get; set; }
        public bool IncludeSubtitleOnConversion { get; set; }
        public string PreferredSubtitleOnConversation { get; set; }
        public bool AutomergeOnDownload { get; set; }

        public DownloadSettings()
        {
            RemoveEntryAfterDownload = false;
            // By default up to three downloads and three conversions run at once.
            ParallelBatchDownloadsCount = 3;
            ParallelBatchConvertsCount = 3;
            ProxyHost = "";
            ProxyPort = "";

            IncludeSubtitleOnConversion = false;
            // Subtitles are off by default, with "en" as the preferred language once they are
            // turned on.
            PreferredSubtitleOnConversation = "en";

            AutomergeOnDownload = false;
        }

        public string toJSON()
        {
            return new JObject
            {
                { "ProxyHost", ProxyHost },
                { "ProxyPort", ProxyPort },
                { "RemoveEntryAfterDownload", RemoveEntryAfterDownload },
                { "ParallelBatchDownloadsCount", ParallelBatchDownloadsCount },
                { "ParallelBatchConvertsCount", ParallelBatchConvertsCount },
                { "IncludeSubtitleOnConversion", IncludeSubtitleOnConversion },
                { "PreferredSubtitleOnConversation", PreferredSubtitleOnConversation },
                { "AutomergeOnDownload", AutomergeOnDownload }
            }.ToString();
        }

        public static DownloadSettings fromJSON(string json)
        {
            // JObject.Parse throws on text that is not a JSON object.
            var jo = JObject.Parse(json);
            var ret = new DownloadSettings();

            if (jo["ProxyHost"] != null)
            {
                ret.ProxyHost = jo["ProxyHost"].ToObject<string>();
            }
            if (jo["ProxyPort"] != null)
            {
                ret.ProxyPort = jo["ProxyPort"].ToObject<string>();
            }
            // These three reads have no null check. A missing key makes the indexer return null
            // and ToObject throw a NullReferenceException, which fails the whole load.
            ret.RemoveEntryAfterDownload = jo["RemoveEntryAfterDownload"].ToObject<bool>();
            ret.ParallelBatchDownloadsCount = jo["ParallelBatchDownloadsCount"].ToObject<int>();
            ret.ParallelBatchConvertsCount = jo["ParallelBatchConvertsCount"].ToObject<int>();
            if (jo["IncludeSubtitleOnConversion"] != null)
            {
                ret.IncludeSubtitleOnConversion = jo["IncludeSubtitleOnConversion"].ToObject<bool>();
            }
            if (jo["PreferredSubtitleOnConversation"] != null)
            {
                ret.PreferredSubtitleOnConversation = jo["PreferredSubtitleOnConversation"].ToObject<string>();
            }
            if (jo["AutomergeOnDownload"] != null)
            {
                ret.AutomergeOnDownload = jo["AutomergeOnDownload"].ToObject<bool>();
            }
            return ret;
        }
    }
}
