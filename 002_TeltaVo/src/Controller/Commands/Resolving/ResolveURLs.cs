using System;
using System.Collections.Generic;
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Resolving
{
    using Playlist = TeltaVo.Model.Playlist;

    /// <summary>
    /// Resolves a list of address and resolver pairs under one token and can queue the resulting
    /// entries onto the current playlist.
    /// </summary>
    public class ResolveURLs : ProvidesResult<Playlist>, ICommand
    {
        private string _friendlyName;

        public string Name { get { return "ResolveURLs"; } }

        public Playlist Result { get; private set; }

        public bool AddToPlaylist { get; private set; }

        public Exception OccuredException { get; private set; }

        public event EventHandler<Tuple<Playlist, Exception>> Finished;

        public List<Tuple<string, string>> URL_Resolver { get; set; }

        public ResolverManager.ResolverToken Token { get; private set; }

        /// <summary>
        /// Creates an empty ResolveURLsCommand
        /// </summary>
        public ResolveURLs()
        {

        }

        /// <summary>
        /// Searches how to resolve the given URLs
        /// </summary>
        /// <param name="urls">list of URLs to resolve</param>
        /// <param name="addToPlaylist">should the resolved URLs be added to the playlist</param>
        /// <param name="name">friendly name</param>
        public ResolveURLs(List<string> urls, bool addToPlaylist = true, string name = null)
        {
            // A null resolver name lets the resolver manager choose a resolver for each address.
            URL_Resolver = new List<Tuple<string, string>>();
            foreach (string s in urls)
                URL_Resolver.Add(new Tuple<string, string>(s, null));

            AddToPlaylist = addToPlaylist;
            _friendlyName = name;
        }

        /// <summary>
        /// Resolves the given URLs via the given resolver
        /// </summary>
        /// <param name="urls">list of URLs</param>
        /// <param name="urlResolver">resolver to use for resolving</param>
        /// <param name="addToPlaylist">should the resolved URLs be added to the playlist</param>
        /// <param name="name">friendly name</param>
        public ResolveURLs(List<string> urls, string urlResolver, bool addToPlaylist = true, string name = null)
        {


            List<Tuple<string, string>> temp = new List<Tuple<string, string>>();
            foreach (string s in urls)
                temp.Add(new Tuple<string, string>(s, urlResolver));

            URL_Resolver = temp;
            AddToPlaylist = addToPlaylist;
            _friendlyName = name;
        }

        /// <summary>
        /// Resolves the given URLs, each with the resolver given beside it
        /// </summary>
        /// <param name="name">friendly name of the Resolve-action</param>
        /// <param name="url_resolver">list of URL to resolve with which resolver they should be resolved</param>
        public ResolveURLs(List<Tuple<string, string>> url_resolver, bool addToPlaylist = true, string name = null)
        {
            URL_Resolver = url_resolver;
            AddToPlaylist = addToPlaylist;
            _friendlyName = name;
        }

        public void execute()
        {
            // The friendly name may be null; the token label is always "URL list".
            Token = new ResolverManager.ResolverToken("URL list", _friendlyName);
            
            //If finished event or add to playlist is given then add event
            if (Finished != null || AddToPlaylist)
                MainController.getInstance().resolverManager.FinishedResolving_List += resolverManager_FinishedResolving_List;

            //Resolve 
            MainController.getInstance().resolverManager.resolveURLs(URL_Resolver, null, Token);

        }

        private void resolverManager_FinishedResolving_List(ResolverManager.ResolverToken token, Playlist result, IFavourite favourite, Exception ex)
        {
            // The list event is shared by all resolves, so only this command's token is handled.
            // The handler unsubscribes first so it runs at most once.
            if (token == Token)
            {
                MainController.getInstance().resolverManager.FinishedResolving_List -= resolverManager_FinishedResolving_List;
                Result = result;
                OccuredException = ex;

                if (Finished != null)
                    Finished(this, new Tuple<Playlist, Exception>(result, ex));

                // If resolving failed, result may be null, and nothing is then added.
                if (AddToPlaylist && result != null)
                    MainController.getInstance().commandQueue.enqueueCommand(new Commands.Playlist.AddPlaylistEntries(result.Entries));
            }
        }
    }
}
