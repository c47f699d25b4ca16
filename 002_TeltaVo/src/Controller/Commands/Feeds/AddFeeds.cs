/*
 * Command that adds several feeds in list order by running a separate AddFeed command for each,
 * executed immediately rather than enqueued.
 */
using TeltaVo.Model;
using System;
using System.Collections.Generic;

namespace TeltaVo.Controller.Commands.Feeds
{
    public class AddFeeds : ICommand
    {
        public string Name
        {
            get { return "AddFeeds"; }
        }

        private List<Feed> NewFeeds { get; set; }
        private String URL { get; set; }

        public AddFeeds()
        {
        }
        public AddFeeds(List<Feed> newFeeds)
        {
            this.NewFeeds = newFeeds;
        }
        

        public void execute()
        {
            foreach (var feed in NewFeeds)
                new AddFeed(feed).execute();
        }
    }
}
