using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LansaRio.TaskHelper {
    public class TaskQueue {

        /// <summary>
        /// Invoked after all tasks have been terminated with the list of tasks given.
        /// </summary>
        public event Action<List<Task>> AllTasksFinished;


        /// <summary>
        /// Get original task list passed to constructor
        /// </summary>
        public List<Task> Tasks { get; }



        public TaskQueue(List<Task> tasks) {
            this.Tasks = tasks;
        }




        /// <summary>
        /// start all tasks blocking (or async within given scope)
        /// </summary>
        /// <param name="maxParallelTasks">Maximum number of task which should be running in parallel</param>
        /// <param name="timeout">Maximum number of milliseconds to wait until any new task is started regardless of actual activity</param>
        public void startTasksBlocking(int maxParallelTasks=6,int timeout=-1) {
            AutoResetEvent waitForTaskFinish = new AutoResetEvent(false);

            object locker = new object();
            var runningTags = 0;
            var tasksToFinish = Tasks.Count;


            // start and synchronize tasks
            foreach (var task in Tasks) {

                // reduce counter after task finished - signal that new task could be started now
                task.ContinueWith((Task finishedTask) => {
                    lock (locker) {
                        runningTags--;
                        tasksToFinish--;
                    }
                    waitForTaskFinish.Set();
              
                });

                // start task and increase counter
                task.Start();
                lock (locker) {
                        runningTags++;
                    }


                // wait for next finished signal if maximum number of tasks already running (will not preempt newly started tasks, therefore instead of maxParallel, maxParallel+1 tasks are carried out at the same time)
                if (runningTags >= maxParallelTasks) {
                    waitForTaskFinish.WaitOne(timeout);
                }

            };




          

            while(tasksToFinish>0)
                waitForTaskFinish.WaitOne(timeout);


            if (AllTasksFinished != null)
                AllTasksFinished(Tasks);

        }




        /// <summary>
        /// start all tasks in background allowing return without some tasks being finished
        /// </summary>
        public void startTasksAsync(int maxParallelTasks = 6, int timeout = -1) {
            Task.Run(() => {
                startTasksBlocking(maxParallelTasks, timeout);
            });
        }


    }



}
