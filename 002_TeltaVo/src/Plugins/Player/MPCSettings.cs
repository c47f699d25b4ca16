/*
 * Holds the configuration for the MPC player plugin and answers questions about the configured
 * executable. The constructor sets defaults, the static helpers pick a default install location by
 * probing fixed paths, and checkSettings falls back to that default when the configured executable
 * is missing. IsMPCBE, getPlayerVersion and supportsDirectChange inspect the executable's file
 * name and file version, so MPC_Player can decide how to hand a new stream to a running player.
 * Window, audio and remote-control values are plain properties that MPC_Player reads when it
 * builds the command line.
 */
using LansaRio;
using TeltaVo.Controller;
using TeltaVo.View.Components;
using TeltaVo.View.SetupWizard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms.Design;

namespace TeltaVo.Plugins.Player
{
    /// <summary>
    /// Registers MPC_Player as the plugin type that uses these settings.
    /// </summary>
    public class MPCSettings : PluginSettings
    {
        public const string DEFAULT_AUDIO_NAME = "default";

        /// <summary>
        /// Value stored in screenName when no particular screen is chosen.
        /// </summary>
        public const string DEFAULT_SCREEN_NAME = "default";

        /// <summary>
        /// Marker that MPC_Player puts in front of a URL when it hands a new stream to a running
        /// MPC-BE. The sound URL, if any, follows after a '|', so the remote side receives marker,
        /// URL, '|' and sound URL in one string.
        /// </summary>
        public const string SUPPORTS_AUDIO_VIDEO_REMOTE_JUMP = "@SUPPORTS_AUDIO_VIDEO_REMOTE_JUMP";
        #region Constructors

        /// <summary>
        /// Settings for MPC (Media Player Classic)
        /// </summary>
        public MPCSettings() : base(typeof(MPC_Player), true)
        {
            AlwaysOnTop = true;
            windowState = WindowState.Normal;
            windowProfile = WindowProfile.Normal;
            screenName = DEFAULT_SCREEN_NAME;
            Loudness = 100;
            ExecutablePath = "";
            AudioDevice = 1;
            // Stays null until MPC_Player builds its command line, which writes the localhost URL
            // with the chosen web port here.
            RemoteControlAdress = null;
            // The -1 geometry values mean unset. MPC_Player moves and sizes the window only when
            // at least one of the four is greater than 0, so with these defaults the window keeps
            // the position MPC gives it.
            WindowWidth = -1;
            WindowHeight = -1;
            WindowX = -1;
            WindowY = -1;
            FirstRun = true;
            CloseOnCancelBuffer = false;
            UseCustomWindowSettings = true;
            UseCustomAudioSettings = true;
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Probes three fixed install folders in order and returns the first whose executable
        /// exists. For example, with only the 64-bit MPC-HC installed the first check fails and the
        /// second returns C:\Program Files\MPC-HC. If none match, the mpc folder under the
        /// application data path is returned without checking that it exists.
        /// </summary>
        public static string getDefaultDirectoryPath()
        {
            if (File.Exists(Path.Combine(@"C:\Program Files (x86)\MPC-HC\", "mpc-hc.exe")))
                return @"C:\Program Files (x86)\MPC-HC";
            if (File.Exists(Path.Combine(@"C:\Program Files\MPC-HC\", "mpc-HC64.exe")))
                return @"C:\Program Files\MPC-HC";
            if (File.Exists(Path.Combine(@"C:\Program Files\MPC-BE", "mpc-be.exe")))
                return @"C:\Program Files\MPC-BE";

            return Path.Combine(MainController.AppDataPath, "mpc");
        }

        /// <summary>
        /// Appends mpc-hc.exe to whichever directory getDefaultDirectoryPath picks, so the result
        /// is a file path whether or not that file exists.
        /// </summary>
        public static string getDefaultMPCPath()
        {
            return Path.Combine(getDefaultDirectoryPath(), "mpc-hc.exe");
        }


        /// <summary>
        /// Checks only that ExecutablePath names an existing file; an empty path yields false.
        /// </summary>
        public bool isAvailable()
        {
            return File.Exists(ExecutablePath);
        }

        public static string getDownloadLink_MPC(bool use64Bit = true)
        {
            return null;
        }

        /// <summary>
        /// The returned action runs the downloaded file as a process and blocks the thread that
        /// invokes it until that process exits.
        /// </summary>
        public static Action<string> getAfterDownload_Action()
        {
            return new Action<string>(
                (downloadedFile_Path) =>
                {
                    Common.executeNonBlocking(downloadedFile_Path, "", false).WaitForExit();
                }
            );
        }

        #endregion

        #region Public methods

        public override SettingsGUI getOptionsGUI()
        {
            return new MPCSettings_GUI();
        }

        public override IStep_GUI getCheckSettingsGUI()
        {
            return new PlayerStep_GUI("At least one player must be setup correctly!\nSetup one of them correctly.");

        }
        #endregion

        #region Public getters & setters

        /// <summary>
        /// Decides by file name alone, case-insensitively: mpc-be64.exe gives true, mpc-hc64.exe
        /// gives false, and any other file name containing "be" also gives true.
        /// </summary>
        public bool IsMPCBE()
        {
            if (string.IsNullOrWhiteSpace(ExecutablePath))
                return false;
            return Path.GetFileName(ExecutablePath).ToLower().Contains("be");
        }

        /// <summary>
        /// Direct change needs both an MPC-BE executable and a readable file version of at least
        /// 1.5.2.3852. For example, 1.5.2.3852 passes, while 1.5.1.9999 or an unreadable version
        /// returns false.
        /// </summary>
        public bool supportsDirectChange()
        {
            if (!IsMPCBE())
                return false;
            Version mpcVersion = getPlayerVersion();
            if (mpcVersion == null)
                return false;
            Version needed_version = new Version(1, 5, 2, 3852);
            return mpcVersion >= needed_version;
        }

        /// <summary>
        /// Reads the executable's file version and turns commas into dots, so a value like
        /// 1,5,2,3852 parses as 1.5.2.3852. A missing FileVersion becomes an empty string, TryParse
        /// fails and null is returned. A missing file or an invalid path is caught and also yields
        /// null.
        /// </summary>
        public Version getPlayerVersion()
        {
            try
            {
                Version mpcVersion;

                Version.TryParse((FileVersionInfo.GetVersionInfo(ExecutablePath).FileVersion ?? "").Replace(',', '.'), out mpcVersion);

                return mpcVersion;
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// MPC_Player reads this with backslashes turned into forward slashes before starting the
        /// process.
        /// </summary>
        [Description("Path of the MPC executable (e.g. mpc.exe, mpc-be.exe or mpc-hc.exe)")]
        public string ExecutablePath
        {
            get;
            set;
        }

        public bool AlwaysOnTop
        {
            get;
            set;
        }

        public WindowState windowState
        {
            get;
            set;
        }

        /// <summary>
        /// When UseCustomWindowSettings is true, Minimized adds /minimized and Fullscreen adds
        /// /fullscreen to the MPC command line; Normal adds nothing.
        /// </summary>
        public enum WindowState { Fullscreen, Normal, Minimized }

        [Description("MPCs settings for complete, minimal and borderless window")]
        public WindowProfile windowProfile
        {
            get;
            set;
        }

        [Description("Screen on which the fullscreen view will be displayed on.")]
        [TypeConverter(typeof(ScreenDeviceConverter))]
        public string screenName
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

        public int AudioDevice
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

        public enum WindowProfile
        {
            Normal,
            Compact,
            Minimal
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

        /// <summary>
        /// Overwritten every time MPC_Player reads its Args property, because each start may use a
        /// different web port.
        /// </summary>
        [Description("The complete url used to communicate with mpc.")]
        public string RemoteControlAdress
        {
            get;
            set;
        }

        /// <summary>
        /// True, if this plugin is used the first time, otherwise false.
        /// </summary>
        [Browsable(false)]
        [Description("True, if this plugin is used the first time, otherwise false.")]
        public bool FirstRun
        {
            get;
            set;
        }

        /// <summary>
        /// If true the player is closed when the buffering of the entry was canceled or buffer was removed
        /// </summary>
        [Browsable(false)]
        [Description("If true the player is closed when the buffering of the entry was canceled or buffer was removed")]
        public bool CloseOnCancelBuffer
        {
            get;
            set;
        }

        /// <summary>
        /// Gates both the window-state switches on the command line and the window move and resize
        /// done after the first stream change.
        /// </summary>
        [Browsable(false)]
        [Description("If true the window settings will be used")]
        public bool UseCustomWindowSettings
        {
            get;
            set;
        }

        [Browsable(false)]
        [Description("If true the audio settings will be used")]
        public bool UseCustomAudioSettings
        {
            get;
            set;
        }
        #endregion


        /// <summary>
        /// Keeps a configured executable that exists; otherwise it stores the default MPC path in
        /// ExecutablePath and reports success.
        /// </summary>
        public override bool checkSettings()
        {
            if (isAvailable())
                return true;
            string defaultPath = getDefaultMPCPath();
            if (defaultPath == null)
                return false;
            ExecutablePath = defaultPath;
            return true;
        }
    }
}
