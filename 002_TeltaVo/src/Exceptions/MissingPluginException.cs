using System;

namespace TeltaVo.Exceptions
{
    /// <summary>
    /// Exception for indicating that a needed plugin is not available.
    /// </summary>
    public class MissingPluginException : Exception
    {
        /// <summary>
        /// Specifies which plugin is not available.
        /// </summary>
        public string PluginName { get; private set; }

        /// <summary>
        /// The message embeds the plugin name, so a null name reads as ''.
        /// </summary>
        public MissingPluginException(string pluginName) : base("The plugin '" + pluginName + "' is not available.")
        {
            PluginName = pluginName;
        }
    }
}
