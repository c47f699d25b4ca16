namespace TeltaVo.Controller.Commands
{
    /// <summary>
    /// Command that can be cancelled; Canceled reports whether Cancel was called.
    /// </summary>
    public interface Cancelable : ICommand
    {
        /// <summary>
        /// True after cancellation.
        /// </summary>
        bool Canceled { get; }
        void Cancel();
    }
}
