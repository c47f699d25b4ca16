/*
 * Packs one search's ID, its per-provider result lists and any error into a JSON object. The
 * original request is added only when asked for, and null result lists are skipped.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace TeltaVo.Model.Search
{
    public class AsyncSearchResult
    {
        public SearchRequest Request { get; set; }
        public string SearchId { get; set; }
        public List<SearchResultList> Result { get; set; }
        public Exception Error {get;set;}

        public JObject getJSON(bool includeRequest = false)
        {

            var ret = new JObject();
            if (includeRequest)
            {
                // JObject.FromObject serializes the request's public properties by reflection.
                ret["Request"] = JObject.FromObject(Request);
            }
            ret["SearchId"] = SearchId;
            if (Result != null)
            {
                var resArr = new JArray();
                foreach (var sres in Result)
                {
                    // Null entries are dropped, so the array can be shorter than Result.
                    if (sres != null)
                    {
                        resArr.Add(sres.getJSON());
                    }
                }
                ret["Result"] = resArr;
            }
            if (Error != null)
            {
                ret["Error"] = Error.Message;
            }
            return ret;
        }
    }
}
