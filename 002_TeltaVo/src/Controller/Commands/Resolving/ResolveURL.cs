/*
 * Resolves one URL, optionally with a named resolver, into a playlist. execute always hands the
 * work to a pool task. In resolve-only mode it calls ResolverManager.ResolvingTask.ResolveURL
 * directly and raises Finished with the result or the exception. Otherwise it creates a token and
 * passes the request to the shared resolver manager. The completion handler then stores the
 * outcome and raises Finished. If EntriesAddedToPlaylist has subscribers, it waits for the
 * playlist controller to report exactly those entries before raising it.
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

    public class ResolveURL : ProvidesResult<Playlist>, ICommand, JSON_Parsable
    {
        private string friendlyName;

        private bool resolveOnly;

        private bool dontAddToPlaylist;

        #region ICommand-members

        public event EventHandler<Tuple<Playlist, Exception>> Finished;

        public event EventHandler<Tuple<List<PlaylistEntry>, Exception>> EntriesAddedToPlaylist;

        /// <summary>
        /// The descriptive name of this command
        /// </summary>
        public string Name { get { return "ResolveURL"; } }

        public string URL { get; set; }

        public string URLResolver { get; set; }

        public ResolverManager.ResolverToken Token { get; private set; }

        public Playlist Result { get; private set; }

        public Exception OccuredException { get; private set; }

        #endregion

        public ResolveURL()
        {

        }

        /// <summary>
        /// dontAddToPlaylist is inverted into the token's add-to-playlist flag. In resolve-only
        /// mode neither it nor friendlyName is used.
        /// </summary>
        public ResolveURL(string url, string urlResolver = null, string friendlyName = null, bool resolveOnly = false, bool dontAddToPlaylist = false)
        {
            this.URL = url;
            this.URLResolver = urlResolver;
            this.friendlyName = friendlyName;
            this.resolveOnly = resolveOnly;
            this.dontAddToPlaylist = dontAddToPlaylist;
        }

        #region ICommand-methodes

        public void execute()
        {
            // execute returns before resolving finishes. Result and OccuredException are only
            // meaningful once Finished has fired.
            Task.Run(() =>
                {
                    if (resolveOnly)
                    {
                        // A pool thread keeps the first name it is given, so the name is only set
                        // when none exists.
                        if (System.Threading.Thread.CurrentThread.Name == null) System.Threading.Thread.CurrentThread.Name = "ResolvingOnly Thread: " + this.URL;

                        try
                        {
                            Result = ResolverManager.ResolvingTask.ResolveURL(this.URL, this.URLResolver);

                        }
                        catch (Exception ex)
                        {
                            OccuredException = ex;
                        }

                        if (Finished != null)
                        {
                            Finished(this, new Tuple<Playlist, Exception>(Result, OccuredException));                    
                        }
                    }
                    else
                    {
                        // A fresh token per execute tells this request apart from every other
                        // completion raised by the shared manager.
                        Token = new ResolverManager.ResolverToken(this.URL,friendlyName, !dontAddToPlaylist);
                        // The handler is attached before resolveURL is called, so a completion
                        // raised during that call is not missed.
                        MainController.getInstance().resolverManager.FinishedResolving += ResolverManager_FinishedResolving;
                        MainController.getInstance().resolverManager.resolveURL(this.URL, this.URLResolver, null, Token);
                    }
                }
                );

        }

        private void ResolverManager_FinishedResolving(ResolverManager.ResolverToken token, Playlist result, IFavourite ifavourite, Exception ex)
        {
            if (this.Token == token)
            {
                MainController.getInstance().resolverManager.FinishedResolving -= ResolverManager_FinishedResolving;

                Result = result;
                OccuredException = ex;

                if (Finished != null)
                {
                    // Exceptions thrown by Finished subscribers are caught and logged, so
                    // EntriesAddedToPlaylist is still processed afterwards.
                    try
                    {
                        Finished(this, new Tuple<Playlist, Exception>(result, OccuredException));
                    }
                    catch (Exception exc)
                    {
                        MainController.writeDebug(this,"Error while informing about finished resolving, error was: " + exc.Message);
                    }
                }

                if (EntriesAddedToPlaylist != null)
                {

                    // On error the event is raised at once with a null list and no waiting on the
                    // playlist.
                    if (OccuredException != null)
                    {
                        EntriesAddedToPlaylist(this, new Tuple<List<PlaylistEntry>, Exception>(null, OccuredException));
                    }
                    else
                    {
                        //Need to filter out the added entries because they are added over the event bus and theres currently no way of checking the origin
                        Action<List<PlaylistEntry>> act = null;
                        // act refers to itself so it can unsubscribe once it matches. It accepts
                        // only a list with the same length whose items are the same references as
                        // result.Entries, in the same order. Example: with result entries A and B,
                        // [A, B] matches, while [B, A] or [A] is ignored and waiting continues.
                        act = new Action<List<PlaylistEntry>>((List<PlaylistEntry> list) =>
                        {
                            if (list.Count != result.Entries.Count)
                                return;

                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i] != result.Entries[i])
                                    return;
                            }

                            MainController.getInstance().playlistController.EntriesAdded -= act;
                            EntriesAddedToPlaylist(this, new Tuple<List<PlaylistEntry>, Exception>(list, OccuredException));

                        });
                        MainController.getInstance().playlistController.EntriesAdded += act;
                    }
                }
            }
        }


        /// <summary>
        /// Fills this command's settable members from the parameter object through
        /// CommandFactory_JSON.initSimpleCommand.
        /// </summary>
        public void JSON_Init(JObject parameter)
        {
            CommandFactory_JSON.initSimpleCommand(parameter, this);
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract("ResolveURL", "Resolves an URL and adds the found streams to the playlist",
                 new JSONCommand_Contract.Property("URL", "string", "The URL pointing at the stream", required: true),
                 new JSONCommand_Contract.Property("URLResolver", "string", "The resolver to be used, omit to automatically find the correct resolver", required: false),
                 new JSONCommand_Contract.Property("friendlyName", "string", "Set a value to inform the resolver about the friendly name of the stream", required: false)
                );
        }

        #endregion
    }

}
