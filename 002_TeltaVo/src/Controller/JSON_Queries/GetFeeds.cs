using Newtonsoft.Json.Linq;

namespace TeltaVo.Controller.JSON_Queries
{
    /// <summary>
    /// All feeds with their cached entries; takes no parameters.
    /// </summary>
    public class GetFeeds : Absctract_JSON_Query
    {
        public override string Name { get { return "GetFeeds"; } }

        public override JToken exceutQuery(JObject parameter)
        {
            var feeds = new JArray();
            foreach (var feed in MainController.getInstance().feedManager.Feeds)
                feeds.Add(feed.getJObject(true));
            return feeds;
        }
    }
}
