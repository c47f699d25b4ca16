/*
 * Adds a feed to the feed manager held by the MainController singleton, either by resolving a URL
 * into a Feed or by taking a Feed object passed in directly. The URL path runs on a worker thread
 * but blocks until it finishes, so its failures reach the caller.
 */
using TeltaVo.Model;
using System;
using System.Threading.Tasks;

namespace TeltaVo.Controller.Commands.Feeds
{
    public class AddFeed : ICommand
    {
        public string Name
        {
            get { return "AddFeed"; }
        }

        private Feed NewFeed { get; set; }
        private String URL { get; set; }
        private String Feedname { get; set; }
        private bool Refresh { get; set; }

        public AddFeed()
        {
        }
        public AddFeed(String url, String feedname = "new Feed")
        {
            this.URL = url;
            this.Feedname = feedname;
        }
        public AddFeed(Feed newFeed)
        {
            this.NewFeed = newFeed;
        }
        

        public void execute()
        {
            // A URL given to the constructor selects the resolving path; otherwise a ready Feed
            // must have been passed.
            if (URL != null)
            {
                // GetAwaiter().GetResult() waits for the task and rethrows its exception
                // unwrapped, so "No valid feed found" reaches the caller as is.
                Task.Run(() =>
                {
                    NewFeed = FeedManager.createFeedFromUri(URL, Feedname);
                    if (NewFeed == null)
                        throw new Exception("No valid feed found at '" + URL + "'");

                    MainController.getInstance().feedManager.AddFeed(NewFeed);
                    if (Refresh)
                        NewFeed.checkFeed(true, false);
                }).GetAwaiter().GetResult();
            }
            else
            {
                // The parameterless constructor leaves both URL and NewFeed null, so execute ends
                // here with an exception.
                if (NewFeed == null)
                    throw new Exception("No feed given to add");

                MainController.getInstance().feedManager.AddFeed(NewFeed);
                if (Refresh)
                {
                    // This task is not awaited, so execute returns before the check finishes and
                    // does not see its exceptions.
                    Task.Run(() =>
                    {
                        NewFeed.checkFeed(true, false);
                    });
                }
            }
        }
    }
}
