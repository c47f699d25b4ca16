/*
 * Command, also callable through the JSON command interface, that tells the feed manager to
 * refresh every feed; it takes no parameters, so JSON_Init does nothing and the contract lists no
 * properties.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using System.Dynamic;

namespace TeltaVo.Controller.Commands.Feeds
{
    public class RefreshAllFeeds : ICommand,JSON_Parsable
    {
        public string Name
        {
            get { return "RefreshAllFeeds"; }
        }

        public RefreshAllFeeds()
        {
        }

        public void execute()
        {
            MainController.getInstance().feedManager.refreshAllFeeds();
        }

        public void JSON_Init(JObject parameter)
        {
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract("RefreshAllFeeds", "Refreshes all feeds");
        }
    }
}
