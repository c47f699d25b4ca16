using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TeltaVo.Model.Search
{
    /// <summary>
    /// Results from one provider. Loading marks that more results may still arrive.
    /// </summary>
    public class SearchResultList : List<SearchResult>
    {
        public string Provider {get;private set;}
        public bool Loading { get; set; } //set to true if search is ongoing and provider may call ResultCompleted event more then once

        public SearchResultList(string provider)
        {
            Provider = provider;
        }

        public JObject getJSON()
        {
            var ret = new JObject();
            ret["Provider"] = Provider;
            ret["Loading"] = Loading;
            var content = new JArray();
            foreach (var sres in this)
            {
                content.Add(sres.getJSON());
            }
            ret["Content"] = content;
            return ret;
        }
    }
}
