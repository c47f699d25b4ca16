/*
 * Pairs a profile name with one plugin's settings object and converts it to and from JSON shaped
 * like {"Name" :"x","<plugin name>" :{settings}}. getCopy and Equals both go through that JSON
 * form. A copy is therefore a full serialize-and-parse round trip, and equality compares
 * serialized settings.
 */
using LansaRio.Serialization;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using System;
using System.Collections.Generic;

namespace TeltaVo.Model
{
    [Serializable]
    public class PlayerProfile : IEquatable<PlayerProfile>
    {
        public const string DEFAULT_PLAYERPROFILE_NAME = "default";

        public string Name { get; set; }
        public PluginSettings Settings { get; set; }

        public PlayerProfile(string name, PluginSettings settings)
        {
            this.Name = name;
            this.Settings = settings;
        }

        public override string ToString()
        {
            return Name;
        }

        public static PlayerProfile getDefaultPlayerProfile()
        {
            var settings = PluginFactory.getInstance().Default_PlayerPlugin.Settings;
            return new PlayerProfile(DEFAULT_PLAYERPROFILE_NAME, settings);
        }

        public bool isDefaultProfile()
        {
            return this.Name == DEFAULT_PLAYERPROFILE_NAME;
        }

        /// <summary>
        /// The settings sit under the plugin name found from their runtime type, which is the key
        /// fromJSON needs to create the matching settings object. The name is escaped and the
        /// settings JSON is inserted as produced.
        /// </summary>
        public string toJSON()
        {
            string pluginName = PluginFactory.getNameOfPlugin(Settings.GetType());
            string playerSettingsJson = JSON_Helper.ObjectToJson(this.Settings);

            var sb = new System.Text.StringBuilder();
            sb.Append("{");
            sb.Append("\"Name\" :\"").Append(JSON_Helper.escapeString(this.Name)).Append("\",");
            sb.Append("\"").Append(JSON_Helper.escapeString(pluginName)).Append("\" :").Append(playerSettingsJson);
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// An element that fails with MissingPluginException is logged and left out, so the list
        /// can be shorter than the array. Any other exception ends the whole call.
        /// </summary>
        public static List<PlayerProfile> ListFromJSON(string json)
        {
            JArray jarray = JArray.Parse(json);
            List<PlayerProfile> result = new List<PlayerProfile>();

            foreach (var e in jarray)
            {
                try
                {
                    result.Add(PlayerProfile.fromJSON(e.ToString()));
                }
                catch (Exceptions.MissingPluginException ex)
                {
                    MainController.writeDebug("PlayerProfiles", "Missing player plugin '" + ex.PluginName + "', removing all corresponding playerprofiles");
                }
            }
            return result;
        }

        /// <summary>
        /// Every property other than "Name" is read as a plugin name: a default settings object is
        /// created for it and filled from the value. With several such properties the last one
        /// wins, and without "Name" the name stays null.
        /// </summary>
        public static PlayerProfile fromJSON(string json)
        {
            var jObject = JObject.Parse(json);

            string name = null;
            PluginSettings settings = null;

            foreach (var prop in jObject.Children())
            {
                var pp = (JProperty)prop;
                if (pp.Name == "Name")
                {
                    name = pp.Value.ToString();
                }
                else
                {
                    settings = MainSettings.createDefaultSettings(pp.Name);
                    JSON_Helper.JsonToObject(pp.Value.ToString(), settings, true);
                }
            }
            return new PlayerProfile(name, settings);
        }

        public PlayerProfile getCopy(string newName = null)
        {
            var copy = PlayerProfile.fromJSON(this.toJSON());
            // A null or empty newName keeps the copied name.
            if (!String.IsNullOrEmpty(newName))
            {
                copy.Name = newName;
            }
            return copy;
        }

        public bool Equals(PlayerProfile other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.Name != this.Name)
            {
                return false;
            }

            // Settings are matched by their JSON and not by reference, so two separately loaded
            // profiles with equal values compare equal.
            return JSON_Helper.equalInJSON(this.Settings, other.Settings);
        }
    }
}
