/*
 * Expands a feed's cached links into one batch download or conversion. execute checks the license
 * and the feed, picks the cached link URLs (only those marked IsNew when OnlyNewEntries is set)
 * and, on a background task, queues a ResolveURLs command for them. When resolving finishes, its
 * handler builds a DownloadList or a ConvertList from the resolved playlist entries, passes this
 * command's Finished subscribers on to it and queues it. Settings come from a constructor or from
 * JSON_Init. Cancel only sets a flag that the resolve handler checks, so it has no effect once the
 * follow-up command is queued.
 */
using LansaRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TeltaVo.Plugins.Converter;
using TeltaVo.Model;
using TeltaVo.Exceptions;
using TeltaVo.Controller.Commands.Convert;
using TeltaVo.Controller.Commands.Resolving;

namespace TeltaVo.Controller.Commands.Download {
    using Playlist = TeltaVo.Model.Playlist;
    public class DownloadFeedEntries : LongLasting, InformsWhenFinished, JSON_Parsable {
        public string Name { get { return "DownloadFeedEntries"; } }

        public event EventHandler<object> Finished;
        public bool Canceled { get; private set; }
        public string Path { get; set; }
        public Feed FeedToDownloadFrom { get; private set; }
        public bool RemoveDownloadedEntries { get; private set; }
        public bool AutoMerge { get; private set; }
        /// <summary>
        /// Only download or convert entries that have not been downloaded yet and are not present in download folder
        /// </summary>
        public bool OnlyNewEntries { get; private set; }
        public int ParallelDownloadCount { get; private set; }
        /// <summary>
        /// Converter only, if set
        /// </summary>
        public ConverterSettings ConverterSetting { get; private set; }

        /// <summary>
        /// Leaves the feed null, so execute throws until JSON_Init assigns one; OnlyNewEntries
        /// starts false here, while the other constructor and JSON_Init default it to true.
        /// </summary>
        public DownloadFeedEntries() {
            this.FeedToDownloadFrom = null;
            this.Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            this.AutoMerge = true;
            this.RemoveDownloadedEntries = true;
            this.ParallelDownloadCount = 3;
            this.OnlyNewEntries = false;
        }

        /// <summary>
        /// A null path is allowed and becomes the desktop folder in execute. The converter profile
        /// is looked up now, so an unknown name throws at construction time rather than when the
        /// command runs.
        /// </summary>
        public DownloadFeedEntries(Feed feed, string path = null, bool autoMerge = true, bool removeDownloadedEntries = true, int parallelDownloadCount = 3, bool onlyNew = true, string converterSettingName = null) {
            this.FeedToDownloadFrom = feed;
            this.Path = path;
            this.AutoMerge = autoMerge;
            this.RemoveDownloadedEntries = removeDownloadedEntries;
            this.ParallelDownloadCount = parallelDownloadCount;
            this.OnlyNewEntries = onlyNew;
            if (converterSettingName != null) {
                this.ConverterSetting = MainController.getInstance().converterManager.getConverterSetting(converterSettingName);
                if (this.ConverterSetting == null) {
                    throw new ArgumentException("Unknwon name for convertersettings given: " + converterSettingName);
                }
            }
        }

        /// <summary>
        /// Returns as soon as the background task is started; results and failures reach callers
        /// only through Finished.
        /// </summary>
        public void execute() {
            if (!MainController.licenseManagment.HasFullLicense) throw new MissingFullLicenseException("Full license necessary to download all entries of a stream at once");
            if (FeedToDownloadFrom == null) throw new ArgumentException("Missing feed");
            if (Path == null) Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            // Without cached links there is nothing to resolve, so the command logs and returns.
            if (this.FeedToDownloadFrom.CachedLinks == null) {
                MainController.writeDebug(this, "No feed entries to download found");
                return;
            }

            // The URL list is built on the calling thread before the task starts. Example: three
            // cached links flagged new, old, new give two URLs when OnlyNewEntries is true and all
            // three when it is false.
            List<string> urls = FeedToDownloadFrom.CachedLinks.Where((fe) => {
                return !OnlyNewEntries || fe.IsNew;
            }).Select((fe) => {
                return fe.URL;
            }).ToList();

            Task.Run(() => {
                // Thread.Name can only be assigned once, so a pool thread that already has a name
                // keeps it.
                if (System.Threading.Thread.CurrentThread.Name == null) System.Threading.Thread.CurrentThread.Name = "DownloadFeed Thread";

                ResolveURLs rc = new Resolving.ResolveURLs(urls);
                rc.Finished += (object sender, Tuple<Playlist, Exception> e) => {
                    if (Canceled)
                        return;
                    // The result counts as failed when there is no playlist, or when the playlist
                    // is empty and an exception is present; subscribers then receive that
                    // exception as the event argument. A playlist with some entries and an
                    // exception still goes on to download those entries.
                    if (e.Item1 == null || (e.Item1.Entries.Count == 0 && e.Item2 != null)) { //Resolving failed?
                        if (Finished != null) Finished.Invoke(this, e.Item2);
                        return;
                    }

                    if (Canceled)
                        return;

                    InformsWhenFinished c = null;
                    // Without a converter profile the entries are downloaded, optionally merged,
                    // by DownloadList; with one they go to ConvertList, which gets no AutoMerge
                    // value.
                    if (ConverterSetting == null) { //Just download
                        c = new DownloadList(e.Item1.Entries.ToList(), Path, AutoMerge, RemoveDownloadedEntries, ParallelDownloadCount);
                    } else { //Use converter
                        c = new ConvertList(e.Item1.Entries.ToList(), ConverterSetting.Name, Path, ParallelDownloadCount, RemoveDownloadedEntries);
                    }
                    // This adds the subscribers present at this moment, so callers of this command
                    // see the child command's completion as its own; handlers added later are not
                    // passed on.
                    if (Finished != null) c.Finished += Finished;
                    MainController.getInstance().commandQueue.enqueueCommand(c);
                };
                MainController.getInstance().commandQueue.enqueueCommand(rc);
            });
        }

        public void Cancel() {
            if (this.Canceled)
                return;
            this.Canceled = true;
        }

        /// <summary>
        /// feedUrl is required. It is matched against each known feed's Uri ignoring case, and the
        /// first match wins.
        /// </summary>
        public void JSON_Init(Newtonsoft.Json.Linq.JObject parameter) {
            var paramDict = (IDictionary<string, Newtonsoft.Json.Linq.JToken>)parameter;
            string feedUrl = CommandFactory_JSON.getPropertyValue<string>(paramDict, "feedUrl", "", true);

            foreach (Feed f in MainController.getInstance().feedManager.Feeds) {
                if (f.Uri != null && (f.Uri.ToLower() == feedUrl.ToLower())) {
                    this.FeedToDownloadFrom = f;
                    break;
                }
            }
            if (this.FeedToDownloadFrom == null) {
                throw new ArgumentException("There is no feed with given url: " + feedUrl);
            }

            // Missing values fall back to the defaults listed in getContract; a null path is
            // replaced by the desktop folder in execute.
            this.OnlyNewEntries = CommandFactory_JSON.getPropertyValue<bool>(paramDict, "onlyNew", true, false);
            this.Path = CommandFactory_JSON.getPropertyValue<string>(paramDict, "path", null, false);
            this.AutoMerge = CommandFactory_JSON.getPropertyValue<bool>(paramDict, "autoMerge", true, false);
            this.ParallelDownloadCount = CommandFactory_JSON.getPropertyValue<int>(paramDict, "parallelDownloadCount", 3, false);
            this.RemoveDownloadedEntries = CommandFactory_JSON.getPropertyValue<bool>(paramDict, "removeDownloadedEntries", true, false);

            // The conversion profile must name an existing converter setting, otherwise an
            // ArgumentException is thrown, as in the constructor.
            string convertionProfile = CommandFactory_JSON.getPropertyValue<string>(paramDict, "conversionProfile", null, false);
            if (convertionProfile != null) {
                this.ConverterSetting = MainController.getInstance().converterManager.getConverterSetting(convertionProfile);
                if (this.ConverterSetting == null) {
                    throw new ArgumentException("Unknwon name for convertersettings given: " + convertionProfile);
                }
            }


        }

        /// <summary>
        /// Describes the parameters JSON_Init reads, with the editor cell type used to pick feed,
        /// folder and profile values.
        /// </summary>
        public JSONCommand_Contract getContract() {
            return new JSONCommand_Contract(Name, "Downloads and or converts the streams of the given feed (Requires full license)"
                , new JSONCommand_Contract.Property("feedUrl", "string", "Url of the feed with the streams to download", true, typeof(View.Components.DataGridViewCells.FeedSelectionCell)),
                new JSONCommand_Contract.Property("onlyNew", "bool", "If true only new entries will be downloaded, default is true"),
                new JSONCommand_Contract.Property("path", "string", "Full path to the destination directory, if none set, desktop will be used", false, typeof(View.Components.DataGridViewCells.DirectorySelectionCell)),
                new JSONCommand_Contract.Property("autoMerge", "bool", "If true, streams with seperated audio/video will automatically merged into one file, default true"),
                new JSONCommand_Contract.Property("parallelDownloadCount", "int", "Amount of parallel downloads, default 3"),
                new JSONCommand_Contract.Property("removeDownloadedEntries", "bool", "If true the already downloaded entries are automatically removed, default is true"),
                new JSONCommand_Contract.Property("conversionProfile", "string", "If given, the streams will be converter with the profile", false, typeof(View.Components.DataGridViewCells.ConverterProfileSelectionCell)));
        }
    }
}
