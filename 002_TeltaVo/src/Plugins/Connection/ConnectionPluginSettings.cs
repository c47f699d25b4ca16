using TeltaVo.Controller;
using System;
using System.Collections.Generic;
namespace TeltaVo.Plugins.Connection
{
    /// <summary>
    /// Marked serializable so connection settings can be stored with the other plugin settings.
    /// </summary>
    [Serializable()]
    public abstract class ConnectionPluginSettings : PluginSettings, InvalidSettingsIgnorable

    {
        /// <summary>
        /// this method is called by TeltaVo, providing arguments from launchArgs. This allows TeltaVo to provide external information.
        /// </summary>
        /// <param name="parameter">will not be null, but may be Count()=0</param>
        public abstract void initWithParameters(Dictionary<string, string> parameter);


        public ConnectionPluginSettings(Type pluginClass)
          : base(pluginClass, true)
        {
            // The connection name defaults to the plugin class name and can be changed through
            // ConnectionName later.
            ConnectionName = pluginClass.Name;
        }

        /// <summary>
        /// Connection Identifier
        /// </summary>
        public string ConnectionName { get; set; }
    }
}
