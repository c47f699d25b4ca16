/*
 * Commands that add, remove and save tasks through the controller's task manager. Each add or
 * remove calls the manager with false and saves afterwards only when SaveAfter is true, then
 * raises Finished synchronously with a null argument. The static DoIt helpers build a command with
 * SaveAfter false, attach an optional callback to Finished and enqueue it on the command queue
 * instead of running it. The callback therefore fires when the queue executes the command, and
 * saving through these helpers needs a separate SaveTasks.DoIt.
 */
using TeltaVo.Model.Tasks;
using System;
using System.Collections.Generic;


namespace TeltaVo.Controller.Commands.Tasks {
    public class AddTasks : ICommand, InformsWhenFinished {

        /// <summary>
        /// Queues the adds rather than running them, so the callback fires only once the queue has
        /// executed the command.
        /// </summary>
        public static void DoIt(List<TaskWrapper> tws, Action callback = null) {
            AddTasks command = new AddTasks(tws);
            if (callback != null) {
                // The callback ignores sender and argument and only signals completion.
                command.Finished += delegate (object s, object e) {
                    callback();
                };
            }

            MainController.getInstance().commandQueue.enqueueCommand(command);
        }

        public event EventHandler<object> Finished;

        public string Name {
            get {
                return "AddTasks";
            }
        }

        public List<TaskWrapper> NewTasks { get; private set; }

        public bool SaveAfter { get; private set; }

        public AddTasks(List<TaskWrapper> tasks, bool saveAfter = false) {
            this.NewTasks = tasks;
            this.SaveAfter = saveAfter;
        }

        public void execute() {
            TaskManager tm = MainController.getInstance().taskManager;
            
            // Each task is added individually with false, and saving, if any, happens once after
            // the loop.
            foreach (TaskWrapper tw in NewTasks) {
                tm.AddTask(tw, false);
            }

            // One save covers the whole batch instead of one per task.
            if (SaveAfter)
                tm.saveSettings();


            // Raised on whatever thread executes the command, after the optional save.
            if (Finished != null)
                Finished(this, null);
        }
    }


    //Saves the Tasks in settings-file
    public class SaveTasks : ICommand, InformsWhenFinished {

        /// <summary>
        /// Queues a save of the task settings and calls the callback when it has run.
        /// </summary>
        public static void DoIt(Action callback = null) {
            SaveTasks command = new SaveTasks();
            if (callback != null) {
                command.Finished += delegate (object s, object e) {
                    callback();
                };
            }

            MainController.getInstance().commandQueue.enqueueCommand(command);
        }

        public event EventHandler<object> Finished;

        public string Name {
            get {
                return "SaveTasks";
            }
        }

        public SaveTasks() {

        }


        public void execute() {
            // Saves through the task manager rather than through the main settings.
            MainController.getInstance().taskManager.saveSettings();

            if (Finished != null)
                Finished(this, null);
        }
    }


    public class RemoveTasks : ICommand, InformsWhenFinished {

        /// <summary>
        /// Queues removal of the tasks associated with an event source.
        /// </summary>
        public static void DoIt(EventSourcePlugin es, Action callback = null) {
            RemoveTasks command = new RemoveTasks(es);
            if (callback != null) {
                command.Finished += delegate (object s, object e) {
                    callback();
                };
            }

            MainController.getInstance().commandQueue.enqueueCommand(command);
        }

        /// <summary>
        /// Queues removal of a given list of tasks.
        /// </summary>
        public static void DoIt(List<TaskWrapper> oldTasks, Action callback = null) {
            RemoveTasks command = new RemoveTasks(oldTasks);
            if (callback != null) {
                command.Finished += delegate (object s, object e) {
                    callback();
                };
            }

            MainController.getInstance().commandQueue.enqueueCommand(command);
        }

        public event EventHandler<object> Finished;

        public string Name {
            get {
                return "RemoveTasks";
            }
        }

        public List<TaskWrapper> OldTasks { get; private set; }
        public EventSourcePlugin EventSource { get; private set; }
        public bool SaveAfter { get; private set; }

        public RemoveTasks(List<TaskWrapper> tasks, bool saveAfter = false) {
            this.OldTasks = tasks;
            this.SaveAfter = saveAfter;
        }

        public RemoveTasks(EventSourcePlugin es, bool saveAfter = false) {
            this.EventSource = es;
            this.SaveAfter = saveAfter;
        }

        /// <summary>
        /// A non-null task list takes precedence. The event source constructor leaves the list
        /// null, so that constructor's source is used.
        /// </summary>
        public void execute() {
            TaskManager tm = MainController.getInstance().taskManager;

            if (OldTasks != null)
                tm.Removetasks(OldTasks);
            else
                tm.Removetasks(EventSource);
            
            if (SaveAfter)
                tm.saveSettings();


            if (Finished != null)
                Finished(this, null);
        }

    }


    public class RemoveTask : ICommand, InformsWhenFinished {

        /// <summary>
        /// Queues removal of the task identified by a trigger.
        /// </summary>
        public static void DoIt(EventTrigger trigger, Action callback = null) {
            RemoveTask command = new RemoveTask(trigger);
            if (callback != null) {
                command.Finished += delegate (object s, object e) {
                    callback();
                };
            }

            MainController.getInstance().commandQueue.enqueueCommand(command);
        }

        /// <summary>
        /// Queues removal of one specific task.
        /// </summary>
        public static void DoIt(TaskWrapper tw, Action callback = null) {
            RemoveTask command = new RemoveTask(tw);
            if (callback != null) {
                command.Finished += delegate (object s, object e) {
                    callback();
                };
            }

            MainController.getInstance().commandQueue.enqueueCommand(command);
        }





        public event EventHandler<object> Finished;

        public string Name {
            get {
                return "RemoveTask";
            }
        }

        public TaskWrapper OldTask { get; private set; }
        public EventTrigger Trigger { get; private set; }
        public bool SaveAfter { get; private set; }

        public RemoveTask(TaskWrapper task, bool saveAfter = false) {
            this.OldTask = task;
            this.SaveAfter = saveAfter;
        }

        public RemoveTask(EventTrigger trigger, bool saveAfter = false) {
            this.Trigger = trigger;
            this.SaveAfter = saveAfter;
        }

        /// <summary>
        /// The task constructor sets OldTask and the trigger constructor sets only Trigger, so the
        /// null check selects which form of removal was requested.
        /// </summary>
        public void execute() {
            TaskManager tm = MainController.getInstance().taskManager;
            if (OldTask != null)
                tm.Removetask(OldTask, false);
            else
                tm.Removetask(Trigger, false);

            if (SaveAfter)
                tm.saveSettings();


            if (Finished != null)
                Finished(this, null);
        }

    }

    public class AddTask : ICommand, InformsWhenFinished {

        /// <summary>
        /// Queues a single-task add and signals the optional callback when it has run.
        /// </summary>
        public static void DoIt(TaskWrapper tw, Action callback = null) {
            AddTask command = new AddTask(tw);
            if (callback != null) {
                command.Finished += delegate (object s, object e) {
                    callback();
                };
            }

            MainController.getInstance().commandQueue.enqueueCommand(command);
        }

        public event EventHandler<object> Finished;

        public string Name {
            get {
                return "AddTask";
            }
        }

        public TaskWrapper NewTask { get; private set; }

        public bool SaveAfter { get; private set; }

        public AddTask(TaskWrapper task, bool saveAfter = false) {
            this.NewTask = task;
            this.SaveAfter = saveAfter;
        }

        /// <summary>
        /// Same flow as AddTasks for one task: add with false, optionally save, then notify
        /// synchronously.
        /// </summary>
        public void execute() {
            TaskManager tm = MainController.getInstance().taskManager;
            tm.AddTask(NewTask, false);

            if (SaveAfter)
                tm.saveSettings();


            if (Finished != null)
                Finished(this, null);
        }

    }
}
