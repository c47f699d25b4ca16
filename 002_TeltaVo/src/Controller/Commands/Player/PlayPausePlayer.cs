/*
 * Resumes, pauses or toggles playback on one player or on every local player. The target is either
 * a PlayerPlugin, whose RemoteControl is read when execute runs, or a RemotePlayerController
 * passed in directly. JSON_Init fills the plugin from an optional playerId and reads the switch,
 * play and applyToAllPlayers flags. execute sends each chosen controller through handlePlayer.
 * That method either toggles unconditionally or compares the wanted state with the reported status
 * and toggles only when they differ.
 */
namespace TeltaVo.Controller.Commands.Player
{
    using Newtonsoft.Json.Linq;
    using TeltaVo.Model;
    using TeltaVo.View;
    using TeltaVo.View.Components.DataGridViewCells;
    using System.Collections.Generic;
    using System.Linq;

    public class PlayPausePlayer : ICommand, JSON_Parsable
    {
        public string Name
        {
            get
            {
                return "PlayPausePlayer";
            }
        }

        public PlayerPlugin Playerplugin { get; set; }

        public RemotePlayerController Remoteplayercontroller { get; set; }

        public bool ApplyToAllPlayers { get; set; }

        /// <summary>
        /// When true, playback is toggled whatever the current status is. When false, Play gives
        /// the wanted end state instead.
        /// </summary>
        public bool Switch;

        public bool Play;

        /// <summary>
        /// Targets the first player from getPlayers and defaults to toggling. If no player is
        /// running, Playerplugin stays null. JSON_Init overwrites these choices when it runs
        /// afterwards.
        /// </summary>
        public PlayPausePlayer()
        {
            List<PlayerPlugin> l = MainController.getInstance().playerManager.getPlayers();
            if (l.Count > 0)
                this.Playerplugin = l.First();

            this.Switch = true;
        }

        public PlayPausePlayer(PlayerPlugin pp, bool dontSwitch = false, bool play = false, bool applyToAllPlayers = false)
        {
            this.Playerplugin = pp;
            this.ApplyToAllPlayers = applyToAllPlayers;

            // dontSwitch is inverted into Switch, so the default call toggles. The play argument
            // only has an effect when dontSwitch is true.
            this.Switch = !dontSwitch;
            this.Play = play;
        }

        public PlayPausePlayer(TeltaVo.Controller.RemotePlayerController rpc, bool dontSwitch = false, bool play = false, bool applyToAllPlayers = false)
        {
            // Playerplugin stays null with this constructor, so execute uses this controller
            // directly and does not read it from a plugin.
            this.Remoteplayercontroller = rpc;
            this.ApplyToAllPlayers = applyToAllPlayers;

            this.Switch = !dontSwitch;
            this.Play = play;
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> parameterDict = parameter;
            int playerId = Controller.Commands.CommandFactory_JSON.getPropertyValue<int>(parameterDict, "playerId", -1, false);
            Dictionary<int, PlayerPlugin> index2Player = MainController.getInstance().playerManager.getIndexToPlayer();

            //if no playerIndex was given
            if (playerId < 0)
            {
                if (index2Player.Count <= 0)
                    throw new System.Exception("No player running, can't use PlayPause Command");
                else
                    playerId = index2Player.Keys.Min();
            }

            this.Playerplugin = index2Player[playerId];
            
            // switch defaults to true. play is read only when switch is false, and then it
            // defaults to true, so a request with just switch set to false resumes playback.
            this.Switch = Controller.Commands.CommandFactory_JSON.getPropertyValue<bool>(parameterDict, "switch", true, false);

            //if it's not just switching the play status of the currently played entry, we need to know if the user wants to play or pause the entry
            if(!this.Switch)
                this.Play = Controller.Commands.CommandFactory_JSON.getPropertyValue<bool>(parameterDict, "play", true, false);

            this.ApplyToAllPlayers = Controller.Commands.CommandFactory_JSON.getPropertyValue<bool>(parameterDict, "applyToAllPlayers", false, false);

        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name,
                "Resumes or pauses playback of a running player",
                new JSONCommand_Contract.Property("playerId", "int", "Zerobased index of a player, if not given first available player is used", false),
                new JSONCommand_Contract.Property("switch", "bool", "Set true, if playing status should be switched dependant on the current status, default true", false),
                new JSONCommand_Contract.Property("play", "bool", "If switch is false, this determines if the player should play (true) or pause (false)", false),
                new JSONCommand_Contract.Property("applyToAllPlayers", "bool", "If true, this is applied to all local players, default is false", false)
            );
        }

        public void execute()
        {
            //apply to all players
            if (ApplyToAllPlayers)
            {

                // In this branch the single target fields are ignored. Every player from the
                // manager is handled, except those whose RemoteControl is null, which are skipped.
                foreach (TeltaVo.Controller.PlayerPlugin pp in MainController.getInstance().playerManager.getPlayers())
                {
                    if (pp.RemoteControl != null)
                        this.handlePlayer(pp.RemoteControl);
                }

                return;
            }

            // Reached only when ApplyToAllPlayers is false, so the single target is handled once.
            if (this.Remoteplayercontroller == null)
                this.Remoteplayercontroller = this.Playerplugin.RemoteControl;

            //if player has been closed already
            if (this.Remoteplayercontroller == null)
                return;

            this.handlePlayer(this.Remoteplayercontroller);
     
        }

        /// <summary>
        /// Play ^ isRunning is true only when the wanted and actual states differ. For example,
        /// Play true with a paused player toggles it to playing, and Play true with a Playing
        /// player does nothing. Any status other than Playing counts as not running.
        /// </summary>
        private void handlePlayer(TeltaVo.Controller.RemotePlayerController rpc)
        {
            if (!Switch)
            {
                bool isRunning = rpc.getPlayerStatus() == PlayerManager.Playerstatus.Playing;

                if (Play ^ isRunning)
                    rpc.playPause();
            }
            else
                rpc.playPause();


            
        }

    }
}
