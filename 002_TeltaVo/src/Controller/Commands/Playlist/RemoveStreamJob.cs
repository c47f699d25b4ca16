/*
 * Command that disposes the stream job of a playlist entry and clears the entry's reference to it;
 * the contract describes this as clearing the buffer. The entry is set in code or, from JSON, by
 * its playlist index.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using System.Linq;

namespace TeltaVo.Controller.Commands.Playlist
{
    public class RemoveStreamJob : ICommand, JSON_Parsable
    {
        public PlaylistEntry Entry { get; set; }
        public RemoveStreamJob() {}
        public RemoveStreamJob(PlaylistEntry entry)
        {
            this.Entry = entry;
        }

        public void execute()
        {
            if(Entry.streamJob!=null)
            {
                this.Entry.streamJob.Dispose();
            }
            // The reference is set to null whether or not a job existed, so the entry has no job
            // afterwards in both cases.
            this.Entry.streamJob = null;
        }

        public string Name
        {
            get
            {
                return "RemoveStreamJob";
            }
        }

        public void JSON_Init(JObject parameter)
        {
            // A missing index reads as -1 and is passed directly to the Entries indexer.
            int entryIndex = CommandFactory_JSON.getPropertyValue<int>(parameter,"index",-1);
            this.Entry = MainController.getInstance().playlistController.CurrentPlaylist.Entries[entryIndex];
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Removes the StreamJob from the given playlistentry (thus clears the buffer)", new JSONCommand_Contract.Property[]
            {
                new JSONCommand_Contract.Property("index","int","Zerobased index of the playlistentry",true)
            });
        }
    }
}
