/*
 * Moves a player on to the playlist entry that follows the one it is playing. JSON_Init picks the
 * target player from an optional playerId, or the lowest player index when none is given. execute
 * asks the player manager which entry the player's remote control is showing, asks the current
 * playlist for the entry after it, and starts that entry on the same player through a PlayStream
 * command. If there is no current entry or no following entry, execute returns without doing
 * anything.
 */
namespace TeltaVo.Controller.Commands.Player
{
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using System.Linq;

    public class PlayNextEntry : ICommand, JSON_Parsable
    {
        public PlayerPlugin Playerplugin { get; set; }

        public PlayNextEntry(PlayerPlugin pp)
        {
            this.Playerplugin = pp;
        }

        public PlayNextEntry()
        {
        }

        /// <summary>
        /// Plays the next <see cref="TeltaVo.Model.PlaylistEntry"/> of the entry that the player currently plays.
        /// </summary>
        public void execute()
        {
            // Playerplugin must be set by the one-argument constructor or by JSON_Init before
            // execute runs, because its RemoteControl is read here.
            TeltaVo.Model.PlaylistEntry curEntry = MainController.getInstance().playerManager.getEntryFromRemote(this.Playerplugin.RemoteControl);

            //no player running, dont execute
            if (curEntry == null)
                return;

            TeltaVo.Model.PlaylistEntry pe = MainController.getInstance().playlistController.CurrentPlaylist.getNext(curEntry);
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
                // A negative playerId means none was given, so the smallest key of the
                // index-to-player map is used. For example, keys {2, 5} select player 2, and an
                // empty map throws.
                if (index2Player.Count <= 0)
                    throw new System.Exception("No player running, can't use " + Name + " Command");
                else
                    playerId = index2Player.Keys.Min();
            }

            // A non-negative playerId that is not a key in the map makes the dictionary indexer
            // throw KeyNotFoundException.
            this.Playerplugin = index2Player[playerId];
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name,
                "Makes the specified player play the next entry",
                new JSONCommand_Contract.Property("playerId", "int", "Zerobased index of a player, if not given first available player is used", false)
            );
        }

        public string Name
        {
            get
            {
                return "PlayNextEntry";
            }
        }
    }
}
