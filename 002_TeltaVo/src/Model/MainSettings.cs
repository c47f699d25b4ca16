/*
 * Holds the program's settings as one shared object that is created lazily and written as JSON to
 * a settings file in the application data folder. getCurrent loads it on first use: if no file
 * exists, defaults are created; otherwise every section is parsed, plugin settings are copied into
 * the plugins already loaded by PluginFactory, and the result is saved straight back. Each
 * instance hooks saveSettings onto MainController.Exiting, but only the shared instance writes the
 * file at exit. checkSettings, checkPluginUpdates and setDefaultPlayer validate plugins against
 * their settings. setSetting, getSettingsObject and getSettingsFromPath read and write single
 * values through dotted paths such as "WindowSettings.DefaultPlayer".
 */
using LansaRio.Serialization;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Model.Settings;
using TeltaVo.Plugins.Converter;
using TeltaVo.View;
using TeltaVo.View.SetupWizard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace TeltaVo.Model
{
    [Serializable]
    public class MainSettings
    {
        #region properties
        /// <summary>
        /// Private backing properties. Each public wrapper below creates its section on first read
        /// when it is null, so callers never see a null section even after a null is assigned.
        /// </summary>
        WindowSettings windowSettings { get; set; }
        BufferSettings bufferingSettings { get; set; }
        ConnectionSettings connectionSettings { get; set; }
        SearchSettings searchSettings { get; set; }
        DownloadSettings downloadSettings { get; set; }
        ResolverSettings resolverSettings { get; set; }

        /// <summary>
        /// True only for an instance made by createDefaultSettings(), which has no settings file
        /// behind it; loaded instances leave it false.
        /// </summary>
        public bool FirstRun { get; private set; }

        public WindowSettings WindowSettings
        {
            get
            {
                if (this.windowSettings == null)
                {
                    this.windowSettings = new WindowSettings();
                }
                return windowSettings;
            }
            set { windowSettings = value; }
        }
        public BufferSettings BufferingSettings
        {
            get { if (bufferingSettings == null) { bufferingSettings = new BufferSettings(); }; return bufferingSettings; }
            set { bufferingSettings = value; }
        }

        public ConnectionSettings ConnectionSettings
        {
            get { if (connectionSettings == null) { connectionSettings = new ConnectionSettings(); }; return connectionSettings; }
            set { connectionSettings = value; }
        }
        public SearchSettings SearchSettings
        {
            get { if (searchSettings == null) { searchSettings = new SearchSettings(); }; return searchSettings; }
            set { searchSettings = value; }
        }
        public DownloadSettings DownloadSettings
        {
            get { if (downloadSettings == null) { downloadSettings = new DownloadSettings(); }; return downloadSettings; }
            set { downloadSettings = value; }
        }
        public ResolverSettings ResolverSettings
        {
            get { if (resolverSettings == null) { resolverSettings = new ResolverSettings(); }; return resolverSettings; }
            set { resolverSettings = value; }
        }

        /// <summary>
        /// Raised by setSetting with the dotted path and the value as it was stored, after any
        /// conversion, whether or not the value actually changed.
        /// </summary>
        public event Action<string, object> SettingChanged;
        #endregion properties

        #region methods
        /// <summary>
        /// The first call loads from disk or creates defaults; later calls return the same object
        /// until createDefaultSettings() replaces it.
        /// </summary>
        public static MainSettings getCurrent()
        {
            if (MainSettings.instance == null)
            {
                // When no file exists, loadSettings has already set instance itself and returns
                // it, so this assignment stores the same object again.
                MainSettings.instance = MainSettings.loadSettings();
            }
            return MainSettings.instance;
        }
        #endregion methods

        #region constructors
        /// <summary>
        /// The name ends in .ini, but saveSettings writes JSON into this file.
        /// </summary>
        public const string SettingsFileName = "settings.ini";
        public const string StartUpTaskName = "TeltaVo Autostart";
        public readonly List<PlayerProfile> PlayerProfiles = new List<PlayerProfile>();
        public readonly List<ConverterSettings> ConverterProfiles = new List<ConverterSettings>();

        public FavouriteFolder Favourites = new FavouriteFolder();

        [NonSerialized]
        static MainSettings instance;

        /// <summary>
        /// Private so instances come only from getCurrent, loadSettings or createDefaultSettings.
        /// Every instance hooks saveSettings onto MainController.Exiting, but only the instance
        /// that is the shared one at exit saves.
        /// </summary>
        private MainSettings()
        {
            WindowSettings = new WindowSettings();
            BufferingSettings = new BufferSettings();
            Favourites = new FavouriteFolder();
            ConnectionSettings = new ConnectionSettings();
            DownloadSettings = new DownloadSettings();
            ResolverSettings = new ResolverSettings();
            Favourites.Name = "Favourites";
            // The handler captures this instance and stays attached after the instance is
            // replaced, so a test against the current shared instance keeps an old instance from
            // overwriting the file.
            MainController.Exiting += () =>
            {
                if (MainSettings.instance == this)
                {
                    saveSettings();
                }
            };
        }

        static string getSettingsFilePath()
        {
            // Resolves to MainController.AppDataPath joined with SettingsFileName; both
            // loadSettings and saveSettings read this path.
            return System.IO.Path.Combine(MainController.AppDataPath, MainSettings.SettingsFileName);
        }
        public PluginSettings getPluginSettingsFor(Type plugin)
        {
            // Matches the exact runtime type, so a subclass of the requested type does not match.
            // Returns the first hit, or null when no loaded plugin has that type.
            foreach (Plugin p in PluginFactory.getInstance().LoadedPlugins)
            {
                if (p.GetType() == plugin)
                {
                    return p.Settings;
                }
            }
            return null;
        }
        public PluginSettings getPluginSettingsFor(string pluginName)
        {
            // Name lookup used by getSettingsObject for "PluginSettings.<name>" paths; returns
            // null when no loaded plugin has that name.
            foreach (Plugin p in PluginFactory.getInstance().LoadedPlugins)
            {
                if (p.Name == pluginName)
                {
                    return p.Settings;
                }
            }
            return null;
        }
        public void resetSettings(Type pluginType)
        {
            Plugin oldPlugin = PluginFactory.getInstance().getPluginInstance(pluginType);
            // The old plugin is disposed and removed before its replacement is created, so
            // LoadedPlugins never holds two instances of the type at once. The new one is added
            // after the removal.
            oldPlugin.Dispose();
            PluginFactory.getInstance().LoadedPlugins.Remove(oldPlugin);
            Plugin newPlugin = PluginFactory.getNewInstanceOf(pluginType, false);
            // The defaults come from a second, separate instance made by
            // createDefaultSettings(Type); its settings object is handed to the new plugin.
            newPlugin.initialize(createDefaultSettings(pluginType));
            PluginFactory.getInstance().LoadedPlugins.Add(newPlugin);
        }

        public PlayerProfile getPlayerProfileByName(string ppName)
        {
            // Returns the first profile whose name matches exactly, or null when none does
            // (List.Find).
            return PlayerProfiles.Find(pp => pp.Name == ppName);
        }

        public static PluginSettings createDefaultSettings(Type pluginType)
        {
            // Builds a throwaway plugin instance only to take its initial Settings object as the
            // defaults.
            return PluginFactory.getNewInstanceOf(pluginType, false).Settings;
        }
        public static PluginSettings createDefaultSettings(string pluginName)
        {
            Plugin plugin = PluginFactory.getNewInstanceOf(pluginName);
            if (plugin == null)
            {
                // The name lookup can yield null, and that case becomes a MissingPluginException
                // carrying the requested name.
                throw new MissingPluginException(pluginName);
            }
            return plugin.Settings;
        }

        /// <summary>
        /// Creates the TeltaVo default settings and loads them into memory, overriding currently loaded ones.
        /// </summary>
        public static void createDefaultSettings()
        {
            MainController.writeDebug("Program", "Creating default settings");
            // The object initializer sets FirstRun after the constructor has run. Replacing
            // instance also stops the previous instance's Exiting handler from saving.
            MainSettings.instance = new MainSettings()
            {
                FirstRun = true
            };
        }

        public void saveSettings()
        {
            // The output is built as one string and written only at the end. Any exception raised
            // while building it, such as the null plugin settings check below, leaves the existing
            // file untouched.
            StringBuilder jsonBuilder = new StringBuilder(100 * 1024);
            jsonBuilder.Append("{");
            // Window and buffering settings go through reflection-based ObjectToJson. The other
            // sections use their own toJSON methods.
            JSON_Helper.addKeyValuePair(ref jsonBuilder, nameof(WindowSettings), JSON_Helper.ObjectToJson(this.windowSettings), false, false);
            JSON_Helper.addKeyValuePair(ref jsonBuilder, nameof(BufferingSettings), JSON_Helper.ObjectToJson(bufferingSettings), false);
            // Reads the backing fields directly. The constructor fills them, so on this path they
            // are not null unless null was assigned through a setter.
            JSON_Helper.addKeyValuePair(ref jsonBuilder, nameof(DownloadSettings), downloadSettings.toJSON(), false);
            JSON_Helper.addKeyValuePair(ref jsonBuilder, nameof(ResolverSettings), resolverSettings.toJSON(), false);

            // One scratch builder is reused for each nested section and cleared after each use, so
            // no section's text carries into the next.
            StringBuilder builder = new StringBuilder(10 * 1024);
            var rawProfiles = ConverterProfiles.Select(cp => JSON_Helper.ObjectToJson(cp)).ToList();
            JSON_Helper.addList(ref builder, rawProfiles);
            JSON_Helper.addKeyValuePair(ref jsonBuilder, nameof(ConverterProfiles), builder.ToString(), false);
            builder.Clear();

            //do plugins
            List<Tuple<string, string>> rawPlugins = new List<Tuple<string, string>>(PluginFactory.getInstance().LoadedPlugins.Count);
            // Every loaded plugin must have settings. A single plugin with null Settings aborts
            // the whole save with an exception naming it.
            foreach (Plugin p in PluginFactory.getInstance().LoadedPlugins)
            {
                if (p.Settings == null)
                {
                    throw new Exception($"The plugin '{p.Name}' provided no settings (was null), provide default settings for the plugin!");
                }
                // Each entry pairs the plugin's Name with its settings JSON, leaving out the
                // properties that the settings object lists as excluded. loadSettings uses the
                // same Name to find the entry again.
                rawPlugins.Add(new Tuple<string, string>(p.Name, JSON_Helper.ObjectToJson(p.Settings, excludedProperties: p.Settings.getExcludedProperties())));
            }

            JSON_Helper.addTuple(ref builder, rawPlugins);
            JSON_Helper.addKeyValuePair(ref jsonBuilder, nameof(PluginSettings), builder.ToString(), false);
            builder.Clear();


            List<string> rawPlayerProfiles = PlayerProfiles.Select(pp => pp.toJSON()).ToList();
            JSON_Helper.addList(ref builder, rawPlayerProfiles);
            JSON_Helper.addKeyValuePair(ref jsonBuilder, nameof(PlayerProfiles), builder.ToString(), false);

            JSON_Helper.addKeyValuePair(ref jsonBuilder, nameof(ConnectionSettings), ConnectionSettings.toJSON(), false);

            JSON_Helper.addKeyValuePair(ref jsonBuilder, nameof(Favourites), Favourites.toJSON(), false);
            // SearchSettings is read through the public property, so an instance that never
            // touched it writes a freshly created default section.
            JSON_Helper.addKeyValuePair(ref jsonBuilder, nameof(SearchSettings), SearchSettings.toJSON(), false, true);

            jsonBuilder.Append("}");

            string jsonData = jsonBuilder.ToString();
            // The assembled JSON is passed through FormatJson before it is written.
            jsonData = JSON_Helper.FormatJson(jsonData);

            System.IO.File.WriteAllText(getSettingsFilePath(), jsonData);

        }

        static MainSettings loadSettings()
        {
            MainController.writeDebug("MainSettings", "started loading...");
            if (!System.IO.File.Exists(getSettingsFilePath()))
            {
                // A missing file is not an error. Defaults are created, and the new shared
                // instance is returned with FirstRun true.
                createDefaultSettings();
                return instance;
            }

            try
            {
                #region parse settings object

                string completeJSON = System.IO.File.ReadAllText(getSettingsFilePath());

                // Text holding both quoted "True" and quoted "False" values goes through
                // ConvertToCorrectJSON before parsing. Text matching only one of the two patterns
                // is parsed as it is.
                if (completeJSON.Contains(": \"True\",") && completeJSON.Contains(": \"False\","))
                {
                    completeJSON = JSON_Helper.ConvertToCorrectJSON(completeJSON);
                }
                // The constructor fills every section with defaults first, so sections missing
                // from the file keep their default values.
                MainSettings settings = new MainSettings();

                Dictionary<string, object> rootObject = JSON_Helper.parseJSON(completeJSON);



                // WindowSettings has no ContainsKey check. A file without it throws
                // KeyNotFoundException, which the outer catch turns into a SerializationException;
                // the same holds for PluginSettings and PlayerProfiles below.
                JSON_Helper.JsonToObject(rootObject[nameof(WindowSettings)].ToString(), settings.windowSettings, true);
                MainController.writeDebug("MainSettings", nameof(WindowSettings) + " loaded");

                if (rootObject.ContainsKey(nameof(BufferingSettings)))//old settings fix
                {
                    // Copies the values into the existing object in place, while the sections
                    // below replace their objects through fromJSON.
                    JSON_Helper.JsonToObject(rootObject[nameof(BufferingSettings)].ToString(), settings.bufferingSettings, true);
                }
                MainController.writeDebug("MainSettings", nameof(BufferingSettings) + " loaded");

                if (rootObject.ContainsKey(nameof(DownloadSettings)))
                {
                    settings.DownloadSettings = DownloadSettings.fromJSON(rootObject[nameof(DownloadSettings)].ToString());
                }
                MainController.writeDebug("MainSettings", nameof(DownloadSettings) + " loaded");

                if (rootObject.ContainsKey(nameof(ResolverSettings)))
                {
                    settings.ResolverSettings = ResolverSettings.fromJSON(rootObject[nameof(ResolverSettings)].ToString());
                }
                MainController.writeDebug("MainSettings", nameof(ResolverSettings) + " loaded");

                if (rootObject.ContainsKey(nameof(ConverterProfiles)))
                {
                    settings.ConverterProfiles.AddRange(JSON_Helper.JsonToObject(rootObject[nameof(ConverterProfiles)].ToString(), new List<ConverterSettings>(), false));
                }
                MainController.writeDebug("MainSettings", "Converter profiles loaded");

                // The cast requires the PluginSettings value to be a JSON object keyed by plugin
                // name. Anything else throws InvalidCastException, which the outer catch turns
                // into a SerializationException.
                JObject rawPluginSettings = (JObject)rootObject[nameof(PluginSettings)];
                Dictionary<string, string> pluginData = new Dictionary<string, string>();
                foreach (JProperty property in rawPluginSettings.Children())
                {
                    // Dictionary.Add throws on a repeated plugin name, which fails the whole load.
                    pluginData.Add(property.Name, property.Value.ToString());
                }

                MainController.writeDebug("MainSettings", "plugin settings loaded");
                // Only plugins that are already loaded are considered. File entries without a
                // matching loaded plugin are ignored, and plugins absent from the file keep their
                // current settings. Values are written into each plugin's existing Settings object
                // in place.
                foreach (Plugin p in PluginFactory.getInstance().LoadedPlugins)
                {
                    string pluginName = p.Name;
                    if (pluginData.ContainsKey(pluginName))
                    {
                        JSON_Helper.JsonToObject(pluginData[pluginName], p.Settings, true);
                        MainController.writeDebug("MainSettings", "loaded settings for plugin: " + p.Name);
                    }

                }
                MainController.writeDebug("MainSettings", "plugin settings applied");
                settings.PlayerProfiles.AddRange(PlayerProfile.ListFromJSON(rootObject[nameof(PlayerProfiles)].ToString()));
                MainController.writeDebug("MainSettings", nameof(PlayerProfiles) + " loaded");

                // These three sections are checked with ContainsKey first, and a
                // KeyNotFoundException thrown while reading them is swallowed too, so that section
                // keeps its default value.
                try
                {
                    if (rootObject.ContainsKey(nameof(ConnectionSettings)))
                    {
                        settings.ConnectionSettings = ConnectionSettings.fromJSON(rootObject[nameof(ConnectionSettings)].ToString());
                    }
                }
                catch (KeyNotFoundException)
                {

                }
                MainController.writeDebug("MainSettings", nameof(ConnectionSettings) + " loaded");

                try
                {
                    if (rootObject.ContainsKey(nameof(Favourites)))
                    {
                        settings.Favourites = FavouriteFolder.fromJSON(rootObject[nameof(Favourites)].ToString());
                    }
                }
                catch (KeyNotFoundException)
                {

                }
                MainController.writeDebug("MainSettings", "favourites loaded");
                try
                {
                    if (rootObject.ContainsKey(nameof(SearchSettings)))
                    {
                        settings.SearchSettings = SearchSettings.fromJSON(rootObject[nameof(SearchSettings)].ToString());
                    }
                }
                catch (KeyNotFoundException)
                {

                }
                MainController.writeDebug("MainSettings", "searchSettings loaded");
                #endregion parse settings object


                try
                {
                    // Saving right after a load rewrites the file in the current layout. For
                    // example, a file without a ResolverSettings section is written back with the
                    // default one included.
                    settings.saveSettings();
                }
                catch (Exception ex)
                {
                    throw new Exception("An error occured while saving settings: " + ex.Message, ex);
                }

                MainController.writeDebug("MainSettings", "... finished loading");

                return settings;
            }
            catch (Exception e)
            {
                // MissingInternetConnectionException passes through unchanged. Every other failure
                // becomes a SerializationException that carries only the original message, not the
                // original exception.
                if (e is MissingInternetConnectionException)
                {
                    throw;
                }
                throw new SerializationException(e.Message);
            }

        }

        /// <summary>
        /// Checks the current TeltaVo settings for missing/invalid data.
        /// </summary>
        /// <returns>Returns FALSE if the user canceled the setup wizard an the check failed.</returns>
        public bool checkSettings()
        {
            // Aliases this; all reads and the final save go through the current object.
            MainSettings settings = this;

            List<Plugin> invalidPlugins = new List<Plugin>();
            List<Plugin> invalidPlayerPlugins = new List<Plugin>();
            foreach (Plugin p in PluginFactory.getInstance().LoadedPlugins)
            {

                try
                {
                    // Settings objects of type InvalidSettingsIgnorable may fail their check
                    // without being reported. The failure is only logged.
                    bool ignoredInvalidSettings = p.Settings is InvalidSettingsIgnorable;
                    if (!p.Settings.checkSettings())
                    {


                        if (!ignoredInvalidSettings)
                        {
                            invalidPlugins.Add(p);
                            if (p is PlayerPlugin)
                            {
                                invalidPlayerPlugins.Add(p);
                            }
                        }
                        else
                        {
                            MainController.writeDebug(settings, "ignored invalid settings for plugin: " + p.Name);

                        }
                    }
                    // Any exception from a plugin's check is swallowed, so that plugin counts as
                    // neither valid nor invalid.
                    MainController.writeDebug(settings, "checked settings for plugin: " + p.Name);

                }
                catch (Exception)
                {
                }
            }

            if (invalidPlugins.Count > 0)
            {
                // When every invalid plugin is a player plugin, the setup wizard is skipped as
                // long as one valid player is left. Example: with three player plugins and one
                // invalid, two remain and the method returns true without showing the wizard.
                if (invalidPlugins.Count == invalidPlayerPlugins.Count)
                {
                    List<PlayerPlugin> loadedPlayerPlugins = PluginFactory.getInstance().PlayerPlugins;
                    foreach (Plugin p in invalidPlayerPlugins)
                    {
                        if (p is PlayerPlugin && loadedPlayerPlugins.Contains((PlayerPlugin)p))
                        {
                            // The invalid player plugins are removed from the list returned by
                            // PlayerPlugins before the remaining ones are counted.
                            loadedPlayerPlugins.Remove((PlayerPlugin)p);
                        }
                    }

                    if (loadedPlayerPlugins.Count > 0)
                    {
                        return true;
                    }
                }

                // In every other case the wizard is shown for all invalid plugins. Only a
                // confirmed wizard leads to a save and a true result.
                if (View.SetupWizard.Tools.Show_CheckGUI(invalidPlugins, true))
                {
                    settings.saveSettings();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks for plugin updates.
        /// </summary>
        /// <returns>Returns TRUE if an update has been found and installed (to let the callee know of the need for a restart).</returns>
        public bool checkPluginUpdates()
        {
            MainSettings settings = this;
            List<Plugin> updates = new List<Plugin>();
            foreach (Plugin plugin in PluginFactory.getInstance().LoadedPlugins)
            {
                try
                {
                    // Each plugin is checked on its own, so a failing check does not stop the
                    // other plugins from being checked.
                    if (plugin.Settings.isUpdateAvailable())
                    {
                        updates.Add(plugin);
                    }
                }
                catch (Exception ex)
                {
                    // The error is shown to the user only once ProgramInitialized fires, after a
                    // 1.5 second pause, while the exception details go to the log at once.
                    MainController.ProgramInitialized += () =>
                    {
                        System.Threading.Thread.Sleep(1500);
                        MainController.getInstance().informUser(new Message("Error while checking for updates", "An error occured while checking updates for <b>" + plugin.Name + "</b>, check log for information", Message.MessageType.Error));
                    };
                    MainController.writeDebug(this, $"Following Exception occured while checking for updates in {plugin.Name}:{ex}");
                }
            }
            try
            {
                if (updates.Count > 0)
                {
                    List<Plugin> updated = View.SetupWizard.Tools.Show_UpdateGUI(updates);
                    // Settings are saved after the update dialog whether or not any plugin was
                    // updated.
                    settings.saveSettings();

                    foreach (Plugin p in updated)
                    {
                        // Returns true at the first updated external plugin. Updates to other
                        // plugins alone do not ask for a restart.
                        if (PluginFactory.isExternalPlugin(p))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while showing or saving is logged and reported as "no restart needed".
                MainController.writeDebug(this, "Error while showing updater gui, error was: " + ex.Message);

                return false;
            }
            return false;
        }
        /// <summary>
        /// Iterates through all the plugins and checks their settings if they're valid, if one of them is invalid it gets ignored and a default one is selected.
        /// </summary>
        public void setDefaultPlayer()
        {
            List<PlayerPlugin> invalidPlugins = new List<PlayerPlugin>();
            // Unlike checkSettings, an exception from a check is not caught here and leaves this
            // method.
            foreach (PlayerPlugin plugin in PluginFactory.getInstance().PlayerPlugins)
            {
                if (!plugin.Settings.checkSettings())
                {
                    invalidPlugins.Add(plugin);
                }
            }
            List<PlayerPlugin> validPlugins = PluginFactory.getInstance().PlayerPlugins;
            // The invalid plugins are removed from the list returned by PlayerPlugins; the plugins
            // left in it count as valid.
            validPlugins.RemoveAll(p => invalidPlugins.Contains(p));

            // The default player is replaced only when it names an invalid plugin and a valid
            // player remains.
            if (invalidPlugins.Select(ip => ip.Name).Contains(this.windowSettings.DefaultPlayer) && validPlugins.Count > 0)
            {
                // Example: if DefaultPlayer names plugin "A", "A" fails its check, and "B" and "C"
                // are valid, DefaultPlayer becomes "B", the first valid one in list order.
                this.windowSettings.DefaultPlayer = validPlugins.First().Name;
            }
        }
        /// <summary>
        /// The first segment of the path picks the settings object through getSettingsObject, and
        /// the last segment names the property. Returns whether the stored value differs from the
        /// old one.
        /// </summary>
        public bool setSetting(string path, object value)
        {
            if (!path.Contains("."))
            {
                throw new InvalidSettingsPathException("Invalid settings path given: Missing . delimiter");
            }
            // Example: "WindowSettings.DefaultPlayer" splits into ["WindowSettings",
            // "DefaultPlayer"]. For "PluginSettings.<plugin>.<property>" the middle segment
            // selects the plugin.
            string[] parts = path.Split(".".ToArray());

            object settingsObject = getSettingsObject(path);
            // Only properties returned by getSerializationProperties can be set. A name that
            // matches none of them ends in InvalidSettingsPathException.
            foreach (PropertyInfo pi in CommonTools.getSerializationProperties(settingsObject.GetType()))
            {
                if (pi.Name == parts.Last())
                {
                    // A plain value of another type (a JSON number is Int64) is converted to the property's type.
                    if (value is IConvertible && !pi.PropertyType.IsInstanceOfType(value))
                        value = JToken.FromObject(value).ToObject(pi.PropertyType);
                    // Compared with object.Equals after conversion, so setting 5 on an int
                    // property that already holds 5 returns false.
                    bool valueChanged = !object.Equals(pi.GetValue(settingsObject), value);
                    pi.SetValue(settingsObject, value);
                    // The event fires even when valueChanged is false.
                    if (SettingChanged != null)
                    {
                        SettingChanged(path, value);
                    }
                    return valueChanged;
                }
            }
            throw new InvalidSettingsPathException("Invalid settings path given: " + path);
        }

        public object getSettingsObject(string path)
        {
            string[] parts = path.Split(".".ToArray());
            object settingsObject = null;
            // WindowSettings accepts any number of segments, so "WindowSettings.A.B" resolves to
            // WindowSettings. SearchSettings, BufferingSettings and FeedManagerSettings require
            // exactly two, and PluginSettings at least two.
            switch (parts[0])
            {
                case (nameof(WindowSettings)):
                    settingsObject = WindowSettings;
                    break;
                case (nameof(SearchSettings)):
                    if (parts.Length != 2)
                    {
                        throw new InvalidSettingsPathException("Invalid settings path given: Unknwon path " + path);
                    }
                    settingsObject = SearchSettings;
                    break;
                case (nameof(BufferingSettings)):
                    if (parts.Length != 2)
                    {
                        throw new InvalidSettingsPathException("Invalid settings path given: Unknwon path " + path);
                    }
                    settingsObject = BufferingSettings;
                    break;
                case (nameof(FeedManagerSettings)):
                    if (parts.Length != 2)
                    {
                        throw new InvalidSettingsPathException("Invalid settings path given: Unknwon path " + path);
                    }
                    // Feed manager settings are not stored in this class. They are read from
                    // MainController's feedManager.
                    settingsObject = MainController.getInstance().feedManager.Settings;
                    break;
                case (nameof(PluginSettings)):
                    if (parts.Length < 2)
                    {
                        throw new InvalidSettingsPathException("Invalid settings path given: Unknwon path " + path);
                    }
                    // For plugin paths the second segment is the plugin name, matched through
                    // getPluginSettingsFor(string).
                    settingsObject = getPluginSettingsFor(parts[1]);
                    if (settingsObject == null)
                    {
                        throw new InvalidSettingsPathException("Invalid settings path given: Unknwon plugin " + parts[1]);
                    }
                    break;
                default:
                    throw new InvalidSettingsPathException("Invalid settings path given: Unknown part '" + parts[0] + "'");
            }

            return settingsObject;
        }
        /// <summary>
        /// Gets a sub tree of the settings object in JSON.
        /// </summary>
        /// <param name="path">
        /// Path is the path to a specific settings object using '.' as delimiter.
        /// </param>
        public JObject getSettingsFromPath(string path)
        {
            JObject settingsOject = new JObject();
            // An empty or whitespace path lists the top-level names under "SubFolders":
            // WindowSettings, BufferingSettings, FeedManagerSettings and PluginSettings.
            if (String.IsNullOrWhiteSpace(path))
            {
                JToken subFolders = JToken.FromObject(new string[] { nameof(WindowSettings), nameof(BufferingSettings), nameof(FeedManagerSettings), nameof(PluginSettings) });
                settingsOject.Add("SubFolders", subFolders);
                return settingsOject;
            }
            // A bad path throws from getSettingsObject rather than giving back an empty object.
            object settingsObject = this.getSettingsObject(path);
            foreach (PropertyInfo pi in CommonTools.getSerializationProperties(settingsObject.GetType()))
            {
                object value = pi.GetValue(settingsObject);
                // Properties whose value is null are left out of the result instead of being
                // written as JSON null.
                if (value != null)
                {
                    settingsOject.Add(pi.Name, JToken.FromObject(value));
                }
            }
            return settingsOject;
        }

        #endregion constructors
    }

    /// <summary>
    /// Gives a string property a list of suggested values: the names of the player plugins loaded
    /// at the time of the call. Because GetStandardValuesExclusive is not overridden, typed values
    /// outside the list are still accepted.
    /// </summary>
    public class PlayerConverter : StringConverter
    {
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(PluginFactory.getInstance().PlayerPlugins.Select(pp => pp.Name).ToArray());
        }

        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
    }
    
}
