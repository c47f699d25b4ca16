/*
 * Loads resolver scripts whose first line is "//" followed by one line of JSON metadata. It also
 * checks for newer versions of those scripts and of the ScChrom executable, and installs them.
 * ScChromResolver_Script turns the metadata into properties. ScChromResolver_Script_Update reads
 * the source named by a script's Update_URL and gets a new version either from a complete script
 * or from updater JSON. ScChrom_Resolver_Settings ties these together: checkSettings writes
 * example scripts and loads the script list, isUpdateAvailable fills _availableScriptUpdates, and
 * getUpdateGUI reads that field to choose between an executable update and a script update, so
 * isUpdateAvailable has to run first.
 */
using LansaRio.Updater;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View;
using TeltaVo.View.SetupWizard;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Metadata of one resolver script file, built from the JSON on the script's first line.
    /// </summary>
    public class ScChromResolver_Script
    {
        /// <summary>
        /// Holds the path exactly as it was passed in, which for loaded files is a full path;
        /// getFilenameOnly strips the directory part.
        /// </summary>
        public string Filename { get; set; }
        public string Author { get; set; }
        public string URL_Regex { get; set; }
        public string Description { get; set; }
        public Version Version { get; set; }
        public string Update_URL { get; set; }
        /// <summary>
        /// Time the value of this script should be cached in seconds
        /// </summary>
        public int CacheTime_Seconds { get; set; }
        /// <summary>
        /// Filled from the "Parameter" JSON object; it stays null when the key is missing, blank or
        /// not a valid object.
        /// </summary>
        public Dictionary<string, string> Parameter { get; set; }
        /// <summary>
        /// getAvailableScripts copies these entries into the settings' ScriptParameter, but only
        /// for keys that are not stored there yet.
        /// </summary>
        public Dictionary<string, string> DefaultParameter { get; set; }

        public const string PARAMETER_TYPE_STRING = "string";
        public const string PARAMETER_TYPE_INT = "int";
        public const string PARAMETER_TYPE_FLOAT = "float";
        public const string PARAMETER_TYPE_ARRAY = "array";

        public ScChromResolver_Script()
        {
        }

        /// <summary>
        /// The bare file name is the key into ScriptParameter and the file name used when an
        /// updated script is written back.
        /// </summary>
        public string getFilenameOnly()
        {
            return Path.GetFileName(Filename);
        }

        /// <summary>
        /// Splits on CRLF or LF and drops empty lines, so the metadata must be the first non-empty
        /// line; for example "\n//{...}\ncode" yields "//{...}" as the first entry.
        /// </summary>
        public static ScChromResolver_Script fromString(string filepath, string scriptText)
        {
            string[] splitted = scriptText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            return fromLines(filepath, splitted);
        }

        public static ScChromResolver_Script fromLines(string filepath, string[] content)
        {
            // A file with fewer than three lines is rejected even if its metadata is valid; for
            // example, a metadata line plus one code line returns null.
            if (content == null || content.Length < 3)
            {
                return null;
            }

            // The check uses StartsWith with no trimming, so a leading space before "//" makes the
            // file unreadable as a script.
            if (!content.First().StartsWith("//"))
            {
                MainController.writeDebug("ScChromResolver", "Failed to read ScChrom resolver script, cause it didn't start with //. File was: " + filepath);
                return null;
            }

            ScChromResolver_Script resolver = null;
            // Drops the two slash characters, so the rest of the line must be one complete JSON
            // object; for example //{"Version":"1.2"} becomes {"Version":"1.2"}, which means
            // metadata cannot span lines.
            string jobjString = content.First().Substring(2);
            try
            {
                JObject jobj = JObject.Parse(jobjString);
                resolver = fromJObject(filepath, jobj);
            }
            catch (Exception ex)
            {
                // Any failure in parsing or in fromJObject is logged together with the raw
                // metadata text, and the script is skipped as null.
                MainController.writeDebug("ScChrom_Script", "Error while parsing meta data '" + jobjString + "' from file '" + filepath + "': " + ex.Message);
                return null;
            }
            resolver.Filename = filepath;
            return resolver;
        }

        /// <summary>
        /// Any read error returns null without a log entry. These lines are not filtered for empty
        /// entries the way fromString filters them, so blank lines count toward the three-line
        /// minimum and a blank first line fails the "//" check.
        /// </summary>
        public static ScChromResolver_Script fromFile(string filepath)
        {
            string[] lines = null;
            try
            {
                lines = File.ReadAllLines(filepath);
            }
            catch (Exception)
            {
                return null;
            }
            return fromLines(filepath, lines);
        }

        /// <summary>
        /// Keys that are missing become null properties; every value is read through the token's
        /// ToString.
        /// </summary>
        public static ScChromResolver_Script fromJObject(string filename, JObject jobj)
        {
            ScChromResolver_Script resolver = new ScChromResolver_Script();
            resolver.Author = jobj["Author"] == null ? null : jobj["Author"].ToString();
            resolver.Description = jobj["Description"] == null ? null : jobj["Description"].ToString();
            resolver.Filename = filename;
            resolver.Update_URL = jobj["Update_URL"] == null ? null : jobj["Update_URL"].ToString();
            resolver.URL_Regex = jobj["URL_Regex"] == null ? null : jobj["URL_Regex"].ToString();
            string versionString = jobj["Version"] == null ? null : jobj["Version"].ToString();
            Version version;
            // When parsing fails the version stays null. For example, "1.2.0" parses but "v1.2"
            // does not, and a null version turns off update checks in
            // ScChromResolver_Script_Update.fromScript.
            Version.TryParse(versionString, out version);
            resolver.Version = version;
            // The default is 3600 seconds, one hour. If CacheTime is present but unparsable, such
            // as "abc", TryParse writes 0 into cacheTime.
            int cacheTime = 3600;
            if (jobj["CacheTime"] != null)
            {
                int.TryParse(jobj["CacheTime"].ToString(), out cacheTime);
            }
            resolver.CacheTime_Seconds = cacheTime;
            // The token is written back to JSON text and parsed again as an object. A non-object
            // value, such as an array, throws; the error is logged and Parameter stays null.
            string parameterStr = jobj["Parameter"] == null ? null : jobj["Parameter"].ToString();
            if (!string.IsNullOrWhiteSpace(parameterStr))
            {
                try
                {
                    resolver.Parameter = JObject.Parse(parameterStr).ToObject<Dictionary<string, string>>();
                }
                catch (Exception)
                {
                    MainController.writeDebug("ScChromResolver_Script", "Invalid Parameter in metadata of script file ignored: " + filename);
                }
            }
            string defaultParameterStr = jobj["DefaultParameter"] == null ? null : jobj["DefaultParameter"].ToString();
            if (!string.IsNullOrWhiteSpace(defaultParameterStr))
            {
                try
                {
                    resolver.DefaultParameter = JObject.Parse(defaultParameterStr).ToObject<Dictionary<string, string>>();
                }
                catch (Exception)
                {
                    MainController.writeDebug("ScChromResolver_Script", "Invalid DafaultParameter in metadata of script file ignored: " + filename);
                }
            }
            return resolver;
        }

        /// <summary>
        /// Produces display text such as "name.sccf - (1.2.0) - author", leaving out each part
        /// whose value is null.
        /// </summary>
        public override string ToString()
        {
            string result = getFilenameOnly();
            if (Version != null)
            {
                result += " - (" + Version + ")";
            }
            if (Author != null)
            {
                result += " - " + Author;
            }
            return result;
        }
    }

    /// <summary>
    /// Describes a newer version of one script, found through the script's Update_URL.
    /// </summary>
    public class ScChromResolver_Script_Update
    {
        private string completeScript = null;
        /// <summary>
        /// Loads the script text lazily: a local absolute path is read from disk, and anything else
        /// is fetched through getSite with the value 2000. Only a non-null result counts as cached,
        /// so a null fetch is tried again on the next read.
        /// </summary>
        public string CompleteScript
        {
            get
            {
                if (completeScript != null)
                {
                    return completeScript;
                }
                if (NewScriptPath == null)
                {
                    return null;
                }
                string result = null;
                if (LansaRio.Common.IsPathValidLocalAbsolutePath(NewScriptPath))
                {
                    result = System.IO.File.ReadAllText(NewScriptPath);
                }
                else
                {
                    result = LansaRio.Common.getSite(NewScriptPath, 2000);
                }
                completeScript = result;
                return result;
            }
            set
            {
                completeScript = value;
            }
        }
        public Version NewVersion { get; set; }
        public string Updatefile_Path { get; set; }
        public string NewScriptPath { get; set; }
        public string ScriptFilename { get; set; }
        public string Changelog { get; set; }

        /// <summary>
        /// Returns null unless the script has both an Update_URL and a parsed Version, since there
        /// is nothing to compare against without them.
        /// </summary>
        public static ScChromResolver_Script_Update fromScript(ScChromResolver_Script script)
        {
            if (script.Update_URL == null || script.Version == null)
            {
                return null;
            }

            ScChromResolver_Script_Update instance = new ScChromResolver_Script_Update();
            instance.Updatefile_Path = script.Update_URL;
            instance.ScriptFilename = script.getFilenameOnly();
            string updateFileRawContent = "";

            // Local file read errors are logged and end the check; a remote fetch that returns
            // null is treated as a download failure.
            if (LansaRio.Common.IsPathValidLocalAbsolutePath(script.Update_URL))
            {
                try
                {
                    updateFileRawContent = System.IO.File.ReadAllText(script.Update_URL);
                }
                catch (IOException)
                {
                    MainController.writeDebug("ScChrom_Script_Update", "Error while reading script update file '" + script.Update_URL + "'");
                    return null;
                }
            }
            else
            {
                updateFileRawContent = LansaRio.Common.getSite(script.Update_URL, 2000);
                if (updateFileRawContent == null)
                {
                    MainController.writeDebug("ScChrom_Script_Update", "Error while downloading script update via '" + script.Update_URL + "'");
                    return null;
                }
            }

            // The text is split the same way as in fromString; content that has no non-empty line
            // gives no update.
            string[] lines = updateFileRawContent.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Count() <= 0)
            {
                return null;
            }
            Version newVersion = null;

            // A first line starting with "//" means the update source is itself a complete script.
            // It is validated through fromLines, so the three-line minimum and the metadata rules
            // apply here too.
            if (lines.First().StartsWith("//"))
            {
                ScChromResolver_Script newScript = ScChromResolver_Script.fromLines(script.Update_URL, lines);
                if (newScript == null)
                {
                    return null;
                }

                if (newScript.Version == null)
                {
                    MainController.writeDebug("PhantomJS_Script_Update", "Missing Version parameter in script update file '" + script.Update_URL + "'");
                    return null;
                }
                newVersion = newScript.Version;
                // The full text is already in hand, so CompleteScript is set now and
                // installUpdates writes it without fetching it a second time.
                instance.NewScriptPath = script.Update_URL;
                instance.CompleteScript = updateFileRawContent;
            }
            else
            {
                //We will probaly download a TeltaVo-Update
                try
                {
                    // Otherwise the text is parsed as updater version JSON. NewScriptPath becomes
                    // the link to the new version, and CompleteScript fetches it only when it is
                    // first read.
                    Updater.UpdateInfo info = Updater.getNewestVersionFromJSON(updateFileRawContent);
                    newVersion = info.Version;
                    instance.Changelog = info.Changelog;
                    instance.NewScriptPath = info.LinkToNewVersion;
                }
                catch (FormatException ex)
                {
                    MainController.writeDebug("ScChrom_Script_Update", ex.Message);
                    return null;
                }
            }
            
            // No comparison happens here; the caller decides whether NewVersion is newer than the
            // installed version.
            instance.NewVersion = newVersion;
            return instance;
        }
    }

    [Serializable]
    public class ScChrom_Resolver_Settings : PluginSettings, InvalidSettingsIgnorable
    {
        /// <summary>
        /// Keyed by the script's bare file name; each value maps a parameter name to its stored
        /// value.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> ScriptParameter { get; set; }

        public string ExecutablePath { get; set; }

        private string _checkedExe = null;

        /// <summary>
        /// A null value means getUpdateGUI offers an executable update; a list means it offers the
        /// listed script updates.
        /// </summary>
        private List<ScChromResolver_Script_Update> _availableScriptUpdates;

        /// <summary>
        /// Cache of parsed scripts; getAvailableScripts fills it and it is cleared only when
        /// clearCache is passed.
        /// </summary>
        private List<ScChromResolver_Script> _availableScripts;
        /// <summary>
        /// Makes sure example scripts are written at most once per settings instance.
        /// </summary>
        private bool _defaultScriptsCreated = false;

        public static string DownloadURL => "https://github.com/Velnotix/ScChrom/releases/latest/download/ScChrom.exe";

        public static string GetDefaultDirectory()
        {
            return Path.Combine(MainController.AppDataPath, "ScChrom");
        }

        public static string GetScriptDirectory()
        {
            return Path.Combine(MainController.AppDataPath, "ScChrom", "ResolverScripts");
        }

        /// <summary>
        /// On Linux a bare name is returned; elsewhere the path is scchrom.exe inside the default
        /// directory.
        /// </summary>
        public static string GetDefaultFilePath()
        {
            if (LansaRio.Common.RunningOnLinux)
            {
                return "scchrom";
            }
            else
            {
                return Path.Combine(GetDefaultDirectory(), "scchrom.exe");
            }
        }

        /// <summary>
        /// Starts with an empty parameter map so lookups and the merging in getAvailableScripts
        /// never meet a null map.
        /// </summary>
        public ScChrom_Resolver_Settings() : base(typeof(ScChrom_Resolver), true)
        {
            this.ScriptParameter = new Dictionary<string, Dictionary<string, string>>();
        }

        /// <summary>
        /// Item1 holds the version and Item2 the changelog. The tag_name must parse as a Version:
        /// for example "1.4.0" works, while "v1.4.0" throws and the method returns null.
        /// </summary>
        private static Tuple<Version, string> getLatestReleaseInfo()
        {
            string result = LansaRio.Common.getSite("https://api.github.com/repos/Velnotix/ScChrom/releases/latest", 2000, "TeltaVo");
            if (result == null)
            {
                MainController.writeDebug("ScChrom_Resolver_Settings", "Failed to receive latest info, network error");
                return null;
            }
            string latestChangelog = null;
            Version latestVersion = null;
            try
            {
                JObject jobj = JObject.Parse(result);
                latestVersion = Version.Parse(jobj["tag_name"].ToString());
                latestChangelog = jobj["body"].ToString();
            }
            catch (Exception ex)
            {
                MainController.writeDebug("ScChrom_Resolver_Settings", "Error while reading latest version info: " + ex.Message);
                return null;
            }
            return new Tuple<Version, string>(latestVersion, latestChangelog);
        }

        private static bool checkScChromReferences(string scchromPath)
        {
            if (!File.Exists(scchromPath))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the same dictionary stored in ScriptParameter rather than a copy, so changes the
        /// caller makes to it change the settings.
        /// </summary>
        public Dictionary<string,string> getParameterValues(string scriptName)
        {
            if (!ScriptParameter.ContainsKey(scriptName))
            {
                return null;
            }
            return ScriptParameter[scriptName];
        }

        public override View.Components.SettingsGUI getOptionsGUI()
        {
            return new ScChromResolver_Settings_GUI();
        }

        public override IStep_GUI getCheckSettingsGUI()
        {
            return new ResolverStep_GUI("ScChrom is not setup correctly.");
        }

        /// <summary>
        /// The steps run in this order: reject Linux, write the example scripts once, then load
        /// scripts, which also reconciles the stored parameters. After that, the configured
        /// executable is accepted, or else the default path is tried.
        /// </summary>
        public override bool checkSettings()
        {
            if (LansaRio.Common.RunningOnLinux)
            {
                //ScChrom is not compatible with linux
                return false;
            }

            if (_checkedExe != null && _checkedExe == ExecutablePath)
            {
                return true;
            }

            if (!_defaultScriptsCreated)
            {
                createDefaultScripts();
                _defaultScriptsCreated = true;
            }

            getAvailableScripts();
           
            string scchromPath = null;
            if (!string.IsNullOrEmpty(this.ExecutablePath) && File.Exists(this.ExecutablePath))
            {
                scchromPath = this.ExecutablePath;
                // A configured path that exists on disk ends the check at this point, so the
                // default path is never looked at.
                return checkScChromReferences(scchromPath);
            }
            if (scchromPath == null)
            {
                scchromPath = GetDefaultFilePath();
                if (checkScChromReferences(scchromPath))
                {
                    if (File.Exists(scchromPath))
                    {
                        // Adopting the default path means later calls to isAvailable and
                        // handleScChromUpdate use it.
                        this.ExecutablePath = scchromPath;
                    }
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// The executable comes before the scripts. If the last non-empty line of the
        /// latest_version_info output ends in "false" in any letter case, an executable update is
        /// reported and the update list is set to null so getUpdateGUI switches to executable mode.
        /// </summary>
        public override bool isUpdateAvailable()
        {
            if (!isAvailable())
            {
                return false;
            }

            string newVersionAvailableString = ScChrom_Resolver.ExecuteScChrom("latest_version_info", true, true, 30000);
            if (newVersionAvailableString != null && newVersionAvailableString.Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Last().ToLower().EndsWith("false"))
            {
                _availableScriptUpdates = null;
                return true;
            }

            List<ScChromResolver_Script> scripts = getAvailableScripts();

            // If no script has both a Version and an Update_URL, the method returns without any
            // network requests, and _availableScriptUpdates keeps whatever it held before.
            if (scripts.FindAll(s => s.Version != null && s.Update_URL != null).ToList().Count <= 0)
            {
                return false;
            }

            List<ScChromResolver_Script_Update> updates = new List<ScChromResolver_Script_Update>();
            foreach (ScChromResolver_Script script in scripts)
            {
                ScChromResolver_Script_Update update = ScChromResolver_Script_Update.fromScript(script);

                // Version compares its parts as numbers, so 1.10 counts as newer than 1.2. An
                // equal version is not listed as an update.
                if (update != null && update.NewVersion > script.Version)
                {
                    updates.Add(update);
                }
            }
            _availableScriptUpdates = updates;
            return updates.Count > 0;
        }

        public override IStep_GUI getUpdateGUI()
        {
            // A null list means isUpdateAvailable found an executable update, so the release notes
            // are shown instead of script details.
            if (_availableScriptUpdates == null)
            {
                string infoString = "";
                var info = getLatestReleaseInfo();
                if (info == null)
                {
                    infoString += "Error while getting info about latest version";
                }
                else
                {
                    infoString += info.Item1.ToString() + ":\n";
                    // Line breaks written as <br> in the release body are turned into newline
                    // characters for display.
                    infoString += info.Item2.Replace("<br>", "\n");
                }

                // Executable mode passes handleScChromUpdate, while script mode passes
                // installUpdates in a different argument slot.
                return new Update_GUI("ScChrom", infoString, null, null, handleScChromUpdate);
            }
            else
            {
                string infoString = "New versions of the following scripts are available:\n";
                foreach (ScChromResolver_Script_Update update in _availableScriptUpdates)
                {
                    infoString += "\n";
                    infoString += update.ScriptFilename + " (" + update.NewVersion + ") via " + update.NewScriptPath + "\n";
                    infoString += update.Changelog + "\n";
                    infoString += "\n";
                }
                return new Update_GUI("ScChrom scripts", infoString, null, installUpdates, null);
            }
        }

        /// <summary>
        /// Asks the installed executable for its update arguments with "update_args" and uses the
        /// last output line as those arguments. It then downloads and installs on a background task
        /// and returns before that task finishes, so errors from the task arrive later through
        /// errorOccured.
        /// </summary>
        private void handleScChromUpdate(Action<int> progressChanged, Action<Exception> errorOccured, CancellationToken ct)
        {
            if (this.ExecutablePath == null)
            {
                errorOccured(new Exception("No path to executable set"));
                return;
            }
            if (!File.Exists(this.ExecutablePath))
            {
                errorOccured(new Exception("Invalid path to executable set"));
                return;
            }

            string updateString = null;

            try
            {
                var getUpdateStringResult = LansaRio.Common.executeBlocking(this.ExecutablePath, "update_args", 5000);
                // A non-zero exit code is reported, with the last output line appended when there
                // is one.
                if (getUpdateStringResult.Item1 != 0)
                {
                    string errorMessage = "Error while getting update string from ScChrom";
                    if (getUpdateStringResult.Item2 != null && getUpdateStringResult.Item2.Count > 0)
                    {
                        errorMessage += ": " + getUpdateStringResult.Item2.Last();
                    }
                    errorOccured(new Exception(errorMessage));
                    return;
                }
                // If the output has no lines, Last throws here and the catch below reports it as
                // an error.
                updateString = getUpdateStringResult.Item2.Last();
            }
            catch (Exception ex)
            {
                errorOccured(new Exception("Error while getting update string from ScChrom: " + ex.Message));
                return;
            }

            Task.Run(() =>
            {
                Exception ex = DownloadAndInstall(updateString, ct, progressChanged);
                if (ex != null)
                {
                    errorOccured(ex);
                }
            });
        }

        /// <summary>
        /// Writes each update into the script directory under its original file name, replacing the
        /// old file. Reading CompleteScript may fetch the script here; null content is skipped, and
        /// write errors are logged while the loop moves on to the next update.
        /// </summary>
        private void installUpdates(string url)
        {
            if (_availableScriptUpdates == null)
            {
                return;
            }
            foreach (ScChromResolver_Script_Update update in _availableScriptUpdates)
            {
                string content = update.CompleteScript;
                try
                {
                    if (content != null)
                    {
                        System.IO.File.WriteAllText(Path.Combine(GetScriptDirectory(), update.ScriptFilename), content);
                    }
                }
                catch (IOException ex)
                {
                    MainController.writeDebug(this, "Error while writing script file: " + ex.Message);
                }
            }
            _availableScriptUpdates = null;

            // Clearing the cache forces the rewritten files to be parsed again and also clears the
            // ScChrom_Resolver cache.
            getAvailableScripts(true);
        }

        /// <summary>
        /// Creates the script directory when it is missing and writes the two example scripts from
        /// embedded resources, replacing any existing copies.
        /// </summary>
        private void createDefaultScripts()
        {
            string scriptDir = GetScriptDirectory();
            if (!Directory.Exists(scriptDir))
            {
                Directory.CreateDirectory(scriptDir);
            }

            //Write the default scripts
            string sourceDir = GetScriptDirectory();
            if (Directory.Exists(sourceDir))
            {
                File.WriteAllBytes(Path.Combine(sourceDir, "_scchrom_basic_example.sccf"), global::TeltaVo.Properties.Resources._scchrom_basic_example);
                File.WriteAllBytes(Path.Combine(sourceDir, "_scchrom_complex_example.sccf"), global::TeltaVo.Properties.Resources._scchrom_complex_example);
            }
        }

        /// <summary>
        /// Returns all available ScChromResolver-Scripts
        /// </summary>
        /// <param name="clearCache">Clears the local script cache</param>
        /// <returns>List of scripts</returns>
        public List<ScChromResolver_Script> getAvailableScripts(bool clearCache=false)
        {
            // When the cache is populated and clearCache is false, the cached list is returned and
            // no file is read.
            string scriptDir = GetScriptDirectory();
            if (clearCache)
            {
                _availableScripts = null;
                ScChrom_Resolver.ClearCache();
            }

            if (_availableScripts != null)
            {
                return _availableScripts;
            }
            List<ScChromResolver_Script> scripts = new List<ScChromResolver_Script>();
            List<String> available_scripts_files = Directory.Exists(scriptDir) ? Directory.GetFiles(scriptDir, "*.sccf").ToList() : new List<string>();
            // Sorting comes before the license limit, so the limit keeps the same files on every
            // call. Without a full license only the first three sorted files are parsed; for
            // example a, b, c, d gives a, b, c.
            available_scripts_files.Sort();

            if (!MainController.licenseManagment.HasFullLicense)
            {
                available_scripts_files = available_scripts_files.Take(3).ToList();
            }

            // Files that fail to parse are skipped, so fewer scripts than files can load.
            foreach (string scriptFilePath in available_scripts_files)
            {
                ScChromResolver_Script currentScript = ScChromResolver_Script.fromFile(scriptFilePath);
                if (currentScript != null)
                {
                    scripts.Add(currentScript);
                }
            }
            // The cache and the return value are the same list instance.
            _availableScripts = scripts;

            //Remove unneccesary parameters (.e.g if scripts are deleted by user)
            List<string> toDelete = new List<string>();
            // Parameters are dropped for every script not loaded now, which includes scripts
            // beyond the license limit and files that failed to parse. Keys are gathered first and
            // removed afterwards, because changing a Dictionary while enumerating it throws.
            List<string> allScriptFilenames = _availableScripts.Select(s => s.getFilenameOnly()).ToList();

            foreach (string scriptName in this.ScriptParameter.Keys)
            {
                if (!allScriptFilenames.Contains(scriptName))
                {
                    toDelete.Add(scriptName);
                }
            }

            foreach (string keyToDelete in toDelete)
            {
                this.ScriptParameter.Remove(keyToDelete);
            }

            //Add missing default parameters
            foreach (var script in _availableScripts)
            {
                if (script.DefaultParameter != null)
                {
                    var scriptname = script.getFilenameOnly();
                    if (!ScriptParameter.ContainsKey(scriptname))
                    {
                        ScriptParameter.Add(scriptname, new Dictionary<string, string>());
                    }

                    foreach (var defaultParam in script.DefaultParameter)
                    {
                        if (!ScriptParameter[scriptname].ContainsKey(defaultParam.Key))
                        {
                            ScriptParameter[scriptname].Add(defaultParam.Key, defaultParam.Value);
                        }
                    }
                }
            }

            return scripts;
        }

        /// <summary>
        /// Shows a single-step modal wizard on top of other windows, then checks the settings again
        /// so the result reflects any changes made in the wizard.
        /// </summary>
        public bool checkSettings_WithWizard()
        {
            if (checkSettings())
            {
                return true;
            }
            Step step = new Step("Configure ScChrom", this.getCheckSettingsGUI(), true);
            var w = new WizardWindow(new List<Step>() { step }, true, false, null);
            w.TopMost = true;
            w.ShowDialog();
            return checkSettings();
        }

        /// <summary>
        /// File.Exists returns false for a null path, so an unset ExecutablePath counts as not
        /// available.
        /// </summary>
        public bool isAvailable()
        {
            return File.Exists(this.ExecutablePath);
        }

        /// <summary>
        /// Saves to a fixed name in the temp folder, replacing any earlier download. Throws when
        /// the download returns null or the write fails; in the second case the detailed error goes
        /// only to the log.
        /// </summary>
        public static string DownloadLatestVersion()
        {
            String dlTempPath = Path.Combine(Path.GetTempPath(), "ScChrom.exe");
            MainController.writeDebug("ScChromResolver", "Downloading latest ScChrom.exe to " + dlTempPath);

            byte[] data = LansaRio.Common.downloadData(DownloadURL, 5000, "TeltaVo");
            if (data == null)
            {
                throw new Exception("Failed to download ScChrom, try again later");
            }
            try
            {
                File.WriteAllBytes(dlTempPath, data);
            }
            catch (Exception ex)
            {
                MainController.writeDebug("ScChromResolver", "Error while saving ScChrom.exe in temporary folder: " + ex.Message);
                throw new Exception("Failed to save ScChrom.exe, see log for details.");
            }
            MainController.writeDebug("ScChromResolver", "Finished downloading latest ScChrom.exe to " + dlTempPath);
            return dlTempPath;
        }

        /// <summary>
        /// Failures are returned as an Exception rather than thrown, so the background task in
        /// handleScChromUpdate can pass them to errorOccured.
        /// </summary>
        public static Exception DownloadAndInstall(string args, CancellationToken cancelationToken, Action<int> progressChanged = null)
        {
            string downloadDestination = null;
            try
            {
                downloadDestination = ScChrom_Resolver_Settings.DownloadLatestVersion();
            }
            catch (Exception ex)
            {
                return ex;
            }

            // Without arguments from an existing install, this becomes a fresh install into the
            // default directory, which is created first when missing.
            if (args == null)
            {
                //Set install dir
                string installDir = ScChrom_Resolver_Settings.GetDefaultDirectory();
                if (!Directory.Exists(installDir))
                {
                    Directory.CreateDirectory(installDir);
                }
                args = "cmd_install=" + installDir;
            }

            // Output is redirected and the window hidden so progress can be read from stdout
            // without showing a console.
            ProcessStartInfo startInfo = new ProcessStartInfo(downloadDestination, args);
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;

            Process proc = new Process();
            proc.StartInfo = startInfo;
            proc.EnableRaisingEvents = true;
            // Cancellation is checked only when an output line arrives, so a silent process is not
            // killed until it prints again.
            proc.OutputDataReceived += new DataReceivedEventHandler(delegate (object sender, DataReceivedEventArgs e)
            {
                if (e != null && e.Data != null)
                {
                    if (cancelationToken.IsCancellationRequested)
                    {
                        MainController.writeDebug("ScChrom_Resolver", "Canceled ScChrom setup");
                        proc.Kill();
                        return;
                    }

                    // The text before the first "%" must be a whole integer: "42% done" reports
                    // 42, while "Progress 42%" fails to parse. Values of 100 and above are held
                    // back until the process exits.
                    if (e.Data.Contains("%"))
                    {
                        string percentString = e.Data.Split('%').First();
                        int percent = -1;
                        if (int.TryParse(percentString, out percent) && percent < 100 && progressChanged != null)
                        {
                            progressChanged(percent);
                        }
                    }
                }
            });
            proc.Start();
            proc.BeginOutputReadLine();
            // The limit is 300000 milliseconds, which is five minutes.
            if (!proc.WaitForExit(300000))
            {
                return new Exception("ScChrom took too long (more than five minutes) to install");
            }
            // Reports 100 when the exit code is zero or negative.
            if (proc.ExitCode <= 0 && progressChanged != null)
            {
                progressChanged(100);
            }

            // Deletes the temporary installer after a 250 ms delay on a background task; failures
            // are only logged, and null is returned without waiting.
            Task.Run(() =>
            {
                Thread.Sleep(250);

                MainController.writeDebug("ScChrom_Resolver", "Remove temporary ScChrom.exe at " + downloadDestination);
                try
                {
                    File.Delete(downloadDestination);
                }
                catch (Exception ex)
                {
                    MainController.writeDebug("ScChrom_Resolver", "Error while removing temporary ScChrom.exe at " + downloadDestination + " because: " + ex.Message);
                }
            });
            return null;
        }

        /// <summary>
        /// Copies depth first, creating each subdirectory under the target and replacing files that
        /// already exist there.
        /// </summary>
        public static void CopyFilesRecursively(DirectoryInfo source, DirectoryInfo target)
        {
            foreach (DirectoryInfo dir in source.GetDirectories())
                CopyFilesRecursively(dir, target.CreateSubdirectory(dir.Name));
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
        }
    }
}
