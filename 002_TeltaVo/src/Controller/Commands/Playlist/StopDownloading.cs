/*
 * Command that tells the stream job of one playlist entry to stop downloading. Unlike
 * RemoveStreamJob, which disposes the job, it leaves the job attached to the entry. The entry
 * comes from a constructor or from the index in the JSON parameters.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Playlist
{
    public class StopDownloading : ICommand, JSON_Parsable
    {
        public PlaylistEntry Entry { get; set; }
        public StopDownloading() { }
        public StopDownloading(PlaylistEntry entry)
        {
            this.Entry = entry;
        }

        public void execute()
        {
            // Precondition: both Entry and its streamJob must be set before execute runs.
            this.Entry.streamJob.stopDownloading();
        }

        public string Name
        {
            get
            {
                return "StopDownloading";
            }
        }

        public void JSON_Init(JObject parameter)
        {
            int entryIndex = CommandFactory_JSON.getPropertyValue<int>(parameter, "index",-1);
            this.Entry = MainController.getInstance().playlistController.CurrentPlaylist.Entries[entryIndex];
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Stops the downloading process of the given playlistentry", new JSONCommand_Contract.Property[]
            {
                new JSONCommand_Contract.Property("index","int","Zerobased index of the playlistentry",true)
            });
        }
    }
}
