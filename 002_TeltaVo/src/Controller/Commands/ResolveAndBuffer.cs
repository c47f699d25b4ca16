/*
 * Turns either a favourite or a URL into a playlist through an asynchronous resolve command, then
 * starts a download job for the first entry of the result. execute picks the resolver, attaches
 * one of two completion handlers and starts it. The handler either hands the entries to
 * startBuffering or, on an error, schedules a delayed fresh attempt while retries remain. The
 * retry counter is shared state that is reset on every execute call and decremented once per
 * retry. JSON_Init fills the same fields from a JSON parameter object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Controller.Commands.Resolving;
using Newtonsoft.Json.Linq;
using TeltaVo.Model;
using TeltaVo.Exceptions;
using System.Threading;

namespace TeltaVo.Controller.Commands
{
    /**
     * Resolves either a given Favourite or URL and immediatly starts downloading the video
     */
    public class ResolveAndBuffer : ICommand, JSON_Parsable
    {
        public const string CommandName = "ResolveAndBuffer";
        public const string STREAM_URL_PARAMNAME = "URL";

        private ICommand resolveCommand;
        private const int SECONDS_BETWEEN_RECONNECTS = 11;
        /// <summary>
        /// Delay before each retry; the user message in tryResolvingAgain hard-codes the same 30
        /// seconds.
        /// </summary>
        private const int MS_BETWEEN_RESOLVINGS = 30 * 1000;
        /// <summary>
        /// Retries still allowed for the current run. It is copied from ResolvingRetryCount at
        /// start, so ResolvingRetryCount itself stays unchanged across runs.
        /// </summary>
        private int _resolvingRetriesLeft;

        public string Name
        {
            get { return CommandName; }
        }

        public IFavourite favourite { get; private set; }
        public string URL { get; private set; }
        public string QualityName { get; private set; }
        /// <summary>
        /// Number of extra resolve attempts after a failure. 0, the JSON default, means the first
        /// failure ends the command; with 2, up to three resolves happen.
        /// </summary>
        public int ResolvingRetryCount { get; private set; }

        public ResolveAndBuffer() { }

        public ResolveAndBuffer(IFavourite favourite)
        {
            this.favourite = favourite;
        }

        public ResolveAndBuffer(string url, string qualityName = null)
        {
            this.URL = url;
            this.QualityName = qualityName;
        }

        public void execute()
        {
            // A favourite wins over URL when both are set. The resolver raises Finished later, so
            // the matching handler is attached before execute is called.
            if (this.favourite != null)
            {
                resolveCommand = new ResolveFavourite(favourite, false);
                ((ResolveFavourite)resolveCommand).Finished += FavouriteResolve_Finished;
            }
            else
            {
                resolveCommand = new ResolveURL(URL, null, URL, false, false);
                ((ResolveURL)resolveCommand).Finished += URLResolved_Finished;
            }
            // Reset before the first attempt so that a re-executed instance gets its full retry
            // budget again.
            this._resolvingRetriesLeft = ResolvingRetryCount;
            resolveCommand.execute();
        }

        /// <summary>
        /// Runs after a failed resolve. Once the counter is zero nothing more happens and no
        /// buffering starts. Otherwise the wait and the new attempt run on a thread-pool task, so
        /// whoever raised the handler is not blocked for 30 seconds. The exception argument is not
        /// used.
        /// </summary>
        private void tryResolvingAgain(Exception ex)
        {
            if (this._resolvingRetriesLeft <= 0) return;
            this._resolvingRetriesLeft--;
            Task.Run(() =>
            {
                String message = "Resolving failed - Failed to resolve " + URL + " trying again in 30 seconds";
                MainController.writeDebug(this, message);
                Message m = new Message("Resolving failed", "Failed to resolve " + URL + " trying again in 30 seconds",
                                Message.MessageType.Info, null, 10, null);
                MainController.getInstance().informUser(m);
                Thread.Sleep(ResolveAndBuffer.MS_BETWEEN_RESOLVINGS);
                // A new resolver instance and handler subscription are built for each attempt,
                // mirroring execute, instead of re-running the previous resolver.
                if (this.favourite != null)
                {
                    resolveCommand = new ResolveFavourite(this.favourite, false);
                    ((ResolveFavourite)resolveCommand).Finished += FavouriteResolve_Finished;
                }
                else
                {
                    resolveCommand = new ResolveURL(URL, null, URL, false, false);
                    ((ResolveURL)resolveCommand).Finished += URLResolved_Finished;
                }
                resolveCommand.execute();
            });
        }

        private void URLResolved_Finished(object sender, Tuple<TeltaVo.Model.Playlist, Exception> e)
        {
            ((ResolveURL)resolveCommand).Finished -= URLResolved_Finished;

            if (e.Item2 != null)
            {
                tryResolvingAgain(e.Item2);
                return;
            }

            TeltaVo.Model.Playlist playlist = e.Item1;
            // QualityName is matched approximately against each entry's qualities, e.g. "720".
            // When it is null, each entry keeps its default quality.
            if(QualityName != null)  //set preferred stream quality
            {
                foreach (PlaylistEntry entry in playlist.Entries)
                {
                    entry.StreamInformation.setSelectedQualityByApproxName(QualityName);
                }
            }

            startBuffering(e.Item1.Entries.ToList());
        }

        /// <summary>
        /// The result pairs the favourite with its playlist; only the playlist is used.
        /// </summary>
        private void FavouriteResolve_Finished(object sender, Tuple<Tuple<IFavourite, TeltaVo.Model.Playlist>, Exception> result)
        {
            if (result.Item2 != null)
            {
                tryResolvingAgain(result.Item2);
                return;
            }

            ((ResolveFavourite)resolveCommand).Finished -= FavouriteResolve_Finished;

            TeltaVo.Model.Playlist playlist = result.Item1.Item2;
            startBuffering(playlist.Entries.ToList());
        }

        /// <summary>
        /// Only the first entry is buffered; an empty playlist ends the command silently.
        /// </summary>
        private void startBuffering(List<PlaylistEntry> entries)
        {
            if (entries.Count <= 0)
            {
                return;
            }

            ICommand cmd = new CreateStreamJob(entries.First());
            cmd.execute();
        }

        public void JSON_Init(JObject parameter)
        {
            IDictionary<string, JToken> inputParams = parameter;
            // Favourite URL
            JToken favPathTmp = null;
            // FavPath is checked first, so URL is read only when FavPath is absent. If neither key
            // exists, the command cannot be built.
            if (inputParams.TryGetValue("FavPath", out favPathTmp))
            {
                JArray favPath = CommandFactory_JSON.getArray<int>(favPathTmp);
                if (favPath != null)
                {
                    int[] favPathArray = favPath.Select(jv => (int)jv).ToArray();
                    // The integer array is a path of indexes into the favourites tree of the
                    // current settings, walked from depth 0.
                    this.favourite = FavouriteFolder.getFavouriteViaPath(favPathArray, MainSettings.getCurrent().Favourites, 0);

                }
            }
            else if(inputParams.ContainsKey(ResolveAndBuffer.STREAM_URL_PARAMNAME)) // Resolve Url
            {
                URL = CommandFactory_JSON.getPropertyValue<string>(inputParams, ResolveAndBuffer.STREAM_URL_PARAMNAME, "", true);
            }
            else
            {
                throw new MissingTaskParameterException(ResolveAndBuffer.STREAM_URL_PARAMNAME, "Either 'URL' or 'FavPath' must be provided");
            }
            // Both fields are optional: a missing QualityName keeps the default quality, and a
            // missing ResolveRetries gives no retries.
            QualityName = CommandFactory_JSON.getPropertyValue<string>(inputParams, "QualityName", null, false);
            ResolvingRetryCount = CommandFactory_JSON.getPropertyValue<int>(inputParams, "ResolveRetries", 0, false);
        }

        /// <summary>
        /// Describes the accepted JSON parameters; the names here must match the keys read in
        /// JSON_Init.
        /// </summary>
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(CommandName,
                "Resolves the given URL or Favourite, adds the result to the playlist and directly starts " +
                "buffering the new entries",
                new JSONCommand_Contract.Property[] { 
                new JSONCommand_Contract.Property("FavPath", "array", "Selected Favourite, either this or " + 
                    "URL must be given", false, typeof(View.Components.DataGridViewCells.FavouriteSelectionCell)),
                new JSONCommand_Contract.Property(ResolveAndBuffer.STREAM_URL_PARAMNAME, "string", 
                    "URL to resolve and download, if FavPath and this " +
                    " given, FavPath will be used", false, null),
                new JSONCommand_Contract.Property("QualityName", "string", "Name of the desired quality (worst, 360, 480, 720, 1080 ,best " +
                    "or whatever the stream may provide are valid values), if not given the default quality is used", false, null),
                new JSONCommand_Contract.Property("ResolveRetries", "int", "If resolving fails, " +
                    "this gives the amount of retries (will wait 30 seconds between tries), default is 0", false, null)
                });
        }
    }
}
