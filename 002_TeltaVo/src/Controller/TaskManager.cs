/*
 * Keeps the set of tasks, each of which ties an event trigger from an event source plugin to a
 * macro, and runs a task's command when its trigger fires. Event sources are loaded when the
 * manager is constructed. initialize, called once on program initialization, points each source's
 * callback at handleEvent, loads and registers the saved tasks, and arranges for them to be saved
 * on exit. The task list and the trigger-to-task map change together under one lock. The added,
 * removed and executed notifications are raised on thread-pool threads.
 */
using LansaRio;
using TeltaVo.Controller.Commands;
using TeltaVo.Model;
using TeltaVo.Model.Settings;
using TeltaVo.Model.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TeltaVo.Controller
{
    public class TaskManager
    {
        private object locker = new object();

        public event EventHandler<TaskWrapper> TaskExecuted;
        public event EventHandler<TaskWrapper> TaskRemoved;
        public event EventHandler<TaskWrapper> TaskAdded;

        private List<TaskWrapper> _taskwrapper = new List<TaskWrapper>();
        private List<EventSourcePlugin> _eventSources = new List<EventSourcePlugin>();
        public List<EventSourcePlugin> EventSources
        {
            get
            {
                // Returns a copy, so callers cannot change the manager's own list.
                return new List<EventSourcePlugin>(_eventSources);
            }
        }

        /// <summary>
        /// Lets handleEvent and GetTask find a task from the trigger an event source reports.
        /// AddTask and both Removetask overloads keep it in step with _taskwrapper.
        /// </summary>
        private Dictionary<EventTrigger, TaskWrapper> _trigger2Taskwrapper = new Dictionary<EventTrigger, TaskWrapper>();
        
        

        public TaskManager()
        {
            _eventSources = PluginFactory.getInstance().getPluginsOfType<EventSourcePlugin>();    
            MainController.ProgramInitialized += initialize;
        }

        public void initialize()
        {
            MainController.ProgramInitialized -= initialize;
            MainController.Exiting += MainController_Exiting;

            //1: EventCallback
            foreach (EventSourcePlugin esp in _eventSources)
            {
                esp.EventCallback = handleEvent;
            }

            //Read TaskManager Settings
            TaskManagerSettings tms = TaskManagerSettings.loadSettings();
            // Set when a saved task throws while it is being registered; saving afterwards writes
            // the current task list. A task skipped for an unknown event source or by the license
            // check throws nothing and does not set this flag.
            bool tasksHadError = false;

            //Initially load the Tasks from the settings
            foreach (TaskWrapper task in tms.Tasks)
            {

                //Register Task
                try
                {
                    AddTask(task, false);
                }
                catch (Exception e)
                {
                    Message m = new Message("Error while loading task", "The task <b>" + task.Name + "</b> for " + task.Trigger.EventSourceName +" could not be loaded and was dismissed" +
                        "<br>Error was:<br>" + e.Message, Message.MessageType.Error, showTime: 30);
                    tasksHadError = true;
                    MainController.getInstance().informUser(m);
                }
                
            }

            if (tms.SaveIntially || tasksHadError)
            {
                saveSettings();
            }
            
        }

        void MainController_Exiting()
        {
            saveSettings();
        }



        /// <summary>
        /// The lock covers only the scheduling; the lookup and the execution happen on a pool
        /// thread outside it. A trigger with no registered task throws inside that task, and a
        /// disabled task is skipped. Otherwise the macro's initialized command is queued and
        /// TaskExecuted fires.
        /// </summary>
        private void handleEvent(EventSourcePlugin sender, EventTrigger trigger)
        {
            lock(locker)
            {
                Task.Run(() =>
                {
                    TaskWrapper tw = null;

                    if (!_trigger2Taskwrapper.TryGetValue(trigger, out tw))
                    {
                        throw new Exception("Trigger from unkown source!");
                    }

                    if (!tw.IsEnabled) { return; } //Check if Task was deactivated in the meantime
                    MainController.writeDebug(this, "Executing task '"+ tw.Name + "' triggered via Eventsource '"+trigger.EventSourceName+"'");
                    JSON_Parsable cmd = tw.AttachedMacro.getInitializedCommand();
                    MainController.getInstance().commandQueue.enqueueCommand(cmd);

                    if(TaskExecuted != null)
                    {
                        TaskExecuted.Invoke(this, tw);
                    }
                });
            }
            
        }

        public EventSourcePlugin GetEventSource(string name)
        {
            foreach (EventSourcePlugin esp in _eventSources)
            {
                if (esp.Name == name)
                {
                    return esp;
                }
            }
            return null;
        }

        public void saveSettings()
        {

            TaskManagerSettings tms = new TaskManagerSettings
            {
                Tasks = _taskwrapper
            };

            tms.save();
            MainController.writeDebug(this, "Saved tasks settings");
        }

        /// <summary>
        /// When the event source name is unknown, nothing is added and the case is only logged.
        /// Without a full license, a source that already reports triggers refuses another one and
        /// the user gets a message. Dictionary.Add throws ArgumentException if the trigger is
        /// already mapped, and initialize reports that as a load error.
        /// </summary>
        public void AddTask(TaskWrapper task, bool dontInform = false)
        {
            lock (locker)
            {
                EventSourcePlugin esp = GetEventSource(task.Trigger.EventSourceName);

                if (esp == null)
                {
                    MainController.writeDebug(this, "Failed to add task for unknown EventSource '" + task.Trigger.EventSourceName + "'");
                    return;
                }

                if(!MainController.licenseManagment.HasFullLicense)
                {
                    var a = esp.GetTriggers();
                    if(a != null && a.Count > 0)
                    {
                        MainController.getInstance().informUser(new Message("Missing full license", "You need a full license to add more than one task for an EventSource.<br>Click here to get a full license.", Message.MessageType.Info,new Controller.Commands.IO.OpenLink("https://vendor.example/license/"), showTime: 15));
                        return;
                    }
                }

                if (!dontInform)
                {
                    MainController.writeDebug(this, "Added Task " + task.Name);
                }

                esp.RegisterTrigger(task.Trigger);
                _taskwrapper.Add(task);
                _trigger2Taskwrapper.Add(task.Trigger, task);

            }

            // Raised on a pool thread after the lock is released. The null check is repeated there
            // because handlers may unsubscribe before it runs.
            if (TaskAdded != null && !dontInform)
            {
                Task.Run(() =>
                {
                    if (TaskAdded == null) { return; }
                    TaskAdded.Invoke(this, task);
                });
            }

            
        }

        //Throws an Execption if task was not regitered
        public TaskWrapper GetTask(EventTrigger trigger)
        {
             // An unregistered trigger makes the indexer throw KeyNotFoundException; this lookup
             // takes no lock.
             return _trigger2Taskwrapper[trigger];
        }

        /// <summary>
        /// Returns a copy of the list, filtered by event source name when one is given, so callers
        /// can iterate over it while tasks are added or removed.
        /// </summary>
        public List<TaskWrapper> GetAllTasks(string eventSourceName = null)
        {
            lock (locker)
            {
                if (eventSourceName == null)
                {
                    return new List<TaskWrapper>(_taskwrapper);
                }
                else
                {
                    List<TaskWrapper> wrapper = new List<TaskWrapper>();

                    foreach (TaskWrapper tw in _taskwrapper)
                    {
                        if (tw.Trigger.EventSourceName == eventSourceName)
                        {
                            wrapper.Add(tw);
                        }
                    }
                    return wrapper;
                }
            }
            
        }

        /// <summary>
        /// Groups the tasks by event source name. Sources with no tasks get no key, and each group
        /// keeps the order in which its tasks were added.
        /// </summary>
        public Dictionary<string, List<TaskWrapper>> GetAllTasksOrdererd()
        {
            lock (locker)
            {
                Dictionary<string, List<TaskWrapper>> taskWrappers = new Dictionary<string, List<TaskWrapper>>();
                    
                foreach (TaskWrapper tw in _taskwrapper)
                {
                    
                    string key = tw.Trigger.EventSourceName;
                    List<TaskWrapper> wrapper = null;

                    if (!taskWrappers.TryGetValue(key, out wrapper))
                    {
                        wrapper = new List<TaskWrapper>();
                        taskWrappers.Add(key, wrapper);
                    }
                    wrapper.Add(tw);
                }

                return taskWrappers;
            }
            
        }

        

        public void Removetask(TaskWrapper task, bool dontInform = false)
        {
            lock(locker)
            {
                // Expects the task's event source to be loaded, because GetEventSource returns
                // null otherwise.
                GetEventSource(task.Trigger.EventSourceName).RemoveTrigger(task.Trigger);

                if (!dontInform)
                {
                    MainController.writeDebug(this, "Removed Task " + task.Name);
                }

                _taskwrapper.Remove(task);
                _trigger2Taskwrapper.Remove(task.Trigger);
            }

            if (TaskRemoved != null && !dontInform)
            {
                Task.Run(() =>
                {
                    if (TaskRemoved == null) { return; }
                    TaskRemoved.Invoke(this, task);
                });
                
            }

            
        }

        /// <summary>
        /// Unlike the overload that takes a task, this one removes the trigger from its source even
        /// when no task is mapped to it. TaskRemoved and the log line happen only when a task was
        /// mapped.
        /// </summary>
        public void Removetask(EventTrigger trigger, bool dontInform = false)
        {
            lock (locker)
            {
                GetEventSource(trigger.EventSourceName).RemoveTrigger(trigger);

                TaskWrapper tw = null;
                if(_trigger2Taskwrapper.TryGetValue(trigger, out tw))
                {
                    _taskwrapper.Remove(tw);
                }
                _trigger2Taskwrapper.Remove(trigger);

                if(tw != null && !dontInform)
                {
                    MainController.writeDebug(this, "Removed Task " + tw.Name);
                }

                if(TaskRemoved != null && !dontInform && tw != null)
                {
                    Task.Run(() =>
                    {
                        if (TaskRemoved == null) { return; }
                        TaskRemoved.Invoke(this, tw);
                    });
                }
            }

            
        }

        public void Removetasks(List<TaskWrapper> tasks)
        {
            // Monitor locks are reentrant, so each nested Removetask takes the same lock again,
            // and the whole batch runs without other locked calls interleaving.
            lock (locker)
            {
                foreach (TaskWrapper task in tasks)
                {
                    Removetask(task);
                }
            }
        }

        public void Removetasks(EventSourcePlugin eventSource)
        {
            lock (locker)
            {
                // GetAllTasks returns a copy, so removing tasks while looping over it does not
                // disturb the enumeration.
                foreach (TaskWrapper task in GetAllTasks(eventSource.Name))
                {
                    Removetask(task);
                }
            }
        }

        
    }
}
