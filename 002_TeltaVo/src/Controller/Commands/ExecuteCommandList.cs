/*
 * Runs a group of commands as one command, executing each in list order on the caller's thread.
 * Commands must be set first; the parameterless constructor leaves it null.
 */
using System.Collections.Generic;


namespace TeltaVo.Controller.Commands {
    public class ExecuteCommandList : ICommand {
        public string Name {
            get {
                return "ExecuteCommandList";
            }
        }


        public List<ICommand> Commands { get; set; }

        public ExecuteCommandList() { }

        public ExecuteCommandList(List<ICommand> commands) {
            this.Commands = commands;
        }

        /// <summary>
        /// The params array is copied into a new list, so later changes to the array do not affect
        /// the commands run.
        /// </summary>
        public ExecuteCommandList(params ICommand[] commands) {
            this.Commands = new List<ICommand>(commands);
        }

        public void execute() {
            foreach (ICommand c in this.Commands)
                c.execute();
            
        }
    }
}
