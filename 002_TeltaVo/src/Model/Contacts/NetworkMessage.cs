/*
 * Defines the base network message, its binary wire format and the factory that turns a received
 * message into its concrete type. It also holds connection profiles, playback timestamps and
 * player status. A message's state is a JSON header built lazily from its properties. SerializeMe
 * writes a length prefix, the header as BSON and an optional blob. DeserializeMessage reads that
 * back into a plain NetworkMessage, and MessageFactory.getMessage uses its Type entry to construct
 * the registered subclass with the same header and blob.
 */
using LansaRio;
using LansaRio.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using TeltaVo.Controller;
using TeltaVo.Plugins.Connection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TeltaVo.Model.Contacts
{
    public class NetworkMessage
    {
        private JObject header;

        [JsonIgnore]
        public JObject Header
        {
            get
            {
                // The header is built on first access and kept afterwards. Later changes to plain
                // properties are therefore not reflected unless code writes into the header
                // directly.
                if (header != null)
                    return header;
                else
                {
                    header = this.getHeader();
                    return header;
                }
            }
            set
            {
                this.header = value;
            }
        }

        /// <summary>
        /// Gets or sets the message blob that can be transmitted additionally to the header.
        /// </summary>
        [JsonIgnore]
        public byte[] Blob
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the id of the receiver of the message.
        /// </summary>
        public string ReceiverId
        {
            get; set;
        }

        public virtual string SenderId
        {
            // Reads the field rather than Header, so reading SenderId never triggers getHeader and
            // returns null until a header exists. The setter does go through Header, which builds
            // the header first if needed.
            get { return this.header != null && this.header["SenderId"] != null ? this.header["SenderId"].ToString() : null; }
            set { this.Header["SenderId"] = value; }
        }

        public string Type
        {
            get
            {
                // A received header names its own type. Otherwise the runtime class name is used,
                // and that name is the key MessageFactory registers types under.
                if (this.header != null && this.header["Type"] != null)
                    return this.header["Type"].ToString();
                else
                    return this.GetType().Name;
            }
        }

        public NetworkMessage(JObject header, byte[] blob = null)
        {
            this.Blob = blob;
            // Passing null leaves the header to be built lazily from the object's properties.
            if (header != null)
                this.Header = header;
        }

        /// <summary>
        /// Returns the message header.
        /// </summary>
        public virtual JObject getHeader()
        {
            // Passes the Type value as an extra entry and names Header and Blob as entries to
            // leave out. The result replaces any cached header.
            var dictionary = JSON_Helper.DictionaryFromObject(this, new List<System.Tuple<string, string>> { new Tuple<string, string>("Type", this.Type) }, new List<String> { "Header", "Blob" });
            this.header = JObject.FromObject(dictionary);
            return this.header;
        }

        public virtual byte[] SerializeMe()
        {
            if (this.Header == null)
                throw new JsonSerializationException("Missing Header info!");

            // The header is BSON-encoded first so that its byte length is known before the final
            // buffer is sized.
            var stream = new MemoryStream();
            using (var writer = new BsonWriter(stream))
            {
                var serializer = new JsonSerializer();
                serializer.Serialize(writer, this.Header);
            }
            var headerbytes = stream.ToArray();
            // Adds four bytes for the Int32 length prefix, e.g. a 50-byte header and a 10-byte
            // blob give a 64-byte message.
            var msgsize = headerbytes.Length + 4;
            if (Blob != null)
            {
                msgsize += Blob.Length;
            }
            var message = new byte[msgsize];
            stream = new MemoryStream(message);
            using (var writer = new BinaryWriter(stream))
            {
                // BinaryWriter writes the length as a little-endian Int32, which
                // DeserializeMessage reads back with ReadInt32.
                writer.Write(headerbytes.Length);
                writer.Write(headerbytes);
                if (Blob != null)
                {
                    writer.Write(Blob);
                }
            }
            stream.Dispose();
            return message;
        }

        public static NetworkMessage DeserializeMessage(byte[] content)
        {
            byte[] headerPart;
            int headerLength;
            byte[] bodyPart = null;
            JObject msgHeader;
            using (var recStream = new MemoryStream(content))
            using (var reader = new BinaryReader(recStream))
            {
                headerLength = reader.ReadInt32();
                headerPart = reader.ReadBytes(headerLength);
                // A blob is read only when the content is longer than the prefix plus the header.
                if (headerLength + 4 < content.Length)
                {
                    bodyPart = reader.ReadBytes(content.Length - headerLength + 4);
                }
            }
            using (var stream = new MemoryStream(headerPart))
            using (var reader = new BsonReader(stream))
            {
                var serializer = new JsonSerializer();
                msgHeader = serializer.Deserialize<JObject>(reader);
            }

            // The result is always a plain NetworkMessage. MessageFactory.getMessage turns it into
            // the subclass named by its Type.
            return new NetworkMessage(msgHeader, bodyPart);
        }
    }

    public class MessageFactory
    {
        /// <summary>
        /// Maps a class's simple name to its type, which matches what NetworkMessage.Type returns
        /// when no header Type is set.
        /// </summary>
        Dictionary<string, Type> MessageTypes = new Dictionary<string, Type>();
        Type[] constructorTypes = new[] { typeof(JObject), typeof(byte[]) };

        public MessageFactory()
        {
            var clist = Common.getAllChildClasses(typeof(NetworkMessage));
            foreach (var type in clist)
            {
                // Only classes with a public (JObject, byte[]) constructor are registered, because
                // getMessage invokes exactly that signature; others are logged and skipped. Two
                // classes with the same simple name would make Add throw.
                if (type.GetConstructor(constructorTypes) == null)
                {
                    MainController.writeDebug(this, "Missing constructor detected for message subclass " + type.FullName);
                    continue;
                }

                this.MessageTypes.Add(type.Name, type);
            }
        }

        public NetworkMessage getMessage(NetworkMessage msg)
        {
            Type type = null;

            // An unknown or unregistered Type yields null, which the caller must handle.
            if (!MessageTypes.TryGetValue(msg.Type, out type))
                return null;

            var instance = type.GetConstructor(constructorTypes).Invoke(new object[] { msg.Header, msg.Blob }) as NetworkMessage;
            {
                var obj = (object)instance;
                // The message classes' header constructors pass only header and blob to the base,
                // so properties such as URL or Comment are filled in this step from the header.
                JSON_Helper.Apply_JSON_Properties(msg.Header, ref obj);
                instance.Blob = msg.Blob;
            }
            return instance;
        }
    }

    /// <summary>
    /// A named set of connection plugin settings. Its JSON form is an object with a Name entry and
    /// one entry, keyed by the plugin name, that holds the settings.
    /// </summary>
    [Serializable]
    public class ConnectionProfile : IEquatable<ConnectionProfile>
    {
        public const string DEFAULT_CONNECTIONROFILE_NAME = "default";

        /// <summary>
        /// Gets or sets the name of this profile.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the settings for the plugin.
        /// </summary>
        public ConnectionPluginSettings Settings { get; set; }
        public ConnectionProfile(string name, ConnectionPluginSettings settings)
        {
            this.Name = name;

            this.Settings = settings;
        }

        public override string ToString()
        {
            return Name;
        }

        public static ConnectionProfile getDefaultPlayerProfile()
        {
            // Uses Common.getDeepCopy of the default connection plugin's settings, under the
            // default name that isDefaultProfile tests for.
            var pluginSettings = Common.getDeepCopy(PluginFactory.getInstance().Default_ConnectionPlugin.ConnectionSettings);
            return new ConnectionProfile(DEFAULT_CONNECTIONROFILE_NAME, pluginSettings);
        }

        public bool isDefaultProfile()
        {
            return this.Name == DEFAULT_CONNECTIONROFILE_NAME;
        }

        public string toJSON()
        {
            var pluginname = TeltaVo.Controller.PluginFactory.getNameOfPlugin(this.Settings.GetType());


            var smhsJSON = JSON_Helper.ObjectToJson(this.Settings, null);

            var sb = new StringBuilder();
            sb.Append("{");
            sb.Append("\"Name\" :\"").Append(JSON_Helper.escapeString(this.Name)).Append("\",");
            // The settings go under the plugin's name as the key, e.g. {"Name"
            // :"home","SomePlugin" :{...}}. fromJSON uses that key to recreate the right settings
            // type.
            sb.Append("\"").Append(JSON_Helper.escapeString(pluginname)).Append("\" :").Append(smhsJSON);
            sb.Append("}");

            return sb.ToString();
        }

        public static List<ConnectionProfile> ListFromJSON(string json)
        {
            var jarray = JArray.Parse(json);
            var resultlist = new List<ConnectionProfile>();
            foreach (var smh in jarray)
            {
                resultlist.Add(ConnectionProfile.fromJSON(smh.ToString()));
            }
            return resultlist;
        }

        public static ConnectionProfile fromJSON(string json)
        {
            var jobj = JObject.Parse(json);
            return ConnectionProfile.fromJSON(jobj);
        }

        public static ConnectionProfile fromJSON(JObject jobj)
        {
            string profname = null;
            PluginSettings pluginsettings = null;
            // Every property other than Name is taken as a plugin name; if several are present,
            // the last one wins. The settings object comes from createDefaultSettings and is then
            // filled from that property's JSON value.
            foreach (var child in jobj.Children())
            {
                var prop = (JProperty)child;
                if (prop.Name == "Name")
                    profname = prop.Value.ToString();
                else
                {
                    pluginsettings = MainSettings.createDefaultSettings(prop.Name);
                    JSON_Helper.JsonToObject(prop.Value.ToString(), pluginsettings, true);
                }
            }
            // If the created settings are not ConnectionPluginSettings, the profile gets null
            // settings.
            return new ConnectionProfile(profname, pluginsettings as ConnectionPluginSettings);
        }


        /// <summary>
        /// Gets a deep copy of this profile.
        /// </summary>
        public ConnectionProfile getCopy()
        {
            return new ConnectionProfile(this.Name, Common.getDeepCopy<ConnectionPluginSettings>(this.Settings));
        }

        /// <summary>
        ///  Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns>true if the current object is equal to the other; otherwise, false.</returns>
        public bool Equals(ConnectionProfile other)
        {
            if (other == null)
                return false;
            // Two profiles are equal when they have the same name and settings that
            // JSON_Helper.equalInJSON considers equal; reference identity is not required.
            if (other.Name != this.Name)
                return false;
            return JSON_Helper.equalInJSON(this.Settings, other.Settings, null);
        }
    }

    /// <summary>
    /// A playback snapshot: wall-clock time, stream position, pause and live flags, and a host
    /// name. getSerializedJObj and getFromJSON are a matching pair.
    /// </summary>
    public class Timestamp
    {
        [JsonConverter(typeof(UTCDateTimeConverter))]
        public DateTime ExactTime { get; set; }
        public DateTime StreamPosition { get; set; }
        public bool IsPaused { get; set; }
        public bool isLive { get; set; }
        public string NatHost { get; set; }

        public JObject getSerializedJObj()
        {
            var jobj = new JObject();
            jobj["IsLive"] = this.isLive;
            jobj["IsPaused"] = this.IsPaused;
            // ToBinary keeps the DateTime's Kind together with its ticks, so FromBinary in
            // getFromJSON restores the same instant and Kind.
            jobj["ExactTime"] = this.ExactTime.ToBinary();
            jobj["StreamPosition"] = this.StreamPosition.ToBinary();
            jobj["NatHost"] = this.NatHost;
            return jobj;
        }

        public static Timestamp getFromJSON(JObject jobj)
        {
            // Every key written by getSerializedJObj must be present; a missing flag, time or host
            // makes this throw.
            return new Timestamp()
            {
                isLive = (bool)jobj["IsLive"],
                IsPaused = (bool)jobj["IsPaused"],
                ExactTime = DateTime.FromBinary(jobj["ExactTime"].ToObject<long>()),
                StreamPosition = DateTime.FromBinary(jobj["StreamPosition"].ToObject<long>()),
                NatHost = jobj["NatHost"].ToString()
            };
        }

        public override string ToString()
        {
            var result = "";
            result += "Exact Time: " + this.ExactTime;
            result += "\tStreamposition: " + this.StreamPosition;
            if (this.isLive)
                result += "\t[live]";
            if (!String.IsNullOrWhiteSpace(NatHost))
                result += "\tvia " + NatHost;
            return result;
        }
    }

    public class StreamingStatus
    {
        public static PlayerManager.Playerstatus getPlayerStatus(string statusname)
        {
            var status = PlayerManager.Playerstatus.Unknown;
            // Enum.TryParse without ignoreCase is case-sensitive, so the name must match a
            // Playerstatus member exactly.
            Enum.TryParse<PlayerManager.Playerstatus>(statusname, out status);
            return status;
        }

        #region Properties
        public int PlayerId { get; set; }
        public string CurrentlyWatching { get; set; }
        public string CurrentlyWatching_URL { get; set; }
        public string PlayerStatus { get; set; }
        #endregion

        /// <summary>
        /// Create a new progress information for a player.
        /// </summary>
        public StreamingStatus(int playerid, string currentlyWatching, string currentlyWatching_url, string playerStatus)
        {
            this.PlayerId = playerid;
            this.CurrentlyWatching = currentlyWatching;
            this.CurrentlyWatching_URL = currentlyWatching_url;
            this.PlayerStatus = playerStatus;
        }



        /// <summary>
        /// Gets a JObject contianing the complete information of this struct.
        /// </summary>
        public JObject getJsonObj()
        {
            var progressObj = new JObject();
            progressObj.Add("PlayerId", JToken.FromObject(this.PlayerId));
            // A null name or URL is stored as an explicit JSON null, so these keys are always
            // present.
            progressObj.Add("CurrentlyWatching", this.CurrentlyWatching != null ? JToken.FromObject(this.CurrentlyWatching) : new JValue((object)null));
            progressObj.Add("CurrentlyWatching_URL", this.CurrentlyWatching_URL != null ? JToken.FromObject(this.CurrentlyWatching_URL) : new JValue((object)null));
            progressObj.Add("PlayerStatus", JToken.FromObject(this.PlayerStatus));
            return progressObj;
        }

        public StreamingStatus getDeepCopy()
        {
            // All four fields are an int or immutable strings, so passing them to a new instance
            // gives an independent copy.
            return new StreamingStatus(this.PlayerId, this.CurrentlyWatching, this.CurrentlyWatching_URL, this.PlayerStatus);
        }

        public override string ToString()
        {
            return this.getJsonObj().ToString(Newtonsoft.Json.Formatting.Indented);
        }
    }
}
