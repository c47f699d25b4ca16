/*
 * Command that empties the root favourites by clearing both its subfolders and its direct
 * favourites; the root folder object itself stays in the settings.
 */
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Favourites
{
    public class RemoveALLFavourites : ICommand
    {
        public string Name
        {
            get { return "RemoveALLFavourites"; }
        }

        public RemoveALLFavourites()
        {

        }

        public void execute()
        {
            MainSettings.getCurrent().Favourites.SubFolders.Clear();
            MainSettings.getCurrent().Favourites.Favourites.Clear();
        }
    }
}
