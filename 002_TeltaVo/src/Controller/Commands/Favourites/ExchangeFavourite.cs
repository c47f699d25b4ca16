/*
 * Command that moves a favourite: it is first removed by FavouriteFolder.removeFavourite, with
 * AllFavourites as the folder passed in, and then placed into DestinationFolder.
 */
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Favourites
{
    public class ExchangeFavourite:ICommand
    {
        public FavouriteFolder AllFavourites;
        public Favourite ExchangingFavourite;
        public FavouriteFolder DestinationFolder;
        public int TargetIndex;

        public ExchangeFavourite(FavouriteFolder allFavourites,Favourite exchangefav,FavouriteFolder destinationFolder,int targetIndex=-1)
        {
            this.AllFavourites = allFavourites;
            this.ExchangingFavourite = exchangefav;
            this.DestinationFolder = destinationFolder;
            this.TargetIndex = targetIndex;
        }

        public void execute()
        {
            FavouriteFolder.removeFavourite(ExchangingFavourite, AllFavourites);

            // Removal runs first, so within the same folder TargetIndex counts positions after
            // removal: moving A of [A,B,C] to 2 yields [B,C,A]. A negative index appends.
            if (TargetIndex < 0)
                DestinationFolder.Favourites.Add(ExchangingFavourite);
            else
                DestinationFolder.Favourites.Insert(TargetIndex, ExchangingFavourite);
           
        }

        public string Name
        {
            get { return "ExchangeFavourite"; }
        }
    }
}
