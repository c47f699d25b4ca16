/*
 * Command that appends a playlist entry to the top level of the current favourites, usable from
 * code and as a JSON command. JSON_Init resolves the entry by its index in the current playlist,
 * and the player profile by name or from the current selection. execute then builds a Favourite
 * from the entry's stream information. Without a full license, execute refuses once the top level
 * already holds two favourites.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using System.Collections.Generic;

namespace TeltaVo.Controller.Commands.Favourites
{
    public class AddFavourite : ICommand,JSON_Parsable
    {
        public string Name
        {
            get { return "AddFavourite"; }
        }
        public PlaylistEntry Entry { get; set; }
        /// <summary>
        /// May be null; execute stores it on the favourite only when it is not the default profile
        /// and the settings allow it.
        /// </summary>
        public PlayerProfile Playerprofile { get; set; }

        public AddFavourite()
        {
        }

        public AddFavourite(PlaylistEntry entry,PlayerProfile pp)
        {
            Entry = entry;
            Playerprofile = pp;
        }

        public void execute()
        {
            var hasFullLicense = MainController.licenseManagment.HasFullLicense;
            // Counts only favourites directly in the root folder, not those in subfolders.
            // Example: with 2 there, 2 > 1 holds, so an unlicensed user cannot add a third; with
            // 1, the add goes through.
            var favouritesLimitReached = MainSettings.getCurrent().Favourites.Favourites.Count > 1;
            if(!hasFullLicense && favouritesLimitReached)
                throw new TeltaVo.Exceptions.MissingFullLicenseException("Can't add more than two favourites! Get a full license to proceed.");

            var streaminfo = Entry.StreamInformation;
            PlayerProfile pp = null;
            // A default profile is stored as null, and the setting checked below can clear any
            // profile, so the favourite then has no player.
            if(Playerprofile!=null)
                pp = Playerprofile.isDefaultProfile() == true ? null : Playerprofile;

            if (!MainSettings.getCurrent().WindowSettings.DirectlyAddPlayerProfileToFavourite)
                pp = null;

            Favourite fav=new Favourite(){Name=Entry.FriendlyName,
                                                         Address=Entry.URL,
                                                         Quality=streaminfo.SelectedQualityName,
                                                         ResolverName=streaminfo.ResolverName,
                                                         Player=pp};
            MainSettings.getCurrent().Favourites.Favourites.Add(fav);
        }

        public void JSON_Init(JObject parameter)
        {
            var parameters = (IDictionary<string, JToken>)parameter;
            var entryIndex = CommandFactory_JSON.getPropertyValue<int>(parameters, "index", defaultValue: -1);
            var ppName = CommandFactory_JSON.getPropertyValue<string>(parameters, "PlayerProfileName");

            if (ppName != null)
                Playerprofile = MainSettings.getCurrent().getPlayerProfileByName(ppName);
            else
                Playerprofile = MainController.getInstance().playerManager.SelectedPlayerProfile;

            this.Entry = MainController.getInstance().playlistController.CurrentPlaylist.Entries[entryIndex];
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name, "Adds a playlistentry to the favourites",
                                        new JSONCommand_Contract.Property("index", "int", "Zerobased index of the playlistentry that will be added to favourites", required: true),
                                        new JSONCommand_Contract.Property("PlayerProfileName", "string", "The Playerprofile to set for the favourite, if not given, currently selected playerprofile",customCell:typeof(View.Components.DataGridViewCells.PlayerProfileSelectionCell)));
        }
    }
}
