/*
 * Settings type bound to the Youtube_Enhanced plugin, adding nothing to the base settings.
 */
using TeltaVo.Controller;

namespace TeltaVo.Plugins.URLResolver
{
    public class Youtube_Enhanced_Settings : PluginSettings
    {
        public Youtube_Enhanced_Settings()
            : base(typeof(Youtube_Enhanced), true)
        {
        }
    }
}
