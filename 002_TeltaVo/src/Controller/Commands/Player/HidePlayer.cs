/*
 * Command that hides one player or all running players through their remote controllers,
 * optionally muting and pausing them. The targets are a plugin, a remote controller or both; when
 * neither is set, every player from the player manager is targeted. JSON_Init can set only the
 * plugin, and only when a playerId is given. ShowPlayer applies the same target rules in the
 * opposite direction.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller.Commands.Player
{
    public class HidePlayer : ICommand, JSON_Parsable
    {
        public PlayerPlugin Playerplugin { get; set; }
        public RemotePlayerController Remoteplayercontroller { get; set; }

        /// <summary>
        /// Both flags default to true and are passed unchanged to hide for every target.
        /// </summary>
        public bool Mute=true;
        public bool Pause =true;

        public HidePlayer() { }
        public HidePlayer(bool mute = true, bool pause = true)
        {
            this.Mute = mute;
            this.Pause = pause;
        }
        public HidePlayer(PlayerPlugin pp, bool mute = true, bool pause = true)
        {
            this.Playerplugin = pp;
            this.Mute = mute;
            this.Pause = pause;
        }
        public HidePlayer(RemotePlayerController rpc, bool mute = true, bool pause = true)
        {
            this.Remoteplayercontroller = rpc;
            this.Mute = mute;
            this.Pause = pause;
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> param = parameter;
            int playerId = CommandFactory_JSON.getPropertyValue(param, "playerId", -1);
            // Unlike the single-player commands, a missing or negative playerId does not pick a
            // first player. Playerplugin stays null, and execute then hides all players.
            if (playerId >= 0)
            {
                Dictionary<int, PlayerPlugin> indexToPlayer = MainController.getInstance().playerManager.getIndexToPlayer();
                // A non-negative index that is not a key of the map throws KeyNotFoundException.
                this.Playerplugin = indexToPlayer[playerId];
            }
            this.Pause = CommandFactory_JSON.getPropertyValue(param, "pause", true);
            this.Mute = CommandFactory_JSON.getPropertyValue(param, "mute", true);
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Hides one or all players (Counterpart of ShowPlayer)", new JSONCommand_Contract.Property[]
            {
                new JSONCommand_Contract.Property("playerId","int","Zerobased index of the player, if not given the all running players are used"),
                new JSONCommand_Contract.Property("mute","bool","Mutes the player if it was not already muted before (otherwise nothing happens), default true"),
                new JSONCommand_Contract.Property("pause","bool","Pauses the player (if it was playing, otherwise nothing happens), default true")

            });
        }

        public void execute()
        {
            List<RemotePlayerController> rpcs = new List<RemotePlayerController>();
            // If both a plugin and a controller are set, the controllers of both are collected.
            if (this.Remoteplayercontroller == null && this.Playerplugin == null)
            {
                rpcs = MainController.getInstance().playerManager.getPlayers().Select(p => p.RemoteControl).ToList();
            }
            else
            {
                if (this.Playerplugin != null) rpcs.Add(this.Playerplugin.RemoteControl);
                if (this.Remoteplayercontroller != null) rpcs.Add(this.Remoteplayercontroller);
            }
            // Players without a remote controller are dropped here, so the loop needs no null
            // checks. An empty list makes execute do nothing.
            rpcs.RemoveAll(rpc => rpc == null);
            foreach (RemotePlayerController rpc in rpcs)
            {
                rpc.hide(Mute, Pause);
            }
           
        }

        public string Name
        {
            get
            {
                return "HidePlayer";
            }
        }
    }
}
