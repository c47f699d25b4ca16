/*
 * Carries the command that could not finish in time, and names that command in the exception
 * message.
 */
using TeltaVo.Controller.Commands;
using System;

namespace TeltaVo.Exceptions
{
    public class CommandExecutionTimeout : Exception
    {
        public ICommand FailedCommand { get; private set; }

        public CommandExecutionTimeout(ICommand failedCommand) : base("A command could not be executed in time: " + failedCommand.Name)
        {
            FailedCommand = failedCommand;
        }
    }
}
