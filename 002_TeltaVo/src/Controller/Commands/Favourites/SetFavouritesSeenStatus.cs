/*
 * Command that marks favourites as watched or unwatched. A Favourite gets its Watched flag set
 * directly, while a FavouriteFolder is handed to setAllinnerSeen or setAllinnerUnseen. Other
 * IFavourite types in the list are skipped.
 */
using TeltaVo.Model;
using System.Collections.Generic;

namespace TeltaVo.Controller.Commands.Favourites
{
    public class SetFavouritesSeenStatus : ICommand
    {
        public List<IFavourite> Favourites { get; set; }
        public bool SetSeen { get; set; }
        public string Name
        {
            get { return "SetFavouritesSeenStatus"; }
        }

        public SetFavouritesSeenStatus()
        {
 
        }

        /// <summary>
        /// Wraps a single favourite in a one-element list, so execute handles one and many the same
        /// way.
        /// </summary>
        public SetFavouritesSeenStatus(IFavourite fav, bool seenStatus)
        {
            Favourites = new List<IFavourite>(){ fav};
            SetSeen = seenStatus;
        }
        public SetFavouritesSeenStatus(List<IFavourite> favs,bool seenStatus)
        {
            Favourites = favs;
            SetSeen = seenStatus;
        }
            

        public void execute()
        {
            foreach (var fav in Favourites)
            {
                if (fav is Favourite)
                    ((Favourite)fav).Watched = SetSeen;
                else if (fav is FavouriteFolder)
                    if (SetSeen)
                        ((FavouriteFolder)fav).setAllinnerSeen();
                    else
                        ((FavouriteFolder)fav).setAllinnerUnseen();
            }
        }
    }
}
