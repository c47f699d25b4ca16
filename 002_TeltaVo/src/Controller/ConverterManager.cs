using LansaRio;
using TeltaVo.Controller.Commands.Convert;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Model;
using TeltaVo.Plugins.Converter;
using TeltaVo.View;
using TeltaVo.View.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Runs the conversions (one ConverterPlugin instance each) and offers the converter profiles:
    /// MainSettings.ConverterProfiles and the default profiles.
    /// </summary>
    public class ConverterManager : IDisposable
    {
        public event Action<ConverterPlugin, PlaylistEntry> ConverterAdded;
        public event Action<ConverterPlugin, PlaylistEntry, int> ConverterProgressChanged;
        public event Action<ConverterPlugin, PlaylistEntry> ConversionFinished;
        public event Action<ConverterPlugin, PlaylistEntry> ConverterRemoved;

        private readonly Dictionary<ConverterPlugin, PlaylistEntry> converterToEntry = new Dictionary<ConverterPlugin, PlaylistEntry>();

        /// <summary>
        /// True if a converter plugin passes its settings check.
        /// </summary>
        public bool CorrectlySetup
        {
            get { return PluginFactory.getInstance().getPluginsOfType<ConverterPlugin>().Any(c => c.Settings.checkSettings()); }
        }

        public Dictionary<ConverterPlugin, PlaylistEntry> getConverterToEntry()
        {
            lock (converterToEntry) return new Dictionary<ConverterPlugin, PlaylistEntry>(converterToEntry);
        }

        private List<ConverterSettings> getConverterSettings()
        {
            var profiles = new List<ConverterSettings>(MainSettings.getCurrent().ConverterProfiles);
            profiles.AddRange(ConverterSettings.getDefaultSettings().Where(d => !profiles.Any(p => p.Name == d.Name)));
            return profiles;
        }

        public IEnumerable<string> getConverterSettingsNames(bool includeMerge)
        {
            string merge = ConverterSettings.MergeSettings().Name;
            return getConverterSettings().Where(cs => includeMerge || cs.Name != merge).Select(cs => cs.Name);
        }

        /// <summary>
        /// The profile with this name or null.
        /// </summary>
        public ConverterSettings getConverterSetting(string name)
        {
            return getConverterSettings().FirstOrDefault(cs => cs.Name == name);
        }

        /// <summary>
        /// Starts a new instance of the converter plugin named in the settings (or the first one).
        /// </summary>
        public ConverterPlugin startConversion(PlaylistEntry entry, ConverterSettings settings, string convertId)
        {
            ConverterPlugin template = settings.ConverterName != null
                ? (ConverterPlugin)PluginFactory.getInstance().getPluginInstance(settings.ConverterName)
                : PluginFactory.getInstance().getPluginsOfType<ConverterPlugin>().First();
            var converter = (ConverterPlugin)PluginFactory.getNewInstanceWithCopiedSettings(template.Settings);

            converter.ConverterProgressChanged += (c, progress) => ConverterProgressChanged?.Invoke(c, entry, progress);
            converter.ConverterFinished += (c, e) =>
            {
                ConversionFinished?.Invoke(c, entry);
                remove(c);
            };
            converter.ErrorOccured += (c, ex) =>
            {
                MainController.writeDebug(this, "Conversion of " + entry.FriendlyName + " failed: " + ex.Message);
                remove(c);
            };
            lock (converterToEntry) converterToEntry.Add(converter, entry);
            ConverterAdded?.Invoke(converter, entry);

            converter.convert(entry, settings, convertId ?? Common.getRandomStr());
            return converter;
        }

        /// <summary>
        /// Asks for the destination file, then converts with a ConvertFile command; without
        /// autostartEntry the user confirms the start first. Null if the user cancels.
        /// </summary>
        public ConvertFile startConversion_GUI(PlaylistEntry entry, ConverterSettings settings, bool autostartEntry = false)
        {
            var dialog = new SaveFileDialog();
            dialog.Title = "Convert " + entry.FriendlyName + " (" + settings.Name + ")";
            dialog.Filter = settings.Extension + " |*." + settings.Extension + "|*.* |*.*";
            dialog.FileName = Common.getCleanFileName(entry.FriendlyName) + "." + settings.Extension;
            if (dialog.ShowDialog() != DialogResult.OK)
                return null;
            if (!autostartEntry && MessageBox.Show("Start converting '" + entry.FriendlyName + "'?\n\n" + settings.getDescription(), "Convert", MessageBoxButtons.OKCancel) != DialogResult.OK)
                return null;

            settings.OutputFile = dialog.FileName;
            settings.OverwriteOldFile = true;
            var com = new ConvertFile(settings, entry);
            MainController.getInstance().commandQueue.enqueueCommand(com);
            return com;
        }

        public void cancelConversion(ConverterPlugin converter)
        {
            converter.cancel();
            remove(converter);
        }

        public void cancelConversion(PlaylistEntry entry)
        {
            foreach (var pair in getConverterToEntry().Where(p => p.Value == entry))
                cancelConversion(pair.Key);
        }

        private void remove(ConverterPlugin converter)
        {
            PlaylistEntry entry;
            lock (converterToEntry)
            {
                if (!converterToEntry.TryGetValue(converter, out entry))
                    return;
                converterToEntry.Remove(converter);
            }
            ConverterRemoved?.Invoke(converter, entry);
        }

        /// <summary>
        /// A menu of all profiles: clicking one calls onClick, hovering calls onHover.
        /// </summary>
        public ToolStripMenuItem getConverterForList_TSMI(string text, Action<MouseEventArgs, ConverterSettings> onClick, Action<ConverterSettings> onHover)
        {
            var menu = new ToolStripMenuItemEx(text);
            foreach (var cs in getConverterSettings())
            {
                var item = new ToolStripMenuItemEx(cs.Name);
                item.ToolTipText = cs.getDescription();
                item.MouseUp += (s, e) => onClick(e, cs);
                item.MouseHover += (s, e) => onHover(cs);
                menu.DropDownItems.Add(item);
            }
            return menu;
        }

        /// <summary>
        /// A menu of all profiles; a click resolves the URL and converts the first entry found.
        /// </summary>
        public ToolStripItem getConverterTSMI(string url, string text)
        {
            return getConverterForList_TSMI(text, (e, cs) =>
            {
                var com = new ResolveURL(url);
                EventHandler<Tuple<List<PlaylistEntry>, Exception>> h = null;
                h = (s, result) =>
                {
                    com.EntriesAddedToPlaylist -= h;
                    if (result.Item2 == null && result.Item1.Count > 0)
                        MainWindow.WindowInstance.BeginInvoke(new Action(() => startConversion_GUI(result.Item1.First(), cs.getCopy(), true)));
                };
                com.EntriesAddedToPlaylist += h;
                MainController.getInstance().commandQueue.enqueueCommand(com);
            }, cs => { });
        }

        public void Dispose()
        {
            foreach (var converter in getConverterToEntry().Keys)
                if (converter.Running)
                    cancelConversion(converter);
        }
    }
}
