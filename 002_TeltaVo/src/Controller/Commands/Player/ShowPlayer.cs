/*
 * Command that shows one player or all running players through their remote controllers,
 * optionally unmuting them and resuming playback. The targets are a plugin, a remote controller or
 * both; with neither set, all players from the player manager are targeted. JSON_Init can set only
 * the plugin. The command mirrors HidePlayer, calling show with Unmute and Unpause where
 * HidePlayer calls hide.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller.Commands.Player
{
    public class ShowPlayer : ICommand, JSON_Parsable
    {
        public PlayerPlugin Playerplugin { get; set; }
        public RemotePlayerController Remoteplayercontroller { get; set; }

        /// <summary>
        /// Both flags default to true and reach show unchanged.
        /// </summary>
        public bool Unmute=true;
        public bool Unpause=true;

        public ShowPlayer() { }
        public ShowPlayer(bool unmute = true, bool unpause = true)
        {
            this.Unmute = unmute;
            this.Unpause = unpause;
        }
        public ShowPlayer(PlayerPlugin pp, bool unmute = true, bool unpause = true)
        {
            this.Playerplugin = pp;
            this.Unmute = unmute;
            this.Unpause = unpause;
        }
        public ShowPlayer(RemotePlayerController rpc, bool unmute = true, bool unpause = true)
        {
            this.Remoteplayercontroller = rpc;
            this.Unmute = unmute;
            this.Unpause = unpause;
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> param = parameter;
            int playerId = CommandFactory_JSON.getPropertyValue(param, "playerId", -1);
            // A missing or negative playerId leaves Playerplugin null, which makes execute target
            // every running player rather than a first one.
            if (playerId >= 0)
            {
                Dictionary<int, PlayerPlugin> indexToPlayer = MainController.getInstance().playerManager.getIndexToPlayer();
                // An index that is not a key of the map throws KeyNotFoundException.
                this.Playerplugin = indexToPlayer[playerId];
            }
            // Missing unpause and unmute values read as true, matching the field defaults.
            this.Unpause = CommandFactory_JSON.getPropertyValue(param, "unpause",true);
            this.Unmute = CommandFactory_JSON.getPropertyValue(param, "unmute", true);
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Shows one or all players (Counterpart of HidePlayer)", new JSONCommand_Contract.Property[]
            {
                new JSONCommand_Contract.Property("playerId","int","Zerobased index of a player, if not given all available players are used"),
                new JSONCommand_Contract.Property("unmute","bool","Unmutes the player if it was muted before (otherwise nothing happens), default true"),
                new JSONCommand_Contract.Property("unpause","bool","Makes the player play again (if it was paused, else nothing happens), default true"),

            });
        }

        public void execute()
        {
            List<RemotePlayerController> rpcs = new List<RemotePlayerController>();
            // Setting both a plugin and a controller collects the controllers of both.
            if(this.Remoteplayercontroller == null && this.Playerplugin == null)
            {
                rpcs = MainController.getInstance().playerManager.getPlayers().Select(p => p.RemoteControl).ToList();
            }
            else
            {
                if(this.Playerplugin!=null) rpcs.Add(this.Playerplugin.RemoteControl);
                if (this.Remoteplayercontroller != null) rpcs.Add(this.Remoteplayercontroller);
            }
            // Null controllers are removed first; with no players, the loop does nothing.
            rpcs.RemoveAll(rpc => rpc == null);
            foreach (RemotePlayerController rpc in rpcs)
            {
                rpc.show(Unmute, Unpause);
            }
            
        }

        public string Name
        {
            get
            {
                return "ShowPlayer";
            }
        }
    }
}
