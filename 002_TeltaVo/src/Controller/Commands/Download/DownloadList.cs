/*
 * Downloads a list of playlist entries with a limit on how many run at once. execute checks the
 * license and the destination folder, copies the entries into _remainingEntries, subscribes to
 * playlist entry changes and starts a background loop. That loop starts one child command per
 * entry and blocks on _waitForDownloads while ParallelDownloadCount children are running. Each
 * child either merges separate audio and video streams (ConvertFile) or downloads a single file
 * (DownloadSingleEntry). Com_Finished removes each finished child from RunningDownloads and its
 * entry from _remainingEntries, wakes the loop, and once both lists are empty raises Finished and
 * shows a summary. If a pending entry disappears from the current playlist, the whole batch is
 * cancelled.
 */
using LansaRio;
using TeltaVo.Controller.Commands.Convert;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TeltaVo.Plugins.Converter;
using TeltaVo.Controller.Commands.Playlist;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Download {
    public class DownloadList : LongLasting, InformsWhenFinished, JSON_Parsable {
        public string Name { get { return "DownloadList"; } }

        public event EventHandler<object> Finished;
        public List<LongLasting> RunningDownloads { get; private set; }
        public bool Canceled { get; private set; }
        public string Path { get; set; }
        public List<PlaylistEntry> EntryList { get; private set; }
        /// <summary>
        /// Holds one exception per failed entry, filled from failed conversions in Com_Finished. A
        /// non-zero count turns the final summary into an error message.
        /// </summary>
        public Dictionary<PlaylistEntry, Exception> OccuredExceptions { get; private set; }
        public bool RemoveDownloadedEntries { get; private set; }
        public bool AutoMerge { get; private set; }
        /// <summary>
        /// Amount of downloads that should run parallel. If more element must be downloaded, the thread will wait until a downlaod finished
        /// </summary>
        public int ParallelDownloadCount { get; private set; }
        /// <summary>
        /// Entries not yet finished. It is a copy of EntryList made in execute, so EntryList keeps
        /// its contents while this list shrinks to empty when the batch is done.
        /// </summary>
        private List<PlaylistEntry> _remainingEntries;
        /// <summary>
        /// Target names already given out by this batch, so two entries with the same friendly name
        /// get different files even before either file exists on disk.
        /// </summary>
        private HashSet<string> _usedFilenames = new HashSet<string>();
        private Dictionary<string, PlaylistEntry> _convertIds = new Dictionary<string, PlaylistEntry>(); //Saves the ids of entries that should be post-converted
        /// <summary>
        /// Set by Com_Finished and Cancel to wake the start loop, which resets it after each wait.
        /// </summary>
        private ManualResetEventSlim _waitForDownloads = new ManualResetEventSlim();

        public DownloadList() {
            EntryList = new List<Model.PlaylistEntry>();
            Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            AutoMerge = true;
            RemoveDownloadedEntries = false;
            ParallelDownloadCount = 3;
            OccuredExceptions = new Dictionary<PlaylistEntry, Exception>();
        }

        /// <summary>
        /// RemoveDownloadedEntries defaults to false here, while DownloadFeedEntries passes true by
        /// default.
        /// </summary>
        public DownloadList(List<PlaylistEntry> entries, string path = null, bool autoMerge = true, bool removeDownloadedEntries = false, int parallelDownloadCount = 3) {
            this.EntryList = entries;
            this.Path = path;
            this.AutoMerge = autoMerge;
            this.RemoveDownloadedEntries = removeDownloadedEntries;
            this.ParallelDownloadCount = parallelDownloadCount;
            this.OccuredExceptions = new Dictionary<PlaylistEntry, Exception>();
        }

        public void execute() {
            if (!MainController.licenseManagment.HasFullLicense) throw new MissingFullLicenseException("Full license necessary to download lists of entries");
            // A null path falls back to the desktop folder. A given path must exist, and an
            // exception from Directory.Exists also counts as invalid; in that case the user is
            // told and execute returns without starting anything.
            if (Path == null) {
                Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            } else {
                bool hasErrors = false;
                try {
                    if (!System.IO.Directory.Exists(Path)) {
                        hasErrors = true;
                    }
                } catch (Exception) {
                    hasErrors = true;
                }

                if (hasErrors) {
                    Model.Message m = new Model.Message("Invalid path", "Given destination path is invalid, download was canceled. Path was: " + Path, Model.Message.MessageType.Error);
                    MainController.getInstance().informUser(m);
                    return;
                }
            }


            _remainingEntries = new List<PlaylistEntry>(EntryList);
            RunningDownloads = new List<LongLasting>();


            // The handler is attached before the loop starts, so an entry removed while the batch
            // runs is noticed from the first download on.
            MainController.getInstance().playlistController.EntryChanged += PlaylistController_EntryChanged;
            Task.Run(() => {
                if (System.Threading.Thread.CurrentThread.Name == null) System.Threading.Thread.CurrentThread.Name = "DownloadList Thread";
                // Example with ParallelDownloadCount 3 and five entries: entries 0 to 2 start at
                // once; at i = 3 three children are running, so the loop waits until a completion
                // sets the event, resets it and starts entry 3, and entry 4 is handled the same
                // way.
                for (int i = 0; i < EntryList.Count; i++) {
                    if (RunningDownloads.Count >= ParallelDownloadCount) {
                        _waitForDownloads.Wait();
                        _waitForDownloads.Reset();
                    }
                    // Checked after the wait, so the event that Cancel sets wakes the loop and it
                    // exits without starting more children.
                    if (Canceled)
                        return;
                    PlaylistEntry currentEntry = EntryList[i];
                    startNewDownload(currentEntry);
                }
            });
        }

        private void startNewDownload(PlaylistEntry entry) {
            // The target name is the folder plus the cleaned friendly name. For streams with
            // separate video and audio and AutoMerge on, the merge settings' extension replaces
            // the stream extension.
            string basicFileName = System.IO.Path.Combine(Path, Common.getCleanFileName(entry.FriendlyName));

            string targetFilename = entry.StreamInformation.SelectedQuality.Extension;
            bool needsPostConvert = entry.StreamInformation.SelectedQuality.SeperatedVideoAndAudio;
            ConverterSettings concatOrMergeSettings = ConverterSettings.MergeSettings().getCopy();
            if (AutoMerge && needsPostConvert) {
                targetFilename = concatOrMergeSettings.Extension;
            }

            string finalFilename = basicFileName + "." + targetFilename;
            int c = 1;
            // Example: if "Clip.mp4" exists on disk or is already reserved, the loop tries
            // "Clip_1.mp4", then "Clip_2.mp4", and so on until a name is free.
            while (File.Exists(finalFilename) || _usedFilenames.Contains(finalFilename)) {
                finalFilename = basicFileName + "_" + c + "." + targetFilename;
                c++;
            }

            _usedFilenames.Add(finalFilename);

            LongLasting newPart = null;
            if (AutoMerge && needsPostConvert) {
                concatOrMergeSettings.OutputFile = finalFilename;
                // A random id is stored with its entry in _convertIds and is added as a prefix to
                // the name passed to ConvertFile.
                string id = Common.getRandomStr();
                _convertIds.Add(id, entry);
                newPart = new ConvertFile(concatOrMergeSettings, entry, id + "_" + finalFilename);
            } else {
                newPart = new DownloadSingleEntry(entry, finalFilename);
            }

            // The child is added under the lock before it is queued, so the count the loop checks
            // already includes it when it next compares against ParallelDownloadCount.
            lock (RunningDownloads) RunningDownloads.Add(newPart);

            newPart.Finished += Com_Finished;
            MainController.getInstance().commandQueue.enqueueCommand(newPart);
        }

        private void Com_Finished(object sender, object e) {


            LongLasting s = (LongLasting)sender;
            Model.PlaylistEntry entry = null;
            // The finished entry is read from whichever child type raised the event; only
            // conversion failures are recorded in OccuredExceptions.
            if (s is DownloadSingleEntry) {
                entry = ((DownloadSingleEntry)s).Entry;
            }
            if (s is ConvertFile) {
                entry = ((ConvertFile)s).Entry;
                if (e is Exception) {
                    var ex = e as ConversionFailedException;
                    if (entry != null)
                        OccuredExceptions.Add(entry, ex);
                }
            }

            // The entry leaves _remainingEntries before any playlist removal is queued below, so
            // PlaylistController_EntryChanged, which inspects only this list, does not cancel the
            // batch when this entry is removed.
            lock (_remainingEntries) _remainingEntries.Remove(entry);
            lock (RunningDownloads) RunningDownloads.Remove(s);
            s.Finished -= Com_Finished;

            MainController.writeDebug(this, "Finished download/conversion of " + entry.FriendlyName + " - " + _remainingEntries.Count + " downloads/conversions left.");



            // A finished entry that is no longer in the current playlist cancels the batch and
            // returns before the loop is woken.
            if (!MainController.getInstance().playlistController.CurrentPlaylist.Entries.Contains(entry) && !Canceled) {
                MainController.getInstance().informUser(new Model.Message("Batch download canceled", "Canceled because playlistentry " + entry.FriendlyName + " was removed", Model.Message.MessageType.Info, null, 30));
                Cancel();
                return;
            }

            if (this.RemoveDownloadedEntries) {
                MainController.getInstance().commandQueue.enqueueCommand(new RemovePlaylistEntries(entry, true));
            }


            // Wakes the start loop so that a waiting entry can begin in the freed slot.
            _waitForDownloads.Set();


            // The batch is complete only when no child is running and no entry is pending; only
            // then is the EntryChanged handler detached and the summary shown.
            if (RunningDownloads.Count <= 0 && _remainingEntries != null && _remainingEntries.Count == 0) {
                if (Finished != null) Finished.Invoke(this, this);
                removeListener();
                MainController.getInstance().playlistController.EntryChanged -= PlaylistController_EntryChanged;

                string info = "All streams have been saved to " + Path;
                Model.Message.MessageType type = Model.Message.MessageType.Info;

                if (this.OccuredExceptions.Count() > 0) {
                    info = OccuredExceptions.Count() + " errors occured while downloading streams to " + Path + "\n\nSome downloaded streams may contain errors, check the log for more infos.";
                    type = Model.Message.MessageType.Error;
                }

                // The summary offers a button that queues an OpenFolder command for the
                // destination.
                List<MessageOption> options = new List<MessageOption>() {
                   new MessageOption("Open destination folder", () => {
                        MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.IO.OpenFolder(this.Path));
                    },"Open destination folder")
                };


                MainController.getInstance().informUser(new Model.Message("Download complete", info, type, null, 35, options));
            }
        }

        /// <summary>
        /// Works on a copy taken under the lock, so the shared list is not held while the user is
        /// informed. The first pending entry missing from the current playlist cancels the batch.
        /// </summary>
        private void PlaylistController_EntryChanged(object s, PlaylistEntry.Status status) {
            if (Canceled)
                return;

            List<PlaylistEntry> tmpList;
            lock (_remainingEntries) {
                tmpList = new List<PlaylistEntry>(_remainingEntries);
            }
            foreach (PlaylistEntry e in tmpList) {
                if (!MainController.getInstance().playlistController.CurrentPlaylist.Entries.Contains(e) && !Canceled) {
                    MainController.getInstance().informUser(new Model.Message("Batch download canceled", "Canceled because download/conversion for " + e.FriendlyName + " was removed", Model.Message.MessageType.Info, null, 30));
                    Cancel();
                    return;
                }
            }
        }

        /// <summary>
        /// Detaches this command from playlist changes and from every running child; with
        /// cancelCommands it also cancels each child that is not yet cancelled.
        /// </summary>
        private void removeListener(bool cancelCommands = false) {
            MainController.getInstance().playlistController.EntryChanged -= PlaylistController_EntryChanged;
            foreach (LongLasting l in RunningDownloads) {
                if (cancelCommands) {
                    if (!l.Canceled)
                        l.Cancel();
                }
                l.Finished -= Com_Finished;
            }
        }

        public void Cancel() {
            MainController.writeDebug(this, "Canceled, Remaining: " + _remainingEntries?.Count);
            // When no child was ever started or none is running, Cancel returns without setting
            // the flag.
            if (RunningDownloads == null || RunningDownloads.Count <= 0)
                return;

            if (this.Canceled)
                return;
            
            this.Canceled = true;


            // Setting the event wakes a loop that is waiting, so it sees Canceled and exits; then
            // the children are cancelled and Finished is raised with this command as the argument.
            _waitForDownloads.Set();
            removeListener(true);
            if (Finished != null) Finished(this, this);
        }



        public void JSON_Init(JObject parameter) {
            var paramDict = (IDictionary<string, JToken>)parameter;
            JToken indicesToken = null;
            // indices is required and must be an integer array. Each index is looked up in the
            // current playlist when JSON_Init runs, so the entries are fixed at that moment.
            if (!paramDict.TryGetValue("indices", out indicesToken)) {
                throw new Exception("Missing parameter indices in given parameters");
            }
            var indicesArray = CommandFactory_JSON.getArray<int>(indicesToken);
            if (indicesArray == null) {
                throw new Exception("Parameter indices is not an array of integer");
            }
            int[] indices = indicesArray.Select(jv => (int)jv).ToArray();

            this.EntryList = new List<PlaylistEntry>();
            foreach (int i in indices) {
                this.EntryList.Add(MainController.getInstance().playlistController.CurrentPlaylist.Entries[i]);
            }

            // RemoveDownloadedEntries is not read from JSON and keeps its constructor value.
            this.Path = CommandFactory_JSON.getPropertyValue<string>(paramDict, "path", null, false);
            this.AutoMerge = CommandFactory_JSON.getPropertyValue<bool>(paramDict, "autoMerge", true, false);
            this.ParallelDownloadCount = CommandFactory_JSON.getPropertyValue<int>(paramDict, "parallelDownloadCount", 3, false);
        }

        /// <summary>
        /// Describes the parameters JSON_Init reads; removeDownloadedEntries is not among them.
        /// </summary>
        public JSONCommand_Contract getContract() {
            return new JSONCommand_Contract(Name, "Downloads the streams of the given entries",
                new JSONCommand_Contract.Property("indices", "array", "Zerobased indices of the entries to download (example: [0,2,5])", true),
                new JSONCommand_Contract.Property("path", "string", "Full path to the destination directory, if none set, desktop will be used", false, typeof(View.Components.DataGridViewCells.DirectorySelectionCell)),
                new JSONCommand_Contract.Property("autoMerge", "bool", "If true, streams with seperated audio/video will automatically merged into one file, default true"),
                new JSONCommand_Contract.Property("parallelDownloadCount", "int", "Amount of parallel downloads, default 3"));
        }
    }
}
