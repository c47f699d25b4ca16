/*
 * Fires triggers at fixed UTC times. Each registered trigger is wrapped in a CustomTrigger that
 * parses its datetime parameter once. A background thread wakes every interval, copies the wrapper
 * list under the lock, and calls EventCallback for each trigger whose time falls near the current
 * time. It also removes tasks whose time is more than a minute past. Tasks from this plugin are
 * also removed right after the task manager runs them. A ManualResetEvent stops the thread, and
 * registering a trigger or enabling the plugin starts a new one.
 */
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.GUI;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Model;
using TeltaVo.Model.Tasks;
using TeltaVo.Plugins;
using TeltaVo.View.Components.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;

namespace TeltaVo.Plugins.EventSources
{
    public class DateTimeChecker : EventSourcePlugin, Plugin, IDisposable
    {
        public static string PLUGINNAME = "DateTime Checker";
        public class CustomTrigger
        {
            public EventTrigger OriginalTrigger { get; set; }
            /// <summary>
            /// the actual trigger time in UTC
            /// </summary>
            public DateTime actualDT { get; set; }
            /// <summary>
            /// A trigger without a datetime parameter is treated as due now. A string that does not
            /// match DATETIME_FORMAT makes ParseExact throw a FormatException.
            /// </summary>
            public CustomTrigger(EventTrigger trigger)
            {
                OriginalTrigger = trigger;
                String timeString = "";
                if (!trigger.TriggerParams.TryGetValue(TRIGGERPARAM_DATETIME, out timeString))
                {
                    // Fallback is now
                    actualDT = DateTime.UtcNow;
                    return;
                }
                actualDT = DateTime.ParseExact(timeString, DATETIME_FORMAT, CultureInfo.InvariantCulture,
                     DateTimeStyles.AdjustToUniversal);
            }

            /// <summary>
            /// Check if the trigger should do it´s job now
            /// </summary>
            /// <param name="timeSpanMS">the time span that would trigger the fire</param>
            public bool IsCurrent(int timeSpanMS = 1000, DateTime? now = null)
            {
                if (!now.HasValue)
                {
                    now = DateTime.UtcNow;
                }
                if(now.Value + TimeSpan.FromMilliseconds(timeSpanMS) > actualDT)
                {
                    if((now.Value - actualDT).TotalMilliseconds < timeSpanMS)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// The task name is the local short time followed by the title, or by the URL when there is
        /// no title. Without a macro, the task shows an InformUser reminder that names the stream.
        /// </summary>
        public static TaskWrapper GetDefaultTaskwrapper(DateTime dtUTC, String streamURL, String eventTitle = null, Macro macro = null)
        {
            String eventname = dtUTC.ToLocalTime().ToShortTimeString() + " " + (eventTitle != null ? eventTitle : streamURL);
            if (macro == null)
            {
                Dictionary<String, String> parameters = InformUser.GetParameterDict("Reminder for " + (eventTitle != null ? eventTitle : streamURL), "The scheduled event will start on this stream:", streamURL, 30);
                macro = new Macro(InformUser.CommandName, parameters);
            }
            return new TaskWrapper(eventname, GetEventTrigger(dtUTC), macro, true);
        }

        public static EventTrigger GetEventTrigger(DateTime triggerDT)
        {
            // Writes the time with the same format and culture that CustomTrigger uses to parse
            // it.
            return new EventTrigger(DateTimeChecker.PLUGINNAME, new Dictionary<string, string>{ { TRIGGERPARAM_DATETIME, triggerDT.ToString(DATETIME_FORMAT, CultureInfo.InvariantCulture) } } );
        }
        public const String TRIGGERPARAM_DATETIME = "datetime";
        public const String TRIGGERPARAM_REPEAT = "repeat";
        public const String TRIGGERPARAM_HOURLY = "hourly";
        public const String TRIGGERPARAM_DAILY = "daily";
        public const String TRIGGERPARAM_WEEKLY = "weekly";

        /// <summary>
        /// Serves both as the sleep between checks and as the window passed to IsCurrent.
        /// </summary>
        private int _MsBetweenChecks = 10000;
        public const String DATETIME_FORMAT = "!yyyy-MM-ddTHH:mm:ssZ";
        private Thread _checkerThread;
        private Object _locker = new Object();
        /// <summary>
        /// Setting this event stops the current checker thread. startThread resets it before a new
        /// thread starts waiting.
        /// </summary>
        private System.Threading.ManualResetEvent _waitBetweenCheck = new System.Threading.ManualResetEvent(false);
        private List<CustomTrigger> _customTrigger = new List<CustomTrigger>();

        #region properties
        public String Name { get { return PLUGINNAME; } }
        public Boolean IsEnabled
        {
            get
            {
                return Settings.IsActivated;
            }
            set
            {
                // The thread is started or stopped only when the activation flag actually changes.
                if (!Settings.IsActivated && value)
                {
                    // The thread starts only if triggers exist and RegisterTrigger has not
                    // started it already; otherwise RegisterTrigger starts it on the first add.
                    if (_customTrigger.Count > 0 && _checkerThread == null)
                    {
                        startThread();
                    }
                }
                if (Settings.IsActivated && !value)
                {
                    stopThread();
                }
                Settings.IsActivated = value;
            }
        }
        public PluginSettings Settings { get; private set; }
        public DateTimeChecker_Settings DTC_Settings
        {
            get
            {
                return Settings as DateTimeChecker_Settings;
            }
            set
            {
                this.Settings = value;
            }
        }

        public TaskWrapper.TriggeringHandler EventCallback
        {
            get;
            set;
        }
        #endregion

        public DateTimeChecker()
        {
            Settings = new DateTimeChecker_Settings();
        }

        public void initialize(PluginSettings settings)
        {
            Settings = settings;
            // The handler is attached inside the ProgramInitialized callback, so it is attached
            // only after that event has been raised.
            MainController.ProgramInitialized += () =>
            {
                MainController.getInstance().taskManager.TaskExecuted += TaskManager_TaskExecuted;
            };
        }

        /// <summary>
        /// Executed tasks that belong to this plugin are removed, which makes each scheduled task
        /// run once.
        /// </summary>
        private void TaskManager_TaskExecuted(object sender, TaskWrapper tw)
        {
            if (tw.Trigger.EventSourceName != DateTimeChecker.PLUGINNAME) return;
            RemoveTask.DoIt(tw);
        }

        public void RegisterTrigger(EventTrigger trigger)
        {
            lock (_locker)
            {
                CustomTrigger c = new CustomTrigger(trigger);
                _customTrigger.Add(c);
                // A thread is started only when none is recorded, so later registrations reuse the
                // running thread.
                if (_checkerThread == null)
                {
                    startThread();
                }
            }
        }

        private void startThread()
        {
            lock (_locker)
            {
                _checkerThread = new Thread(checkOnlineStreamsThread);
                _checkerThread.IsBackground = true;
                _checkerThread.Priority = ThreadPriority.Lowest;
                _waitBetweenCheck.Reset();
                _checkerThread.Start();
            }
        }
        /// <summary>
        /// Only sets the event and forgets the thread reference. The old thread leaves its loop at
        /// its next wait, which returns at once while the event is set.
        /// </summary>
        private void stopThread()
        {
            lock (_locker)
            {
                _waitBetweenCheck.Set();
                _checkerThread = null;
            }
        }

        private void checkOnlineStreamsThread()
        {
            while (true)
            {
                // WaitOne returns true when the event is set, which ends the thread, and false
                // after the timeout, which runs one check.
                if (_waitBetweenCheck.WaitOne(_MsBetweenChecks))
                {
                    break;
                }
                List<CustomTrigger> tempTrigger = null;
                lock (_locker)
                {
                    // The copy lets callbacks and removals run without holding the lock, while the
                    // list may change during the loop.
                    tempTrigger = new List<CustomTrigger>(_customTrigger);
                }
                DateTime now = DateTime.UtcNow;
                foreach (CustomTrigger c in tempTrigger)
                {
                    if (c.IsCurrent(_MsBetweenChecks, now))
                    {
                        EventCallback(this, c.OriginalTrigger);
                    }
                    // A trigger whose time passed more than one minute ago has its task removed,
                    // whether or not it fired.
                    if(c.actualDT < now - TimeSpan.FromMinutes(1)) // give one minute as reaction time
                    {
                        // Remove out of date trigger
                        RemoveTask.DoIt(c.OriginalTrigger);
                    }
                }
            }
        }

        public void RemoveTrigger(EventTrigger trigger = null)
        {
            lock (_locker)
            {
                if (trigger == null)
                {
                    _customTrigger.Clear();
                }
                else
                {
                    // Removes every wrapper whose original trigger equals the given one, not just
                    // the first.
                    _customTrigger.RemoveAll(t => t.OriginalTrigger == trigger);
                }

                // When no triggers remain, the thread is signalled to stop and the reference is
                // cleared, so the next registration starts a new thread.
                if (_customTrigger.Count <= 0)
                {
                    _waitBetweenCheck.Set();
                    _checkerThread = null;
                }
            }
        }

        public List<EventTrigger> GetTriggers()
        {
            lock (_locker)
            {
                // Returns a new list of the original triggers, taken under the lock.
                return _customTrigger.Select((t, i) => t.OriginalTrigger).ToList();
            }
        }
        public List<CustomTrigger> GetCustomTriggers()
        {
            lock (_locker)
            {
                return new List<CustomTrigger>(_customTrigger);
            }
        }

        public void Dispose()
        {
            stopThread();
        }

        public string ES_Description
        {
            get { return "This let's you schedule tasks that should be executed at certain times in the future<br>Tasks with already past times are removed automatically."; }
        }



        public EventTrigger GetDefautlTrigger()
        {
            // The default trigger is set one hour from now, in UTC.
            DateTime now = DateTime.UtcNow + TimeSpan.FromHours(1);
            String dt = now.ToString(DATETIME_FORMAT, CultureInfo.InvariantCulture);
            return new EventTrigger(this.Name, new Dictionary<string, string> { { TRIGGERPARAM_DATETIME, dt } });
        }


        public I_Eventsource_ParamEditor getTriggerEditView()
        {
            return new DateTimeChecker_ParamEditView();
        }
    }
}
