/*
 * Command that removes every feed by delegating to the feed manager's RemoveAllFeeds.
 */
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Feeds
{
    public class RemoveAllFeeds : ICommand
    {
        public string Name
        {
            get { return "RemoveAllFeeds"; }
        }

        public void execute()
        {
            MainController.getInstance().feedManager.RemoveAllFeeds();
        }

        public RemoveAllFeeds()
        {

        }
    }
}
