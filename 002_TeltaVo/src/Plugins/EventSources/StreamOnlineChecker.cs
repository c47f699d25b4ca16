/*
 * Watches stream URLs in the background and raises this plugin's EventCallback when a watched
 * stream goes online, goes offline or changes its details. Static helpers build triggers and
 * ready-made tasks and query the task manager for tasks that use this plugin. RegisterTrigger adds
 * a trigger's URL to _onlineCache and starts one polling thread. Each round, the thread copies the
 * cache and refreshes stale entries on pool tasks. refreshStreamStatus compares the old and new
 * status and fires the matching triggers. The trigger list and cache are shared under locker, and
 * setting _waitBetweenCheck ends the polling loop.
 */
using TeltaVo.Model;
using TeltaVo.Controller;
using TeltaVo.Model.Tasks;
using TeltaVo.Controller.Commands.GUI;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

namespace TeltaVo.Plugins.EventSources
{
    public class StreamOnlineChecker : EventSourcePlugin
    {
        public static string PLUGINNAME = "StreamOnlineChecker";
        public const string TRIGGERPARAM_STREAMURL = "url";
        public const string TRIGGERPARAM_TRIGGERONSTATUSCHANGE = "triggerOnStatusChange";
        public const string TRIGGERPARAM_TRIGGERONGOINOFFLINE = "triggerOnGoinOffline";

        public enum InformOnChange { Never, GoingOnline, StatusChange, GoingOffline};
        /// <summary>
        /// Takes the first InformUser task for the URL and returns its trigger kind, or Never if
        /// there is none.
        /// </summary>
        public static InformOnChange GetStatusForUrl(string url)
        {
            foreach (var item in GetInformationTasks(url))
            {
                return GetTriggerType(item.Trigger.TriggerParams);
            }
            return InformOnChange.Never;
        }

        /// <summary>
        /// Keeps only this plugin's tasks whose macro is InformUser and whose url parameter equals
        /// the URL exactly; the comparison is case-sensitive.
        /// </summary>
        public static List<TaskWrapper> GetInformationTasks(string url)
        {
            return MainController.getInstance().taskManager.GetAllTasks(PLUGINNAME)
                .Where(task => task.AttachedMacro != null && task.AttachedMacro.CommandName == "InformUser" && task.Trigger.TriggerParams != null && task.Trigger.TriggerParams[TRIGGERPARAM_STREAMURL] == url)
                .ToList();
        }

        /// <summary>
        /// Unlike GetInformationTasks, accepts any attached macro and compares URLs
        /// case-insensitively by lowering both sides.
        /// </summary>
        public static List<TaskWrapper> GetAllFeedsForUrl(string url)
        {
            return MainController.getInstance().taskManager.GetAllTasks(PLUGINNAME)
                .Where(task => task.AttachedMacro != null && task.Trigger.TriggerParams != null && task.Trigger.TriggerParams[TRIGGERPARAM_STREAMURL].ToLower() == url.ToLower())
                .ToList();
        }

        /// <summary>
        /// Returns false when the flag is missing or does not parse; Boolean.TryParse accepts
        /// "true" and "false" in any letter case.
        /// </summary>
        public static bool ReactsOnStatusChange(EventTrigger trigger)
        {
            string param = null;
            if (trigger.TriggerParams.TryGetValue(TRIGGERPARAM_TRIGGERONSTATUSCHANGE,out param)) {
                bool b;
                if (Boolean.TryParse(param, out b)) {
                    return b;
                }
            }
            return false;
        }

        public static bool ReactsOnGoingOffline(EventTrigger trigger)
        {
            string param = null;
            if (trigger.TriggerParams.TryGetValue(TRIGGERPARAM_TRIGGERONGOINOFFLINE, out param))
            {
                bool b;
                if (Boolean.TryParse(param, out b))
                {
                    return b;
                }
            }
            return false;
        }


        /// <summary>
        /// Always sets the url, and sets both flags for the three named kinds; for example
        /// StatusChange gives url, triggerOnStatusChange=true, triggerOnGoinOffline=false. Never
        /// leaves only the url, which GetTriggerType reads back as GoingOnline.
        /// </summary>
        public static EventTrigger GetEventTrigger(string url, InformOnChange informKind = InformOnChange.GoingOnline)
        {
            EventTrigger et = new EventTrigger(PLUGINNAME, new Dictionary<string, string>{ { TRIGGERPARAM_STREAMURL, url } });
            switch (informKind) {
                case InformOnChange.GoingOnline:
                    et.TriggerParams[TRIGGERPARAM_TRIGGERONSTATUSCHANGE] = "false";
                    et.TriggerParams[TRIGGERPARAM_TRIGGERONGOINOFFLINE] = "false";
                    break;
                case InformOnChange.StatusChange:
                    et.TriggerParams[TRIGGERPARAM_TRIGGERONSTATUSCHANGE] = "true";
                    et.TriggerParams[TRIGGERPARAM_TRIGGERONGOINOFFLINE] = "false";
                    break;
                case InformOnChange.GoingOffline:
                    et.TriggerParams[TRIGGERPARAM_TRIGGERONSTATUSCHANGE] = "false";
                    et.TriggerParams[TRIGGERPARAM_TRIGGERONGOINOFFLINE] = "true";
                    break;
                default:
                    break;
            }
            return et;
        }
        /// <summary>
        /// Reads the cache of the plugin instance registered with the task manager. Returns null
        /// when no plugin is registered, when the URL is not cached, or when the URL has not been
        /// checked yet, because new cache entries start as null.
        /// </summary>
        public static StreamStatus GetLatestCachedInfo(string url)
        {
            EventSourcePlugin esp = MainController.getInstance().taskManager.GetEventSource(PLUGINNAME);
            if (esp == null) { return null; }
            StreamOnlineChecker plugin = (StreamOnlineChecker)esp; // a bit ugly hack but works :/
            StreamStatus ssInfo = null;
            plugin._onlineCache.TryGetValue(url, out ssInfo);
            return ssInfo;
        }

        /// <summary>
        /// Builds an InformUser task named from the URL and kind, for example "Stream X goes
        /// online", using a trigger of the same kind. For Never, the name stays "Stream X" and the
        /// message is empty.
        /// </summary>
        public static TaskWrapper GetDefaultTaskwrapper(string url, InformOnChange informationKind = InformOnChange.GoingOnline)
        {
            string taskName = "Stream " + url;
            string displayedInformation = "";
            switch (informationKind) {
                case InformOnChange.GoingOnline:
                    taskName += " goes online";
                    displayedInformation = "Stream is now online:";
                    break;
                case InformOnChange.StatusChange:
                    taskName += " changes status";
                    displayedInformation = "Stream changed status:";
                    break;
                case InformOnChange.GoingOffline:
                    taskName += " goes offline";
                    displayedInformation = "Stream is now offline:";
                    break;
            }
            Dictionary<string, string> firedParams = InformUser.GetParameterDict(displayedInformation, null, url, 15);
            Macro fireMacro = new Macro(InformUser.CommandName, firedParams);
            TaskWrapper taskWrapper = new TaskWrapper(taskName, GetEventTrigger(url, informationKind), fireMacro, true);
            return taskWrapper;
        }

        /// <summary>
        /// Uses the default GoingOnline trigger, so the ResolveAndPlay macro runs when the stream
        /// comes online.
        /// </summary>
        public static TaskWrapper GetPlayTaskwrapper(string url, string taskname, bool triggerOnStatusChange = false)
        {
            EventTrigger et = GetEventTrigger(url);
            Macro play = new Macro("ResolveAndPlay", new Dictionary<string, string> { { "URL", url } });
            TaskWrapper t = new TaskWrapper(taskname, et, play, true);
            return t;
        }

        /// <summary>
        /// Also uses a GoingOnline trigger, and passes both the URL and the destination to the
        /// ResolveAndDownload macro.
        /// </summary>
        public static TaskWrapper GetDownloadTaskwrapper(string url, string taskname, string destination, bool triggerOnStatusChange = false)
        {
            EventTrigger et = GetEventTrigger(url);
            Macro download = new Macro("ResolveAndDownload", new Dictionary<string, string> { { "URL", url }, { "DestinationPath", destination } });
            TaskWrapper t = new TaskWrapper(taskname, et, download, true);
            return t;
        }

        /// <summary>
        /// Returns true only when at least one InformUser task for the URL was found and handed to
        /// Removetasks.
        /// </summary>
        public static bool RemoveNotificationTask(string streamUrl)
        {
            if (string.IsNullOrWhiteSpace(streamUrl)) { return false; }
            List<TaskWrapper> tws = GetInformationTasks(streamUrl);
            if (tws.Count > 0)
            {
                MainController.getInstance().taskManager.Removetasks(tws);
                return true;
            }
            return false;
        }

        #region EventProducerHandling
        /// <summary>
        /// The thread wakes this often in milliseconds, but refreshes an entry only when it is
        /// older than SecondsBetweenChecks.
        /// </summary>
        private int _MsBetweenChecks = 5000;
        private Thread _checkerThread;
        private object locker = new object();
        /// <summary>
        /// Triggers this plugin serves; Add does not check for duplicates.
        /// </summary>
        private List<EventTrigger> _customTrigger = new List<EventTrigger>();
        /// <summary>
        /// Serves as both the sleep between rounds and the stop signal: once set, WaitOne returns
        /// true and the loop ends.
        /// </summary>
        private ManualResetEvent _waitBetweenCheck = new ManualResetEvent(false);
        /// <summary>
        /// Its keys are the URLs being polled. A null value means the URL has not been checked yet,
        /// so the next round refreshes it.
        /// </summary>
        private Dictionary<string, StreamStatus> _onlineCache = new Dictionary<string, StreamStatus>();

        /// <summary>
        /// begin using the corresponding object as a field to the online-checker in order to execute macros lateron
        /// </summary>
        /// <param name="trigger"></param>
        public void RegisterTrigger(EventTrigger trigger)
        {
            lock (locker)
            {
                // A trigger without a URL is still stored, but it adds no cache entry and starts
                // no thread.
                _customTrigger.Add(trigger);
                string url = null;
                if (trigger.TriggerParams != null) {
                    trigger.TriggerParams.TryGetValue(TRIGGERPARAM_STREAMURL, out url);
                }
                if (!string.IsNullOrWhiteSpace(url) && !_onlineCache.ContainsKey(url))
                {
                    _onlineCache.Add(url, null);
                }
                // The first trigger with a URL starts the poller; later registrations reuse the
                // running thread.
                if (_checkerThread == null && !string.IsNullOrWhiteSpace(url))
                {
                    startThread();
                }
            }
        }

        private void startThread()
        {
            lock (locker)
            {
                // The thread is a background thread, so it does not keep the process alive, and it
                // runs at lowest priority.
                _checkerThread = new Thread(checkOnlineStreamsThread);
                _checkerThread.IsBackground = true;
                _checkerThread.Priority = ThreadPriority.Lowest;
                // stopThread leaves the event set, so it must be reset here; otherwise the new
                // thread would exit at its first wait.
                _waitBetweenCheck.Reset();
                _checkerThread.Start();
            }
        }

        private void stopThread()
        {
            lock (locker)
            {
                // The signal ends the loop at its next wait, without joining the thread. Clearing
                // the field lets startThread create a new thread later.
                _waitBetweenCheck.Set();
                _checkerThread = null;
            }
        }

        /// <summary>
        /// Checks periodically if online streams are online. Otherwise triggers software
        /// </summary>
        private void checkOnlineStreamsThread()
        {
            // Refreshes still running, keyed by URL and guarded by lo, so a slow lookup for one
            // URL is never started twice.
            Dictionary<string, System.Threading.Tasks.Task> ongoingTasks = new Dictionary<string, System.Threading.Tasks.Task>();
            object lo = new object();
            while (true)
            {
                // Sleeps up to _MsBetweenChecks and exits only when the stop signal is set.
                if (_waitBetweenCheck.WaitOne(_MsBetweenChecks)) { break; }
                int dataMaxAgeInSeconds = SOC_Settings.SecondsBetweenChecks;
                DateTime now = DateTime.Now;

                // Works on a snapshot so that lookups run without holding locker, while triggers
                // may be added or removed meanwhile.
                Dictionary<string, StreamStatus> allToCheck = new Dictionary<string, StreamStatus>();
                lock (locker)
                {
                    foreach (var item in _onlineCache)
                    {
                        allToCheck.Add(item.Key, item.Value);
                    }
                }
                foreach (var entry in allToCheck)
                {
                    // Fresh entries are skipped. Example: with SecondsBetweenChecks 60 and
                    // CreationTime 12:00:00, at 12:00:45 the sum 12:01:00 is not yet past, so the
                    // entry is skipped; at 12:01:05 it is refreshed. Null entries are always
                    // refreshed.
                    if (entry.Value != null && entry.Value.CreationTime.AddSeconds(dataMaxAgeInSeconds) >= now) { continue; }

                    lock (lo)
                    {
                        // A refresh from an earlier round is still running for this URL.
                        if (ongoingTasks.ContainsKey(entry.Key)) { continue; }
                        // The task's finally block needs lo, which this thread holds until Add
                        // below runs, so the removal can never come before the add.
                        var t = System.Threading.Tasks.Task.Run(() =>
                        {
                            try
                            {
                                // Passes the snapshot value as the old status for comparison.
                                refreshStreamStatus(entry.Key, entry.Value);
                            }
                            catch (Exception) // should never happen because the stream URLs are already valid when using this
                            {
                            }
                            finally
                            {
                                // Frees the URL so a later round can refresh it again, even after
                                // a failed lookup.
                                lock (lo)
                                {
                                    ongoingTasks.Remove(entry.Key);
                                }
                            }
                        });
                        ongoingTasks.Add(entry.Key, t);
                    }
                }
            }
        }

        /// <summary>
        /// refreshes the status of a stream and checks for important events
        /// </summary>
        /// <param name="url"></param>
        /// <param name="oldSs"></param>
        private void refreshStreamStatus(string url, StreamStatus oldSs = null)
        {
            if (string.IsNullOrWhiteSpace(url)) { return; }
            // Returns before the cache is updated, so the entry stays stale and is tried again
            // next round.
            if (IgnoreEvents){return;}
            // The lookup runs outside locker so it does not block registration.
            StreamStatus ss = Controller.Tools.StreamInfoFactory.GetStreamInfo(url);

            lock (locker)
            {
                // The URL was removed during the lookup, so the result is dropped and no trigger
                // fires.
                if (!_onlineCache.ContainsKey(url)) { return; }
                _onlineCache[url] = ss;

                // Triggers are matched by their exact url key-value pair.
                List<EventTrigger> triggerOfUrl = _customTrigger.Where(et => et.TriggerParams.Contains(new KeyValuePair<string, string>(TRIGGERPARAM_STREAMURL, url))).ToList();
                List<EventTrigger> triggerToActOn = new List<EventTrigger>();
                // check what actions have to be taken
                bool oldOnlineChecked = oldSs != null && !oldSs.IsOffline;
                bool newOnlineChecked = ss != null && !ss.IsOffline;
                // XOR is true exactly when the online state flipped.
                bool stauseChanged = oldOnlineChecked ^ newOnlineChecked;
                // new unchecked states are a status change, too
                if (newOnlineChecked & oldOnlineChecked)
                {
                    stauseChanged =  (oldSs.Title != ss.Title || oldSs.ChannelName != ss.ChannelName || oldSs.Description != ss.Description);
                }
                foreach (var trigger in triggerOfUrl)
                {
                    // Each trigger fires at most once per refresh, based on its kind; Never
                    // triggers are ignored.
                    switch (GetTriggerType(trigger.TriggerParams))
                    {
                        case InformOnChange.GoingOffline:
                            if (oldOnlineChecked && !newOnlineChecked)
                            {
                                triggerToActOn.Add(trigger);
                            }
                            break;
                        case InformOnChange.GoingOnline:
                            if (!oldOnlineChecked & newOnlineChecked)
                            {
                                triggerToActOn.Add(trigger);
                            }
                            break;
                        case InformOnChange.StatusChange:
                            if (stauseChanged)
                            {
                                triggerToActOn.Add(trigger);
                            }
                            break;
                        case InformOnChange.Never:
                        default:
                            break;
                    }
                }

                foreach (var trigger in triggerToActOn)
                {
                    // Callbacks run on the thread pool, so handler code runs outside locker.
                    System.Threading.Tasks.Task.Run(() => EventCallback(this, trigger));
                }
            }
        }

        /// <summary>
        /// A null trigger clears the whole cache but keeps the trigger list. A given trigger is
        /// removed from the list, and its URL is dropped only when no other trigger still uses it.
        /// </summary>
        public void RemoveTrigger(EventTrigger trigger = null)
        {
            lock (locker)
            {
                if (trigger == null) { _onlineCache.Clear(); }
                else
                {
                    _customTrigger.Remove(trigger);
                    string url = trigger.TriggerParams[TRIGGERPARAM_STREAMURL];
                    if (!string.IsNullOrWhiteSpace(url) && !_customTrigger.Any(et => et.TriggerParams != null && et.TriggerParams.Contains(new KeyValuePair<string, string>(TRIGGERPARAM_STREAMURL, url))))
                    {
                        // Drops the cached URL only when no other trigger still uses it.
                        _onlineCache.Remove(url);
                    }
                }
                // Once no triggers remain, the poller is signalled to stop.
                if (_customTrigger.Count <= 0)
                {
                    _waitBetweenCheck.Set();
                    _checkerThread = null;
                }
            }
        }

        /// <summary>
        /// StatusChange wins over GoingOffline when both flags are true, and absent flags give
        /// GoingOnline, so this never returns Never. Convert.ToBoolean parses "true" and "false"
        /// without regard to case, throws FormatException on other text, and gives false for null.
        /// </summary>
        public static InformOnChange GetTriggerType(Dictionary<string,string> triggerParams)
        {
            bool checkForStatusChange = false;
            bool informAboutGoingOffline = false;
            string toConvert = "";
            if (triggerParams.TryGetValue(TRIGGERPARAM_TRIGGERONSTATUSCHANGE, out toConvert))
            {
                checkForStatusChange = Convert.ToBoolean(toConvert);
            }
            if (triggerParams.TryGetValue(TRIGGERPARAM_TRIGGERONGOINOFFLINE, out toConvert))
            {
                informAboutGoingOffline = Convert.ToBoolean(toConvert);
            }
            if (checkForStatusChange)
            {
                return InformOnChange.StatusChange;
            }
            else if (informAboutGoingOffline)
            {
                return InformOnChange.GoingOffline;
            }
            else
            {
                return InformOnChange.GoingOnline;
            }
        }

        /// <summary>
        /// Its URL is empty, so registering it starts no polling.
        /// </summary>
        public EventTrigger GetDefautlTrigger()
        {
            return new EventTrigger(Name, new Dictionary<string, string> { { TRIGGERPARAM_STREAMURL, "" } });
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public List<EventTrigger> GetTriggers()
        {
            return _customTrigger;
        }

        #endregion

        /// <summary>
        /// Starts with plugin-specific settings, which SOC_Settings relies on.
        /// </summary>
        public StreamOnlineChecker()
        {
            Settings = new StreamOnlineChecker_Settings();
        }

        /// <summary>
        /// SOC_Settings uses an as cast, so settings of another type make it return null.
        /// </summary>
        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        public string Name { get { return PLUGINNAME; } }
        public bool IsEnabled {
            get {
                return Settings.IsActivated;
            }
            set {
                // Starts the thread only on a switch from off to on, only when URLs are cached and
                // only when none is running yet.
                if (!Settings.IsActivated & value) {
                    if (_onlineCache.Count > 0 && _checkerThread == null) {
                        startThread();
                    }
                }
                // Switching off signals the thread. IsActivated is written last so both checks
                // compare against the previous value.
                if (Settings.IsActivated && !value) {
                    stopThread();
                }
                Settings.IsActivated = value;
            }
        }

        /// <summary>
        /// While true, refreshes return early without a lookup.
        /// </summary>
        public bool IgnoreEvents { get; set; }
        public PluginSettings Settings { get; private set; }
        public StreamOnlineChecker_Settings SOC_Settings {
            get {
                return (Settings as StreamOnlineChecker_Settings);
            }
            set {
                Settings = value;
            }
        }

        /// <summary>
        /// Invoked with this plugin and the trigger that matched.
        /// </summary>
        public TaskWrapper.TriggeringHandler EventCallback { get; set; }

        public string ES_Description { get { return "This checks periodically in the background if streams go online or change their states (like changing the streams title or the played game)."; } }
        public View.Components.Settings.I_Eventsource_ParamEditor getTriggerEditView()
        {
            return new StreamOnlineChecker_ParamEditView();
        }

        /// <summary>
        /// Signals the poller to stop; refresh tasks already running are not awaited.
        /// </summary>
        public void Dispose()
        {
            stopThread();
        }
    }
}
