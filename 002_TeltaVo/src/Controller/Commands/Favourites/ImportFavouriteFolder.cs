/*
 * Command that reads a file written by ExportFavouriteFile and adds its content to a folder, or to
 * the root favourites when none is given. The favourite tag yields a Favourite appended to the
 * folder's favourites. The folder tag yields a FavouriteFolder appended to its subfolders, and a
 * file with both keys adds both.
 */
using LansaRio.GUI;
using Ical.Net.DataTypes;
using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using LansaRio.Serialization;
using System;
using System.IO;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Favourites
{
    public class ImportFavouriteFolder : ICommand
    {
       public String FileName;

        public FavouriteFolder FavFolder;

        public string Name
        {
            get { return "ImportFavouriteFile"; }
        }

        public ImportFavouriteFolder(String filename,FavouriteFolder folder)
        {
            this.FileName = filename;
            this.FavFolder = folder;
        }

        public void execute()
        {
            if (FavFolder == null)
                FavFolder = MainSettings.getCurrent().Favourites;

              // Each value is cast to JObject and turned back into a string, since
              // Favourite.fromJSON and FavouriteFolder.fromJSON take JSON text.
              var data = JSON_Helper.parseJSON(File.ReadAllText(FileName));
              
              if (data.ContainsKey(ExportFavouriteFile.FAVOURITE_TAG))
              {
                  var favourite = Favourite.fromJSON(((JObject)data[ExportFavouriteFile.FAVOURITE_TAG]).ToString());
                  FavFolder.Favourites.Add(favourite);
              }

              if (data.ContainsKey(ExportFavouriteFile.FAVOURITE_FOLDER_TAG))
              {
                  var folder = FavouriteFolder.fromJSON(((JObject)data[ExportFavouriteFile.FAVOURITE_FOLDER_TAG]).ToString());
                  FavFolder.SubFolders.Add(folder);
              }
        }
    
    }
}
