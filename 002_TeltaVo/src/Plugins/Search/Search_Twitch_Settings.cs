/*
 * Declares the serializable settings type for the Twitch search plugin, with no fields beyond what
 * the base constructor sets for Search_Twitch.
 */
using LansaRio.Serialization;
using TeltaVo.Controller;
using TeltaVo.Model.Search;
using System;
using System.Windows.Forms;
using static System.Windows.Forms.ListViewItem;

namespace TeltaVo.Plugins.Search {
    [Serializable]
    public class Search_Twitch_Settings : PluginSettings {
        public Search_Twitch_Settings() :
            base(typeof(Search_Twitch), true) {
        }
    }
}
