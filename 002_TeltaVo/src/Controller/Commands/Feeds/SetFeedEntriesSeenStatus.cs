/*
 * Command that marks a single feed entry, or all entries of a feed, as watched or unwatched, and
 * then signals Finished.
 */
using TeltaVo.Model;
using System;
using System.Threading.Tasks;

namespace TeltaVo.Controller.Commands.Feeds
{
    public class SetFeedEntriesSeenStatus : ICommand,InformsWhenFinished
    {

        public event EventHandler<object> Finished;

        public string Name
        {
            get { return "SetFeedEntriesSeenStatus"; }
        }

        public Feed SelectedFeed { get; set; }
        public Feed.FeedEntry Entry { get; set; }
        public bool SeenStatus { get; set; }

        public SetFeedEntriesSeenStatus()
        {
        }

        public SetFeedEntriesSeenStatus(Feed selectedFeed, bool seenStatus)
        {
            this.SelectedFeed = selectedFeed;
            this.SeenStatus = seenStatus;
        }

        public SetFeedEntriesSeenStatus(Feed.FeedEntry entry, bool seenStatus)
        {
            this.Entry = entry;
            this.SeenStatus = seenStatus;
        }

        public void execute()
        {
            // Entry takes precedence; SelectedFeed is used only when no entry was given.
            if (Entry != null)
                Entry.Watched = SeenStatus;
            else
                SelectedFeed.setAllEntriesStati(SeenStatus);

            // Finished is raised from Task.Run, so handlers run on a thread-pool thread, possibly
            // after execute has returned, and their exceptions do not reach the caller.
            if (Finished != null)
                Task.Run(() => {Finished(this, null);});
        }
    }
}
