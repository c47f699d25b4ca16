/*
 * Settings class tied to OnlineFeed_LinkProvider through the base PluginSettings constructor.
 */
using TeltaVo.Controller;

namespace TeltaVo.Plugins.LinkProvider
{
    public class OnlineFeed_LinkProvider_Settings: PluginSettings
    {
        public OnlineFeed_LinkProvider_Settings() : base(typeof(OnlineFeed_LinkProvider), true)
        {

        }
    }
}
