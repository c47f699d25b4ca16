/*
 * Tells a contact to close a shared stream by id. It carries a flag saying whether everything was
 * sent and an optional reason; the flag comes from the complete argument.
 */
using Newtonsoft.Json.Linq;

namespace TeltaVo.Model.Contacts.Messages.ShareStreams
{
    public class CloseContactStream : NetworkMessage, INeedsSenderInfo
    {
        public int StreamId { get; set; }
        public bool AllSend { get; set; }
        public string Reason
        {
            get;
            set;
        }

        public CloseContactStream(int streamId, bool complete = false, string reason = null) : base(null)
        {
            this.StreamId = streamId;
            // The complete argument is stored as AllSend.
            this.AllSend = complete;
            this.Reason = reason;
        }

        public CloseContactStream(JObject header, byte[] blob = null) : base(header)
        {
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }
    }
}
