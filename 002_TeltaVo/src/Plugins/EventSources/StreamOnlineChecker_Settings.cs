/*
 * Settings for StreamOnlineChecker: the base receives the plugin type and true, and the interval
 * between checks defaults to 30 seconds.
 */
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Model.Tasks;
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Components.Settings;
using System;

namespace TeltaVo.Plugins.EventSources
{
    [Serializable]
    public class StreamOnlineChecker_Settings : PluginSettings
    {
        public StreamOnlineChecker_Settings()
            : base(typeof(StreamOnlineChecker), true)
        {
            SecondsBetweenChecks = 30;
        }

        public int SecondsBetweenChecks
        {
            get;
            set;
        }
    }

}
