/*
 * Describes what a search asks for: the query text, which kinds of media to include and how many
 * results to allow. Copying, equality and hashing are all handed to JSON_Helper rather than
 * comparing fields directly.
 */
using LansaRio.Serialization;

namespace TeltaVo.Model.Search
{
    public class SearchRequest
    {
        public string QueryString { get; set; }
        public bool IncludeLivestreams { get; set; }
        public bool IncludeVODs { get; set; }
        public bool IncludePlaylists { get; set; }
        public int MaxResultCount { get; set; }

        public SearchRequest()
        {
        }
        /// <summary>
        /// With the defaults, new SearchRequest("x") asks for up to 10 results of each kind:
        /// livestreams, VODs and playlists.
        /// </summary>
        public SearchRequest(string queryString,
                                int maxResultCount = 10,
                                bool includeLivestreams = true,
                                bool includeVODs = true,
                                bool includePlaylists = true)
        {
            QueryString = queryString;
            MaxResultCount = maxResultCount;
            IncludeLivestreams = includeLivestreams;
            IncludeVODs = includeVODs;
            IncludePlaylists = includePlaylists;
        }

        override public string ToString() { return "SearchRequest: " + QueryString; }

        public SearchRequest getCopy(){
            return JSON_Helper.getJSONCopy<SearchRequest>(this, new SearchRequest());
        }

        public override bool Equals(object obj)
        {
            // Null and objects of other types return false before the JSON comparison runs.
            if(!(obj is SearchRequest))
            {
                return false;
            }
            return JSON_Helper.equalInJSON(this, obj, null);
        }

        public override int GetHashCode()
        {
            return JSON_Helper.ObjectToJson(this, null, null).GetHashCode();
        }
    }
}
