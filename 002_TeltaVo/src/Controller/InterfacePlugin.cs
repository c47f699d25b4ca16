using System;

namespace TeltaVo.Controller
{
    /// <summary>
    /// just starts the gui and waits till its closed
    /// only one active plugin of this type should be available at once
    /// </summary>
    public interface InterfacePlugin : Plugin
    {
        /// <summary>
        /// Starts the GUI and waits until it is closed.
        /// </summary>
        void start();
        bool Running { get; }

        /// <summary>
        /// Raised with the plugin itself when its GUI closes.
        /// </summary>
        event Action<InterfacePlugin> closed;
        void end();
    }
}
