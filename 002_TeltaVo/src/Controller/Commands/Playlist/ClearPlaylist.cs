/*
 * Command that empties the current playlist, unregistering each entry's players from the player
 * manager before calling the playlist's Clear. JSON_Init reads no parameters, so any JSON object
 * is accepted.
 */
using Newtonsoft.Json.Linq;
using System.Linq;

namespace TeltaVo.Controller.Commands.Playlist
{
    public class ClearPlaylist : PlaylistModification_Command, ICommand, JSON_Parsable
    {
        public void execute()
        {
            foreach(Model.PlaylistEntry entry in MainController.getInstance().playlistController.CurrentPlaylist.Entries)
            {
                // Unregistering happens first, while the entries are still in the playlist being
                // enumerated.
                MainController.getInstance().playerManager.unregisterPlayers(entry);
            }
            MainController.getInstance().playlistController.CurrentPlaylist.Clear();
        }

        public void JSON_Init(JObject parameter)
        {
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Removes all entries from the Playlist", new JSONCommand_Contract.Property[0]);
        }

        public string Name
        {
            get
            {
                return "ClearPlaylist";
            }
        }
    }
}
