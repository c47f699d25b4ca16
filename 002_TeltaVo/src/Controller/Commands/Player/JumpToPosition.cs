/*
 * Command that moves playback of a playlist entry to a position in seconds, or back to the live
 * edge, by delegating to the player manager with an optional list of target plugins. JSON_Init
 * accepts either a playlist entry index or a player index and derives the other from it: an entry
 * selects all its players, and a player selects its entry. The GoLive flag decides whether execute
 * calls jumpToLive or jumpToPosition.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller.Commands.Player
{
    public class JumpToPosition : ICommand, JSON_Parsable
    {
        public PlaylistEntry Entry { get; set; }
        public List<PlayerPlugin> Playerplugins { get; set; }
        public int PositionInSeconds { get; set; }
        /// <summary>
        /// When true, execute ignores PositionInSeconds.
        /// </summary>
        public bool GoLive { get; set; }

        public string Name
        {
            get
            {
                return "JumpToPosition";
            }
        }

        public JumpToPosition() { }
        public JumpToPosition(PlaylistEntry entry, int positionInSeconds)
        {
            this.Entry = entry;
            this.PositionInSeconds = positionInSeconds;
            this.Playerplugins = null;

        }
        public JumpToPosition(PlaylistEntry entry,int positionInSeconds,List<PlayerPlugin> pps = null)
        {
            this.Entry = entry;
            this.PositionInSeconds = positionInSeconds;
            this.Playerplugins = pps;
            this.GoLive = false;
        }
        /// <summary>
        /// This constructor takes no position and sets GoLive, so execute jumps to live.
        /// </summary>
        public JumpToPosition(PlaylistEntry entry, List<PlayerPlugin> pps = null)
        {
            this.Entry = entry;
            this.Playerplugins = pps;
            this.GoLive = true;
        }

        public void execute()
        {
            if(GoLive)
            {
                MainController.getInstance().playerManager.jumpToLive(this.Entry, this.Playerplugins);
            }
            else
            {
                MainController.getInstance().playerManager.jumpToPosition(this.Entry, this.PositionInSeconds, this.Playerplugins);
            }
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> param = parameter;
            int entryIndex = CommandFactory_JSON.getPropertyValue<int>(param, "entryIndex",-1);
            if(entryIndex >= 0)
            {
                this.Entry = MainController.getInstance().playlistController.CurrentPlaylist.Entries[entryIndex];
            }
            this.GoLive = CommandFactory_JSON.getPropertyValue(param, "goLive", false);
            // A missing position reads as -1, which the contract also allows as a position
            // measured from the end of a live stream.
            this.PositionInSeconds = CommandFactory_JSON.getPropertyValue<int>(param, "position",-1);
            int playerId = CommandFactory_JSON.getPropertyValue<int>(param, "playerId",-1);
            Dictionary<int, PlayerPlugin> indexToPlayer = MainController.getInstance().playerManager.getIndexToPlayer();
           // Without an entry, playerId is required and must be a key of the map. That player's
           // entry is then looked up, and only that one player jumps.
           if(this.Entry == null)
            {
                if (playerId < 0) throw new Exception("Either entryIndex or playerId must be given");
                PlayerPlugin pp = null;
                if (!indexToPlayer.TryGetValue(playerId, out pp)) throw new Exception("invalid index for player given");
                this.Playerplugins = new List<PlayerPlugin>() { pp };
                this.Entry = MainController.getInstance().playerManager.getEntryFromPlayer(pp);
            }
            else
            {
                // When an entry is given, every player showing it is targeted and any playerId is
                // ignored.
                this.Playerplugins = MainController.getInstance().playerManager.getPlayers(this.Entry);
            }
            // For a stream without a fixed length, a positive position switches to going live. For
            // example, position 30 on a live stream jumps to live, while -30 stays a relative
            // jump.
            if(!this.Entry.StreamInformation.IsFixedLength && this.PositionInSeconds > 0)
            {
                this.GoLive = true;
            }

        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Makes the specified player jump to the given playback position. Either playerid or entryIndex must be given", new JSONCommand_Contract.Property[]
            {
                new JSONCommand_Contract.Property("playerId","int","Zerobased index of the player, if none entryIndex must be given"),
                new JSONCommand_Contract.Property("entryIndex","int","Zerobased index of the playlistentry, to select all players from it, can be used instead of playerId to select multiple players"),
                new JSONCommand_Contract.Property("position","int","The position in seconds to jump to, use negative value for livestreams relative to end"),
                new JSONCommand_Contract.Property("goLive","bool","Set true to go back live (only works if stream is a livestream). If this is true, position is ignored")
            });
        }
    }
}
