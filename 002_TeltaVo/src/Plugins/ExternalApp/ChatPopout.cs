using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Components;
using static LansaRio.Common;
using static LansaRio.GUI.Tools;
using static LansaRio.GUI.WindowHelper;
using static LansaRio.Net.Tools;
using static TeltaVo.Plugins.ExternalApp.ChatPopout_Settings;
using Location = System.Drawing.Point;
using Message = TeltaVo.Model.Message;

namespace TeltaVo.Plugins.ExternalApp
{
    public class ChatPopout : ExternalApplicationPlugin, GuiIntegrated
    {
        private ChatPopout_Settings _settings;

        public string Name => "ChatPopout";

        public PluginSettings Settings => _settings;

        /// <summary>
        /// A new list is built on each access. Item1 is an unanchored regex tried against the whole
        /// stream URL, and the first match wins in getChatPopoutUrl. Item2 maps that URL to a
        /// popout URL, or to null if the URL cannot be used.
        /// </summary>
        public static List<Tuple<string, Func<string, string>>> SupportedServices => new List<Tuple<string, Func<string, string>>>()
        {
            new Tuple<string, Func<string, string>>("rocketbeans\\.tv",
                url =>
                {
                    // Any rocketbeans URL maps to the same fixed popout page, whatever its path.
                    return "https://www.rocketbeans.tv/superchad/";
                }),
            new Tuple<string, Func<string, string>>("youtube\\.com/", //chatpopout for youtube. The important part (?v=) is always at the end of the url, so we dont have to limit the regex to the reference field at the end of url
                url =>
                {

                    // Relative or malformed URLs give null, so no menu entry is offered.
                    if (!Uri.TryCreate(url, UriKind.Absolute, out Uri _))
                    {
                        return null;
                    }

                    //youtube urls look like this: https://www.youtube.com/watch?v=ZvkyGzPJnFI
                    //where "ZvkyGzPJnFI" is the id of the vod/livestream
                    string videoId = null;
                    // A URL without '?' leaves videoId null and ends at the null check below.
                    if (url.Contains('?'))
                    {
                        // Cutting at '#' keeps the fragment out of the last value, so
                        // "...?v=abc#t=10" yields v=abc.
                        var queryParams = HttpUtility.ParseQueryString
                        (
                            url.Substring
                            (url.IndexOf('?')) //query params are everything after the '?'
                                .Split('#')[0] // divide off the "reference field" in the url (3th part of an url, separated with an '#')
                        );
                        // GetValues returns null when there is no "v" parameter at all.
                        var ids = queryParams.GetValues("v"); //the id of the vod/livestream is in the "v" param
                        if (ids == null || ids.Length == 0)
                        {
                            return null;
                        }
                        // If "v" appears several times, only the first value is used.
                        videoId = ids.First();
                    }

                    // This also rejects an empty value such as "?v=&x=1".
                    if (string.IsNullOrWhiteSpace(videoId))
                    {
                        return null;
                    }

                    /// the popout url looks like this: https://www.youtube.com/live_chat?v=JLzciqYElvg&amp;is_popout=1
                    /// so its just the normal youtube url, with the switch to popout mode "is_popout=1"
                    return "https://www.youtube.com/live_chat?v=" + Uri.EscapeDataString(videoId) + "&is_popout=1";
                }),
            new Tuple<string, Func<string, string>>("twitch\\.tv/", //chatpopout for twitch
                url =>
                {
                    // Lowercasing here makes the user name in the popout URL lowercase, which the
                    // prefix and suffix extraction in the click handler relies on.
                    url = url.ToLower();
                    if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                    {
                        return null;
                    }
                    if (uri.Segments.Length < 2 || uri.Segments.Length > 2)
                    {
                        return null;
                    }

                    // This strips the trailing slash left by a URL ending in '/'.
                    string userName = uri.Segments[1].Replace("/", "");

                    if (userName == "video")
                    {
                        return null;
                    }

                    //chat popout url: https://www.twitch.tv/popout/{username}/chat?popout=
                    return "https://www.twitch.tv/popout/" + userName + "/chat?popout=";
                }),
            new Tuple<string, Func<string, string>>("smashcast\\.tv",
                url =>
                {
                    url = url.ToLower();
                    // This is checked on the lowercased text before parsing, so "?VOD=" is caught
                    // too.
                    if (url.Contains("?vod="))
                    {
                        return null; //smashcast does not have chats for vods, see: https://support.smashcast.tv/hc/en-us/articles/360002078471
                    }

                    if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                    {
                        return null;
                    }

                    if (uri.Segments.Length < 2 || uri.Segments.Length > 2)
                    {
                        return null;
                    }

                    string userName = uri.Segments[1].Replace("/", ""); //the plugin does not parse dynamic urls (e.g. /video or /user/), because those urls no longer point to a channel that is streaming or offering vods

                    return "https://www.smashcast.tv/embed/chat/" + userName;
                })
        };

        public ChatPopout()
        {
            _settings = new ChatPopout_Settings();
        }

        public void initialize(PluginSettings settings)
        {
            _settings = settings as ChatPopout_Settings;
        }

        public ToolStripMenuItem getMainMenustripItem()
        {
            return null;
        }

        /// <summary>
        /// Returns at most one item. It returns null when the icon is disabled, when the selection
        /// is not exactly one entry, for fixed-length streams and for URLs no service maps.
        /// </summary>
        public ToolStripMenuItem[] getPlaylistMenuItems(PlaylistEntry[] selectedEntries)
        {

            if (!_settings.ShowIcon)
            {
                return null;
            }

            if (selectedEntries == null)
            {
                return null;
            }

            if (selectedEntries.Length == 0)
            {
                return null;
            }

            if (selectedEntries.Length > 1) //we dont support more then one entry since that would spawn a ton of windows, maybe reconsider if entries > 2 -> ask user if he really wants to open that many windows
            {
                return null;
            }

            PlaylistEntry entry = selectedEntries[0];

            // Only live (not fixed-length) entries get a chat entry.
            if (entry.StreamInformation.IsFixedLength)
            {
                return null;
            }

            string popoutChatUrl = getChatPopoutUrl(selectedEntries[0].URL);

            if (string.IsNullOrWhiteSpace(popoutChatUrl))
            {
                return null;
            }

            string btnText = "Open Popout chat";
            // This only changes the label; the click handler decides on its own condition which
            // program starts.
            if (selectedEntries[0].URL.ToLower().Contains("twitch.tv") && _settings.Use_Chatty && !string.IsNullOrWhiteSpace(_settings.Chatty_ExecutablePath))
            {
                btnText = "Open Chatty";
            }

            ToolStripMenuItem btnOpenChatPopout = new ToolStripMenuItem(btnText, TeltaVo.Properties.Resources.icon_chat,
                (s, e) =>
                {
                    // Both launch paths sleep and poll, for up to about 10 s for a browser and
                    // about 4 s for Chatty, so they run off the UI thread. popoutChatUrl and entry
                    // are captured when the menu is built.
                    Task.Run(() =>
                    {
                        
                        if (popoutChatUrl.ToLower().Contains("twitch.tv/popout") &&
                            _settings.Use_Chatty) //chatty chat identifier is always https://www.twitch.tv/popout/{username}/chat?popout= from the code above
                        {
                            // The user name sits between the fixed prefix and suffix that the
                            // twitch mapping produces, e.g. ".../popout/somename/chat?popout="
                            // gives "somename".
                            startChatty(getTextBeween(popoutChatUrl.ToLower(), "https://www.twitch.tv/popout/", "/chat?popout="));
                        }
                        else
                        {
                            startBrowser(popoutChatUrl, entry.FriendlyName);
                        }
                    });
                    
                });

            return new ToolStripMenuItem[] { btnOpenChatPopout };
        }

        public ToolStripMenuItem[] getTaskbarIconMenustripItem()
        {
            return null;
        }

        /// <summary>
        /// Determines if we can open the given streamUrl via another service whose url identifier matches (e.g. if a youtube url is given we return the youtube popout url, if a twitch url is given we return the twitch popout url)
        /// </summary>
        /// <param name="streamUrl"></param>
        /// <returns>Url to the popout chat if the given stream url is supported, null if it isn't supported</returns>
        public static string getChatPopoutUrl(string streamUrl)
        {
            // streamUrl must not be null, because Regex.IsMatch throws on null. Service order
            // decides ties, since the patterns can match anywhere in the URL, including the query.
            foreach (Tuple<string, Func<string, string>> service in SupportedServices)
            {
                var regex = new Regex(service.Item1);
                if (regex.IsMatch(streamUrl))
                {
                    return service.Item2(streamUrl);
                }
            }

            return null;
        }

        /// <summary>
        /// Falls back to the default browser without a full license, with the custom browser off,
        /// or with a missing or non-local executable path. Only the last of these tells the user.
        /// </summary>
        public void startBrowser(string popoutChatUrl, string streamName)
        {
            if (!MainController.licenseManagment.HasFullLicense)
            {
                openLinkInBrowser(popoutChatUrl); //open porpout chat in standard browser
                return;
            }
            if (!_settings.UseCustomBrowser)
            {
                openLinkInBrowser(popoutChatUrl); //open porpout chat in standard browser
                return;
            }

            if (!File.Exists(_settings.ExecutablePath) || !IsPathValidLocalAbsolutePath(_settings.ExecutablePath))
            {
                MainController.getInstance().informUser(new Message("Error while starting browser", "Custom browser could not be found, check ChatPopout settings", Message.MessageType.Error));
                openLinkInBrowser(popoutChatUrl);
                return;
            }

            // For example "C:\Apps\Firefox.exe" gives "firefox". All browser-family checks match
            // substrings of this lowercase name.
            string programName = Path.GetFileNameWithoutExtension(_settings.ExecutablePath).ToLower();
            var proc = new Process();
            proc.StartInfo.FileName = _settings.ExecutablePath;
            // This yields a trailing space when AdditionalParameter is empty.
            proc.StartInfo.Arguments = getCLIParameter(popoutChatUrl, programName) + " " + _settings.AdditionalParameter;

            // The rename happens after Arguments are built, so getCLIParameter has already seen
            // "palemoon".
            if (programName.Contains("palemoon"))
            {
                programName = "pale moon";
            }

            //we get all open windows before we spawn the browser window
            IDictionary<IntPtr, string> oldWindows = OpenWindowGetter.GetOpenWindows();
            // The window snapshot is taken before Start. The first handle missing from it is taken
            // as the browser's window, even if another program opened it.
            IntPtr newWindow;
            try
            {
                proc.Start();
            } //hack: when browser is not installed on default location  the standard browser is used, which results in an exception
            catch (Win32Exception e)
            {
                // Only the debug log records this failure; the user gets no message.
                MainController.writeDebug(this, "Error occured while starting program: " + e.Message);
                return;
            }

            //we have to wait until the browser is up. This usually is under 1sec, however bad system performance can sometimes result in longer load times
            //so we give it a timeout of 10 seconds
            newWindow = new IntPtr(0);
            var timer = new Stopwatch();
            timer.Start();
            // Polls every 200 ms and gives up once more than 10000 ms have passed, so at most
            // about 50 checks.
            while (newWindow.ToInt32() == 0)
            {
                
                Thread.Sleep(200); //quite uncertainly if this will work, but we wait a bit before checking again
                if (timer.ElapsedMilliseconds > 10000) //after 10 seconds is no new window present we give up
                {
                    timer.Stop();
                    MainController.getInstance().informUser(new Message("Failed to configure browser",
                            "Browser took too long to start", Message.MessageType.Error));
                    return;
                }

                IDictionary<IntPtr, string> openWindows = OpenWindowGetter.GetOpenWindows();

                foreach (KeyValuePair<IntPtr, string> window in openWindows)
                {
                    if (!oldWindows.ContainsKey(window.Key))
                    {
                        newWindow = window.Key;
                        break;
                    }
                }
            }

            // Chromium browsers already got position and size through --window-position and
            // --window-size. The -1 defaults fail the >= 0 checks and leave the window where it
            // opened.
            if (!IsChromiumBased(programName))
            {
                //set window size and position
                if (_settings.WindowX >= 0 && _settings.WindowY >= 0 && _settings.WindowWidth >= 0 && _settings.WindowHeight >= 0)
                {
                    MoveWindow(newWindow, _settings.WindowX, _settings.WindowY, _settings.WindowWidth, _settings.WindowHeight);
                }

                //we need the sleep 500 (half a sec) because only then get are we able to set the window title
                
            }
            // This wait runs for every browser before the title and topmost settings are applied.
            Thread.Sleep(500);
            if (_settings.CustomWindowTitle)
            {
                    
                setWindowTitle(newWindow, "Chat with " + streamName);
            }

            if (_settings.AlwaysOnTop)
            {
                SetWindowTopmost(newWindow, true);
            }
        }

        //start chatty. called when a twitch chat popout should be opened
        private void startChatty(string channelName)
        {
            // Chatty_ExecutablePath is never set in the settings constructor. File.Exists returns
            // false for null, so an unset path ends here.
            if (!File.Exists(_settings.Chatty_ExecutablePath))
            {
            
                MainController.getInstance().informUser(new Message("Chatty not found", "Invalid path for chatty given, please correct it in settings under chatpopout", Message.MessageType.Error));
                return;
            }

            // This must be checked before Start, or the process just launched would count as
            // already running.
            bool chattyWasRunning = Process.GetProcessesByName("Chatty").Count() > 0;

            var proc = new Process();

            proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(_settings.Chatty_ExecutablePath)); //we need to set the working directory here because we are in plugin context (and otherwise chatty cant find it's settings file)
            proc.StartInfo.FileName = _settings.Chatty_ExecutablePath;

            string args = "-connect -channel " + channelName; //chatty command line parameters
            
            if (_settings.Chatty_Portable)
            {
                args += " -cd "; //make chatty portable (writes all data in current directory)
            }

            if (_settings.Chatty_SingleInstance)
            {
                args += " -single " + ChattySingleInstancePort.ToString() + " "; //"make single instance" chatty features "single instance mode", which means connecting new chats to open instance
            }

            if (!string.IsNullOrWhiteSpace(_settings.Chatty_AdditionalParameter))
            {
                args += " " + _settings.Chatty_AdditionalParameter; //if there should be any more parameters come after the previously configured ones, append them to end of the string
            }
            
            proc.StartInfo.Arguments = args;
            MainController.writeDebug(this, "starting chatty with following parameter: " + args);

            proc.Start();

            // Positioning happens only on a fresh start, and only if all four values are >= 0.
            if (!chattyWasRunning && _settings.Chatty_WindowHeight >= 0 && _settings.Chatty_WindowWidth >= 0 && _settings.Chatty_WindowX >= 0 && _settings.Chatty_WindowY >= 0) //on single instane mode connected chats have the same mainWindowHandle as their parent, which means the chat would always move the size of the first one
            {
                // This waits 500 ms, then polls every 500 ms. The timeout fires on the eighth
                // failed check, about 4 s after Start.
                int timeoutCounter = 0;
                Thread.Sleep(500);
                while(proc.MainWindowHandle.ToInt32() <= 0) {
                    if(timeoutCounter++ > 6) {
                        MainController.getInstance().informUser(new Message("Chatty error", "Chatty timed out while starting", Message.MessageType.Error));
                        return;
                    }
                    Thread.Sleep(500);
                }
                
                MoveWindow(proc.MainWindowHandle, _settings.Chatty_WindowX, _settings.Chatty_WindowY, _settings.Chatty_WindowWidth, _settings.Chatty_WindowHeight);
            }
        }

        /// <summary>
        /// Firefox gives "-new-window &lt;url&gt;". Chrome with X=10, Y=20, W=400, H=600 and
        /// MinimalWindow gives " --window-position=10,20 --window-size=400,600 --app=&lt;url&gt;".
        /// An unknown browser gets the bare URL.
        /// </summary>
        public string getCLIParameter(string url, string programName)
        {
            string cliParameter = "";
            if (IsFirefoxBased(programName))
            {
                cliParameter += "-new-window ";
            }
            if (IsChromiumBased(programName))
            {
                // Position and size are emitted independently: each needs only its own pair to be
                // >= 0.
                if (_settings.WindowX >= 0 && _settings.WindowY >= 0)
                {
                    cliParameter += " --window-position=" + _settings.WindowX + "," + _settings.WindowY;
                }

                if (_settings.WindowWidth >= 0 && _settings.WindowHeight >= 0)
                {
                    cliParameter += " --window-size=" + _settings.WindowWidth + "," + _settings.WindowHeight;
                }

                if (_settings.MinimalWindow)
                {
                    // There is no trailing space, so the URL becomes the value of --app.
                    cliParameter += " --app="; //open an minimal window
                }
                else
                {
                    cliParameter += " --new-window "; //chrome opens a new tab by default, by setting this parameter we get a new window
                }
            }

            cliParameter += url;

            return cliParameter;
        }

        public void Dispose()
        {
            
        }

        /// <summary>
        /// This is the port passed to Chatty's -single option so new chats join the running
        /// instance.
        /// </summary>
        const int ChattySingleInstancePort = 12222;
    }
}
