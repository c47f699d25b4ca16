/*
 * Describes a contact's status message and its list of streaming statuses, and converts them to
 * JSON or to a deep copy. Both operations walk the list and call the matching method on every
 * StreamingStatus entry.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TeltaVo.Model.Contacts
{
    public class ContactStatus
    {
        public const string STATUS_ONLINE = "online";
        public const string STATUS_BUSY = "busy";
        public const string STATUS_OFFLINE = "offline";

        public string StatusMessage { get; set; }
        public List<StreamingStatus> StreamingStati { get; set; }

        public JObject getJsonObj()
        {
            var jobj = new JObject();
            jobj.Add("StatusMessage", JToken.FromObject(StatusMessage));
            var jarr = new JArray();
            // StreamingStati must not be null here, or the foreach throws.
            foreach (var ss in StreamingStati)
            {
                jarr.Add(ss.getJsonObj());
            }
            jobj.Add("StreamingStati", jarr);
            return jobj;
        }

        public ContactStatus getDeepCopy()
        {
            List<StreamingStatus> ss = new List<StreamingStatus>();
            // Each entry is copied, so the new list shares no StreamingStatus objects with this
            // one.
            foreach (var s in StreamingStati)
            {
                ss.Add(s.getDeepCopy());
            }
            return new ContactStatus() { StatusMessage = this.StatusMessage,StreamingStati = ss };
        }
    }

}
