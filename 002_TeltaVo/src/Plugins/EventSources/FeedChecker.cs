using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Model.Tasks;
using TeltaVo.View.Components.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Plugins.EventSources
{
    /// <summary>
    /// Fires the tasks attached to a feed when the feed manager finds new links in that feed.
    /// </summary>
    public class FeedChecker : EventSourcePlugin, Plugin, IDisposable
    {
        public const string PLUGINNAME = "FeedChecker";
        public const String TRIGGERPARAM_FEEDURL = "feedUrl";

        private List<EventTrigger> _trigger = new List<EventTrigger>();

        public String Name { get { return PLUGINNAME; } }
        public Boolean IsEnabled { get { return Settings.IsActivated; } set { Settings.IsActivated = value; } }
        public PluginSettings Settings { get; private set; }
        public TaskWrapper.TriggeringHandler EventCallback { get; set; }
        public string ES_Description { get { return "Executes tasks when new entries are found in a feed."; } }

        public FeedChecker()
        {
            Settings = new EmptyPluginSettings(typeof(FeedChecker));
        }

        public void initialize(PluginSettings settings)
        {
            Settings = settings;
            MainController.ProgramInitialized += () =>
            {
                MainController.getInstance().feedManager.NewLinksArrived += FeedManager_NewLinksArrived;
            };
        }

        private static string getFeedUrl(EventTrigger trigger)
        {
            string url = null;
            trigger.TriggerParams.TryGetValue(TRIGGERPARAM_FEEDURL, out url);
            return url;
        }

        private void FeedManager_NewLinksArrived(Dictionary<Feed, List<Feed.FeedEntry>> feedsAndLinks)
        {
            if (!IsEnabled || EventCallback == null) return;
            foreach (EventTrigger trigger in GetTriggers())
            {
                if (feedsAndLinks.Keys.Any(f => f.Uri != null && f.Uri == getFeedUrl(trigger)))
                    EventCallback(this, trigger);
            }
        }

        public static List<TaskWrapper> GetAllTasksForFeed(string feedUrl)
        {
            return MainController.getInstance().taskManager.GetAllTasks(PLUGINNAME).Where(t => getFeedUrl(t.Trigger) == feedUrl).ToList();
        }

        /// <summary>
        /// Removes the tasks whose feed is not in the given list of feed urls.
        /// </summary>
        public static void RemoveUnnecessaryTasks(List<string> feedUrls)
        {
            var obsolete = MainController.getInstance().taskManager.GetAllTasks(PLUGINNAME).Where(t => !feedUrls.Contains(getFeedUrl(t.Trigger))).ToList();
            if (obsolete.Count > 0)
                MainController.getInstance().taskManager.Removetasks(obsolete);
        }

        /// <summary>
        /// A task that runs DownloadFeedEntries for the feed whenever it has new entries.
        /// </summary>
        public static TaskWrapper GetDownloadTaskwrapper(Feed feed, string path, bool autoMerge, bool removeDownloadedEntries, int parallelDownloadCount, bool onlyNew, string conversionProfile)
        {
            var parameters = new Dictionary<string, string>
            {
                { "feedUrl", feed.Uri },
                { "path", path },
                { "autoMerge", autoMerge ? "true" : "false" },
                { "removeDownloadedEntries", removeDownloadedEntries ? "true" : "false" },
                { "parallelDownloadCount", parallelDownloadCount.ToString() },
                { "onlyNew", onlyNew ? "true" : "false" }
            };
            if (conversionProfile != null)
                parameters.Add("conversionProfile", conversionProfile);
            string name = (conversionProfile == null ? "Download" : "Convert (" + conversionProfile + ")") + " new entries of " + feed.Name;
            var trigger = new EventTrigger(PLUGINNAME, new Dictionary<string, string> { { TRIGGERPARAM_FEEDURL, feed.Uri } });
            return new TaskWrapper(name, trigger, new Macro("DownloadFeedEntries", parameters), true);
        }

        public void RegisterTrigger(EventTrigger trigger)
        {
            lock (_trigger) _trigger.Add(trigger);
        }

        public void RemoveTrigger(EventTrigger trigger = null)
        {
            lock (_trigger)
            {
                if (trigger == null) _trigger.Clear();
                else _trigger.Remove(trigger);
            }
        }

        public List<EventTrigger> GetTriggers()
        {
            lock (_trigger) return new List<EventTrigger>(_trigger);
        }

        public EventTrigger GetDefautlTrigger()
        {
            return new EventTrigger(PLUGINNAME, new Dictionary<string, string> { { TRIGGERPARAM_FEEDURL, "" } });
        }

        public I_Eventsource_ParamEditor getTriggerEditView()
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
