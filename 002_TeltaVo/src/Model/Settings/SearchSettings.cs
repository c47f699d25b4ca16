/*
 * Keeps the search window options and one settings entry per search provider plugin, and converts
 * them to and from JSON. getSettingsForSearchProvider looks entries up by plugin name. It can
 * first map a display name to a plugin name through the controller's search manager, and it
 * creates a default entry when none exists. The window size is stored as separate width and height
 * keys, and each provider entry goes through the nested class's own JSON methods.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using System.Collections.Generic;
using System.Drawing;

namespace TeltaVo.Model.Settings
{
    public class SearchSettings
    {
        public bool DarkMode { get; set; }

        public bool ShowWatchCount { get; set; }
        
        public Size SearchWindowSize { get; set; }
        /// <summary>
        /// Search options for one provider plugin, matched by ProviderPluginName. Each entry
        /// serializes to a flat JObject of its eight properties.
        /// </summary>
        public class SearchProviderSetting
        {
            public string ProviderPluginName { get; set; }
            public bool Active { get; set; }
            public bool ShowDescription { get; set; }
            public bool Collapsed { get; set; }
            public bool IncludeLivestreams { get; set; }
            public bool IncludeVODs { get; set; }
            public bool IncludePlaylists { get; set; }

            /// <summary>
            /// The constructor defaults this to 100, ten times SearchRequest's default of 10.
            /// </summary>
            public int MaxResultCount { get; set; }

            public SearchProviderSetting(string providerPluginName,
                                            bool active = true,
                                            bool showDescription = true,
                                            bool collapsed = false,
                                            bool includeLivestreams = true,
                                            bool includeVODs = true,
                                            bool includePlaylists = true,
                                            int maxresultcount = 100)
            {
                ProviderPluginName = providerPluginName;
                Active = active;
                ShowDescription = showDescription;
                Collapsed = collapsed;
                IncludeLivestreams = includeLivestreams;
                IncludeVODs = includeVODs;
                IncludePlaylists = includePlaylists;
                MaxResultCount = maxresultcount;
            }

            public string toJSON()
            {
                return toJObject().ToString();
            }

            public JObject toJObject()
            {
                return new JObject
                {
                    { "ProviderPluginName", ProviderPluginName },
                    { "Active", Active },
                    { "ShowDescription", ShowDescription },
                    { "Collapsed", Collapsed },
                    { "IncludeLivestreams", IncludeLivestreams },
                    { "IncludeVODs", IncludeVODs },
                    { "IncludePlaylists", IncludePlaylists },
                    { "MaxResultCount", MaxResultCount }
                };
            }

            public static SearchProviderSetting fromJObject(JToken jobj)
            {
                // Every key is required, and a missing one makes the indexer return null so the
                // call throws. ToString on a JSON string value gives the raw text without quotes.
                var name = jobj["ProviderPluginName"].ToString();
                var active = jobj["Active"].ToObject<bool>();
                var show_descr = jobj["ShowDescription"].ToObject<bool>();
                var collapsed = jobj["Collapsed"].ToObject<bool>();
                var inc_livestreams = jobj["IncludeLivestreams"].ToObject<bool>();
                var inc_vods = jobj["IncludeVODs"].ToObject<bool>();
                var inc_playls = jobj["IncludePlaylists"].ToObject<bool>();
                var maxresultcount = jobj["MaxResultCount"].ToObject<int>();

                return new SearchProviderSetting(name, active, show_descr, collapsed, inc_livestreams, inc_vods, inc_playls, maxresultcount);
            }
        }

        public List<SearchProviderSetting> SearchProviderSettings { get; private set; }

        public SearchSettings()
        {
            // The default window is 910 wide by 534 high.
            SearchWindowSize = new Size(910, 534);
            SearchProviderSettings = new List<SearchProviderSetting>();
            // By default dark mode is on and watch counts are hidden.
            DarkMode = true;
            ShowWatchCount = false;
        }

        public SearchProviderSetting getSettingsForSearchProvider(string name, bool isDisplayname = false)
        {
            // With isDisplayname set, the name is first converted to the plugin name, so lookups
            // and any new entry use plugin names.
            if(isDisplayname)
            {
                name = MainController.getInstance().searchManager.GetSearchPluginName(name);
            }
            if(name == null) // found no plugin with that displayname
            {
                return null;
            }

            //search for existing settings for that plugin
            foreach(var sps in SearchProviderSettings)
            {
                // The first entry with an exact, case-sensitive match is returned, so a later
                // duplicate is never reached.
                if(sps.ProviderPluginName == name)
                {
                    return sps;
                }
            }

            //if no settings for plugin were found: create default entry for plugin
            var n = new SearchProviderSetting(name
                                            , true
                                            , true
                                            , false
                                            , true
                                            , true
                                            , true
                                            , 100);
            // The new entry stays in the list, so the next lookup returns the same object and
            // toJSON includes it.
            SearchProviderSettings.Add(n);
            return n;
        }

        public string toJSON()
        {
            var psettings_json = new JArray();
            foreach (var psetting in SearchProviderSettings)
            {
                psettings_json.Add(psetting.toJObject());
            }

            // fromJSON reads these two size keys back into a single Size.
            var ret = new JObject
            {
                { "SearchProviderSettings", psettings_json },
                { "DarkMode", DarkMode },
                { "SearchWindowWidth", SearchWindowSize.Width },
                { "SearchWindowHeight", SearchWindowSize.Height },
                { "ShowWatchCount", ShowWatchCount }
            };

            return ret.ToString();
        }
        public static SearchSettings fromJSON(string json)
        {
            var jobj = JObject.Parse(json);
            var ret = new SearchSettings();

            // DarkMode and both window sizes are required, as is every key of each provider entry,
            // and a missing one throws. SearchProviderSettings and ShowWatchCount are optional,
            // and ShowWatchCount defaults to false.
            ret.DarkMode = jobj["DarkMode"].ToObject<bool>();
            ret.SearchWindowSize = new Size(jobj["SearchWindowWidth"].ToObject<int>(), jobj["SearchWindowHeight"].ToObject<int>());
            var psettings_json = jobj["SearchProviderSettings"] as JArray;
            // If SearchProviderSettings is missing or not an array, the list stays empty and
            // getSettingsForSearchProvider later builds default entries on demand.
            if (psettings_json != null)
            {
                foreach(var entry in psettings_json)
                {
                    ret.SearchProviderSettings.Add(SearchProviderSetting.fromJObject(entry));
                }
            }
            bool sw_cnt = false;
            if (jobj["ShowWatchCount"] != null)
            {
                sw_cnt = jobj["ShowWatchCount"].ToObject<bool>();
            }
            ret.ShowWatchCount = sw_cnt;
            return ret;
        }
    }
}
