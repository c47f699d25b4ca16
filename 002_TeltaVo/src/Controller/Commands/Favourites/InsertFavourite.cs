/*
 * Command that adds a favourite or a favourite folder to a destination folder, or to the root
 * favourites when none is given. With InsertFolderContent set, the given folder's subfolders and
 * favourites are merged into the destination instead of the folder itself being nested.
 */
using LansaRio.GUI;
using Ical.Net.DataTypes;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Favourites
{
    public class InsertFavourite : ICommand
    {
        public string Name
        {
            get { return "InsertFavourite"; }
        }

        public IFavourite NewFavourite;
        public FavouriteFolder DestinationFolder;
        public bool InsertFolderContent;

        public InsertFavourite(IFavourite newFavourite, FavouriteFolder destinationFolder = null, bool insertFolderContent = false)
        {
            this.NewFavourite = newFavourite;
            this.DestinationFolder = destinationFolder;
            this.InsertFolderContent = insertFolderContent;
        }

        public void execute()
        {
            if (DestinationFolder == null)
                DestinationFolder = MainSettings.getCurrent().Favourites;

            if (InsertFolderContent)
            {
                // Anything other than a FavouriteFolder is rejected here, before either list is
                // changed.
                if (!(NewFavourite is FavouriteFolder))
                    throw new Exception("If the InsertFolderContent parameter is true, the given NewFavourite must be a favouriteFolder.");

                var folder = NewFavourite as FavouriteFolder;

                DestinationFolder.SubFolders.AddRange(folder.SubFolders);
                DestinationFolder.Favourites.AddRange(folder.Favourites);
                return;
            }

            // An IFavourite that is neither a Favourite nor a FavouriteFolder is passed over
            // without any change.
            if(NewFavourite is Favourite)
                DestinationFolder.Favourites.Add(NewFavourite as Favourite);
            if(NewFavourite is FavouriteFolder)
                DestinationFolder.SubFolders.Add(NewFavourite as FavouriteFolder);
        }
    }
}
