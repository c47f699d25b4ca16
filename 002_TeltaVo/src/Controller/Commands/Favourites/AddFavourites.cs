/*
 * Command that turns a sequence of playlist entries into favourites gathered in a new folder,
 * which is added as a subfolder of the root favourites. Each entry's name, URL, selected quality
 * and resolver name are copied. The same player profile is attached to all of them unless the
 * settings turn that off.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Favourites
{
    public class AddFavourites : ICommand
    {
        public string ListName { get; set; }

        public IEnumerable<PlaylistEntry> Favourites { get; set; }

        public PlayerProfile playerProfile {get;set;}
        public string Name
        {
            get { return "Add Favourites"; }
        }

        public AddFavourites()
        {
        }

        public AddFavourites(string favouriteListName,IEnumerable<PlaylistEntry> favourites,PlayerProfile pp)
        {
            ListName = favouriteListName;
            playerProfile = pp;
            Favourites = favourites;
        }

        public void execute()
        {
            FavouriteFolder favSubFolder = new FavouriteFolder();
            // The folder is attached to the settings only after the loop, so an entry that fails
            // midway leaves the favourites unchanged.
            favSubFolder.Name = ListName == null ? "New Playlist" : ListName;

            foreach (var pentry in Favourites)
            {
                var streaminfo = pentry.StreamInformation;
                var pp = playerProfile;
                if (!MainSettings.getCurrent().WindowSettings.DirectlyAddPlayerProfileToFavourite)
                    pp = null;

                Favourite fav = new Favourite()
                {
                    Name = pentry.FriendlyName,
                    Address = pentry.URL,
                    Quality = streaminfo.SelectedQualityName,
                    ResolverName = streaminfo.ResolverName,
                    Player = pp
                };
                favSubFolder.Favourites.Add(fav);
            }
            MainSettings.getCurrent().Favourites.SubFolders.Add(favSubFolder);
        }
    }
}
