using System;
using TeltaVo.Model;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Basic plugin class
    /// </summary>
    public interface Plugin : IDisposable
    {
        /// <summary>
        /// Unique name of the plugin, should not be translated
        /// </summary>
        string Name { get; }

        /// <summary>
        /// PluginSettings, can slightly differ between Plugintypes, look at the chidren for more information
        /// </summary>
        PluginSettings Settings { get;}

        /// <summary>
        /// Init Method is always called, if the plugin is enabled
        /// </summary>
        /// <param name="settings"></param>
        void initialize(PluginSettings settings);
    }
}
