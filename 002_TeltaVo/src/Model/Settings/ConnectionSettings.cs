/*
 * Stores the connection profiles plus the startup and mute flags, and converts them to and from
 * JSON. The profile list is marked JsonIgnore, so reflection-based serialization skips it. The
 * profiles instead travel in a separate ConProfiles array, written from each profile's own toJSON
 * and read back through ConnectionProfile.fromJSON.
 */
using LansaRio.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Model.Contacts;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Model.Settings
{
    public class ConnectionSettings
    {
        [JsonIgnore()]
        public List<ConnectionProfile> ConnectionProfiles { get; set; }

        public bool AutoReconnectOnStartup { get; set; }
        public bool Muted { get; set; }

        public ConnectionSettings()
        {
            ConnectionProfiles = new List<ConnectionProfile>();
            AutoReconnectOnStartup = false;
            Muted = false;
        }

        public List<string> getConnectionProfilenames()
        {
            var ret = new List<string>();
            // Names come back in profile order, and duplicates are kept.
            return ConnectionProfiles.Select(cp => cp.Name).ToList();
        }
        public string toJSON()
        {
            var ret = JObject.FromObject(this);
            var pJA = new JArray();
            foreach (var cp in ConnectionProfiles)
            {
                pJA.Add(JToken.Parse(cp.toJSON()));
            }
            ret.Add("ConProfiles", pJA);
            // Formatting.None puts the whole JSON on a single line.
            return ret.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static ConnectionSettings fromJSON(JObject jobj)
        {
            // Apply_JSON_Properties takes an object by ref, so the settings are held as object and
            // cast back afterwards.
            object ret = new ConnectionSettings();
            JSON_Helper.Apply_JSON_Properties(jobj, ref ret);
            ConnectionSettings settings = (ConnectionSettings)ret;
            try
            {
                // If ConProfiles is missing or is not an array, the list stays as the empty one
                // built by the constructor.
                if (jobj["ConProfiles"] is JArray cpArr)
                {
                    foreach (var cpJobj in cpArr)
                    {
                        settings.ConnectionProfiles.Add(ConnectionProfile.fromJSON(cpJobj as JObject));
                    }
                }
            }
            catch (KeyNotFoundException)
            {
                // no profiles
            }
            return settings;
        }
        public static ConnectionSettings fromJSON(string json)
        {
            return fromJSON(JObject.Parse(json));
        }
    }
}
