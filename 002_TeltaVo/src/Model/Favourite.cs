/*
 * Models a tree of favourites. Favourite holds one entry with its address, optional resolver,
 * quality and player profile. FavouriteFolder holds lists of subfolders and favourites and offers
 * recursive search, removal, watched-flag updates and JSON round trips. Within a folder, positions
 * count subfolders first and favourites after them, so a path built by getFavouritePath resolves
 * back to the same object through getFavouriteViaPath and getFavouriteViaIndex. Serialization
 * recurses through the tree, with each folder calling its children's toJSON and fromJSON.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace TeltaVo.Model
{
    public class Favourite : IFavourite
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string ResolverName { get; set; }
        public bool Watched { get; set; }
        public string Quality { get; set; }
        public PlayerProfile Player { get; set; }

        /// <summary>
        /// Optional keys are written only when they carry information: Watched only when true,
        /// ResolverName and Quality only when non-empty and not ignored, and the player profile
        /// only when present and not ignored. fromJSON restores absent keys as null or false, so a
        /// round trip keeps the values.
        /// </summary>
        public string toJSON(bool ignorePlayerProfile = false, bool ignoreQualitry = false, bool ignoreResolver = false)
        {
            JObject obj = new JObject();
            obj["Name"] = Name;
            obj["Address"] = Address;
            if (Watched)
            {
                obj["Watched"] = Watched;
            }

            if (!ignoreResolver && !String.IsNullOrEmpty(ResolverName))
            {
                obj["ResolverName"] = ResolverName;
            }

            if (!ignoreQualitry && !String.IsNullOrEmpty(Quality))
            {
                obj["Quality"] = Quality;
            }

            if (!ignorePlayerProfile && Player != null)
            {
                // The profile's JSON text is parsed back into a JObject so that it nests as an
                // object rather than as an escaped string.
                obj["PlayerProfile"] = JObject.Parse(Player.toJSON());
            }
            return obj.ToString();
        }

        public static Favourite fromJSON(string json)
        {
            JObject o = JObject.Parse(json);
            var fav = new Favourite();
            // Name and Address are required: a missing key makes the indexer return null, and the
            // ToString call then throws.
            fav.Name = o["Name"].ToString();
            fav.Address = o["Address"].ToString();
            fav.ResolverName = o["ResolverName"] == null ? null : o["ResolverName"].ToString();
            fav.Quality = o["Quality"] == null ? null : o["Quality"].ToString();
            fav.Watched = o["Watched"] == null ? false : o["Watched"].ToObject<bool>();
            var player = o["PlayerProfile"];
            // A PlayerProfile value that is present but empty is treated like a missing one.
            if (player == null || string.IsNullOrEmpty(player.ToString()))
            {
                fav.Player = null;
            }
            else
            {
                fav.Player = PlayerProfile.fromJSON(player.ToString());
            }
            return fav;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class FavouriteFolder : IFavourite
    {
        public string Name { get; set; }
        public System.Collections.Generic.List<FavouriteFolder> SubFolders = new System.Collections.Generic.List<FavouriteFolder>();
        public System.Collections.Generic.List<Favourite> Favourites = new System.Collections.Generic.List<Favourite>();

        /// <summary>
        /// Removes the folder from ff and from every folder below it, using List.Contains and
        /// List.Remove, which drop only the first match in each list. The recursion then walks the
        /// remaining subfolders, so the removed folder's own contents are not visited.
        /// </summary>
        public static void removeFolder(FavouriteFolder folderToRemove, FavouriteFolder ff)
        {
            if (ff.SubFolders.Contains(folderToRemove))
            {
                ff.SubFolders.Remove(folderToRemove);
            }

            foreach (var ffI in ff.SubFolders)
            {
                removeFolder(folderToRemove, ffI);
            }
        }

        /// <summary>
        /// Same walk as removeFolder, but over each folder's Favourites list, so the favourite is
        /// removed from every folder in the tree that holds it.
        /// </summary>
        public static void removeFavourite(Favourite f, FavouriteFolder ff)
        {
            if (ff.Favourites.Contains(f))
            {
                ff.Favourites.Remove(f);
            }

            foreach (var ffI in ff.SubFolders)
            {
                removeFavourite(f, ffI);
            }
        }

        /// <summary>
        /// Dispatches on the runtime type; an object that is neither type is left alone.
        /// </summary>
        public static void remove(IFavourite ifavToRemove, FavouriteFolder ff)
        {
            if (ifavToRemove is FavouriteFolder)
            {
                removeFolder(ifavToRemove as FavouriteFolder, ff);
            }

            if (ifavToRemove is Favourite)
            {
                removeFavourite(ifavToRemove as Favourite, ff);
            }
        }

        /// <summary>
        /// Depth-first search by reference identity, since the object casts bypass any Equals. A
        /// folder's own favourites are checked before its subfolders, the first matching folder is
        /// returned, and null means the favourite is not in the tree.
        /// </summary>
        public static FavouriteFolder getContainingFolder(Favourite f, FavouriteFolder folder)
        {
            foreach (var favouriteFolder in folder.Favourites)
            {
                if ((object)favouriteFolder == (object)f)
                {
                    return folder;
                }
            }

            foreach (var subFolder in folder.SubFolders)
            {
                var res = getContainingFolder(f, subFolder);
                if (res != null)
                {
                    return res;
                }
            }
            return null;
        }


        /// <summary>
        /// Child folders and favourites are serialized first with the same flags, so the ignore
        /// options apply to the whole subtree. The JSON is then assembled as text from the escaped
        /// name and the two prebuilt lists.
        /// </summary>
        public string toJSON(bool ignorePlayerProfile = false, bool ignoreQualitry = false, bool ignoreResolver = false)
        {
            System.Text.StringBuilder obj = new System.Text.StringBuilder();
            obj.Append("{");

            // subfolders
            var bldr = new System.Text.StringBuilder();
            LansaRio.Serialization.JSON_Helper.addList(ref bldr, SubFolders.Select(sf => sf.toJSON(ignorePlayerProfile, ignoreQualitry, ignoreResolver)).ToList(), false);
            string subFs = bldr.ToString();
            // The builder is reused for the favourites list, so it must be emptied after the
            // subfolder text is taken.
            bldr.Clear();

            // favourites
            LansaRio.Serialization.JSON_Helper.addList(ref bldr, Favourites.Select(fav => fav.toJSON(ignorePlayerProfile, ignoreQualitry, ignoreResolver)).ToList(), false);
            string favs = bldr.ToString();

            string encodedName = LansaRio.Serialization.JSON_Helper.escapeString(Name);

            LansaRio.Serialization.JSON_Helper.addKeyValuePair(ref obj, "Name", encodedName, true, false);
            LansaRio.Serialization.JSON_Helper.addKeyValuePair(ref obj, "Subfolders", subFs, false, false);
            LansaRio.Serialization.JSON_Helper.addKeyValuePair(ref obj, "Favourites", favs, false, true);

            obj.Append("}");

            return obj.ToString();
        }

        /// <summary>
        /// Collects favourites depth-first, a folder's own before those of its subfolders. The list
        /// is new but holds the same Favourite objects, so changes to them affect the tree;
        /// setAllinnerSeen and setAllinnerUnseen rely on this.
        /// </summary>
        public System.Collections.Generic.List<Favourite> getAllInnerFavourites()
        {
            System.Collections.Generic.List<Favourite> innerFavs = new System.Collections.Generic.List<Favourite>();

            innerFavs.AddRange(Favourites);
            foreach (FavouriteFolder subFolder in SubFolders)
            {
                innerFavs.AddRange(subFolder.getAllInnerFavourites());
            }

            return innerFavs;
        }

        public void setAllinnerUnseen()
        {
            foreach (var f in getAllInnerFavourites())
            {
                f.Watched = false;
            }
        }

        public void setAllinnerSeen()
        {
            foreach (var f in getAllInnerFavourites())
            {
                f.Watched = true;
            }
        }

        public static FavouriteFolder fromJSON(string json)
        {
            FavouriteFolder ff = new FavouriteFolder();
            JObject jObj = JObject.Parse(json);
            // Keys are read in any order and unknown keys are ignored; the spelling Subfolders
            // matches what toJSON writes. A missing key leaves the default value, a null Name or
            // an empty list.
            foreach (JProperty prop in jObj.Children())
            {
                switch (prop.Name)
                {
                    case "Name":
                        ff.Name = prop.Value.ToString();
                        break;
                    case "Subfolders":

                        // The value must be an array of objects; otherwise the casts throw.
                        foreach (JObject subFolder in (JArray)prop.Value)
                        {
                            ff.SubFolders.Add(fromJSON(subFolder.ToString()));
                        }
                        break;
                    case "Favourites":
                        foreach (JObject fav in (JArray)prop.Value)
                        {
                            ff.Favourites.Add(Favourite.fromJSON(fav.ToString()));
                        }
                        break;
                }
            }
            return ff;
        }


        /// <summary>
        /// returns a position coded as follows: for each depth step (of sub-favfolders) an (sorted) index is given, last number is always the index of the entry
        /// in its defining folder (position of stream or sub-favfolder)
        /// </summary>
        /// <param name="fav"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static System.Collections.Generic.List<int> getFavouritePath(IFavourite fav, FavouriteFolder folder)
        {
            if (fav is Favourite) // for streams the lookup is simpler because the sub-favfolders are always displayed top if sorted and the streams are sorted below it
            {
                var f = fav as Favourite;
                // Favourite positions are offset by the subfolder count. Example: in a folder with
                // 2 subfolders and 3 favourites, the favourite at Favourites index 1 gets position
                // 3.
                int pos = folder.Favourites.IndexOf(f);
                if (pos >= 0)
                {
                    return new System.Collections.Generic.List<int>() { (folder.SubFolders.Count + pos) };
                }

                // Otherwise each subfolder is searched in order and its index is put in front of
                // the result. Example: a favourite at index 0 of root subfolder 1, which has no
                // subfolders of its own, gives [1, 0]. Null means it was not found anywhere.
                for (int i = 0; i < folder.SubFolders.Count; i++)
                {
                    var subFolder = folder.SubFolders[i];
                    var subResult = getFavouritePath(fav, subFolder);
                    if (subResult != null)
                    {
                        return new System.Collections.Generic.List<int>() { i }.Concat(subResult).ToList();
                    }
                }

                return null;
            }
            else
            {
                var ffa = fav as FavouriteFolder;
                // Folders come first in a folder's numbering, so their index is used without an
                // offset.
                int pos = folder.SubFolders.IndexOf(ffa);
                if (pos >= 0)
                {
                    return new System.Collections.Generic.List<int>() { pos };
                }

                for (int i = 0; i < folder.SubFolders.Count; i++)
                {
                    var subFolder = folder.SubFolders[i];
                    var subResult = getFavouritePath(fav, subFolder);
                    if (subResult != null)
                    {
                        return new System.Collections.Generic.List<int>() { i }.Concat(subResult).ToList();
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// returns the object which is stored in the path specified
        /// </summary>
        /// <param name="path">location coded like in getFavouritePath(...) where last number is element-index within current folder</param>
        public static IFavourite getFavouriteViaPath(int[] path, FavouriteFolder folder, int curIndex = 0)
        {
            // Resolves path[curIndex] in this folder. If it is the last element, that result is
            // returned; otherwise it must be a folder to descend into, and a favourite in the
            // middle of a path raises ArgumentException. Example: [1, 0] takes subfolder 1 of the
            // root, then position 0 inside it.
            var curResult = getFavouriteViaIndex(path[curIndex], folder);
            if (path.Count() == curIndex + 1)
            {
                return curResult;
            }

            if (curResult is FavouriteFolder)
            {
                var subFolder = curResult as FavouriteFolder;
                curResult = getFavouriteViaPath(path, subFolder, curIndex + 1);
            }
            else
            {
                throw new System.ArgumentException("Not a valid path given");
            }

            return curResult;
        }

        public static IFavourite getFavouriteViaIndex(int index, FavouriteFolder folder)
        {
            // Valid positions run from 0 to SubFolders.Count + Favourites.Count - 1, so an empty
            // folder rejects every index.
            if (index < 0 || index > folder.SubFolders.Count + folder.Favourites.Count - 1)
            {
                throw new System.ArgumentException("Invalid index '" + index + "' given");
            }

            if (folder.SubFolders.Count > index)
            {
                return folder.SubFolders[index];
            }
            else
            {
                // Example: with 2 subfolders and 3 favourites, index 3 becomes 1 and returns
                // Favourites[1].
                index -= folder.SubFolders.Count;
                return folder.Favourites[index];
            }
        }
    }
}
