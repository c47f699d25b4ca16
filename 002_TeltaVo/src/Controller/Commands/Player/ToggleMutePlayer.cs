/*
 * Command that changes the mute state of one player or of all running players, either flipping it
 * or setting it to a fixed value. Targets are chosen as in HidePlayer and ShowPlayer: a plugin, a
 * controller, or all players when neither is set. For each controller, Toggle decides whether
 * IsMuted is inverted or overwritten with Mute.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller.Commands.Player
{
    public class ToggleMutePlayer : ICommand, JSON_Parsable
    {
        public PlayerPlugin Playerplugin { get; set; }
        public RemotePlayerController Remoteplayercontroller { get; set; }

        /// <summary>
        /// When Toggle is true, Mute is ignored; when it is false, Mute is assigned. For example,
        /// Toggle=false with Mute=false unmutes every target.
        /// </summary>
        public bool Toggle = true;
        public bool Mute = true;

        public ToggleMutePlayer() { }
        public ToggleMutePlayer(bool toggle = true, bool mute = true)
        {
            this.Mute = mute;
            this.Toggle = toggle;
        }
        public ToggleMutePlayer(PlayerPlugin pp, bool toggle = true, bool mute = true)
        {
            this.Playerplugin = pp;
            this.Mute = mute;
            this.Toggle = toggle;
        }
        public ToggleMutePlayer(RemotePlayerController rpc, bool toggle = true, bool mute = true)
        {
            this.Remoteplayercontroller = rpc;
            this.Mute = mute;
            this.Toggle = toggle;
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> param = parameter;
            int playerId = CommandFactory_JSON.getPropertyValue<int>(param, "playerId",-1);
            // Only a non-negative playerId narrows the target; otherwise all players are affected.
            // A non-negative index missing from the map throws.
            if (playerId >= 0)
            {
                Dictionary<int, PlayerPlugin> indexToPlayer = MainController.getInstance().playerManager.getIndexToPlayer();
                 this.Playerplugin = indexToPlayer[playerId];
            }
            // Missing toggle and mute values both default to true, so an empty JSON object flips
            // mute on all players.
            this.Toggle = CommandFactory_JSON.getPropertyValue<bool>(param, "toggle", true);
            this.Mute = CommandFactory_JSON.getPropertyValue<bool>(param, "mute", true);
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Toggles mute for one or all players", new JSONCommand_Contract.Property[]
            {
                new JSONCommand_Contract.Property("playerId","int","Zerobased index of a player, if not given all available players are used"),
                new JSONCommand_Contract.Property("mute","bool","Wether or not the player should be muted or not, only works if the value of the toggle parameter is false, default true"),
                new JSONCommand_Contract.Property("toggle","bool","If true the player mute state is toggled and the value of the mute parameter is ignored, default true",true)

            });
        }

        public void execute()
        {
            List<RemotePlayerController> rpcs = new List<RemotePlayerController>();
            if (this.Remoteplayercontroller == null && this.Playerplugin == null)
            {
                rpcs = MainController.getInstance().playerManager.getPlayers().Select(p => p.RemoteControl).ToList();
            }
            else
            {
                if (this.Playerplugin != null) rpcs.Add(this.Playerplugin.RemoteControl);
                if (this.Remoteplayercontroller != null) rpcs.Add(this.Remoteplayercontroller);
            }
            // Null controllers are removed so that IsMuted can be read and written without checks.
            rpcs.RemoveAll(rpc => rpc == null);
            foreach (RemotePlayerController rpc in rpcs)
            {
                if (!Toggle)
                {
                    rpc.IsMuted = Mute;
                    continue;
                }
                // Each player is flipped from its own current state. With mixed states, for
                // example one muted and one not, the two swap rather than line up.
                rpc.IsMuted = !rpc.IsMuted;
            }
           
        }

        public string Name
        {
            get
            {
                return "ToggleMutePlayer";
            }
        }
    }
}
