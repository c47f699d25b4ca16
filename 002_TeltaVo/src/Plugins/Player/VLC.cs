/*
 * Runs VLC as an external process and controls it through RemoteVLC, with VLC started with its
 * telnet interface enabled. The first startPlayer call builds a command line from VLCSettings via
 * Args, starts the process on a background task, optionally moves its window, records it in
 * playerInfo and hooks the Exited event. Later calls made while playerInfo is set send the stream
 * to the running player through RemoteControl instead. Reading Args has a side effect: when no
 * remote address is stored, it picks a port and writes host:port back into the settings that
 * RemoteVLC.playerStarted then receives.
 */
using LansaRio;
using LansaRio.Devices;
using LansaRio.GUI;
using LansaRio.Net;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TeltaVo.Plugins.Player
{
    public class VLC : PlayerPlugin
    {
        public static string PlayerName = "VLC Player";

        public event PlayerStartedHandler PlayerStarted;
        public event EventHandler PlayerClosed;

        private PlayerInfo playerInfo = null;
        /// <summary>
        /// True from the moment the launch task records the process until its Exited handler clears
        /// playerInfo.
        /// </summary>
        public bool PlayerIsRunning
        {
            get
            {
                return playerInfo != null;
            }
        }

        /// <summary>
        /// Typed view of Settings; the cast assumes initialize was only ever given VLCSettings
        /// objects.
        /// </summary>
        public VLCSettings VLCSettings
        {
            get
            {
                return (VLCSettings)this.Settings;
            }
        }


        /// <summary>
        /// This is the name with that the plugin identifies itself.
        /// </summary>
        public string Name
        {
            get
            {
                return PlayerName;
            }
        }

        public string ProcessName
        {
            get
            {
                return "vlc";
            }
        }


        public TeltaVo.Controller.PluginSettings Settings
        {
            get; private set;
        }

        public RemotePlayerController RemoteControl
        {
            get; private set;
        }

        public RemoteVLC RemoteVLCControl
        {
            get
            {
                return (RemoteVLC)RemoteControl;
            }
        }

        public bool CountsElapsedTimeOnEndlessStreams
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Deep copies the settings object and sets it as current settings to this plugin instance,
        /// if settings is null and there are settings available.
        /// 
        /// Initializes this plugin instance with the settings object. 
        /// </summary>
        /// <param name="settings">The plugin settings object for this plugin instance.</param>
        public void initialize(PluginSettings settings)
        {
            if (settings == null && this.Settings != null)
            {
                settings = Common.getDeepCopy<PluginSettings>(this.Settings);
            }
            this.Settings = settings;
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Built fresh on every read from the current settings. Window state adds -f or
        /// start-minimized, the Windows-only audio options are skipped on Linux, and the telnet
        /// interface with its port is always appended last.
        /// </summary>
        public string Args
        {
            get
            {
                string args = "";


                args += " --network-caching 200";
                args += " --play-and-pause";


                if (VLCSettings.windowState == VLCSettings.WindowState.Fullscreen)
                {
                    args += " -f";
                }
                else if (VLCSettings.windowState == VLCSettings.WindowState.Minimized)
                {
                    args += " --qt-start-minimized";
                }

                if (!Common.RunningOnLinux)
                {

                    // The configured name or GUID is resolved to a device GUID for DirectSound; an
                    // unknown device adds no audio options.
                    if (!string.IsNullOrEmpty(VLCSettings.AudioDevice) && VLCSettings.AudioDevice != VLCSettings.DEFAULT_AUDIO_NAME)
                    {
                        SoundDevices.AudioDeviceInfo info = LansaRio.Devices.SoundDevices.getAudioInfoByNameOrGuid(VLCSettings.AudioDevice);
                        if (info != null)
                        {
                            args += " --aout=directsound --directx-audio-device=" + info.GUID;
                        }
                    }

                    // Loudness is a percentage turned into VLC's volume factor, so 100 gives 1 and
                    // 50 gives 0.5. The invariant culture keeps a dot as the decimal separator on
                    // every locale, and -1 leaves VLC's own default.
                    if (VLCSettings.Loudness > -1)
                    {
                        args += " --directx-volume=" + ((float)VLCSettings.Loudness / 100.0).ToString(CultureInfo.InvariantCulture);
                    }



                }

                if (VLCSettings.playerView == VLCSettings.PlayerView.NoGUI)
                {
                    args += " --qt-minimal-view";
                }

                if (VLCSettings.screenName != VLCSettings.DEFAULT_SCREEN_NAME)
                {
                    // The screen number is the index of the saved friendly name in the current
                    // monitor list; a name no longer present adds nothing.
                    int screenNumber = ScreenDevices.GetAllMonitorsFriendlyNames().IndexOf(VLCSettings.screenName);
                    if (screenNumber > -1)
                    {
                        args += " --qt-fullscreen-screennumber=" + screenNumber;
                    }
                }


                // Any explicit size turns off VLC's automatic resizing to the video, so the given
                // height and width are not overridden.
                if (VLCSettings.WindowHeight > 0 || VLCSettings.WindowWidth > 0)
                {
                    args += " --no-qt-video-autoresize";
                }


                if (VLCSettings.WindowHeight > 0)
                {
                    args += " --height=" + VLCSettings.WindowHeight;
                }
                if (VLCSettings.WindowWidth > 0)
                {
                    args += " --width=" + VLCSettings.WindowWidth;
                }

                if (VLCSettings.NoBorders)
                {
                    args += " --no-video-deco --no-embedded-video --qt-start-minimized";
                }


                if (VLCSettings.OnlyOneInstance)
                {
                    args += " --one-instance";
                }

                if (VLCSettings.AlwaysOnTop)
                {
                    args += " --video-on-top";
                }

                if (VLCSettings.hideInTaskBar)
                {
                    args += " --qt-start-minimized";
                }

                args += " --extraintf=telnet";
                string address = VLCSettings.RemoteControlAdress;
                int port = 0;
                // With no stored address, a port is requested from LansaRio with 9876 passed in
                // and saved as localhost:port in the settings, so later reads reuse it.
                if (address == null)
                {
                    port = LansaRio.Net.Tools.getNextAvailableTCPPort(9876);
                    address = "localhost:" + port;
                    VLCSettings.RemoteControlAdress = address;
                }
                else
                {
                    // A stored address must have the port after its first colon; for example,
                    // localhost:9876 splits into localhost and 9876. Slashes are removed first.
                    port = int.Parse(address.Replace("/", "").Split(":".ToArray()).ToArray()[1]);
                }

                args += " --telnet-port " + port;
                args += " --telnet-password teltavo";
                return args;
            }
        }

        public string ExecutablePath
        {
            get
            {
                return VLCSettings.ExecutablePath.Replace("\\", "/");
            }
        }

        /// <summary>
        /// Defaults come from a fresh VLCSettings until initialize supplies stored ones; the
        /// RemoteVLC instance lives as long as the plugin.
        /// </summary>
        public VLC()
        {
            this.Settings = new VLCSettings();
            this.RemoteControl = new RemoteVLC();
        }


        public void startPlayer(string url, string streamName = "Stream", string soundURL = null)
        {
            if (!this.PlayerIsRunning)
            {
                if (!Common.RunningOnLinux)
                {
                    // On Windows, a VLC older than major version 3 stops the start here: the user
                    // gets a message with a download link, and PlayerException is thrown to the
                    // caller.
                    if (!VLCSettings.correctVersion(ExecutablePath))
                    {
                        MainController.getInstance().informUser(new Message("VLC is outdated", "Your VLC Player is outdated, please use version 3 or higher with TeltaVo. Click here to download latest version.", Message.MessageType.Error, new OpenLink("https://www.videolan.org/vlc/index.html")));
                        throw new PlayerException();
                    }
                }

                // The launch runs on a thread-pool task, so startPlayer returns before the process
                // exists, and playerInfo stays null until this task sets it.
                Task.Run(delegate
                {
                    // Each value goes through quoteArgument, so titles and URLs with spaces or
                    // quotes reach VLC as single arguments.
                    string metaTitle = " " + quoteArgument("--meta-title=" + streamName) + " ";
                    string processstart_Args = this.Args + metaTitle + " " + quoteArgument(url);
                    if (!string.IsNullOrWhiteSpace(soundURL))
                    {
                        processstart_Args += " " + quoteArgument(":input-slave=" + soundURL);
                    }

                    MainController.writeDebug(this, "starting with args:\n" + processstart_Args);
                    Process player = Common.executeNonBlocking(Common.RunningOnLinux ? "vlc" : ExecutablePath, processstart_Args);
                    // Blocks until the new process is waiting for input before the window and
                    // event steps run.
                    player.WaitForInputIdle();

                    if (VLCSettings.windowState == VLCSettings.WindowState.Normal)
                    {
                        // Runs only for a normal window with some geometry set. All four values
                        // use -1 as unset, so an X or Y of 0 still counts.
                        if (VLCSettings.WindowWidth > 0 || VLCSettings.WindowHeight > 0 || VLCSettings.WindowX > -1 || VLCSettings.WindowY > -1)
                        {
                            Task.Run(delegate
                            {
                                // Polls every 25 ms until VLC has a main window, waits 50 ms more,
                                // moves it once and stops; the loop also ends if VLC exits first.
                                while (!player.HasExited)
                                {
                                    System.Threading.Thread.Sleep(25);
                                    if (player.MainWindowHandle != new IntPtr(0))
                                    {
                                        System.Threading.Thread.Sleep(50);
                                        LansaRio.GUI.Tools.MoveWindow(player.MainWindowHandle, VLCSettings.WindowX, VLCSettings.WindowY, VLCSettings.WindowWidth, VLCSettings.WindowHeight);
                                        break;
                                    }
                                }
                            });
                        }
                    }


                    playerInfo = new PlayerInfo(player.Id);
                    player.EnableRaisingEvents = true;
                    // On exit, the running state is cleared and RemoteVLC and PlayerClosed
                    // subscribers are told, so the next startPlayer launches a new process.
                    player.Exited += delegate (object sender, EventArgs args)
                    {
                        Console.Out.WriteLine("Player " + this.Name + " exited");
                        playerInfo = null;
                        this.RemoteVLCControl.playerClosed();
                        if (PlayerClosed != null)
                        {
                            PlayerClosed(this, null);
                        }
                    };

                    if (this.PlayerStarted != null)
                    {
                        this.PlayerStarted(this, player);
                    }


                    // playerInfo is set before the Exited handler is attached, so an early exit
                    // still clears it.
                    RemoteVLCControl.playerStarted(player, VLCSettings);
                });
            }
            else
            {
                // With a running player, the extra options ride on the URL string in VLC's colon
                // syntax, separated by spaces, instead of on a command line.
                if (!string.IsNullOrWhiteSpace(soundURL))
                {
                    url += " :input-slave=" + soundURL;
                }

                // Spaces in the title become U+2000 so the space-separated option string does not
                // split the title into pieces.
                streamName = streamName.Replace(" ", "\u2000");
                url += " :meta-title=" + streamName + " ";

                this.RemoteControl.openStream(url);
            }
            // Only the first 500 characters are logged, so a 1200-character URL shows as its first
            // 500. In the running-player branch this string includes the appended options.
            string loggedUrl = url;
            if (loggedUrl.Length > 500)
            {
                loggedUrl = loggedUrl.Substring(0, 500);
            }

            MainController.writeDebug(this, "Stream opened while player is running with url: " + loggedUrl);
        }

        /// <summary>
        /// Quotes one argument by the Windows command-line convention. Backslashes before a quote
        /// are doubled and one more escapes the quote, trailing backslashes are doubled before the
        /// closing quote, and other backslashes stay as they are. For example, a\"b becomes
        /// "a\\\"b", C:\dir\ becomes "C:\dir\\", and null becomes an empty pair of quotes.
        /// </summary>
        private static string quoteArgument(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? "")
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    sb.Append('\\', backslashes);
                    sb.Append(c);
                }
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Returns the first id in processes whose process name equals ProcessName, or -1 when none
        /// matches.
        /// </summary>
        private int getIDOfProcess(string name, IEnumerable<int> processes)
        {
            foreach (int processID in processes)
            {
                if (Process.GetProcessById(processID).ProcessName == this.ProcessName)
                {
                    return processID;
                }
            }

            return -1;
        }

    }
}
