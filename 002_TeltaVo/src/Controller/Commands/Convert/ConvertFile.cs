/*
 * Runs one conversion of a single playlist entry through the converter manager and reports when it
 * ends. execute settles the output filename and asks converterManager.startConversion for a
 * converter. It then subscribes to the manager's shared ConversionFinished event and to that
 * converter's ErrorOccured event. Whichever of the two arrives first for this converter removes
 * both subscriptions, optionally shows the user a message, and raises Finished. Entry and settings
 * come either from the constructor or from JSON_Init, and Cancel forwards to the manager only
 * while an FFMPEG converter is present.
 */
using LansaRio;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Model;
using TeltaVo.Plugins.Converter;
using TeltaVo.Plugins.UserInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using static TeltaVo.Model.PlaylistEntry;

namespace TeltaVo.Controller.Commands.Convert
{
    /// <summary>
    /// Converts the entry. In order to cancel while the conversion is in progress
    /// the converter also needs to be canceled.
    /// </summary>
    public class ConvertFile : LongLasting, InformsWhenFinished
    {
        public string Name
        {
            get
            {
                return "ConvertFile";
            }
        }

        public event EventHandler<Object> Finished;
        /// <summary>
        /// Passed through to startConversion; ConvertList also uses it as the key that maps a
        /// finished command back to its playlist entry.
        /// </summary>
        public string ConversionId { get; set; }

        public PlaylistEntry Entry { get; set; }

        /// <summary>
        /// Plugin returned by startConversion; the finish and error handlers compare incoming
        /// converters against it.
        /// </summary>
        private ConverterPlugin _converter;

        /// <summary>
        /// True unless an FFMPEG_Converter is present and not canceled, so it also reads true
        /// before execute and when the started converter is another plugin type.
        /// </summary>
        public Boolean Canceled
        {
            get
            {
                if (Converter != null && !Converter.Canceled)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Same object as _converter cast to FFMPEG_Converter, null if the plugin is of another
        /// type; Canceled and Cancel only look at this property.
        /// </summary>
        public FFMPEG_Converter Converter
        {
            get;
            private set;
        }

        /// <summary>
        /// Whether the user should be informed (via messagebox) when conversion is finished
        /// </summary>
        public bool InformUser { get; set; }

        public ConverterSettings ConvSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Leaves every property unset; execute needs ConvSettings and Entry to be assigned first,
        /// for example by JSON_Init.
        /// </summary>
        public ConvertFile() { }

        /// <summary>
        /// Only the settings are checked for null; the entry is stored as given.
        /// </summary>
        public ConvertFile(ConverterSettings cs, PlaylistEntry entry, string conversionId = null, bool informUser = true)
        {
            if (cs == null) {
                throw new ArgumentNullException();
            }
            Entry = entry;
            ConvSettings = cs;
            ConversionId = conversionId;
            InformUser = informUser;
        }

        public void execute()
        {
            if (String.IsNullOrWhiteSpace(ConvSettings.OutputFile))
            {
                throw new ArgumentException("The output filename must not be empty!");
            }

            if (!Common.IsPathValidLocalAbsolutePath(ConvSettings.OutputFile) && String.IsNullOrWhiteSpace(ConvSettings.OutputFile))
            {
                //attempt making a valid file out of it
                ConvSettings.OutputFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Common.getCleanFileName(ConvSettings.OutputFile));
            }

            // Appends the extension when the name does not already end with it, compared
            // case-insensitively: "C:\out\song" with Extension "mp3" becomes "C:\out\song.mp3",
            // while "C:\out\SONG.MP3" is left alone.
            if (!ConvSettings.OutputFile.ToLower().EndsWith(ConvSettings.Extension.ToLower()))
            {
                ConvSettings.OutputFile += "." + ConvSettings.Extension;
            }

            // The manager starts the conversion and returns the plugin doing it; ConversionId
            // identifies this run to the manager.
            _converter = MainController.getInstance().converterManager.startConversion(Entry, ConvSettings, ConversionId);
            Converter = _converter as FFMPEG_Converter;

            if (_converter == null)
            {
                MainController.writeDebug(this, "Error occured while starting conversion");
            }

            //setup finish event
            MainController.getInstance().converterManager.ConversionFinished += ConverterManager_ConversionFinished;
            _converter.ErrorOccured += _converter_ErrorOccured;
        }

      
        /// <summary>
        /// Subscribed only on _converter, but the identity check is still made. On error both
        /// subscriptions are dropped and Finished carries the Exception instead of the converter,
        /// so listeners can tell the two outcomes apart by the argument type.
        /// </summary>
        private void _converter_ErrorOccured(ConverterPlugin converter, Exception error)
        {
            if (converter == _converter)
            {
                MainController.getInstance().converterManager.ConversionFinished -= ConverterManager_ConversionFinished;
                _converter.ErrorOccured -= _converter_ErrorOccured;

                if (Finished != null) {
                    Finished(this, error);
                }
            }
        }

        /// <summary>
        /// ConversionFinished belongs to the manager and fires for every conversion, so the
        /// identity check keeps other commands' conversions from ending this one. Both
        /// subscriptions are removed first, so once either handler has handled this converter the
        /// other no longer reacts to it.
        /// </summary>
        private void ConverterManager_ConversionFinished(ConverterPlugin converter, PlaylistEntry entry)
        {
            if (converter == _converter)
            {
                MainController.getInstance().converterManager.ConversionFinished -= ConverterManager_ConversionFinished;
                _converter.ErrorOccured -= _converter_ErrorOccured;

                if (InformUser) {
                    // The folder offered to the user comes from the file the converter reports as
                    // created, not from ConvSettings.OutputFile.
                    String destinationFolder = new FileInfo(converter.CreatedFile).Directory.FullName;
                    Message message = new Message("Successful conversion", "Finished conversion of " + entry.FriendlyName + ".\nSaved as " + converter.CreatedFile, Message.MessageType.Info, null, 20,
                        new List<MessageOption>() { new MessageOption("openFolder", new OpenFolder(destinationFolder, converter.CreatedFile), "Open destination folder", MessageOption.OptionType.Default) });
                    MainController.getInstance().informUser(message);
                }

                if(Finished != null)
                {
                    Finished(this, _converter);
                }
            }
        }

        private String getFilepath(String filepath)
        {
            if (!String.IsNullOrWhiteSpace(filepath))
            {
                if(filepath.ToLower().StartsWith("http://"))
                {
                    return filepath;
                }

                if (Common.IsPathValidLocalAbsolutePath(filepath))
                {
                    return filepath;
                }    
            }
            String folder = (MainSettings.getCurrent().getPluginSettingsFor(typeof(HTTP_RemoteControll)) as HTTP_RemoteControll_Settings).DefaultDownloadFolder;

            if (!Directory.Exists(folder))
            {
                folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            String filename = Common.getCleanFileName(Entry.FriendlyName);
            filename += ".";
            filename += ConvSettings.Extension;

            return Path.Combine(folder, filename);
        }

        /// <summary>
        /// Order matters: Entry and ConvSettings are assigned before getFilepath, which reads
        /// Entry.FriendlyName and ConvSettings.Extension. OutputFile is written on the getCopy
        /// result of the named setting, and informUser defaults to true when absent.
        /// </summary>
        public void JSON_Init(JObject parameter)
        {
            IDictionary<String, JToken> jp = parameter as IDictionary<String, JToken>;
            int index = CommandFactory_JSON.getPropertyValue<int>(jp, "index", -1, true);
            Entry = MainController.getInstance().playlistController.CurrentPlaylist.Entries[index];
            String converterSettingsName = CommandFactory_JSON.getPropertyValue<String>(jp, "converterSettingsName", null, true);
            ConvSettings = MainController.getInstance().converterManager.getConverterSetting(converterSettingsName).getCopy();
            ConversionId = CommandFactory_JSON.getPropertyValue<String>(jp, "id", null, false);
            String filepath = CommandFactory_JSON.getPropertyValue<String>(jp, "filepath", null, false);
            ConvSettings.OutputFile = getFilepath(filepath);
            InformUser = CommandFactory_JSON.getPropertyValue<bool>(jp, "informUser", true, false);
        }

        /// <summary>
        /// Describes the parameters JSON_Init reads, for callers that build this command from JSON.
        /// </summary>
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name, "Starts conversion of a playlistentry and to the given filepath (ffmpeg converter has to be set up correctly to use this)",
                new JSONCommand_Contract.Property("index", "int", "Zerobased index of the playlistentry to convert"),
                new JSONCommand_Contract.Property("filepath", "string", "The full filepath of the converted file, if missing or invalid the stream is saved to the desktop", false),
                new JSONCommand_Contract.Property("id", "string", "A string identifying the started conversion, will be random if not given", false),
                new JSONCommand_Contract.Property("converterSettingsName", "string", "Name of the convertersetting to use", true, typeof(TeltaVo.View.Components.DataGridViewCells.ConverterProfileSelectionCell)),
                new JSONCommand_Contract.Property("informUser", "bool", "If false the user doesn't get a notification upon finish, default true", false));
        }

        /// <summary>
        /// Cancelling goes through the manager rather than the converter itself; nothing happens
        /// before execute or when the converter is not an FFMPEG_Converter.
        /// </summary>
        public void Cancel()
        {
            if (Converter != null && !Converter.Canceled)
            {
                MainController.getInstance().converterManager.cancelConversion(Converter);
            }
        }
    }
}
