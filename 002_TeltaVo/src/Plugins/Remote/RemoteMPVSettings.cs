using System;
using TeltaVo.Controller;

namespace TeltaVo.Plugins.Remote
{
    /// <summary>
    /// Binds these settings to the RemoteMPV plugin type.
    /// </summary>
    [Serializable]
    public class RemoteMPVSettings : PluginSettings
    {
        public RemoteMPVSettings()
            : base(typeof(RemoteMPV), true)
        { }
    }
}
