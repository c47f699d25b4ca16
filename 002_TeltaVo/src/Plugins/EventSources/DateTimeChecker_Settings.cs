using TeltaVo.Controller;
using System;

namespace TeltaVo.Plugins.EventSources
{
    [Serializable]
    public class DateTimeChecker_Settings : PluginSettings
    {
        public DateTimeChecker_Settings()
            : base(typeof(DateTimeChecker), true)
        {
        }
    }
}
