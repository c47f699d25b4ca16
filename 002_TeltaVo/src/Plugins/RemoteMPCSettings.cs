/*
 * Declares serializable plugin settings with no members of their own beyond the base class.
 */
using System;
using System.Windows.Forms;

using LansaRio; //LansaRio
using Newtonsoft.Json; // JsonSerialization

using TeltaVo.Controller; //Access plugin.

namespace TeltaVo.Plugins
{
    [Serializable]
    public class RemoteMPCSettings : PluginSettings
    {
        /// <summary>
        /// Passes RemoteMPC's type and true to the PluginSettings constructor, tying these settings
        /// to that plugin.
        /// </summary>
        public RemoteMPCSettings()
            : base(typeof(RemoteMPC), true)
        { }
    }
}
