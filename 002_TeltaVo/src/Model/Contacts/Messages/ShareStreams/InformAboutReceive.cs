/*
 * Reports to a contact how far a shared stream has been received, using the index of the last
 * segment that arrived.
 */
using Newtonsoft.Json.Linq;

namespace TeltaVo.Model.Contacts.Messages.ShareStreams
{
    public class InformAboutReceive : NetworkMessage, INeedsSenderInfo
    {
        public int StreamId { get; set; }
        public long LastReceivedIndex { get; set; }

        /// <summary>
        /// When no index is given, LastReceivedIndex is -1.
        /// </summary>
        public InformAboutReceive(int streamId, long lastReceivedIndex = -1) : base(null)
        {
            this.StreamId = streamId;
            this.LastReceivedIndex = lastReceivedIndex;
        }

        public InformAboutReceive(JObject header, byte[] blob = null) : base(header)
        {
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }
    }
}
