using System;

namespace TeltaVo.Controller.Commands
{
    /// <summary>
    /// Command that raises Finished when its work ends, passing a result object.
    /// </summary>
    public interface InformsWhenFinished : ICommand
    {
        event EventHandler<Object> Finished;
    }
}
