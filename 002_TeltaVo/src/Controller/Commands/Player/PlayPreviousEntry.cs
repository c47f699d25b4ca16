/*
 * Moves a player back to the playlist entry that precedes the one it is playing. JSON_Init
 * resolves the player from an optional playerId and falls back to the lowest index in the player
 * map. execute looks up the player's current entry through its remote control and gets the earlier
 * entry from the current playlist's getPrevious. It then starts that entry on the same player with
 * PlayStream. It does nothing when no current entry is found or getPrevious returns null.
 */
namespace TeltaVo.Controller.Commands.Player
{
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using System.Linq;

    public class PlayPreviousEntry : ICommand, JSON_Parsable
    {
        public PlayerPlugin Playerplugin { get; set; }

        public PlayPreviousEntry()
        {
        }

        public PlayPreviousEntry(PlayerPlugin pp)
        {
            this.Playerplugin = pp;
        }

        /// <summary>
        /// Plays the previous <see cref="TeltaVo.Model.PlaylistEntry"/> of the entry that the player currently plays.
        /// </summary>
        public void execute()
        {
            // Playerplugin has to be set before this point, by the one-argument constructor or by
            // JSON_Init. The parameterless constructor leaves it null.
            TeltaVo.Model.PlaylistEntry curEntry = MainController.getInstance().playerManager.getEntryFromRemote(this.Playerplugin.RemoteControl);

            //no player running, dont execute
            if (curEntry == null)
                return;

            TeltaVo.Model.PlaylistEntry pe = MainController.getInstance().playlistController.CurrentPlaylist.getPrevious(curEntry);
            if (pe == null)
                return;

            new PlayStream(pe, 1, this.Playerplugin).execute();
        }

        public void JSON_Init(JObject parameter)
        {
            
            int playerId = Controller.Commands.CommandFactory_JSON.getPropertyValue<int>(parameter, "playerId", -1, false);
            Dictionary<int, PlayerPlugin> index2Player = MainController.getInstance().playerManager.getIndexToPlayer();

            //if no playerIndex was given
            if (playerId < 0)
            {
                // With no playerId given, the smallest map key is chosen; for example, keys {0, 3}
                // give player 0. An empty map throws instead.
                if (index2Player.Count <= 0)
                    throw new System.Exception("No player running, can't use " + Name +" Command");
                else
                    playerId = index2Player.Keys.Min();
            }

            // An id that is not a key in the map makes this indexer throw KeyNotFoundException.
            this.Playerplugin = index2Player[playerId];
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name, 
                "Makes the specified player play the previous entry", 
                new JSONCommand_Contract.Property("playerId", "int", "Zerobased index of a player, if not given first available player is used", false)
            );
        }

        public string Name
        {
            get
            {
                return "PlayPreviousEntry";
            }
        }
    }
}
