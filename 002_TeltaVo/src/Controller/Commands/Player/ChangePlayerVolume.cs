/*
 * Command that sets the volume of one running player. It is built either in code, from a player
 * plugin or a remote controller, or from JSON through JSON_Init, which looks the target up in the
 * player manager's index map. execute then takes the remote controller, read from the plugin if
 * none was given, and assigns the new volume to it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller.Commands.Player
{
    public class ChangePlayerVolume : ICommand, JSON_Parsable
    {
        public PlayerPlugin Playerplugin { get; set; }
        public RemotePlayerController Remoteplayercontroller { get; set; }

        public int NewVolume = 100;

        public ChangePlayerVolume() { }
        public ChangePlayerVolume(PlayerPlugin pp,int newVolume)
        {
            this.Playerplugin = pp;
            this.NewVolume = newVolume;
        }

        public ChangePlayerVolume(RemotePlayerController rpc, int newVolume)
        {
            this.Remoteplayercontroller = rpc;
            this.NewVolume = newVolume;
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> param = parameter;
            int playerIndex = CommandFactory_JSON.getPropertyValue(param, "playerId", -1);
            Dictionary<int, PlayerPlugin> indexToPlayer = MainController.getInstance().playerManager.getIndexToPlayer();
            // A missing or negative playerId falls back to the lowest index currently in the map;
            // for example, keys {2, 5} pick player 2. An empty map throws instead.
            if(playerIndex < 0)
            {
                if (indexToPlayer.Count <= 0) throw new Exception("No player running, can't use PlayPause Command");
                playerIndex = indexToPlayer.Keys.Min();
            }

            this.Playerplugin = indexToPlayer[playerIndex];
            this.NewVolume = CommandFactory_JSON.getPropertyValue(param, "volume", -1);
            // The default of -1 marks a missing volume, so both an absent value and any negative
            // number are rejected; no upper limit is checked here.
            if (this.NewVolume < 0) throw new Exception("Missing or invalid value for parameter volume");
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Changes the volume of a running player", new JSONCommand_Contract.Property[]
            {
                new JSONCommand_Contract.Property("volume","int","The new volume in percentage",true),
                new JSONCommand_Contract.Property("playerId","int","Zerobased index of the running player, if not given first available player is used")
            });
        }

        public void execute()
        {
            // A controller passed in directly takes precedence over the plugin. If the plugin has
            // no controller either, execute returns without doing anything.
            if (this.Remoteplayercontroller == null)
            {
                this.Remoteplayercontroller = this.Playerplugin.RemoteControl;
            }
            if (this.Remoteplayercontroller == null) return;
            this.Remoteplayercontroller.Volume = this.NewVolume;
        }

        public string Name
        {
            get
            {
                return "ChangePlayerVolume";
            }
        }
    }
}
