/*
 * Command that quits one running player or, when CloseAll is set, every player known to the player
 * manager. JSON_Init reads closeAll first and returns at once when it is true, so playerId is then
 * never resolved; otherwise the target plugin is looked up by index. execute prefers a remote
 * controller passed in directly and falls back to the plugin's own.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller.Commands.Player
{
    public class ClosePlayer : ICommand, JSON_Parsable
    {
        public string Name
        {
            get
            {
                return "ClosePlayer";
            }
        }

        public PlayerPlugin Playerplugin { get; set; }
        public RemotePlayerController Remoteplayercontroller { get; set; }
        /// <summary>
        /// When true, execute ignores Playerplugin and Remoteplayercontroller and closes all
        /// players instead.
        /// </summary>
        public bool CloseAll { get; set; }

        public ClosePlayer() { }
        public ClosePlayer(PlayerPlugin pp, bool closeAll = false)
        {
            this.Playerplugin = pp;
            this.CloseAll = closeAll;
        }
        public ClosePlayer(RemotePlayerController rpc)
        {
            this.Remoteplayercontroller = rpc;
        }
        public void execute()
        {
            if(CloseAll)
            {
                // Calls quit on the RemoteControl of each player returned by getPlayers, in list
                // order.
                MainController.getInstance().playerManager.getPlayers().ForEach(p => p.RemoteControl.quit());
                return;
            }
            if (this.Remoteplayercontroller == null && this.Playerplugin != null)
            {
                this.Remoteplayercontroller = this.Playerplugin.RemoteControl;
            }
            // With no controller and no plugin, or a plugin that has no controller, there is
            // nothing to quit, so execute returns quietly.
            if (this.Remoteplayercontroller == null) return;
            this.Remoteplayercontroller.quit();
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> param = parameter;
            int playerIndex = CommandFactory_JSON.getPropertyValue(param, "playerId", -1);
            bool closeAll = CommandFactory_JSON.getPropertyValue(param, "closeAll", false);
            if(closeAll)
            {
                this.CloseAll = closeAll;
                return;
            }
            Dictionary<int, PlayerPlugin> indexToPlayer = MainController.getInstance().playerManager.getIndexToPlayer();
            // Without a playerId the smallest index in the map is used; for example, keys {1, 3}
            // close player 1. If no players are running, an exception is thrown.
            if (playerIndex < 0)
            {
                if (indexToPlayer.Count <= 0) throw new Exception("No player running, can't use close Command");
                playerIndex = indexToPlayer.Keys.Min();
            }

            this.Playerplugin = indexToPlayer[playerIndex];
            
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Closes one or all running players", new JSONCommand_Contract.Property[]
            {
                new JSONCommand_Contract.Property("playerId","int","Zerobased index of the player to close, if none given first available player is used"),
                new JSONCommand_Contract.Property("closeAll","bool","Optional, if true all players are closed, default is false"),
            });
        }
    }
}
