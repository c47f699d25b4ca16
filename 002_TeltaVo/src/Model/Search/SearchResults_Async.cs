/*
 * Groups the per-provider search tasks for one query, keyed by provider name in insertion order.
 * AddTask registers each task and hooks it to raise TaskFinished when it ends. RunTasks then
 * starts them all, and AllFinished and Results report on them. A shared lock guards the task
 * dictionary in these members.
 */
using mattmc3.dotmore.Collections.Generic;
using TeltaVo.Controller;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Model.Search
{
    public class SearchResults_Async
    {
        OrderedDictionary<string, SearchTask> Tasks;
        public event System.EventHandler<SearchTask> TaskFinished;

        public List<string> Providers
        {
            get
            {
                return Tasks.Keys.ToList();
            }
        }
        public bool AllFinished{
            get {
                lock (locker)
                {
                    foreach (var task in Tasks.Values)
                    {
                        // Only these three states count as pending, so Faulted, Canceled and
                        // RanToCompletion all count as finished. An empty set reports finished.
                        if (task.Status == System.Threading.Tasks.TaskStatus.Running
                                            || task.Status == System.Threading.Tasks.TaskStatus.WaitingToRun
                                                || task.Status == System.Threading.Tasks.TaskStatus.Created)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            } 
        }
        public string Query { get; private set; }

        private object locker = new object();

        public Dictionary<string, SearchResultList> Results
        {
            get
            {
                lock (locker)
                {
                    var ret = new Dictionary<string, SearchResultList>();
                    foreach (var t in Tasks)
                    {
                        // The lock is held while waiting, so AddTask, RunTasks and AllFinished on
                        // other threads block until every task is done. A faulted or canceled task
                        // makes Result throw an AggregateException.
                        ret.Add(t.Key, t.Value.Result); //note that this waits for the task to finish
                    }
                    return ret;
                }
            }
        }

        public SearchResults_Async(string query)
        {
            Tasks = new OrderedDictionary<string, SearchTask>();
            Query = query;
        }

        public void AddTask(string provider, SearchTask task)
        {
            lock(locker)
            {
                Tasks.Add(provider, task);
                // The continuation runs once the task ends in any state, whether success, fault or
                // cancel, and passes the SearchTask itself to the handlers.
                task.ContinueWith((t) => {
                    if (TaskFinished != null) {
                        TaskFinished(this, task); // TaskFinished could have changed in process
                    }
                });
            }
        }

        public void RunTasks()
        {
            lock (locker)
            {
                foreach (var task in Tasks)
                {
                    // Task.Start throws InvalidOperationException on a task that has already been
                    // started, so this is meant to run once per set.
                    task.Value.Start();
                }
            }
        }
    }
}
