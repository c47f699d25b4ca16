using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace TeltaVo.Controller.JSON_Queries
{
    /// <summary>
    /// Starts a search (query, optional providers and searchId); returns its id, the results follow as the search_finished event.
    /// </summary>
    public class Search : Absctract_JSON_Query
    {
        public override string Name { get { return "Search"; } }

        public override JToken exceutQuery(JObject parameter)
        {
            var searchManager = MainController.getInstance().searchManager;
            return searchManager.Search_Async(searchManager.GetDefaultSearchRequest((string)parameter["query"]),
                parameter["providers"]?.ToObject<List<string>>(), (string)parameter["searchId"]);
        }
    }
}
