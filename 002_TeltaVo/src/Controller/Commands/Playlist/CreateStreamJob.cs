/*
 * Starts buffering for one playlist entry by calling its createStreamJob. The entry comes from the
 * constructor or, through JSON_Init, from the "index" parameter looked up in the current playlist,
 * and must be set before execute runs.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Playlist
{
    public class CreateStreamJob : ICommand, JSON_Parsable
    {

        public TeltaVo.Model.PlaylistEntry Entry { get; set; }

        public CreateStreamJob()
        {

        }

        public CreateStreamJob(TeltaVo.Model.PlaylistEntry entry)
        {
            this.Entry = entry;
        }

        public void execute()
        {
            Entry.createStreamJob();
        }

        public string Name
        {
            get { return "CreateStreamJob"; }
        }

        public void JSON_Init(JObject parameter)
        {
            // index reads as -1 when missing and is used directly as the position in the current
            // playlist's Entries.
            int index = CommandFactory_JSON.getPropertyValue<int>(parameter, "index", -1, false);
            this.Entry = MainController.getInstance().playlistController.CurrentPlaylist.Entries[index];
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name,"Creates a StreamJob (thus starts buffering) for the given playlistentry",
                new JSONCommand_Contract.Property("index","int","Zerobased index of the playlistentry",true)
            );
        }
    }
}
