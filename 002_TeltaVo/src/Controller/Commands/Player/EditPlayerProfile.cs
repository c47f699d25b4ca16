/*
 * Command that either replaces a stored player profile with a new one at the same list position
 * or, when no new profile is given, copies the old profile's settings into the default player
 * plugin and makes that player type the window default. Afterwards it moves the player manager's
 * selection to the resulting profile if the old profile, no profile or a default profile was
 * selected.
 */
using LansaRio.Serialization;
using TeltaVo.Model;
using System;
using System.Collections.Generic;

namespace TeltaVo.Controller.Commands.Player
{
    public class EditPlayerProfile : ICommand
    {
        public PlayerProfile OldProfile;
        public PlayerProfile NewProfile;
        /// <param name="newProfile">if null all settings are tranfered to the default profile and the default profile is selected</param>
        public EditPlayerProfile(PlayerProfile oldProfile, PlayerProfile newProfile)
        {
            this.OldProfile = oldProfile;
            this.NewProfile = newProfile;
        }

        public string Name
        {
            get
            {
                return "EditPlayerProfile";
            }
        }

        public void execute()
        {
            if(this.NewProfile!=null)
            {
                // The index is read before Remove so that the new profile lands where the old one
                // was; for example, an old profile at position 2 means the new one is inserted at
                // 2.
                int index = MainSettings.getCurrent().PlayerProfiles.IndexOf(this.OldProfile);
                MainSettings.getCurrent().PlayerProfiles.Remove(this.OldProfile);
                MainSettings.getCurrent().PlayerProfiles.Insert(index, this.NewProfile);
            }
            else
            {
                // The runtime type of the settings decides which player name becomes the default;
                // a settings type not matched here leaves the default player unchanged.
                if(OldProfile.Settings is Plugins.Player.VLCSettings)
                {
                    MainSettings.getCurrent().WindowSettings.DefaultPlayer = Plugins.Player.VLC.PlayerName;
                }
                else if (OldProfile.Settings is Plugins.Player.MPVSettings)
                {
                    MainSettings.getCurrent().WindowSettings.DefaultPlayer = Plugins.Player.MPV.PlayerName;
                }
                else if (OldProfile.Settings is Plugins.Player.MPCSettings)
                {
                    MainSettings.getCurrent().WindowSettings.DefaultPlayer = Plugins.Player.MPC_Player.PlayerName;
                }
                JSON_Helper.getJSONCopy<PluginSettings>(OldProfile.Settings, PluginFactory.getInstance().Default_PlayerPlugin.Settings);
            }
            if(MainController.getInstance().playerManager.SelectedPlayerProfile == this.OldProfile || MainController.getInstance().playerManager.SelectedPlayerProfile == null || MainController.getInstance().playerManager.SelectedPlayerProfile.isDefaultProfile())
            {
                PlayerProfile profile = null;
                profile = this.NewProfile;
                // When NewProfile is null, the old profile is selected again.
                if (profile == null) profile = this.OldProfile;
                MainController.getInstance().playerManager.SelectedPlayerProfile = profile;
            }
        }
    }
}
