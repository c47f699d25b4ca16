/*
 * Tells a contact that this side is ready to receive the shared stream with the given id.
 */
using Newtonsoft.Json.Linq;

namespace TeltaVo.Model.Contacts.Messages.ShareStreams
{
    public class ReadyToReceiveShare : NetworkMessage, INeedsSenderInfo
    {
        public int StreamId { get; set; }

        public ReadyToReceiveShare(int streamId) : base(null)
        {
            StreamId = streamId;
        }

        public ReadyToReceiveShare(JObject header, byte[] blob = null) : base(header)
        {
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }
    }
}
