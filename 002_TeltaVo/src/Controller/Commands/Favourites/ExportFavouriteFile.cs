/*
 * Command that writes one favourite, one folder or, if neither is given, the whole favourites tree
 * to a file as JSON. getJSON wraps the object's own toJSON output under a single key, either the
 * favourite tag or the folder tag. ImportFavouriteFolder looks for these same keys when it reads
 * the file back.
 */
using LansaRio.GUI;
using Ical.Net.DataTypes;
using TeltaVo.Model;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Favourites
{
    public class ExportFavouriteFile : ICommand
    {
        public static String FAVOURITE_TAG = "favourite";
        public static String FAVOURITE_FOLDER_TAG = "favouritefolder"; //must be unique so it can be extracted from json

        public String FileName;
        public Favourite Fav;
        public FavouriteFolder FavFolder;

        /// <summary>
        /// Private, so callers go through the two public constructors, each of which also sets the
        /// one object to export.
        /// </summary>
        private ExportFavouriteFile(String filename)
        {
            this.FileName = filename;
        }
        public ExportFavouriteFile(String filename, Favourite fav)
            : this(filename)
        {
            this.Fav = fav;
        }
        public ExportFavouriteFile(String filename, FavouriteFolder favFolder)
            : this(filename)
        {
            this.FavFolder = favFolder;
        }

        public string Name
        {
            get { return "ExportFavouriteFile"; }
        }

        public void execute()
        {
            String json=getJSON();
            File.WriteAllText(FileName,json);
        }

        public String getJSON()
        {
             StringBuilder strBuilder = new StringBuilder();
             strBuilder.Append("{ ");

            // The default is written back into FavFolder, so later calls on this instance export
            // the same root folder. Example output for a favourite: { "favourite": then its JSON
            // on the next line, then a closing brace.
            if (Fav == null && FavFolder == null)
                FavFolder = MainSettings.getCurrent().Favourites;

            if (Fav != null)
            {
                strBuilder.AppendLine("\"" + FAVOURITE_TAG+"\":");
                strBuilder.AppendLine(Fav.toJSON());
                strBuilder.Append("}");
            }
            if (FavFolder != null)
            {
                strBuilder.AppendLine("\"" + FAVOURITE_FOLDER_TAG + "\":");
                strBuilder.AppendLine(FavFolder.toJSON());
                strBuilder.Append("}");
            }

            return strBuilder.ToString();
        }
    }
}
