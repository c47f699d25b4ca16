/*
 * Starts sending a playlist entry's stream to a contact by adding a ContactStream_Sender as a
 * destination of the entry's main stream buffer. If the entry has no stream job, one is created
 * first.
 */
using TeltaVo.Plugins.StreamConsumer;
using System;
using System.Linq;

namespace TeltaVo.Controller.Commands.Connections
{
    public class ShareStream : ICommand
    {
        #region ICommand-Impl

        public string Name
        {
            get
            {
                return "ShareStream";
            }
        }

        #endregion ICommand-Impl

        public int StreamId { get; set; } 
        public Model.PlaylistEntry Entry { get; set; }
        public String ConnectionId { get; set; }
        public string ContactId { get; set; }
        public bool SendFromEnd { get; set; }

        /// <summary>
        /// Needed for JSON
        /// </summary>
        public ShareStream()
        {
        }

        public ShareStream(Model.PlaylistEntry entry, String connectionId, string contactId, int streamId = -1, bool sendFromEnd = false)
        {
            this.ContactId = contactId;
            this.ConnectionId = connectionId;
            this.Entry = entry;
            this.SendFromEnd = sendFromEnd;
            this.StreamId = streamId;

        }

        public void execute()
        {
            // Entry must be set. A missing stream job is created here so that MainStreamBuffer can
            // be read below.
            if (this.Entry.streamJob == null)
                this.Entry.createStreamJob();
            long fromIndex = -1;
            // fromIndex stays -1 when SendFromEnd is false. Otherwise it is the last buffered
            // segment index, and because Last() throws on an empty sequence, at least one segment
            // must be buffered.
            if(this.SendFromEnd)
                fromIndex = this.Entry.streamJob.MainStreamBuffer.IndicesOfBufferedSegments.Last();
            Plugins.StreamConsumer.ContactStream_Sender receiver = new ContactStream_Sender(ConnectionId, ContactId, this.Entry,this.StreamId,fromIndex,false);

            Entry.streamJob.MainStreamBuffer.addStreamDestination(receiver, true);
        }
    }
}
