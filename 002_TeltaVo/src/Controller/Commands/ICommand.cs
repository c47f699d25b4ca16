using System;

namespace TeltaVo.Controller.Commands
{
    /// <summary>
    /// Base contract for all commands; Name identifies the command.
    /// </summary>
    public interface ICommand
    {
        void execute();
        String Name { get; }
    }
}
