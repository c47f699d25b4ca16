/*
 * Converts a batch of playlist entries by queueing one ConvertFile command per entry, with at most
 * ParallelConvertCount running at once. execute starts a background loop over EntryList that
 * blocks on a ManualResetEventSlim at that limit. Com_Finished runs as each ConvertFile raises
 * Finished: it drops the command from RunningConversions and signals the event, and it raises
 * Finished once nothing runs and nothing remains. _remainingEntries is shared with the playlist
 * EntryChanged handler, which cancels the batch when a pending entry leaves the playlist. Cancel
 * sets Canceled, wakes the loop and cancels each running command.
 */
using LansaRio;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Model;
using TeltaVo.Plugins.Converter;
using TeltaVo.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static TeltaVo.Model.PlaylistEntry;

namespace TeltaVo.Controller.Commands.Convert
{
    public class ConvertList : ICommand, Cancelable, JSON_Parsable, InformsWhenFinished
    {
        public string Name
        {
            get
            {
                return "ConvertList";
            }
        }

        public event EventHandler<Object> Finished;

        /// <summary>
        /// Null until execute runs; Cancel relies on that to do nothing before the batch has
        /// started, and the loop compares its Count with ParallelConvertCount.
        /// </summary>
        public List<LongLasting> RunningConversions
        {
            get;
            private set;
        }

        /// <summary>
        /// Set only by Cancel and never cleared, so a canceled instance stays canceled.
        /// </summary>
        public Boolean Canceled
        {
            get;
            private set;
        }

        /// <summary>
        /// Destination directory for every converted file; execute replaces null with the desktop
        /// folder.
        /// </summary>
        public String Path
        {
            get;
            set;
        }

        /// <summary>
        /// When true, each entry whose conversion reports finished is queued for removal from the
        /// playlist.
        /// </summary>
        public bool RemoveConvertedEntries
        {
            get;
            private set;
        }

        /// <summary>
        /// Entry and settings pairs in conversion order; the constructors and JSON_Init append to
        /// it, and execute only reads it.
        /// </summary>
        public List<Tuple<PlaylistEntry, ConverterSettings>> EntryList
        {
            get;
            private set;
        }

        /// <summary>
        /// Limit on RunningConversions.Count before the loop waits; with zero or less the check
        /// holds on every pass, so each start first waits for a signal.
        /// </summary>
        public int ParallelConvertCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Entries whose ConvertFile has not yet reported finished; it is locked on itself wherever
        /// it is read or changed after execute, since Com_Finished and the EntryChanged handler
        /// both use it.
        /// </summary>
        private List<PlaylistEntry> _remainingEntries;
        //mapping from unique id, used to be able to identify entry of a conversion finished event
        private Dictionary<string, PlaylistEntry> _convertIds = new Dictionary<string, PlaylistEntry>();
        //use this to ensure that same file isnt used twice (would be an error because first converter modifies destination filter settings
        private HashSet<String> _usedFilenames = new HashSet<string>();
        //use this to control the amount of conversions happening in parallel
        private ManualResetEventSlim _waitForConversions = new ManualResetEventSlim();

        /// <summary>
        /// Defaults: three parallel conversions, entries kept in the playlist, desktop as
        /// destination.
        /// </summary>
        public ConvertList() : this(3, false)
        {

        }

        public ConvertList(int parallelConvertCount = 3, bool removeAfterConversion = false)
        {
            EntryList = new List<Tuple<PlaylistEntry, ConverterSettings>>();
            Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            ParallelConvertCount = parallelConvertCount;
            RemoveConvertedEntries = removeAfterConversion;
        }

        /// <summary>
        /// Creates new ConvertCommand for the given entries and path.
        /// Could throw exception if converterSettingName is not a valid name
        /// </summary>
        /// <param name="entries"></param>
        /// <param name="converterSettingName"></param>
        /// <param name="path"></param>
        public ConvertList(List<PlaylistEntry> entries, String converterSettingName, String path = null, int parallelConvertCount = 3, bool removeAfterConversion = false) :
            this(parallelConvertCount, removeAfterConversion)
        {
            // An unknown name throws before any entry is added; each entry is then paired with a
            // separate getCopy result of the same named setting.
            ConverterSettings converterSetting = MainController.getInstance().converterManager.getConverterSetting(converterSettingName);

            if (converterSetting == null)
            {
                throw new ArgumentException("Unknwon name for convertersettings given: " + converterSettingName);
            }

            for (int i = 0; i < entries.Count; i++)
            {
                EntryList.Add(new Tuple<PlaylistEntry, ConverterSettings>(entries[i], converterSetting.getCopy()));
            }

            if (path != null)
            {
                Path = path;
            }
        }

        /// <summary>
        /// Creates new ConvertCommand for the given entries and path.
        /// Could throw exception if entries.Count!=converterSettings.Count
        /// </summary>
        /// <param name="entries"></param>
        /// <param name="converterSettings"></param>
        /// <param name="path"></param>
        public ConvertList(List<PlaylistEntry> entries, List<ConverterSettings> converterSettings, String path = null, int parallelConvertCount = 3, bool removeAfterConversion = false) :
            this(parallelConvertCount, removeAfterConversion)
        {
            // Settings are paired by position, entries[i] with converterSettings[i], and stored as
            // given; startNewConversion calls getCopy before setting the output file.
            if (entries.Count != converterSettings.Count)
            {
                throw new ArgumentException("The same amount of entries and converterSettings must be provided");
            }

            for (int i = 0; i < entries.Count; i++)
            {
                EntryList.Add(new Tuple<PlaylistEntry, ConverterSettings>(entries[i], converterSettings[i]));
            }

            if (path != null)
            {
                Path = path;
            }
        }

        public void execute()
        {
            // The license check comes before any state is set up, so a refused batch leaves no
            // handler subscribed.
            if (!MainController.licenseManagment.HasFullLicense)
            {
                throw new MissingFullLicenseException("Full license necessary to convert lists of entries");
            }

            if (Path == null)
            {
                //use desktop as default
                Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            // List of entries still to finish; Com_Finished removes from it, and completion
            // depends on its count reaching zero.
            _remainingEntries = new List<PlaylistEntry>(EntryList.Select(e => e.Item1));

            RunningConversions = new List<LongLasting>();
            // One random batch id; each conversion id is this id, an underscore and another random
            // string, and startNewConversion then appends an underscore and the filename.
            String convertID = Common.getRandomStr();

            //cancel all this when an entry get's removed from playlist
            MainController.getInstance().playlistController.EntryChanged += PlaylistController_EntryChanged;

            // Task.Run puts the loop on a pool thread, so execute returns at once while
            // conversions are queued from that thread.
            Task.Run(() =>
            {
                if (System.Threading.Thread.CurrentThread.Name == null) System.Threading.Thread.CurrentThread.Name = "ConvertList Thread";

                for (int i = 0; i < EntryList.Count; i++)
                {
                    // Example with ParallelConvertCount 3 and five entries: entries 0 to 2 start
                    // at once, and at i = 3 the loop blocks until Com_Finished or Cancel sets the
                    // event.
                    if (RunningConversions.Count >= ParallelConvertCount)
                    {
                        //wait
                        _waitForConversions.Wait();
                        // Re-arms the event so the next pass that finds the limit reached blocks
                        // again instead of passing straight through.
                        _waitForConversions.Reset();
                    }

                    // Checked after the wait, so a Cancel that woke the loop stops it before
                    // another conversion starts; entries not reached by then are never started.
                    if (Canceled)
                    {
                        return;
                    }

                    Tuple<PlaylistEntry, ConverterSettings> ep = EntryList[i];
                    //start new conversion
                    startNewConversion(ep.Item1, ep.Item2, convertID + "_" + Common.getRandomStr());
                }
            });
        }

        /// <summary>
        /// Works on a copy taken under the lock, so Com_Finished can keep removing entries
        /// meanwhile. Only entries still pending matter: the first one no longer in the current
        /// playlist informs the user and cancels the whole batch, and the check stops there.
        /// </summary>
        private void PlaylistController_EntryChanged(object sender, Status e)
        {
            List<PlaylistEntry> copy;
            lock (_remainingEntries) {
                copy = new List<PlaylistEntry>(_remainingEntries);
            }
            foreach (PlaylistEntry entry in copy) {
                //check whether entry is still in playlist... othwerwise cancel
                if (!MainController.getInstance().playlistController.CurrentPlaylist.Entries.Contains(entry))
                {
                    MainController.getInstance().informUser(new Message("Batch conversion canceled", "Canceled because playlistentry " + entry.FriendlyName + " was removed", Message.MessageType.Info));
                    Cancel();
                    return;
                }
            }
        }

        public void startNewConversion(PlaylistEntry entry, ConverterSettings convSettings, String convertID)
        {
            // Builds the target from Path and the cleaned FriendlyName, then adds a counter until
            // the name is neither an existing file nor already taken by this batch: with Path
            // "C:\out", name "Song" and extension "mp3" it tries Song.mp3, then Song_1.mp3, then
            // Song_2.mp3, and so on.
            String destinationFile = System.IO.Path.Combine(Path, Common.getCleanFileName(entry.FriendlyName));
            ConverterSettings convSettingsCopy = convSettings.getCopy();
            String extension = convSettingsCopy.Extension;

            String filename = destinationFile + "." + extension;
            int index = 1;
            while (File.Exists(filename) || _usedFilenames.Contains(filename))
            {
                filename = destinationFile + "_" + index + "." + extension;
                index++;
            }

            // Reserving the name here covers targets that are not on disk yet because their
            // conversion has only been queued.
            _usedFilenames.Add(filename);
            convSettingsCopy.OutputFile = filename;
            // The id ends in the filename, which _usedFilenames keeps unique within the batch, so
            // the Add on _convertIds meets no duplicate key. InformUser is false because the batch
            // shows one message at the end instead.
            string cId = convertID + "_" + filename;
            ConvertFile com = new ConvertFile(convSettingsCopy, entry, cId, false);

            _convertIds.Add(cId, entry);

            // The command is counted and subscribed before it is queued, so a finish reported soon
            // after queueing still reaches Com_Finished.
            RunningConversions.Add(com);
            com.Finished += Com_Finished;
            MainController.getInstance().commandQueue.enqueueCommand(com);
        }

        /// <summary>
        /// Handles both outcomes of a ConvertFile, since it raises Finished on success and on error
        /// alike. The entry is found only through the ConversionId mapping and stays null if the
        /// sender is not a ConvertFile or the id is unknown.
        /// </summary>
        private void Com_Finished(object sender, Object e)
        {
            //com must not be null last time i checked!
            LongLasting com = (LongLasting)sender;
            
            //determine which entry the converted file belongs to

            //we can only check for the id...
            PlaylistEntry entry = null;
            if(com is ConvertFile)
            {
                ConvertFile cf = (com as ConvertFile);
                if (_convertIds.ContainsKey(cf.ConversionId))
                {
                    entry = _convertIds[cf.ConversionId];
                }
            }

            // Removal happens before the optional playlist removal is queued, so if that removal
            // raises EntryChanged, the entry is already gone from _remainingEntries and does not
            // cancel the batch.
            lock (_remainingEntries) {
                _remainingEntries.Remove(entry);
            }

            RunningConversions.Remove(com);

            if (RemoveConvertedEntries && entry != null)
            {
                MainController.getInstance().commandQueue.enqueueCommand(new RemovePlaylistEntries(entry, true));
            }
            // Signaled only after the command has left RunningConversions, so the woken loop finds
            // a free slot.
            _waitForConversions.Set(); //tell main thread to continue

            // The list is done only when no entry is left to start, or it was canceled.
            if (RunningConversions.Count == 0 && (Canceled || _remainingEntries.Count == 0))
            {
                // Raised with the batch itself as the argument, before the EntryChanged handler is
                // removed and the summary message is shown.
                if (Finished != null) {
                    Finished(this,this);
                }
                //remove event eventhandler
                MainController.getInstance().playlistController.EntryChanged -= PlaylistController_EntryChanged;

                //all conversions finished, inform
                Message message = new Message("Download complete", "All streams have been saved to \n " + Path, Message.MessageType.Info, null, 25,
                    new List<MessageOption>() { new MessageOption("openDest", new Action(() =>
                    {
                        // The action runs only if the user picks that option, and queues an
                        // OpenFolder for the batch directory with null as the file argument.
                        MainController.getInstance().commandQueue.enqueueCommand(new OpenFolder(Path, null));
                    }), "Open destination", MessageOption.OptionType.Default) });
                MainController.getInstance().informUser(message);
            }
        }

        /// <summary>
        /// A second call returns at once, and a call before execute does nothing and leaves
        /// Canceled false. Canceled is set before the event is signaled, so the woken loop returns
        /// instead of starting another entry. Then each running command that is not yet canceled is
        /// canceled.
        /// </summary>
        public void Cancel()
        {
            if (Canceled)
            {
                //already canceled
                return;
            }

            if (RunningConversions == null)
            {
                return;
            }

            Canceled = true;
            _waitForConversions.Set(); //tell main thread to continue

            foreach (LongLasting com in RunningConversions)
            {
                if (!com.Canceled)
                {
                    com.Cancel();
                }
            }

            //remove event eventhandler
            MainController.getInstance().playlistController.EntryChanged -= PlaylistController_EntryChanged;
        }

        /// <summary>
        /// Reads indices, which must be a JSON array, and takes the entries from the current
        /// playlist by position. A non-blank converterSettingName gives every entry that setting.
        /// Otherwise converterSettings must be an array with one name per index, so indices [0,2,5]
        /// with two names throws. Unknown names throw, and entries are appended to EntryList.
        /// </summary>
        public void JSON_Init(JObject parameter)
        {
            IDictionary<String, JToken> jp = parameter as IDictionary<String, JToken>;
            JToken jv = null;
            if (!jp.TryGetValue("indices", out jv))
            {
                throw new Exception("Missing parameter indices in given parameters");
            }

            JArray indicesArr = jv as JArray;
            if (indicesArr == null)
            {
                throw new Exception("Parameter indices is not an array of integer");
            }

            int[] indices = indicesArr.Select(token => (int)token).ToArray();
            List<PlaylistEntry> entries = new List<PlaylistEntry>();
            foreach (int index in indices)
            {
                //find entries and convert
                entries.Add(MainController.getInstance().playlistController.CurrentPlaylist.Entries[index]);
            }

            // Both are optional: a missing path stays null until execute substitutes the desktop,
            // and parallelConvertCount falls back to 3, as in the constructors.
            Path = CommandFactory_JSON.getPropertyValue<String>(jp, "path", null, false);
            ParallelConvertCount = CommandFactory_JSON.getPropertyValue<int>(jp, "parallelConvertCount", 3, false);

            String name = CommandFactory_JSON.getPropertyValue<String>(jp, "converterSettingName", null, false);

            if (!String.IsNullOrWhiteSpace(name))
            {
                //all entries get same name
                ConverterSettings converterSetting = MainController.getInstance().converterManager.getConverterSetting(name);

                if (converterSetting == null)
                {
                    throw new ArgumentException("Unknwon name for convertersettings given: " + name);
                }

                for (int i = 0; i < entries.Count(); i++)
                {
                    EntryList.Add(new Tuple<PlaylistEntry, ConverterSettings>(entries[i], converterSetting.getCopy()));
                }
            }
            else
            {
                JToken jv2 = null;
                if (!jp.TryGetValue("converterSettings", out jv2))
                {
                    throw new Exception("Missing parameter converterSettings in given parameters");
                }

                JArray namesArr = jv2 as JArray;
                if (namesArr == null)
                {
                    throw new Exception("Parameter converterSettings is not an array of strings");
                }


                String[] names = namesArr.Select(token => (string)token).ToArray();

                if (names.Count() != entries.Count())
                {
                    throw new ArgumentException("Parameter indices and converterSettings must be of same length!");
                }

                for (int i = 0; i < entries.Count(); i++)
                {
                    ConverterSettings converterSetting = MainController.getInstance().converterManager.getConverterSetting(names[i]);

                    if (converterSetting == null)
                    {
                        throw new ArgumentException("Unknwon name for convertersettings given: " + names[i]);
                    }

                    EntryList.Add(new Tuple<PlaylistEntry, ConverterSettings>(entries[i], converterSetting.getCopy()));
                }
            }




            // Defaults to false, matching the constructors.
            RemoveConvertedEntries = CommandFactory_JSON.getPropertyValue<bool>(jp, "removeConvertedEntries", false, false);
        }

        /// <summary>
        /// Describes the parameters JSON_Init reads; converterSettingName and converterSettings are
        /// both marked optional because JSON_Init itself demands one of them.
        /// </summary>
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name, "Convert a list of playlistentries (ffmpeg converter has to be set up correctly to use this)",
                new JSONCommand_Contract.Property("indices", "array", "List of zerobased indices of the playlistentries to convert (example: [0,2,5])"),
                new JSONCommand_Contract.Property("path", "string", "Full path of the destination directory, if none set, desktop will be used", false, typeof(TeltaVo.View.Components.DataGridViewCells.DirectorySelectionCell)),
                new JSONCommand_Contract.Property("converterSettingName", "string", "Either this or ConverterSettings must be set, converter settings to use for all entries", false, typeof(TeltaVo.View.Components.DataGridViewCells.ConverterProfileSelectionCell)),
                new JSONCommand_Contract.Property("converterSettings", "array", "Either this or converterSettingName must be set, a settingsName for each entry must be given", false),
                new JSONCommand_Contract.Property("parallelConvertCount", "int", "Amount of parallel conversions", false),
                new JSONCommand_Contract.Property("removeConvertedEntries", "bool", "If true, converted entries are automatically removed, default is false", false)
                );
        }
    }
}
