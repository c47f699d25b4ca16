/*
 * Removes the profile passed at construction from the current settings' PlayerProfiles collection
 * when executed. The player manager's selected profile is not changed here.
 */
namespace TeltaVo.Controller.Commands.Player
{
    using TeltaVo.Model;

    public class RemovePlayerProfile : ICommand
    {
        public PlayerProfile pp;

        public RemovePlayerProfile(PlayerProfile ppToRem)
        {
            this.pp = ppToRem;
        }

        public string Name
        {
            get
            {
                return "RemovePlayerProfile";
            }
        }

        /// <summary>
        /// removes a given <see cref="PlayerProfile">playerprofile</see>.
        /// </summary>
        public void execute()
        {
            MainSettings.getCurrent().PlayerProfiles.Remove(pp);
        }
    }
}
