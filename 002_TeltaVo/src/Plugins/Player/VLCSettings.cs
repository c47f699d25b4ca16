/*
 * Holds the VLC plugin's serializable options, with attributes for property editing, plus helpers
 * the setup wizard uses to find and check a VLC installation. Defaults are set in the constructor.
 * checkSettings first tests the stored path through isAvailable and correctVersion, then falls
 * back to the install directory from the registry. It then asks the user, through message boxes,
 * whether to reset an audio device or screen that is no longer present.
 */
using LansaRio;
using LansaRio.Devices;
using LansaRio.GUI;
using Microsoft.Win32;
using TeltaVo.Controller;
using TeltaVo.Plugins;
using TeltaVo.View.Components;
using TeltaVo.View.SetupWizard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TeltaVo.Plugins.Player
{
    [Serializable]
    public class VLCSettings : PluginSettings
    {
        public enum PlayerView
        {
            Normal,
            NoGUI
        }

        public enum WindowState
        {
            Fullscreen,
            Normal,
            Minimized
        }

        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        [Description("Path of the VLC executbale (e.g. vlc.exe)")]
        public string ExecutablePath { get; set; }
        public bool AlwaysOnTop { get; set; }
        public WindowState windowState { get; set; }
        [Description("Wether to show or hide the normal VLC command panels.")]
        public PlayerView playerView { get; set; }
        public const string DEFAULT_SCREEN_NAME = "default";
        [TypeConverter(typeof(ScreenDeviceConverter))]
        [Description("Screen on which the fullscreen view will be displayed on.")]
        public string screenName { get; set; }
        public const string DEFAULT_AUDIO_NAME = "default";
        /// <summary>
        /// -1 tells VLC.Args to omit the volume option; other values are percentages.
        /// </summary>
        [Description("The loudness, the player starts with. (set -1 for the default loudness)")]
        public int Loudness { get; set; }
        public string AudioDevice { get; set; }
        [Description("Add any further commands here.")]
        public List<string> advancedSettings { get; set; }
        [Description("Wether to show or hide the vlc player in taskbar.")]
        public bool hideInTaskBar { get; set; }
        [Description("Start each new stream in the same vlc window.")]
        public bool OnlyOneInstance { get; set; }
        /// <summary>
        /// Position and size use -1 as unset: width and height apply when above 0, and X and Y when
        /// above -1.
        /// </summary>
        [Description("Playerwindow Position X")]
        public int WindowX { get; set; }
        [Description("Playerwindow Position Y")]
        public int WindowY { get; set; }
        [Description("Playerwindow Width")]
        public int WindowWidth { get; set; }
        [Description("Playerwindow Height")]
        public int WindowHeight { get; set; }

        [Description("If true, no window borders of VLC are shown")]
        public bool NoBorders { get; set; }


        /// <summary>
        /// When this is null, VLC.Args picks a port and stores localhost:port here; a stored value
        /// is parsed back for its port.
        /// </summary>
        [Description("The TCP ip and portnumber used to communicate with vlc. If null, the player will be controlled via STD_IN / STD_OUT")]
        public string RemoteControlAdress { get; set; }

        [Browsable(false)]
        [Description("True, if this plugin is used the first time, otherwise false.")]
        public bool FirstRun { get; set; }


        /// <summary>
        /// These defaults give VLC.Args a volume factor of 1 and the --one-instance, --video-on-top
        /// and --qt-minimal-view options, with no size or position options.
        /// </summary>
        public VLCSettings() : base(typeof(VLC), true)
        {
            AlwaysOnTop = true;
            windowState = WindowState.Normal;
            playerView = PlayerView.NoGUI;
            screenName = DEFAULT_SCREEN_NAME;
            Loudness = 100;
            ExecutablePath = "";
            AudioDevice = DEFAULT_AUDIO_NAME;
            hideInTaskBar = false;
            OnlyOneInstance = true;
            RemoteControlAdress = null;
            WindowWidth = -1;
            WindowHeight = -1;
            WindowX = -1;
            WindowY = -1;
            NoBorders = false;
            FirstRun = true;
        }

        /// <summary>
        /// On Windows, looks for the VLC install directory in the registry. It tries the
        /// WOW6432Node key, where a 32-bit VLC on 64-bit Windows registers, before the native key,
        /// and returns InstallDir\vlc.exe only if that file exists; otherwise it returns null. On
        /// Linux the bare command name is returned.
        /// </summary>
        private string getDefaultPath()
        {
            if (Common.RunningOnLinux)
            {
                return "vlc";
            }
            else
            {
                string path = null;
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\VideoLAN\VLC");
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VideoLAN\VLC");
                }
                if (key != null)
                {
                    string folder = (string)key.GetValue("InstallDir");
                    if (folder != null)
                    {
                        path = Path.Combine(folder, "vlc.exe");
                        if (File.Exists(path))
                        {
                            return path;
                        }
                    }
                }
                return null;
            }
        }

        public static bool correctVersion(string path)
        {
            if (Common.RunningOnLinux)
            {
                return true;
            }
            try
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
                System.Version v;
                System.Version.TryParse((info.ProductVersion ?? "").Replace(',', '.'), out v);
                if (v == null)
                {
                    return true;
                }
                if (v.Major < 3)
                {
                    MainController.writeDebug("VLC", "VLC.exe was found but the version is too old.");
                    return false;
                }
                return true;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }



        /// <summary>
        /// On Linux, runs vlc --version with 1000 passed as the timeout and treats exit code 0 as
        /// present. A Win32Exception, thrown when the command cannot be started, and any other
        /// error both give false with a debug message. On Windows, the stored path must exist and
        /// pass correctVersion.
        /// </summary>
        public bool isAvailable()
        {
            if (Common.RunningOnLinux)
            {

                try
                {
                    Tuple<int, List<string>> result = Common.executeBlocking("vlc", "--version", 1000);
                    if (result.Item1 == 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception err)
                {
                    if (err is System.ComponentModel.Win32Exception)
                    {
                        MainController.writeDebug(this, "vlc not found: " + err.Message);
                        return false;
                    }
                    else
                    {
                        MainController.writeDebug(this, "Error while checking for vlc: " + err.Message);
                        return false;
                    }
                }
            }
            else
            {
                if (!File.Exists(ExecutablePath))
                {
                    return false;
                }


                return correctVersion(ExecutablePath);
            }
        }

        public const string DOWNLOAD_LATEST_URL = @"https://get.videolan.org/vlc/last/";
        /// <summary>
        /// Returns a fixed 32-bit installer link. For 64-bit, Replace changes every "32", so win32
        /// becomes win64 in both the folder and the file name.
        /// </summary>
        public static string getDownloadLink_VLC(bool use64Bit = true)
        {
            string link = "https://get.videolan.org/vlc/3.0.1/win32/vlc-3.0.1-win32.exe";
            if (use64Bit)
            {
                link = link.Replace("32", "64");
            }
            return link;
        }

        /// <summary>
        /// The returned action runs the downloaded file and blocks its caller until that process
        /// exits.
        /// </summary>
        public static Action<string> getAfterDownload_Action()
        {
            return delegate (string downloadedFile_Path)
            {
                Common.executeNonBlocking(downloadedFile_Path, "", false).WaitForExit();
            };
        }

        public override TeltaVo.View.SetupWizard.IStep_GUI getCheckSettingsGUI()
        {
            return new PlayerStep_GUI("At least one player must be setup correctly!\nSetup one of them correctly.");
        }


        /// <summary>
        /// Serves as the wizard's check: it returns true at once when the stored setup is
        /// available. Otherwise the registry path, if any, is stored in ExecutablePath, and the
        /// method returns true whether the user answers yes or no to the device prompts.
        /// </summary>
        public override bool checkSettings()
        {
            if (isAvailable())
            {
                return true;
            }

            string path = getDefaultPath();
            if (path == null)
            {
                return false;
            }

            ExecutablePath = path;


            // A saved device that SoundDevices no longer finds by name or GUID is offered for
            // reset to the default; answering no keeps the saved name.
            if (AudioDevice != null && AudioDevice != DEFAULT_AUDIO_NAME)
            {
                SoundDevices.AudioDeviceInfo info = SoundDevices.getAudioInfoByNameOrGuid(AudioDevice);
                if (info == null)
                {
                    string message = "The audio device '" + AudioDevice + "' is not available. Should the default device be used instead?";
                    if (MessageBox.Show(message, "Audio device not available", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        AudioDevice = DEFAULT_AUDIO_NAME;
                    }
                }
            }


            // The same check, for the saved screen against the current monitor names.
            if (screenName != DEFAULT_SCREEN_NAME)
            {
                if (!LansaRio.Devices.ScreenDevices.GetAllMonitorsFriendlyNames().Contains(screenName))
                {
                    string message = "The screen '" + screenName + "' is not available. Should the default device be used instead?";
                    if (MessageBox.Show(message, "Screen not available", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        this.screenName = DEFAULT_SCREEN_NAME;
                    }
                }
            }

            return true;
        }

        public override SettingsGUI getOptionsGUI()
        {
            return new VLCSettings_GUI();
        }


    }
}
