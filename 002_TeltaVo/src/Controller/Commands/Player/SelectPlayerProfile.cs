/*
 * Makes a player profile the selected one in the player manager and records its name as the last
 * selected player in the window settings. The profile comes from a constructor, either directly or
 * by a name lookup, or from JSON_Init's optional playerProfileName. execute falls back to the
 * default profile when none was resolved.
 */
namespace TeltaVo.Controller.Commands.Player
{
    using Newtonsoft.Json.Linq;
    using TeltaVo.Model;
    using TeltaVo.View.Components.DataGridViewCells;
    using TeltaVo.View;

    public class SelectPlayerProfile : ICommand, JSON_Parsable
    {
        public string Name
        {
            get
            {
                return "SelectPlayerProfile";
            }
        }

        public string PlayerProfileName { get; private set; }

        public PlayerProfile SelectedPP;

        public SelectPlayerProfile(PlayerProfile pp)
        {
            SelectedPP = pp;
        }

        public SelectPlayerProfile(string playerProfileName)
        {
            // A null name leaves SelectedPP null, which execute later replaces with the default
            // profile.
            if (playerProfileName != null)
                SelectedPP = MainSettings.getCurrent().getPlayerProfileByName(playerProfileName);
        }

        public SelectPlayerProfile()
        {
        }

        /// <summary>
        /// selects a given profile to be the selected one.
        /// It then is applied to all players
        /// </summary>
        public void execute()
        {
            // The fallback runs before both assignments below, so the manager and the stored name
            // use the same profile object.
            if (SelectedPP == null)
                SelectedPP = PlayerProfile.getDefaultPlayerProfile();

            MainController.getInstance().playerManager.SelectedPlayerProfile = this.SelectedPP;

            TeltaVo.Model.MainSettings.getCurrent().WindowSettings.LastSelectedPlayer = SelectedPP.Name;         
        }

        public void JSON_Init(JObject parameter)
        {
            string name = Controller.Commands.CommandFactory_JSON.getPropertyValue<string>(parameter, "playerProfileName", null, false);

            // An absent name leaves SelectedPP as it was. On a freshly constructed command that is
            // null, so execute picks the default.
            if (name != null)
                SelectedPP = MainSettings.getCurrent().getPlayerProfileByName(name);
            //if null, default will be selected
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name,
                "Selects the given playerprofile as the selected one",
                new JSONCommand_Contract.Property("playerProfileName", "string", "Name of the player profile to select, if not given, default is selected", false, typeof(PlayerProfileSelectionCell))
            );
        }
    }
}
