/*
 * Holds the settings of the youtube-dl resolver plugin and drives finding, checking and updating
 * its executable. isAvailable falls back to the executable in the app-data folder and, on Linux,
 * also test-runs it; checkSettings simply returns that result. isUpdateAvailable builds on it by
 * comparing the version printed by "--version" with the latest GitHub release, treating both as
 * year.month.day dates. getUpdateGUI gives the update wizard a changelog excerpt, a
 * platform-specific download URL and an action that copies the downloaded file over the current
 * executable.
 */
using System;
using System.ComponentModel;
using LansaRio;
using LansaRio.Updater;
using TeltaVo.Controller;
using TeltaVo.Exceptions;
using System.IO;
using System.Windows.Forms.Design;
using TeltaVo.View.Components;
using TeltaVo.Controller.Tools;
using System.Drawing.Design;
using TeltaVo.View.SetupWizard;
using System.Linq;
using System.Text;

namespace TeltaVo.Plugins.URLResolver
{
    [Serializable]
    public class Youtube_DLSettings : PluginSettings
    {
        /// <summary>
        /// Folder inside the application data path where the executable is placed when no
        /// configured one is usable.
        /// </summary>
        public static string DEFAULT_YTDL_PATH { get { return Path.Combine(MainController.AppDataPath, "youtube_dl"); } }
        /// <summary>
        /// The file name gets the ".exe" suffix only when not running on Linux.
        /// </summary>
        public static string DEFAULT_YTDL_FILE_PATH { get { return LansaRio.Common.RunningOnLinux ? Path.Combine(DEFAULT_YTDL_PATH, "youtube-dl") : Path.Combine(DEFAULT_YTDL_PATH, "youtube-dl.exe"); } }
      
        public const string CHANGELOG_URL = "https://raw.githubusercontent.com/rg3/youtube-dl/master/ChangeLog";
        public const string LATEST_WIN_RELEASE_URL = "https://youtube-dl.org/downloads/latest/youtube-dl.exe";
        public const string LATEST_UNIX_RELEASE_URL = "https://youtube-dl.org/downloads/latest/youtube-dl";
        
        public const string HOMEPAGE_URL = "http://youtube-dl.org/";

        /// <summary>
        /// Reads the quality from the settings of the plugin instance registered in the factory,
        /// not from this object; the "as" cast yields null if those settings are of another type.
        /// </summary>
        public static string DEFAULT_QUALITY { get { return (PluginFactory.getInstance().getPluginInstance(Youtube_DL.PluginName).Settings as Youtube_DLSettings).DefaultQuality; } }
     
       
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        [Description("Path of the youtube-dl executbale (e.g. youtube-dl.exe)")]
        public string ExecutablePath { get; set; }

        [Description("Default quality to stream")]
        public string DefaultQuality { get; set; }

        public bool KeepUpToDate { get; set; }

        public bool AddStartingDateTimeToStreamNames { get; set; }

        public bool PrependDateTimeToStreamNames { get; set; }

        public bool AddDescriptionToTwitchStreamTitle { get; set; }

        public bool AddDashQualtiesForLivestreams { get; set; }

        /// <summary>
        /// With an empty path, isAvailable will adopt the default app-data executable if that file
        /// exists.
        /// </summary>
        public Youtube_DLSettings() : base(typeof(Youtube_DL), true)
        {
            ExecutablePath = "";
            DefaultQuality = "720";
            KeepUpToDate = true;
            AddStartingDateTimeToStreamNames = false;
            PrependDateTimeToStreamNames = false;
            AddDescriptionToTwitchStreamTitle = false;
            AddDashQualtiesForLivestreams = false;
        }

        public override SettingsGUI getOptionsGUI()
        {
            return new YoutubeDL_SettingsGUI();
        }


        /// <summary>
        /// Runs the executable with "--version" and a 5000 ms limit; a positive exit code throws,
        /// otherwise the first output line is returned as the version text.
        /// </summary>
        string getCurrentVersion()
        {
            var processResult = LansaRio.Common.executeBlocking(ExecutablePath, "--version", 5000);
            if (processResult.Item1 > 0)
            {
                throw new Exception("Error occured while starting youtube-dl executable");
            }

            return processResult.Item2[0];
        }

        bool checkIfNewerAvailable(string site)
        {
            var currentVersion = getCurrentVersion();
            var versionOnSite = LansaRio.Common.getTextBeween(site, "(v", ")");
           
            DateTime currentVersionDate = getDateFromString(currentVersion), siteVersionDate = getDateFromString(versionOnSite);
          
            return currentVersionDate < siteVersionDate;
        }

        /// <summary>
        /// Splits on dots and reads the first three parts as year, month and day, ignoring any
        /// further parts; fewer than three parts or non-numeric parts throw.
        /// </summary>
        DateTime getDateFromString(string dateString)
        {
            var parts = dateString.Split('.');
            return new DateTime(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]));
        }

        public bool isAvailable()
        {
            // If the configured file is missing but the default one exists, the setting is
            // rewritten to the default, so later calls and the update copy use that path.
            if (!File.Exists(ExecutablePath) && File.Exists(DEFAULT_YTDL_FILE_PATH))
            {
                ExecutablePath = DEFAULT_YTDL_FILE_PATH;
            }
            // check if executable exists
            if (!File.Exists(ExecutablePath)) return false;

            try
            {
                // On Linux the file must also run with "--version" without a positive exit code;
                // on other platforms, existence alone is enough.
                if (LansaRio.Common.RunningOnLinux && LansaRio.Common.executeBlocking(ExecutablePath, "--version", 5000).Item1 > 0)
                {
                    return false;
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false; // a file that can't be run
            }

            return true;
        }

        /// <summary>
        /// Returns false without any network call when the executable is unusable or updates are
        /// turned off, and reports any failure of the GitHub lookup as a missing internet
        /// connection.
        /// </summary>
        public override bool isUpdateAvailable()
        {
            if (!checkSettings()) return false;
            if (!KeepUpToDate) return false;

            Version available;
            try
            {
                available = GitHubVersionChecker.getLatestVersion("ytdl-org/youtube-dl");
            }
            catch (Exception)
            {
                throw new MissingInternetConnectionException("");
            }

            string current = getCurrentVersion();

            // Both sides go through getDateFromString, so the release version's text is read as
            // year.month.day as well; an update exists only when the release date is later.
            return getDateFromString(current) < getDateFromString(available.ToString());
        }

        /// <summary>
        /// Builds the callback that receives the downloaded file's path. It looks up this plugin's
        /// settings through the factory, targets the current executable if usable, and otherwise
        /// targets the default path, creating its folder first.
        /// </summary>
        public static Action<string> getAfterDownload_Action()
        {
            return (downloadedFile_Path) => {

                var plugin = PluginFactory.getInstance().getPluginInstance(Youtube_DL.PluginName);
                var youtube_dl_plugin = (Youtube_DLSettings)plugin.Settings;

                string target_path = DEFAULT_YTDL_FILE_PATH;

                if (youtube_dl_plugin.isAvailable())
                    target_path = youtube_dl_plugin.ExecutablePath;
                else
                {
                    //create youtube-dl folder in appdata
                    if (!Directory.Exists(DEFAULT_YTDL_PATH))
                        Directory.CreateDirectory(DEFAULT_YTDL_PATH);

                    target_path = DEFAULT_YTDL_FILE_PATH;
                }

                bool copied = false;
                // On Linux, overwriting an existing executable may need root; when only sudo is
                // available, cp -f runs as root with a 30000 ms limit and counts as done on exit
                // code 0.
                if (LansaRio.Common.RunningOnLinux && File.Exists(target_path))
                {
                    if (LinuxProcessHelper.OnlySudoAvailable)
                    {
                        Console.WriteLine("Please enter password for sudo to authenticate the copying of youtube-dl");
                        System.Windows.Forms.MessageBox.Show("Please authenticate the copying of youtube-dl in the console.");
                        copied = LinuxProcessHelper.ExecuteLinuxProcessAsRoot("cp", "-f \"" + downloadedFile_Path + "\" \"" + target_path + "\"", 30000).Item1 == 0;
                    }
                }

                // A plain overwriting copy is used when no root copy ran or it returned a nonzero
                // exit code.
                if (!copied)
                    File.Copy(downloadedFile_Path, target_path, true);

                // Grants read and execute to all users; without the execute bit, isAvailable's
                // Linux test run could not start the file.
                if (LansaRio.Common.RunningOnLinux)
                {
                    LinuxProcessHelper.ExecuteLinuxProcessAsRoot("chmod", "a+rx \"" + target_path + "\"", 30000);
                }
            };
        }
        /// <summary>
        /// The site argument is not read; the returned URL depends only on the platform.
        /// </summary>
        public static string getFileURLFromSite(string site = null)
        {
            if (LansaRio.Common.RunningOnLinux)
                return LATEST_UNIX_RELEASE_URL;

            return "https://github.com/ytdl-org/youtube-dl/releases/latest/download/youtube-dl.exe";
        }


        /// <summary>
        /// Combines the newest changelog entry, the platform download URL and the copy action into
        /// the update wizard step.
        /// </summary>
        public override IStep_GUI getUpdateGUI()
        {
            var changelogInfo=this.changelogInfo();
            var downloadLink = getFileURLFromSite(null);

            return new TeltaVo.View.SetupWizard.Update_GUI("youtube-dl", changelogInfo, downloadLink, getAfterDownload_Action(), null);
        }

        

        public override bool checkSettings()
        {
            return isAvailable();
        }

        /// <summary>
        /// Shows the resolver setup step with a fixed message asking that at least one resolver be
        /// set up.
        /// </summary>
        public override IStep_GUI getCheckSettingsGUI()
        {
            var changelogInfo = this.changelogInfo();
            string message = "At least one resolver must be setup correctly!\nCheck the settings below.";
            return new ResolverStep_GUI(message);
        }

        /// <summary>
        /// Fetches the changelog with a 2000 ms limit and returns its first line followed by every
        /// next line up to the first one starting with "version".
        /// </summary>
        string changelogInfo()
        {
            var changelog = LansaRio.Common.getSite(CHANGELOG_URL, 2000);

            //if the changelog could not be obtained, then just return a hard coded info text 
            if (changelog == null) return "couldn't obtain update details";

            var resultString = new StringBuilder();

            var lines = changelog.Split('\n').ToList();
            var title = lines[0];

            lines.RemoveAt(0);

            foreach (var line in lines)
            {
                // Stopping at the next version header keeps only the newest entry; with no such
                // header, all remaining lines are appended.
                if (line.StartsWith("version")) break;
                resultString.AppendLine(line);
            }

            return title + resultString.ToString();
        }
    }
}
