/*
 * Command that removes one favourite or folder by passing it, together with the root favourites of
 * the current settings, to FavouriteFolder.remove.
 */
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Favourites
{
    public class RemoveFavourite : ICommand
    {
        public IFavourite Favourite { get; set; }

        public string Name
        {
            get { return "Remove Favourite"; }
        }

        public RemoveFavourite()
        {

        }

        public RemoveFavourite(IFavourite fav)
        {
            Favourite = fav;
        }

        public void execute()
        {
            FavouriteFolder.remove(Favourite, MainSettings.getCurrent().Favourites);
        }
    }
}
