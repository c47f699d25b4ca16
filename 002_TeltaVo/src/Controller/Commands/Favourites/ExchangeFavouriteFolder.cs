/*
 * Command that moves a favourite folder: FavouriteFolder.removeFolder detaches it, with
 * AllFavourites as the folder passed in, and it is then appended to DestinationFolder's
 * subfolders.
 */
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Favourites
{
    class ExchangeFavouriteFolder : ICommand
    {
        public FavouriteFolder AllFavourites;
        public FavouriteFolder ExchangingFavouriteFolder;
        public FavouriteFolder DestinationFolder;

        public ExchangeFavouriteFolder(FavouriteFolder allFavourites, FavouriteFolder exchangefavFolder, FavouriteFolder destinationFolder)
        {
            this.AllFavourites = allFavourites;
            this.ExchangingFavouriteFolder = exchangefavFolder;
            this.DestinationFolder = destinationFolder;
        }

        public void execute()
        {
            FavouriteFolder.removeFolder(ExchangingFavouriteFolder, AllFavourites);
            // Unlike moving a single favourite, no target position exists here; the folder always
            // goes to the end.
            DestinationFolder.SubFolders.Add(ExchangingFavouriteFolder);
        }

        public string Name
        {
            get { return "ExchangeFavouriteFolder"; }
        }
    }
}
