/*
 * Names an unavailable plugin; when no message is passed, the message is built from the plugin
 * name.
 */
using TeltaVo.Plugins;
using System;

namespace TeltaVo.Exceptions
{
    public class PluginNotAvilableException : Exception
    {
        public string PluginName { get; private set; }

        public PluginNotAvilableException(string pluginName, string message = null) : base(message ?? ("The plugin with name '" + pluginName + "' is not available"))
        {
            PluginName = pluginName;
        }
    }
}
