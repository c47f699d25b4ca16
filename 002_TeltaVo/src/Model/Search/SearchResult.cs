/*
 * Holds one search hit, such as a video or a playlist, with its link, creator, text, thumbnail,
 * length and view count, and writes it into a JSON object. Whether the hit is live is not stored;
 * it is derived from Duration and IsPlaylist.
 */
using Newtonsoft.Json.Linq;

namespace TeltaVo.Model.Search
{
    public class SearchResult
    {
        public string URL { get; set; }
        public string Creator { get; set; }
        public bool IsPlaylist { get; set; }
        public int PlaylistCount { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ThumbnailURL { get; set; }
        public int? Duration { get; set; }
        /// <summary>
        /// Live means a Duration of exactly 0 on something that is not a playlist. A null Duration
        /// gives false, because null == 0 is false. For example, Duration 0 with IsPlaylist false
        /// gives true, and Duration 0 on a playlist gives false.
        /// </summary>
        public bool IsLive { get {
                return Duration == 0 && IsPlaylist == false;
            } }
        
        public string Custom_HTML_Description { get; set; }

        /// <summary>
        /// The constructor sets this to -1 when no count is given.
        /// </summary>
        public long WatchCount { get; set; }

        public SearchResult() { }
        public SearchResult( string url,
                            string title,
                            string creator = "",
                            string description = "",
                            string thumbnailURL = null,
                            int? duration = null,
                            bool isPlaylist = false,
                            int playlistCount = 0,
                            string custom_HTML_Description = null,
                            long watchCount = -1)
        {
            URL = url;
            Creator = creator;
            IsPlaylist = isPlaylist;
            Title = title;
            Description = description;
            PlaylistCount = playlistCount;
            ThumbnailURL = thumbnailURL;
            Duration = duration;
            Custom_HTML_Description = custom_HTML_Description;
            WatchCount = watchCount;
        }

        public JObject getJSON()
        {
            var item = new JObject();
            item["URL"] = URL;
            item["Creator"] = Creator;
            item["IsPlaylist"] = IsPlaylist;
            item["PlaylistCount"] = PlaylistCount;
            item["Title"] = Title;
            item["Description"] = Description;
            item["ThumbnailURL"] = ThumbnailURL;
            // An unknown Duration is left out of the JSON instead of being written as null.
            if (Duration != null)
            {
                item["Duration"] = (int)Duration;
            }
            item["IsLive"] = IsLive;
            item["WatchCount"] = WatchCount;
            return item;
        }
    }
}
