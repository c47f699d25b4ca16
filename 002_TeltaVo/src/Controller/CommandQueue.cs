using TeltaVo.Controller.Commands;
using TeltaVo.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Runs queued commands one at a time, in enqueue order, on one dedicated thread. Listeners are
    /// raised on that thread.
    /// </summary>
    public class CommandQueue : IDisposable
    {
        public event Action<ICommand> CommandEnqueued;
        public event Action<ICommand> CommandExecutionStarted;
        public event Action<Tuple<ICommand, Exception>> CommandExecutionFinished;

        private readonly object locker = new object();
        private bool disposed = false;

        /// <summary>
        /// The maximum of milliseconds a command is allowed to run.
        /// </summary>
        private const int COMMAND_EXECUTION_TIMEOUT = 2000;

        private EventWaitHandle waitForCommand = new AutoResetEvent(false);
        private EventWaitHandle waitForDequeuingCommand = new AutoResetEvent(false);

        private readonly ConcurrentQueue<ICommand> jobQueue = new ConcurrentQueue<ICommand>();
        private ICommand lastExecutedCommand;
        private Thread exeThread;

        public ICommand CurrentlyExecutedCommand { get; private set; }

        public CommandQueue()
        {
            start();
        }

        public void start()
        {
            exeThread = new Thread(JobLoop);
            exeThread.Name = "Command Queue Thread";
            exeThread.Start();
        }

        private void JobLoop()
        {
            while (!disposed)
            {
                // AutoResetEvent folds several Set() calls into one wake-up, so the inner loop
                // drains the whole queue rather than taking one command per signal.
                waitForCommand.WaitOne(); // We stay here until a command is Set() and peek the command after we gain control.
                while (jobQueue.Count > 0 && !disposed)
                {
                    ICommand currentCommand = null;
                    if (jobQueue.TryDequeue(out currentCommand))
                    {
                        lock (locker)
                        {
                            CurrentlyExecutedCommand = currentCommand;
                        }

                        // If we did successfully dequeue, inform blocked processes
                        // that we can enqueue another command.
                        waitForDequeuingCommand.Set();

                        // A command dequeued after disposal starts is dropped without raising the
                        // started or finished events.
                        if (disposed) return;

                        MainController.writeDebug(this, "executing command: " + currentCommand.Name);
                        Exception occuredException = null;
                        try
                        {
                            // The command runs in a task so the loop can stop waiting after
                            // COMMAND_EXECUTION_TIMEOUT (2000 ms). An exception from the command
                            // is caught inside the task and stored, so task.Wait does not throw
                            // it.
                            var task = Task.Run(() => 
                            {
                                try
                                {
                                    currentCommand.execute();
                                }
                                catch (Exception ex)
                                {
                                    occuredException = ex;
                                    MainController.writeDebug(this, "Error while executing command '" + currentCommand.Name + "': " + ex.Message);
                                }
                            });

                            if (CommandExecutionStarted != null && !disposed) CommandExecutionStarted(currentCommand);
                            // If the task don't return after given timeout, something is wrong.
                            if (!task.Wait(COMMAND_EXECUTION_TIMEOUT))
                            {
                                // Task.Dispose throws InvalidOperationException unless the task is
                                // in a final state, so only finished tasks are disposed here.
                                if (task.Status == TaskStatus.RanToCompletion ||
                                    task.Status == TaskStatus.Canceled ||
                                    task.Status == TaskStatus.Faulted)
                                {
                                    task.Dispose();
                                }
                                // A timeout is reported the same way as a command error: the catch
                                // below stores it as the command's exception. The loop then moves
                                // on to the next command.
                                throw new CommandExecutionTimeout(currentCommand);
                            }
                        }
                        catch (Exception ex)
                        {
                            occuredException = ex;
                        }

                        lock (locker)
                        {
                            CurrentlyExecutedCommand = null;
                        }

                        // The exception is null on success. Otherwise it is the command's own
                        // exception or a CommandExecutionTimeout.
                        lastExecutedCommand = currentCommand;
                        if (CommandExecutionFinished != null && !disposed) CommandExecutionFinished(new Tuple<ICommand, Exception>(currentCommand, occuredException));
                    }
                }
            }
        }

        /// <summary>
        /// Enqueue a given command and poke the execution loop.
        /// </summary>
        /// <param name="command"></param>
        public void enqueueCommand(ICommand command)
        {
            if (disposed) return;

            // A command enqueued from the queue thread could only run after the current command
            // returns. Any wait on it from this thread could never finish.
            if (Thread.CurrentThread == exeThread)
                throw new ThreadInterruptedException("Can't enqueue commands from executioner thread!");

            lock (locker)
            {
                jobQueue.Enqueue(command);
            }
            // CommandEnqueued fires on the caller's thread, before the queue thread is woken.
            if (CommandEnqueued != null) CommandEnqueued(command);
            waitForCommand.Set();
        }

        /// <summary>
        /// Wait till given command is dequeued and ready to execute.
        /// </summary>
        /// <param name="command">Command to wait for.</param>
        /// <param name="timeout">Timeout for giving up waiting for command being dequeued. Returns false if timeout was reached.</param>
        public bool waitTillCommandDequeued(ICommand command, int timeout = 20000)
        {
            bool waiting = true;
            var taskWait = new Task(() => 
            {
                // Wakes on each dequeue and checks whether the command just taken is the awaited
                // one, until the caller's timeout has passed.
                while (waiting)
                {
                    if (waitForDequeuingCommand.WaitOne(COMMAND_EXECUTION_TIMEOUT) && CurrentlyExecutedCommand == command)
                        break;
                }
            });
            taskWait.Start();
            bool dequeued = taskWait.Wait(timeout);
            waiting = false;
            return dequeued;
        }

        /// <summary>
        /// Will block until given command is executed or timeout is reached. If an exception occurred while executing command, the
        /// exception will be returned.
        /// </summary>
        /// <param name="command">Command to wait for.</param>
        /// <returns>Raised exception while executing command or null if command executed without a problem.</returns>
        /// <exception cref="System.TimeoutException">If command wasn't executed in given timout.</exception>
        public Exception waitTillFinishedExecution(ICommand command, int timeout = 20000)
        {
            Exception occuredException = null;
            ManualResetEvent waitForFinishingCommand = new ManualResetEvent(false);
            Action<Tuple<ICommand, Exception>> handler = null;
            // Runs on the queue thread. It unsubscribes as soon as the awaited command
            // finishes, so later commands do not reach it. It is subscribed before the check
            // below, so a command finishing in between is not missed.
            handler = (obj) =>
            {
                if (obj.Item1 == command)
                {
                    CommandExecutionFinished -= handler;
                    occuredException = obj.Item2;
                    waitForFinishingCommand.Set();
                }
            };
            CommandExecutionFinished += handler;

            // Only the most recently executed command is recognised here. Any earlier command
            // falls through to wait for a finished event.
            if (command == lastExecutedCommand)
            {
                // Command already executed.
                CommandExecutionFinished -= handler;
                return null;
            }

            var taskWait = new Task(() => 
            {
                waitForFinishingCommand.WaitOne();
                // Also unsubscribes when the wait was released by a timeout instead of a matching
                // finish.
                CommandExecutionFinished -= handler;
            });

            taskWait.Start();
            if (!taskWait.Wait(timeout))
            {
                // Releases the waiting task so it unsubscribes its handler instead of blocking
                // forever.
                waitForFinishingCommand.Set();
                throw new TimeoutException("Command was not executed in given timeout");
            }
            return occuredException;
        }

        /// <summary>
        /// Executes the given command inside queue and blocks until the command is actually executed. The result will be returned
        /// and can be null, if no exception occurred. If the execution times out, TimeoutException will be thrown.
        /// </summary>
        /// <param name="command">Command to execute and wait for.</param>
        /// <param name="timeout">Time to wait until command was executed. If timeout is reached, TimeoutException will be thrown.</param>
        /// <returns>Null if execution was fine or exception that has occurred during execution.</returns>
        /// <exception cref="System.TimeoutException">If command wasn't executed in given timout.</exception>
        public Exception executeBlocking(ICommand command, int timeout = 2000)
        {
            enqueueCommand(command);
            return waitTillFinishedExecution(command, timeout);
        }

        /// <summary>
        /// Dispose all internal EventWaitHandles.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;

            disposed = true;
            // Wakes the loop so it sees disposed and leaves its wait. The flag is set first so the
            // loop does not start another round.
            waitForCommand.Set();
            waitForCommand.Close();
            waitForDequeuingCommand.Set();
            waitForDequeuingCommand.Close();

            // Allows the thread up to one command timeout to return.
            if (!exeThread.Join(COMMAND_EXECUTION_TIMEOUT))
            {
                exeThread.Abort();
            }
            exeThread = null;
        }
    }
}
