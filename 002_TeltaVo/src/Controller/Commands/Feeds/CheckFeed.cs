/*
 * Command that asks the feed manager for the entries of a feed and reports the outcome both
 * through Result or OccuredException and through the Finished event. On success Finished receives
 * the result with a null exception. On failure it receives a null result with the exception, which
 * is then rethrown to the caller.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Model;
using System;
using System.Collections.Generic;

namespace TeltaVo.Controller.Commands.Feeds
{
    public class CheckFeed : ICommand,ProvidesResult<Dictionary<Feed,List<Feed.FeedEntry>>>
    {
        public string Name
        {
            get { return "CheckFeed"; }
        }

        public Feed FeedToCheck { get; set; }

        public Dictionary<Feed, List<Feed.FeedEntry>> Result { get; private set; }
        public System.Exception OccuredException { get; private set; }

        public CheckFeed()
        {
        }
        public CheckFeed(Feed feed)
        {
            this.FeedToCheck = feed;
        }

        public event EventHandler<Tuple<Dictionary<Feed,List<Feed.FeedEntry>>,Exception>> Finished;
        public void execute()
        {
            try
            {
                Result = MainController.getInstance().feedManager.getAllLinks(FeedToCheck);
                // A handler that throws here is caught by the catch below, so subscribers are then
                // called a second time with that exception.
                if (Finished != null)
                    Finished(this,new Tuple<Dictionary<Feed,List<Feed.FeedEntry>>,Exception>( Result,null));
            }
            catch (Exception e)
            {
                OccuredException = e;
                if (Finished != null)
                    Finished(this, new Tuple<Dictionary<Feed, List<Feed.FeedEntry>>, Exception>(null, e));
                throw;
            }
        }

        
    }
}
