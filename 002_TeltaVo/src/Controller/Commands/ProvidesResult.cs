using System;

namespace TeltaVo.Controller.Commands
{
    /// <summary>
    /// Finished delivers either the result or the exception in a single tuple.
    /// </summary>
    public interface ProvidesResult<T> : ICommand
    {
        T Result { get; }
        Exception OccuredException { get; }
        event EventHandler<Tuple<T, Exception>> Finished;
    }
}
