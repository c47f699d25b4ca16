using TeltaVo.Controller;
using System;

namespace TeltaVo.Plugins.URLResolver
{
    [Serializable]
    public class MPD_Resolver_Settings : PluginSettings
    {
        public MPD_Resolver_Settings()
            : base(typeof(MPD_Resolver), true)
        {
        }
    }
}
