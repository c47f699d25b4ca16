/*
 * Command that removes a feed through the feed manager, either by reference or by index.
 */
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Feeds
{
    public class RemoveFeed : ICommand
    {
        public string Name
        {
            get { return "RemoveFeed"; }
        }

        public Feed FeedToRemove { get; set; }
        public int FeedIndexToRemove { get; set; }

        public RemoveFeed()
        {

        }
        public RemoveFeed(Feed feedToRemove)
        {
            this.FeedToRemove = feedToRemove;
        }
        public RemoveFeed(int feedIndex)
        {
            this.FeedIndexToRemove = feedIndex;
        }

        public void execute()
        {
            // A set FeedToRemove wins over the index. If neither was set, FeedIndexToRemove keeps
            // its default 0, so index 0 is passed.
            if (FeedToRemove != null)
                MainController.getInstance().feedManager.RemoveFeed(FeedToRemove);
            else
                MainController.getInstance().feedManager.RemoveFeed(FeedIndexToRemove);
        }
    }
}
