/*
 * Starts stream downloads from the GUI or from JSON commands. StartDownloadList_GUI handles
 * several entries: it asks about merging separated audio and video when FFMPEG is not set up, then
 * lets the user pick a folder and enqueues a DownloadList. StartDownload_GUI handles one entry or
 * a URL. A URL is first resolved through ResolveURL; the resulting entries go to the list or
 * single-entry path. A single entry with separate audio goes to the converter's merge, and any
 * other entry to a save dialog that enqueues DownloadSingleEntry. DownloadSingleEntry creates the
 * entry's stream job and either serves it over HTTP or attaches file writers to its buffers,
 * raising its finish events once every writer has disconnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TeltaVo.Controller.Commands.Convert;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Model;
using TeltaVo.Plugins;
using TeltaVo.Plugins.Converter;
using TeltaVo.Plugins.StreamConsumer;
using TeltaVo.View;
using TeltaVo.View.Common;
using LansaRio;
using Newtonsoft.Json;
using TeltaVo.Plugins.URLResolver;
using TeltaVo.Exceptions;
using System.Windows.Forms;
using TeltaVo.Controller.Commands.Resolving;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Plugins.UserInterfaces;
using System.IO;

namespace TeltaVo.Controller.Commands.Download
{
    public class StartDownloadList_GUI : ICommand
    {
        public string Name
        {
            get
            {
                return "StartDownload_GUI";
            }
        }


        public List<PlaylistEntry> Entries { get; set; }

        public int? StartSeconds { get; set; }

        public String URL { get; set; }

        public StartDownloadList_GUI(List<PlaylistEntry> entries) : this()
        {
            this.Entries = entries;
        }
        public StartDownloadList_GUI() { }

        /// <summary>
        /// The static execute runs on a thread pool task; its folder dialog is later marshalled to
        /// the UI thread.
        /// </summary>
        public void execute()
        {
            Task.Run(() => {
                StartDownloadList_GUI.execute(this.Entries);
            });
            
        }

        /// <summary>
        /// Also called by StartDownload_GUI when a URL resolves to more than one entry.
        /// </summary>
        public static void execute(List<PlaylistEntry> entries)
        {
            // The flags are OR-ed together, so one entry with separated audio and video is enough
            // to ask about merging.
            var mergePossible = false;
            foreach (var entry in entries) {
                mergePossible |= entry.StreamInformation.SelectedQuality.SeperatedVideoAndAudio;
            }

            var automerge = true;
            if (mergePossible) {
                // The user is asked only when the converter manager is not set up; otherwise
                // automerge stays true silently. Cancel aborts, and No downloads without merging.
                // Yes opens the FFMPEG setup wizard, and the whole start is aborted if the
                // wizard's check fails.
                if (!MainController.getInstance().converterManager.CorrectlySetup) {
                    var result = MessageBox.Show("Some of the selected streams have seperated audio and video.\nWhen FFMPEG is setup correctly, they are merged automatically.\nSet FFMPEG and merge the streams?", "Merge streams?", MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.Cancel) {
                        return;
                    }
                    if (result == DialogResult.No) {
                        automerge = false;
                    }
                    if(result == DialogResult.Yes) {
                        if (!((PluginFactory.getInstance().getPluginInstance(typeof(FFMPEG_Converter))) as FFMPEG_Converter).FFMPEG_ConverterSettings.checkSettings_WithWizard()) {
                            return;
                        }
                    }
                }
            }

            // Dialogs need the UI thread, so this action is run directly or through BeginInvoke
            // below. The DownloadList gets its own copy of the list, so later changes to the
            // caller's list do not affect the batch.
            Action b = new Action(() => {
                FolderBrowserDialog folderDialog = new FolderBrowserDialog();
                folderDialog.Description = "Select destination of downloaded files after conversion";
                folderDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                if (folderDialog.ShowDialog() == DialogResult.OK) {
                    // Whether entries are removed after download and how many downloads run in
                    // parallel come from the current download settings.
                    var downloadList = new DownloadList(new List<PlaylistEntry>(entries), folderDialog.SelectedPath, automerge, MainSettings.getCurrent().DownloadSettings.RemoveEntryAfterDownload, MainSettings.getCurrent().DownloadSettings.ParallelBatchDownloadsCount);
                    MainController.getInstance().commandQueue.enqueueCommand(downloadList);
                }
            });
            // BeginInvoke does not wait, so from a background thread this method returns before
            // the dialog has been shown.
            if (!MainWindow.WindowInstance.InvokeRequired) {
                b();
            } else
                MainWindow.WindowInstance.BeginInvoke(b);

            return;
        }
    }

    public class StartDownload_GUI : ICommand
    {
        public String Name
        {
            get
            {
                return "StartDownload_GUI";
            }
        }

        public PlaylistEntry Entry { get; set; }

        public int? StartSeconds { get; set; }

        public String URL { get; set; }

        /// <summary>
        /// startSeconds, if given, is turned into a segment index of the live buffer by the static
        /// execute.
        /// </summary>
        public StartDownload_GUI(PlaylistEntry entry, int? startSeconds = null) : this()
        {
            this.Entry = entry;
            this.StartSeconds = startSeconds;
        }

        public StartDownload_GUI(String url) : this()
        {
            this.URL = url;
        }


        public StartDownload_GUI() { }

        public void execute()
        {

            // A URL takes priority over Entry.
            if (!String.IsNullOrEmpty(this.URL)) {
                Task.Run(() => {
                    var com = new ResolveURL(URL);
                    // h is declared before it is assigned so the lambda can remove itself, making
                    // it run only once. On a resolve error or zero entries nothing happens.
                    // Several entries go to the list flow. One entry goes to the static
                    // single-entry execute, without a start offset.
                    EventHandler<Tuple<List<PlaylistEntry>, Exception>> h = null;
                    h = (object sender, Tuple<List<PlaylistEntry>, Exception> e) => {
                        com.EntriesAddedToPlaylist -= h;
                        if (e.Item2 != null)
                            return;

                        var entries = e.Item1;
                        if (entries.Count == 0)
                            return;
                        if (entries.Count > 1) {
                            StartDownloadList_GUI.execute(entries);
                        } else {
                            execute(entries.First());
                        }

                    };
                    // Subscribing before enqueueing ensures the result event cannot be raised
                    // before the handler is attached.
                    com.EntriesAddedToPlaylist += h;
                    MainController.getInstance().commandQueue.enqueueCommand(com);
                });

                return;
            }

            StartDownload_GUI.execute(this.Entry, this.StartSeconds);

        }

        /// <summary>
        /// Separate audio leads to a merge conversion instead of a plain download. With
        /// AutomergeOnDownload set, the merge starts immediately with a copy of the merge settings.
        /// Otherwise DownloadMergeDialog decides: any answer but Yes aborts, Merge converts, and no
        /// merge falls through to the save dialog.
        /// </summary>
        public static void execute(PlaylistEntry entry, int? startSeconds = null) {
            Action b = new Action(() => {

                if (entry.StreamInformation.ResolvedURL_Audio != null) {
                    if (MainSettings.getCurrent().DownloadSettings.AutomergeOnDownload) {
                        var converterInterface = MainController.getInstance().converterManager.startConversion_GUI(entry, ConverterSettings.MergeSettings().getCopy(), autostartEntry: true);
                        return;
                    } else {
                        var downloadDialog = new DownloadMergeDialog();
                        if (downloadDialog.ShowDialog() != DialogResult.Yes)
                            return;

                        if (downloadDialog.Merge) {
                            var converterInterface = MainController.getInstance().converterManager.startConversion_GUI(entry, ConverterSettings.MergeSettings().getCopy(), autostartEntry: true);
                            return;
                        }
                    }
                }
                SaveFileDialog dialog = new SaveFileDialog();
                // For an Extension of "mp4" the filter is "mp4 Video |*.mp4|*.* |*.*", offering
                // the stream's type first and all files second.
                dialog.Filter = entry.StreamInformation.SelectedQuality.Extension + " Video |*." + entry.StreamInformation.SelectedQuality.Extension + "|*.* |*.*";
                var filename = Common.getCleanFileName(entry.FriendlyName);
                dialog.FileName = filename;
                dialog.Title = "Save stream " + entry.FriendlyName;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                var com = new DownloadSingleEntry(entry, dialog.FileName);
                // Converts the offset in seconds into a segment index of the entry's main stream
                // buffer, so the file starts at that point.
                if (startSeconds != null)
                    com.StartIndex = entry.streamJob.MainStreamBuffer.getSegmentIndex((int)startSeconds).Value;
                MainController.getInstance().commandQueue.enqueueCommand(com);

            });
            if (MainWindow.WindowInstance.InvokeRequired) {
                MainWindow.WindowInstance.BeginInvoke(b);
            } else {
                b();
            }
        }
    }

    /// <summary>
    /// Writes one playlist entry's stream to a file, or to a second file for separate audio, or
    /// serves it over HTTP. It reports completion through DownloadFinished and Finished, and Cancel
    /// stops the writers.
    /// </summary>
    public class DownloadSingleEntry : ICommand, JSON_Parsable, LongLasting, InformsWhenFinished, Cancelable
    {
        private File_Writer fileWriter;
        private File_Writer audioFileWriter;
        /// <summary>
        /// True once writeToFile has created the main writer; Cancel does nothing before that.
        /// </summary>
        private bool running { get { return fileWriter != null; } }

        public long StartIndex { get; set; }

        public PlaylistEntry Entry { get; set; }
        public event Action<PlaylistEntry> DownloadFinished;
        public event EventHandler<object> Finished;

        public string FilePath { get; set; }
        public string AudioFilePath { get; set; }

        public bool InformUserOnFinish { get; set; }

        public String Name
        {
            get { return "DownloadSingleEntry"; }
        }

        public bool Canceled { get; private set; }

        public DownloadSingleEntry(PlaylistEntry entry, String path, bool informUserOnFinish = true) : this()
        {
            this.Entry = entry;
            this.FilePath = path;
            this.StartIndex = 0;
            this.InformUserOnFinish = informUserOnFinish;
        }

        public DownloadSingleEntry()
        {
            this.Canceled = false;
        }

        /// <summary>
        /// Removes every invalid file name character, e.g. "a:b?" becomes "ab".
        /// </summary>
        private static String cleanFileName(String fileName)
        {
            return Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), String.Empty));
        }

        private static string cleanFilePath(String fileName)
        {
            return Path.GetInvalidPathChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), String.Empty));
        }

        public void execute()
        {
            if (Entry == null)
                throw new NullReferenceException("Entry must not be null!");

            if (String.IsNullOrEmpty(FilePath))
                throw new InvalidOperationException("No valid file path given");

            Entry.createStreamJob();

            if (Entry.streamJob == null)
                throw new UnableToCreateStreamJobException("Could not create StreamJob for '" + Entry.FriendlyName + "'");


            if (FilePath.ToLower().StartsWith("http://")) {
                new ServeStreamViaHTTP_RemoteControl(FilePath, Entry, AudioFilePath, 30000).execute();
                return;
            }
            writeToFile();
        }

        /// <summary>
        /// When no audio path is set, it is derived from FilePath, e.g. "C:\v\show.mp4" with audio
        /// extension "m4a" gives "C:\v\show_audio.m4a". The audio writer always starts at segment
        /// 0. The main writer uses StartIndex and InformUserOnFinish.
        /// </summary>
        private void writeToFile()
        {
            File_Writer fw_audio = null;
            if (Entry.streamJob.UsingSeperateAudioStream) {
                if (String.IsNullOrWhiteSpace(this.AudioFilePath)) {
                    if (this.FilePath.Contains(".")) {
                        this.AudioFilePath = this.FilePath.Remove(this.FilePath.LastIndexOf(".")) + "_audio." + Entry.StreamInformation.SelectedQuality.Extension_Audio;
                    } else {
                        this.AudioFilePath = this.FilePath + "_audio." + Entry.StreamInformation.SelectedQuality.Extension_Audio;
                    }
                }

                fw_audio = new File_Writer(this.AudioFilePath, Entry.streamJob.AudioStreamBuffer, 0, false);
                audioFileWriter = fw_audio;
                Entry.streamJob.AudioStreamBuffer.addStreamDestination(fw_audio, true);
            }

            fileWriter = new File_Writer(this.FilePath, Entry.streamJob.MainStreamBuffer, StartIndex, InformUserOnFinish);

            Entry.streamJob.MainStreamBuffer.addStreamDestination(fileWriter, true);
            // Both flags are shared by the two Disconnected handlers. The finish events are raised
            // once, after the main writer and, if present, the audio writer have disconnected.
            // Repeated Disconnected events are ignored. The main handler passes Entry as
            // Finished's data, while the audio handler passes the command itself.
            bool mainFinished = false;
            bool audioFinished = false;
            fileWriter.Disconnected += (StreamDestination sender) => {
                if (mainFinished)
                    return;
                mainFinished = true;
                // True when there is no audio writer or the audio writer has already disconnected.
                if ( (mainFinished && fw_audio == null) | audioFinished ) {
                    Task.Run(() => {
                        if (DownloadFinished != null)
                            DownloadFinished(Entry);

                        if (Finished != null)
                            this.Finished(this, Entry);
                    });
                }
            };

            if (fw_audio != null) {
                fw_audio.Disconnected += (StreamDestination sender) => {
                    if (audioFinished)
                        return;
                    audioFinished = true;
                    if (mainFinished & audioFinished) {
                        Task.Run(() => {
                            if (DownloadFinished != null)
                                DownloadFinished(Entry);
                            if (Finished != null)
                                this.Finished(this, this);
                        });
                    }
                };
            }

        }

        private string getFilepath(string filepath, bool isAudio=false) {
            if (!String.IsNullOrWhiteSpace(filepath)) {
                if (filepath.ToLower().StartsWith("http://")) {
                    return filepath;
                }
                if (Common.IsPathValidLocalAbsolutePath(filepath)) {
                    return filepath;
                }
            }

            var fileName = Common.getCleanFileName(Entry.FriendlyName);
            if (isAudio)
                fileName += "_audio";
            fileName += ".";
            if (isAudio) {
                fileName += Entry.StreamInformation.SelectedQuality.Extension_Audio;
            } else {
                fileName += Entry.StreamInformation.SelectedQuality.Extension;
            }

            var path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // This flag is set by JSON_Init before getFilepath is called there, so the order of
            // those steps matters.
            if (_useRemoteControlPath) {
                var fromSettings = (TeltaVo.Model.MainSettings.getCurrent().getPluginSettingsFor(typeof(HTTP_RemoteControll)) as HTTP_RemoteControll_Settings).DefaultDownloadFolder;
                if (!String.IsNullOrWhiteSpace(fromSettings) && Directory.Exists(fromSettings)) {
                    path = fromSettings;
                }
            }
            return Path.Combine(path, fileName);
        }

        /// <summary>
        /// Disposes both writers and marks the command canceled. Before writeToFile has run,
        /// nothing is disposed and Canceled stays false.
        /// </summary>
        public void Cancel()
        {
            if (!running)
                return;
            fileWriter.Dispose();
            if (audioFileWriter != null)
                audioFileWriter.Dispose();
            this.Canceled = true;
        }

        private bool _useRemoteControlPath;
        /// <summary>
        /// The entry is taken from the current playlist by index. useRemoteControlPath is read
        /// first because getFilepath depends on it. An audio path is read only for qualities with
        /// separated audio. A missing audio path stays null, so writeToFile later derives it from
        /// FilePath.
        /// </summary>
        public void JSON_Init(JObject parameter)
        {
            var jobj = parameter as IDictionary<String, JToken>;
            int index;
            index = CommandFactory_JSON.getPropertyValue<int>(jobj, "index", -1, true);
            this.Entry = MainController.getInstance().playlistController.CurrentPlaylist.Entries[index];

            this._useRemoteControlPath = CommandFactory_JSON.getPropertyValue<bool>(jobj, "useRemoteControlPath", false);

            var filepath = CommandFactory_JSON.getPropertyValue<String>(jobj, "filepath");

            this.FilePath = getFilepath(filepath);

            if (this.Entry.StreamInformation.SelectedQuality.SeperatedVideoAndAudio) {
                var filepath_audio = CommandFactory_JSON.getPropertyValue<String>(jobj, "filepath_audio");
                if(filepath_audio != null)
                    this.AudioFilePath = getFilepath(filepath_audio, true);
                else
                    this.AudioFilePath = null;
            }
            
            // Defaults are segment 0 and informing the user on finish.
            this.StartIndex = CommandFactory_JSON.getPropertyValue<int>(jobj, "startSegment", 0);
            this.InformUserOnFinish = CommandFactory_JSON.getPropertyValue<bool>(jobj, "informUser", true);
        }

        /// <summary>
        /// Lists the same keys that JSON_Init reads for the JSON command interface.
        /// </summary>
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name, "Downloads the stream of the given playlistentry", new JSONCommand_Contract.Property[]{
                    new JSONCommand_Contract.Property("index", "int" , "Zerobased index of the playlistentry to download", required: true),
                    new JSONCommand_Contract.Property("filepath", "string" , "The full filepath of the downloaded file, if starting with http://localhost:Port it can be downloaded from another pc, if missing or invalid the stream is saved to the desktop"),
                    new JSONCommand_Contract.Property("filepath_audio", "string" , "Same as filepath but for audio (only if seperate audio is available, otherwise ignored)"),
                    new JSONCommand_Contract.Property("startSegment", "int" , "Index of the segment to start with, only works with livestreams"),
                    new JSONCommand_Contract.Property("useRemoteControlPath", "bool" , "If true, the path set in remote control settings is used (or desktop if it is invalid). Default is false."),
                    new JSONCommand_Contract.Property("informUser", "bool" , "If false the user doesn't get a notification upon finish, default true"),
        });
        }
    }
}
