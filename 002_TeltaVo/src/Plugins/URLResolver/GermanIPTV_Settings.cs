/*
 * Settings class that registers GermanIPTV with the PluginSettings base and passes a true flag.
 */
using System.Net.Http;
using TeltaVo.Controller;

namespace TeltaVo.Plugins.URLResolver
{
    public class GermanIPTV_Settings : PluginSettings
    {
        public GermanIPTV_Settings()
            : base(typeof(GermanIPTV), true)
        {

        }

    }
}
