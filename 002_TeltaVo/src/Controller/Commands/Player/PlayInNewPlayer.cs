/*
 * Command that starts a playlist entry in an additional player, either by player profile name or
 * with a given player plugin, and can report completion through the Finished event. execute first
 * refuses a further player without a full license, then subscribes to the player manager's
 * PlayerAdded event if anything listens on Finished, and then asks the playlist controller to
 * start the entry. The handler raises Finished once, on a thread-pool task, for the matching
 * player.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TeltaVo.Controller.Commands.Player
{
    public class PlayInNewPlayer : ICommand, JSON_Parsable, InformsWhenFinished
    {
        public string Name
        {
            get
            {
                return "PlayInNewPlayer";
            }
        }
        public PlaylistEntry Entry { get; set; }
        public string PPName { get; set; }
        public PlayerPlugin PP { get; set; }
        public PlayInNewPlayer(PlaylistEntry entry,string playerProfileName)
        {
            this.Entry = entry;
            this.PPName = playerProfileName;
        }

        public PlayInNewPlayer(PlaylistEntry entry, PlayerPlugin pp)
        {
            this.PP = pp;
            this.Entry = entry;
        }
        public PlayInNewPlayer() { }

        public void execute()
        {
            // If any player is already running and the full license is missing,
            // MissingFullLicenseException is thrown before anything is started.
            if (MainController.getInstance().playerManager.getPlayers().Count > 0 && MainController.licenseManagment.HasFullLicense == false)
            {
                throw new MissingFullLicenseException("A full license is required to start more then one player");
            }
            // Subscribing before the start call means that a player added while startPlaylist runs
            // is still seen.
            if (this.Finished != null)
            {
                MainController.getInstance().playerManager.PlayerAdded += PlayerManager_PlayerAdded;
            }
            if (PPName == null)
            {
                MainController.getInstance().playlistController.startPlaylist(this.Entry, 1, PP);
            }
            else
            {
                // The returned plugin is stored in PP so the handler can match it; until this
                // assignment happens, PP is null and the first added player matches.
                this.PP=MainController.getInstance().playlistController.startPlaylist(this.Entry, this.PPName);    
            }
        }

        private void PlayerManager_PlayerAdded(PlayerPlugin pp)
        {
            // Only the player this command started counts; when it is not known, the first added
            // player counts. Other additions keep the handler subscribed.
            if (this.PP == null || this.PP == pp)
            {
                // Unsubscribing first makes Finished fire at most once per subscription.
                MainController.getInstance().playerManager.PlayerAdded -= PlayerManager_PlayerAdded;
                if(this.Finished!=null)
                {
                    // Finished runs on a thread-pool task, so listeners run off the thread that
                    // raised PlayerAdded.
                    Task.Run(() =>
                    {
                        this.Finished(this, pp);
                    });
                }
            }
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> param = parameter;
            int entryIndex = CommandFactory_JSON.getPropertyValue<int>(param,"index",-1,true);
            // The index is requested as required from getPropertyValue and resolved against the
            // current playlist. A missing PlayerprofileName stays null, so execute takes the
            // plugin branch of startPlaylist with a null PP.
            this.Entry = MainController.getInstance().playlistController.CurrentPlaylist.Entries[entryIndex];
            this.PPName = CommandFactory_JSON.getPropertyValue<string>(param, "PlayerprofileName",null);
        }

        // Inherited via JSON_Parsable
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(this.Name, "Plays a playlistentry in a new player", new JSONCommand_Contract.Property[]
            {
                new JSONCommand_Contract.Property("index","int","Zerobased index of the playlistentry to play",true),
                new JSONCommand_Contract.Property("PlayerprofileName","string","Name of the playerprofile to start the new player with, if not given current selected player profile is used",false,typeof(View.Components.DataGridViewCells.PlayerProfileSelectionCell))
            });
        }
        public event EventHandler<object> Finished;
    }
}
