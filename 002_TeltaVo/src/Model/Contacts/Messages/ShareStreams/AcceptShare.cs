/*
 * Tells the offering side that a shared stream, named by its id, has been accepted, and stamps the
 * sender id through setSender.
 */
using Newtonsoft.Json.Linq;

namespace TeltaVo.Model.Contacts.Messages.ShareStreams
{
    public class AcceptShare : NetworkMessage, INeedsSenderInfo
    {
        public int StreamId { get; set; }

        public AcceptShare(int streamId, bool complete = false) : base(null)
        {
            StreamId = streamId;
        }

        public AcceptShare(JObject header, byte[] blob = null) : base(header)
        {
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }
    }
}
