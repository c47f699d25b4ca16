/*
 * Holds the configuration for the mpv player plugin and finds, validates, downloads and updates
 * its executable. On Linux, mpv is run by name and installed through the package manager. On
 * Windows, the executable is looked up in the registry App Paths entry and then in the application
 * data folder. checkSettings calls isAvailable, which may replace a missing ExecutablePath with
 * the found default, and then asks the user about unavailable audio devices or screens.
 * isUpdateAvailable depends on checkSettings and compares CurrentVersion, which the after-download
 * action sets, against a newest version cached in a static field.
 */
using LansaRio;
using LansaRio.Compression;
using LansaRio.Updater;
using Newtonsoft.Json;
using TeltaVo.Controller;
using TeltaVo.Controller.Tools;
using TeltaVo.View;
using TeltaVo.View.Components;
using TeltaVo.View.SetupWizard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using LansaRio.Devices;

namespace TeltaVo.Plugins.Player
{
    [Serializable]
    public class MPVSettings : PluginSettings
    {
        public const string DEFAULT_AUDIO_NAME = "default";

        public const string DEFAULT_SCREEN_NAME = "default";

        #region Constructors
        /// <summary>
        /// Settings for MPV
        /// </summary>
        public MPVSettings()
            : base(typeof(MPV), true)
        {
            AlwaysOnTop = true;
            windowState = WindowState.Normal;
            Screen = DEFAULT_SCREEN_NAME;
            Loudness = 100;
            ExecutablePath = "";
            // AudioDevice is a string here, and "default" is the value checkSettings skips when
            // checking devices.
            AudioDevice = DEFAULT_AUDIO_NAME;
            hideInTaskBar = false;
            NamedPipePrefix = null;
            FirstRun = true;
            NoBorders = false;

            // The -1 geometry values mark the window size and position as unset.
            WindowWidth = -1;
            WindowHeight = -1;
            WindowX = -1;
            WindowY = -1;
            UseHardwareDecoding = true;
            PreferOpenGLOutput = false;
            CloseOnFinish = false;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Returns "mpv" on Linux. On Windows it returns the default value of the App Paths
        /// registry key for mpv.exe if that file exists, else mpv\mpv.exe under the application
        /// data path if it exists, else null.
        /// </summary>
        private string getDefaultPath()
        {
            if (Common.RunningOnLinux)
                return "mpv";

            Microsoft.Win32.RegistryKey installedVersion = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\mpv.exe");
            string path;
            if (installedVersion != null)
            {
                path = (string)installedVersion.GetValue("", null);
                if (path != null)
                    if (File.Exists(path))
                        return path;
            }

            path = Path.Combine(MainController.AppDataPath, "mpv", "mpv.exe");

            if (File.Exists(path))
                return path;

            return null;
        }

        /// <summary>
        /// Static cache of the newest released version, shared by all instances. A null result from
        /// the version check leaves it null, so the next call tries again.
        /// </summary>
        private static Version temp_newestVersion = null;

        private static Version getNewestVersion(bool force = false)
        {
            // The non-short-circuit | on two plain booleans acts like ||: the version is fetched
            // on the first call or when forced.
            if ((temp_newestVersion == null | force))
                temp_newestVersion = GitHubVersionChecker.getLatestVersion("mpv-player/mpv");

            return temp_newestVersion;
        }
        #endregion

        #region Public static methods

        /// <summary>
        /// Always the mpv folder under the application data path. getDefaultMPVPath adds mpv.exe to
        /// it, and the after-download action uses that when no path is given.
        /// </summary>
        public static string getDefaultDirectoryPath()
        {
            return Path.Combine(MainController.AppDataPath, "mpv");
        }

        public static string getDefaultMPVPath()
        {
            return Path.Combine(getDefaultDirectoryPath(), "mpv.exe");
        }



        public override SettingsGUI getOptionsGUI()
        {
            return new MPVSettings_GUI();
        }

        /// <summary>
        /// Returns the link that SourceForge_UpdateHelper gives for the latest release of the
        /// mpv-player-windows project.
        /// </summary>
        public static string getDefaultDownloadLink()
        {
            return SourceForge_UpdateHelper.getURL2LastRelease("mpv-player-windows");
        }

        /// <summary>
        /// May be overwritten by isAvailable when the file is missing, and by the after-download
        /// action on the registered MPV plugin's settings.
        /// </summary>
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        [Description("Path of the MPV executbale (e.g. mpv.exe)")]
        public string ExecutablePath
        {
            get;
            set;
        }

        [Description("If true, the window will always be above all other windows.")]
        public bool AlwaysOnTop
        {
            get;
            set;
        }

        [Description("Closes the player when the current file/stream finished")]
        public bool CloseOnFinish
        {
            get;
            set;
        }

        public WindowState windowState
        {
            get;
            set;
        }

        public enum WindowState { Fullscreen, Normal, FullScreenAllMonitors }

        [Description("Screen on which the fullscreen view will be displayed on.")]
        [TypeConverter(typeof(ScreenDeviceConverter))]
        public string Screen
        {
            get;
            set;
        }

        [Description("The loudness, the player starts with. (set -1 for the default loudness)")]
        public int Loudness
        {
            get;
            set;
        }

        [Description("Should Hardware acceleration be activated")]
        public bool UseHardwareDecoding
        {
            get;
            set;
        }

        [Description("Prefers OpenGL output over direct3d")]
        public bool PreferOpenGLOutput
        {
            get;
            set;
        }

        public string AudioDevice
        {
            get;
            set;
        }

        [Description("Playerwindow Position X")]
        public int WindowX
        {
            get;
            set;
        }

        [Description("Playerwindow Position Y")]
        public int WindowY
        {
            get;
            set;
        }

        [Description("Playerwindow Width")]
        public int WindowWidth
        {
            get;
            set;
        }

        [Description("Playerwindow Height")]
        public int WindowHeight
        {
            get;
            set;
        }

        [Description("Add any further commands here.")]
        public List<string> advancedSettings
        {
            get;
            set;
        }

        [Description("Wether to show or hide mpv in taskbar.")]
        public bool hideInTaskBar
        {
            get;
            set;
        }

        [Description("If true, no window borders of MPV are shown")]
        public bool NoBorders
        {
            get;
            set;
        }

        [Description("Path to a custum conf file to load at startup.")]
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string CustomConfFile { get; set; }

        [Description("The prefix for the names of named pipes to MPV")]
        public string NamedPipePrefix
        {
            get;
            set;
        }


        /// <summary>
        /// True, if this plugin is used the first time, otherwise false.
        /// </summary>
        [Description("True, if this plugin is used the first time, otherwise false.")]
        [Browsable(false)]
        public bool FirstRun
        {
            get;
            set;
        }

        /// <summary>
        /// Version string compared with Version.Parse in isUpdateAvailable; the after-download
        /// action sets it from the newest version after extracting.
        /// </summary>
        [Browsable(false)]
        public string CurrentVersion
        {
            get;
            set;
        }


        #endregion

        #region Public methods
        /// <summary>
        /// Can change state: on Windows, a missing executable is replaced by getDefaultPath's
        /// result when there is one.
        /// </summary>
        public bool isAvailable()
        {
            if (Common.RunningOnLinux)
            {
                try
                {
                    // On Linux, mpv counts as available when "mpv -v" exits with code 0.
                    if (Common.executeBlocking("mpv", "-v").Item1 == 0)
                        return true;
                    return false;
                }
                catch (Exception ex)
                {
                    // Starting a process whose file cannot be found raises Win32Exception. Both
                    // branches return false and differ only in the logged text.
                    if (ex is System.ComponentModel.Win32Exception)
                    {
                        MainController.writeDebug(this, "mpv not found: " + ex.Message);
                        return false;
                    }
                    else
                    {
                        MainController.writeDebug(this, "Error while checking for mpv: " + ex.Message);
                        return false;
                    }
                }
            }
            else
            {
                if (!File.Exists(ExecutablePath))
                {
                    string defaultPath = getDefaultPath();
                    if (defaultPath == null)
                        return false;
                    ExecutablePath = defaultPath;
                    return true;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// mpvPath may name either mpv.exe or its folder. For example, D:\mpv gives folder D:\mpv
        /// and exe D:\mpv\mpv.exe, while D:\mpv\mpv.exe gives folder D:\mpv. Null means the default
        /// application data location.
        /// </summary>
        public static Action<string> getAfterDownload_Action(string mpvPath = null)
        {
            if (mpvPath == null)
                mpvPath = getDefaultMPVPath();
            return new Action<string>(
                (downloadedFile_Path) =>
                {
                    if (Common.RunningOnLinux)
                    {
                        // On Linux the downloaded file is not used; mpv is installed through apt
                        // as root, with a 30000 timeout value for each command.
                        LinuxProcessHelper.ExecuteLinuxProcessAsRoot("add-apt-repository ppa:mc3man/mpv-tests && apt-get update && apt-get install mpv", "", 30000);
                        LinuxProcessHelper.ExecuteLinuxProcessAsRoot("apt install mpv", "", 30000);
                    }
                    else
                    {
                        string mpvDir = mpvPath.EndsWith(".exe") ? Path.GetDirectoryName(mpvPath) : mpvPath;
                        if (!mpvPath.Trim().ToLower().EndsWith(".exe"))
                            mpvPath = Path.Combine(mpvDir, "mpv.exe");
                        // The target folder is created first so the archive can be extracted into
                        // it.
                        if (!Directory.Exists(mpvDir))
                            Directory.CreateDirectory(mpvDir);

                        // After the archive is extracted, the exe path and a freshly fetched
                        // newest version are written to the settings of the plugin instance
                        // registered under MPV.PlayerName, which need not be this object.
                        SevenZipper.extractSevenZipFile(MainController.StartupPath, downloadedFile_Path.Replace("/", @"\"), mpvDir, true);
                        ((MPVSettings)PluginFactory.getInstance().getPluginInstance(MPV.PlayerName).Settings).ExecutablePath = mpvPath;
                        ((MPVSettings)PluginFactory.getInstance().getPluginInstance(MPV.PlayerName).Settings).CurrentVersion = getNewestVersion(true).ToString();
                    }
                }
            );
        }
        /// <summary>
        /// Passes the folder of the current executable, so the update is extracted over the
        /// existing install; the action sees a path without .exe and treats it as a folder.
        /// </summary>
        public override IStep_GUI getUpdateGUI()
        {
            string downloadLink = SourceForge_UpdateHelper.getURL2LastRelease("mpv-player-windows");
            string path = Path.GetDirectoryName(ExecutablePath);

            return new Update_GUI("MPV", @"A new version of mpv is available, to learn more visit https://github.com/mpv-player/mpv/releases",
                                downloadLink,
                                getAfterDownload_Action(path));
        }

        /// <summary>
        /// Never reports updates on Linux or when the settings fail. An empty CurrentVersion is set
        /// to the newest version, so that first check compares equal values and returns false. With
        /// CurrentVersion 0.35.0 against a newest 0.36.0, it returns true.
        /// </summary>
        public override bool isUpdateAvailable()
        {
            if (Common.RunningOnLinux)
                return false;
            if (!checkSettings())
                return false;

            Version newestVersion = getNewestVersion();
            if (string.IsNullOrEmpty(CurrentVersion))
                CurrentVersion = newestVersion.ToString();
            return Version.Parse(CurrentVersion) < newestVersion;
        }

        public override IStep_GUI getCheckSettingsGUI()
        {
            return new PlayerStep_GUI("At least one player must be setup correctly!\nSetup one of them correctly.");
        }

        /// <summary>
        /// Can block on message boxes: the user is prompted when an audio device other than null or
        /// "default" cannot be found by SoundDevices, or when a screen is missing from the monitor
        /// names. Answering No keeps the unavailable value, and the method still returns true.
        /// </summary>
        public override bool checkSettings()
        {
            if (!isAvailable())
                return false;

            if (Common.RunningOnLinux)
                return true;
            if (AudioDevice != null && AudioDevice != "default" && SoundDevices.getAudioInfoByNameOrGuid(AudioDevice) == null)
            {
                var dr = MessageBox.Show($"The audio device '{AudioDevice}' is not available. Should the default device be used instead?",
                                        "Audio device not available", MessageBoxButtons.YesNo);
                if (dr == DialogResult.Yes)
                    AudioDevice = "default";
            }

            // The && chain shows the dialog only when the screen name is not "default" and is not
            // found, and resets the screen only on Yes.
            if (Screen != "default" && !new List<string>(ScreenDevices.GetAllMonitorsFriendlyNames()).Contains(Screen)
                && MessageBox.Show($"The screen '{Screen}' is not available. Should the default device be used instead?", "Screen not available", MessageBoxButtons.YesNo) == DialogResult.Yes)
                Screen = "default";

            return true;
        }
        #endregion
    }
}
