/*
 * Command that appends the given player profile to the profile list of the current main settings;
 * the constructor only stores it, so the list changes only when execute runs.
 */
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Player
{
    public class AddPlayerProfile : ICommand
    {
        public PlayerProfile playerProfile;
        /// <param name="pp">playerprofile to add</param>
        public AddPlayerProfile(PlayerProfile pp)
        {
            playerProfile = pp;
        }

        public string Name
        {
            get
            {
                return "AddPlayerProfile";
            }
        }

        public void execute()
        {
            MainSettings.getCurrent().PlayerProfiles.Add(playerProfile);
        }

    }
}
