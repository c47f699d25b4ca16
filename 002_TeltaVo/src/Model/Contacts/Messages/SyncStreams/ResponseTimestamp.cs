/*
 * Reply to AskForTimestamp. It echoes the request's MessageId and carries the stream URL, an
 * optional error text and, when one exists, a Timestamp in the header. Reading the timestamp
 * parses the header once and caches it. Setting it writes the header only for non-null values, so
 * an error reply simply lacks the key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;

namespace TeltaVo.Model.Contacts.Messages.SyncStreams
{
    public class ResponseTimestamp : NetworkMessage, INeedsSenderInfo
    {
        public string MessageId { get; set; }
        public string ErrorMessage { get; set; }
        public string NatHost
        {
            get;
            set;
        }
        public string StreamURL { get; set; }

        /// <summary>
        /// Header key under which the serialized Timestamp travels.
        /// </summary>
        private const string ATTACHED_TIMESTAMP = "ATTACHED_TIMESTAMP";
        private Timestamp attachedTimestamp = null;

        [JsonIgnore]
        public Timestamp AttachedTimestamp
        {
            get
            {
                if (attachedTimestamp != null)
                {
                    return attachedTimestamp;
                }
                // With no header entry, null is returned, which is the case for replies sent
                // without a timestamp.
                if (Header[ATTACHED_TIMESTAMP] == null)
                {
                    return null;
                }
                try
                {
                    // A parse failure is only logged, null is returned and the next read parses
                    // again.
                    attachedTimestamp = Timestamp.getFromJSON(Header[ATTACHED_TIMESTAMP] as JObject);
                }
                catch (System.Exception e)
                {
                    MainController.writeDebug(this, "got malformed message: '" + Header[ATTACHED_TIMESTAMP].ToString(Formatting.None) + "' Exception was: " + e.Message);
                }
                return attachedTimestamp;
            }
            set
            {
                attachedTimestamp = value;
                // Setting null leaves the header without a timestamp. This includes the constructor
                // when the timestamp is unavailable.
                if (attachedTimestamp != null)
                {
                    Header[ATTACHED_TIMESTAMP] = attachedTimestamp.getSerializedJObj();
                }
            }
        }


        /// <summary>
        /// AskForTimestamp passes its own MessageId here, while InviteToWatch passes an empty one.
        /// </summary>
        public ResponseTimestamp(Timestamp timestamp, string messageId, string streamUrl, string errorMsg = null) : base(null)
        {
            this.MessageId = messageId;
            this.StreamURL = streamUrl;
            this.ErrorMessage = errorMsg;
            this.AttachedTimestamp = timestamp;
        }

        public ResponseTimestamp(JObject header, byte[] blob = null) : base(header)
        {
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }
    }
}
