using System;

namespace TeltaVo.Controller
{
    /// <summary>
    /// A widget that exposes an action to run when it is removed.
    /// </summary>
    public interface CleanupWidget : Widget
    {
        Action RemovalCallback { get; }
    }
}
