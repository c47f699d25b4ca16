using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LansaRio.TaskHelper {
    /// <summary>
    /// Start weak coupled tasks newer block game loop until all tasks are stopped
    /// </summary>
    public class TaskCallbacker {


        public event Action AllTasksFinished;

        public List<Task> AllTasks {get; private set; }

        public bool AllFinished { get; private set; }


        /// <summary>
        /// Create callbacker weakly watching the given tasks - i.e. it will call AllTasksFinished() after all given tasks are finished or do not call it if not all tasks have been started
        /// </summary>
        /// <param name="tasks"></param>
        public TaskCallbacker(List<Task> tasks,bool startTasks=false) {


            AllTasks = tasks;
            AllFinished = false;


            Task.Run(() => {
                Task.WaitAll(AllTasks.ToArray());
                if (AllTasksFinished != null) AllTasksFinished();
                AllFinished = true;
            });


            if (startTasks) {
                foreach (Task t in AllTasks)
                    t.Start();
             
            }

        }
       
       
       
       
    }
}
