using System;

namespace TeltaVo.Controller.Commands
{
    /// <summary>
    /// JSON command whose work goes on after execute returns (downloads, conversions, syncing).
    /// </summary>
    public interface LongLasting : JSON_Parsable
    {
        bool Canceled { get; }
        void Cancel();
        event EventHandler<object> Finished;
    }
}
