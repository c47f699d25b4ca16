/*
 * Resolves a favourite or a favourite folder into a playlist and reports the pair through Result
 * and Finished. In resolve-only mode, a single favourite is passed to a ResolveURL command. A
 * folder's addresses are instead resolved on a pool task through ResolverManager.resolveURLsOnly.
 * Otherwise the shared resolver manager does the work under a new token, and the handlers act only
 * on completions carrying that token. JSON_Init finds the favourite by an index path and always
 * turns resolve-only mode off.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TeltaVo.Controller.Commands.Resolving
{
    using Playlist = TeltaVo.Model.Playlist;

    public class ResolveFavourite : ProvidesResult<Tuple<IFavourite, Playlist>>, ICommand, JSON_Parsable
    {
        private bool resolveOnly;

        public IFavourite ifavourite;

        public event EventHandler<Tuple<Tuple<IFavourite, Playlist>, Exception>> Finished;

        public ResolverManager.ResolverToken Token { get; private set; }

        public string Name
        {
            get { return "ResolveFavourite"; }
        }

        /// <summary>
        /// For a folder, the player of its first favourite is returned, so the folder needs at
        /// least one favourite. Any IFavourite that is not a Favourite is cast to FavouriteFolder.
        /// </summary>
        public PlayerProfile UsedPlayerProfile
        {
            get
            {
                if (ifavourite == null)
                    return null;

                Favourite fav = null;
                if (ifavourite is Favourite)
                {
                    fav = (Favourite)ifavourite;
                }
                else
                {
                    fav = ((FavouriteFolder)ifavourite).Favourites[0];
                }

                return fav.Player;
            }
        }

        public Tuple<IFavourite, Playlist> Result { get; private set; }

        public Exception OccuredException { get; private set; }

        public ResolveFavourite()
        {

        }

        public ResolveFavourite(IFavourite fav, bool resolveOnly = false)
        {
            this.ifavourite = fav;
            this.resolveOnly = resolveOnly;
        }

        public void execute()
        {
            if (resolveOnly)
            {
                //just resolve all favourites
                if (ifavourite is Favourite)
                {
                    Favourite fav = (Favourite)ifavourite;
                    // The ResolveURL runs in resolve-only mode and reports through Com_Finished.
                    // Its dontAddToPlaylist argument is not read in that mode.
                    ResolveURL comm = new ResolveURL(fav.Address, fav.ResolverName, fav.Name, true, false);
                    comm.Finished += Com_Finished;
                    comm.execute();
                }
                else //is an folder
                {
                    FavouriteFolder folder = (FavouriteFolder)ifavourite;
                    // Each favourite becomes an (address, resolver name) pair, the input form
                    // resolveURLsOnly takes.
                    List<Tuple<string, string>> urlsAndResolver = folder.Favourites.Select(fav => new Tuple<string, string>(fav.Address, fav.ResolverName)).ToList();

                    Task.Run(() =>
                    {
                        // A pool thread keeps the first name it is given, so the name is set only
                        // when the thread has none yet.
                        if (System.Threading.Thread.CurrentThread.Name == null) System.Threading.Thread.CurrentThread.Name = "ResolvingOnly Favourite Thread: " + ifavourite.Name;
                        try
                        {
                            Result = new Tuple<IFavourite,Playlist>(ifavourite, ResolverManager.resolveURLsOnly(urlsAndResolver));
                        }
                        catch (Exception ex)
                        {
                            OccuredException = ex;
                        }

                        // On failure Result keeps its previous value, which is null on a fresh
                        // command, and the exception travels alongside it.
                        if (Finished != null)
                            Finished(this, new Tuple<Tuple<IFavourite, Playlist>, Exception>(Result, OccuredException)); 
                    });

                }

                return;
            }

            // Subscribing to both completion events catches the outcome whichever one the manager
            // raises. The handler ignores any token other than its own.
            MainController.getInstance().resolverManager.FinishedResolving_List += resolverManager_FinishedResolving;
            MainController.getInstance().resolverManager.FinishedResolving += resolverManager_FinishedResolving;

            // Both subscriptions are made before ResolveIFavourite is called, so a completion
            // raised during that call is still seen.
            Token = new ResolverManager.ResolverToken(ifavourite.Name, ifavourite.Name);
            MainController.getInstance().resolverManager.ResolveIFavourite(ifavourite, Token);
        }

        void Com_Finished(object sender, Tuple<Playlist, Exception> e)
        {
            // Only a successful result replaces Result; on error only the exception is stored.
            if (e.Item2 == null)
                Result = new Tuple<IFavourite, Playlist>(ifavourite, e.Item1);
            else
                OccuredException = e.Item2;


            if (Finished != null)
                Finished(this, new Tuple<Tuple<IFavourite, Playlist>, Exception>(Result, OccuredException));
        }

        private void resolverManager_FinishedResolving(ResolverManager.ResolverToken token, Playlist result, IFavourite ifavourite, Exception ex)
        {
            // Both subscriptions are removed on the first matching completion, so this command
            // reports once. The ifavourite parameter shadows the field, so Result pairs the
            // playlist with the favourite that the manager reported.
            if (token == Token)
            {
                MainController.getInstance().resolverManager.FinishedResolving_List -= resolverManager_FinishedResolving;
                MainController.getInstance().resolverManager.FinishedResolving -= resolverManager_FinishedResolving;
                Result = new Tuple<IFavourite, Playlist>(ifavourite, result);
                OccuredException = ex;
                if (Finished != null)
                    Finished(this, new Tuple<Tuple<IFavourite, Playlist>, Exception>(Result, OccuredException));

            }
        }


        public void JSON_Init(JObject parameter)
        {
            JObject param = parameter;
            JToken favPath;
            // FavPath is required. A missing key, or a value that is not an integer array, throws
            // with a descriptive message.
            if (!param.TryGetValue("FavPath", out favPath))
                throw new Exception("Missing parameter FavPath in given parameters");

            JArray favPathArray = null;
            try
            {
                favPathArray = CommandFactory_JSON.getArray<int>(favPath);
            }
            catch (Exception)
            {
                throw new Exception("Parameter FavPath is not an array of integer");
            }

            if (favPathArray == null)
                throw new Exception("Parameter FavPath is not an array of integer");

            // Example: FavPath [1, 0] becomes the int array {1, 0}, which getFavouriteViaPath
            // follows as indexes through the configured favourites.
            int[] favPathIndecies = favPathArray.Select(jv => (int)jv).ToArray();

            ifavourite = Model.FavouriteFolder.getFavouriteViaPath(favPathIndecies, MainSettings.getCurrent().Favourites);
            resolveOnly = false;

        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name, "Resolves a favourite and adds the result to the playlist",
                new JSONCommand_Contract.Property("FavPath", "array", "The path to the favourite to resolve, it might become incorrect when changing favourites", true, typeof(TeltaVo.View.Components.DataGridViewCells.FavouriteSelectionCell))
                );
        }
    }



}
