/*
 * Controls an external media player process through two channels: a slave connection object that
 * opens files and asks for the position, and the player's web interface, which receives POSTed
 * commands and is polled for a status page. playerStarted records the process id and address and
 * stores a one-shot startup action. On Linux it raises EstablishedConnection and starts HTTP
 * polling at once; elsewhere startSlaveConnection must be called first, and the slave's connection
 * event starts both polling loops. The HTTP loop parses each status page into a PlayerStatus,
 * compares it with the cached one, raises change events and then replaces the cache, which the
 * properties read. Both loops share the _closed flag, and streamEnding limits StreamEnded to once
 * per stream name.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TeltaVo.Model;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Net.Http;
using TeltaVo.Controller;
using TeltaVo.Plugins.Player;
using static LansaRio.GUI.Tools;
using LansaRio;

namespace TeltaVo.Plugins
{
    /// <summary>
    /// Everything reported to callers about playback (volume, mute, state, position, length) comes
    /// from the last polled status cached in _cachedPlayStatus, not from a live query.
    /// </summary>
    public class RemoteMPC : RemotePlayerController, Plugin, IDisposable
    {
        /// <summary>
        /// Zero until playerStarted runs; setTitle treats zero as having no window, while the other
        /// window members look the process up by this id on every call.
        /// </summary>
        private int _playerProcessID;
        /// <summary>
        /// Stop flag for both polling tasks, checked once per iteration; playerClosed, disconnect
        /// and Dispose set it, and each polling start resets it to false.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// Set by playerStarted and run once by the HTTP loop on the first changed status, then
        /// cleared, so the startup settings are posted only after the web interface has answered.
        /// </summary>
        private Action _startupAction;
        private bool _isMPC_BE;
        /// <summary>
        /// Window state saved by hide before minimizing, for show to restore; until hide runs it
        /// holds the enum's default value.
        /// </summary>
        private LansaRio.GUI.WindowHelper.ShowWindowCommands oldWindowState;
        /// <summary>
        /// True once StreamEnded has been raised for the current stream; the HTTP loop resets it
        /// when the stream name changes.
        /// </summary>
        private bool streamEnding;

        #region Eventhandler
        public event EventHandler EstablishedConnection;
        /// <summary>
        /// Null until startSlaveConnection; displayText and the slave polling loop call it without
        /// a check, so they need that method to have run first.
        /// </summary>
        public MpcHcRemote SlaveConnection;
        public event EventHandler StreamEnded;
        public event EventHandler StreamStopped;
        public event EventHandler StreamPaused;
        public event EventHandler StreamResumed;
        public event EventHandler<int> VolumeChanged;
        public event EventHandler<Tuple<string, string>> StreamChanged; //oldStreamName, newStreamName
        public event EventHandler<StreamPositionChanged> StreamPositionChanged;
        public event Action PlayerWindowReady;
        #endregion

        public string Name
        {
            get
            {
                return "MPC Remote";
            }
        }
        public string Address { get; private set; }
        /// <summary>
        /// Reads the last polled volume. Setting it posts a "volume" command carrying the value,
        /// and the cached value changes only when a later poll reports it.
        /// </summary>
        public int Volume
        {
            get
            {
                if (_cachedPlayStatus != null)
                    return _cachedPlayStatus.Volume;
                else
                    return 0;
            }
            set
            {
                sendCommand("volume", value.ToString(), -2);
            }
        }
        public int ProcessId
        {
            get
            {
                return _playerProcessID;
            }
        }
        /// <summary>
        /// True only when the main window's state is Normal or Maximized; any other state,
        /// including minimized by hide, counts as not visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                var s = LansaRio.GUI.Tools.getWindowState(Process.GetProcessById(_playerProcessID).MainWindowHandle);
                return s == LansaRio.GUI.WindowHelper.ShowWindowCommands.Normal ||
                        s == LansaRio.GUI.WindowHelper.ShowWindowCommands.Maximized;
            }
        }
        /// <summary>
        /// The cache is created with a placeholder status and is replaced only with non-null polled
        /// statuses.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _cachedPlayStatus != null;
            }
        }
        public bool IsMuted
        {
            get
            {
                if (_cachedPlayStatus == null)
                    return false;
                else
                    return _cachedPlayStatus.Muted;
            }
            // Command 909 is posted when the cached flag differs from the requested value, so the
            // setter treats it as a toggle; the cached flag updates only on the next poll.
            set
            {
                if (_cachedPlayStatus == null)
                    sendCommand(909);

                if (_cachedPlayStatus.Muted != value)
                    sendCommand(909);
            }
        }

        public PluginSettings Settings { get; private set; }
        /// <summary>
        /// The cast holds because the constructor assigns a RemoteMPCSettings instance and the
        /// setter is private.
        /// </summary>
        private RemoteMPCSettings remoteMPCSettings
        {
            get
            {
                return (RemoteMPCSettings)Settings;
            }
        }

        public RemoteMPC()
        {
            Settings = new RemoteMPCSettings();
        }

        /// <summary>
        /// The argument is ignored; the settings object is the one created in the constructor.
        /// </summary>
        public void initialize(PluginSettings settings)
        {
        }

        public void set_IS_MPC_BE(bool isMPC_BE)
        {
            _isMPC_BE = isMPC_BE;
        }
        public bool get_IS_MPC_BE()
        {
            return _isMPC_BE;
        }

        /// <summary>
        /// Polling starts only when the slave raises EstablishedConnection; the event is forwarded
        /// with this controller as sender before both loops start.
        /// </summary>
        public void startSlaveConnection()
        {
            SlaveConnection = new MpcHcRemote();
            SlaveConnection.EstablishedConnection += (s, e) =>
            {
                if (EstablishedConnection != null)
                    EstablishedConnection(this, e);
                startRemoteInterfacePolling_Slave();
                startRemoteInterfacePolling_HTTP();
            };
        }

        /// <summary>
        /// The address stored here is the base of every status request and posted command.
        /// </summary>
        public void playerStarted(Process process, MPCSettings settings)
        {
            _playerProcessID = process.Id;
            this.Address = settings.RemoteControlAdress;

            // Captures the settings; the HTTP loop calls it from its polling task, not from the
            // caller of playerStarted.
            _startupAction = () =>
            {
                if (settings.UseCustomAudioSettings)
                {
                    Volume = settings.Loudness;
                }

                if (settings.UseCustomWindowSettings)
                {
                    // Each profile posts its own command id; a value outside the three cases posts
                    // nothing. AlwaysOnTop is honoured only when custom window settings are on.
                    switch (settings.windowProfile)
                    {
                        case MPCSettings.WindowProfile.Normal: sendCommand(829); break;
                        case MPCSettings.WindowProfile.Compact: sendCommand(828); break;
                        case MPCSettings.WindowProfile.Minimal: sendCommand(827); break;
                    }

                    if (settings.AlwaysOnTop)
                        sendCommand(884);
                }

                // Raised after the startup commands have been posted, but the posts are not
                // awaited, so the player may not have applied them yet.
                if (PlayerWindowReady != null)
                    PlayerWindowReady();
            };
            // Linux has no slave window messages, only the web interface is polled
            if (Common.RunningOnLinux)
            {
                if (EstablishedConnection != null)
                    EstablishedConnection(this, EventArgs.Empty);
                startRemoteInterfacePolling_HTTP();
            }
        }

        /// <summary>
        /// Last title passed to setTitle; the HTTP loop reapplies it whenever the polled stream
        /// length changes.
        /// </summary>
        string _lastStreamName;
        public void setTitle(string title)
        {
            _lastStreamName = title;
            // With no process id recorded, IntPtr.Zero is passed as the window handle.
            var handle = _playerProcessID == 0 ? IntPtr.Zero : Process.GetProcessById(_playerProcessID).MainWindowHandle;
            LansaRio.GUI.WindowHelper.setWindowTitle(handle, title);
            Console.WriteLine("new title for mpc(processId: " + _playerProcessID + " handle: " + handle + "): " + title);
        }
        /// <summary>
        /// The loops stop only after finishing their current iteration.
        /// </summary>
        public void playerClosed()
        {
            _closed = true;
        }
        #region Poll MPC http remoteinterface
        /// <summary>
        /// Placeholder with state Play and length -1; the first polled status is compared against
        /// it and raises events for every field that differs.
        /// </summary>
        PlayerStatus _cachedPlayStatus = new PlayerStatus(0, PlayerStatus.PlayingState.Play, "", 0, false, -1);
        /// <summary>
        /// Used only by getNewPlayerStatus, which runs on the HTTP polling task.
        /// </summary>
        WebClient hc = new WebClient();

        private static readonly object locker = new object();
        /// <summary>
        /// Fetches variables.html under Address; a WebException is logged and gives null, as does
        /// any parse failure in fromString, and the loop then waits an extra second.
        /// </summary>
        PlayerStatus getNewPlayerStatus()
        {
            string newState;
            try
            {
                newState = hc.DownloadString(Address + "/variables.html");
            }
            catch (WebException ex)
            {
                MainController.writeDebug("RemoteMPC", "Error occured while polling: " + ex.Message);
                return null;
            }

            if (newState == null)
                return null;

            return PlayerStatus.fromString(newState);
        }

        /// <summary>
        /// Immutable snapshot of one poll; its value equality lets the loop skip polls where
        /// nothing changed.
        /// </summary>
        private class PlayerStatus : IEquatable<PlayerStatus>
        {
            public int Volume { get; private set; }
            public PlayingState State { get; private set; }
            public string StreamName { get; private set; }
            public bool Muted { get; private set; }
            public int Position { get; private set; }
            public int StreamLength { get; private set; }

            public PlayerStatus(int volume, PlayingState state, string streamName, int position, bool muted, int streamLength)
            {
                Volume = volume;
                State = state;
                StreamName = streamName;
                Position = position;
                Muted = muted;
                StreamLength = streamLength;
            }

            /// <summary>
            /// Every field is compared, so any field added to the snapshot must be added here or a
            /// change to it alone raises no events.
            /// </summary>
            public bool Equals(PlayerStatus other)
            {
                if (other == null)
                    return false;
                if (object.ReferenceEquals(other, this))
                    return true;
                return State == other.State &&
                        StreamName == other.StreamName &&
                        Volume == other.Volume &&
                        Position == other.Position &&
                        Muted == other.Muted &&
                        StreamLength == other.StreamLength;
            }

            /// <summary>
            /// Each value is the text between its &lt;p id="..."&gt; tag and &lt;/p&gt;; any
            /// exception during extraction or number parsing is logged and yields null. Position
            /// and duration are divided by 1000 with integer division, e.g. 125500 becomes 125.
            /// Only the text "1" marks the player as muted.
            /// </summary>
            public static PlayerStatus fromString(string newState)
            {
                string filepath = null;
                string statestring = null;
                string positionstring = null;
                string volumestring = null;
                string mutedstring = null;
                string durationstring = null;

                try
                {
                    filepath = Common.getTextBeween(newState, "<p id=\"filepath\">", "</p>");
                    statestring = Common.getTextBeween(newState, "<p id=\"state\">", "</p>");
                    positionstring = Common.getTextBeween(newState, "<p id=\"position\">", "</p>");
                    volumestring = Common.getTextBeween(newState, "<p id=\"volumelevel\">", "</p>");
                    mutedstring = Common.getTextBeween(newState, "<p id=\"muted\">", "</p>");
                    durationstring = Common.getTextBeween(newState, "<p id=\"duration\">", "</p>");
                }
                catch (Exception ex)
                {
                    MainController.writeDebug("RemoteMPC.PlayerStatus", "Error occured while parsing return: " + ex.Message);
                    return null;
                }

                // These defaults are never returned: if any parse fails the method returns null.
                PlayingState ps = PlayingState.Unknown;
                var position = 0;
                var volume = -1;
                var muted = false;
                var duration = 0;

                try
                {
                    // The number is cast straight to the enum, so a value outside -1 to 2 still
                    // casts and getPlayerStatus maps it to Unknown.
                    ps = (PlayingState)int.Parse(statestring);
                    position = int.Parse(positionstring) / 1000;
                    volume = int.Parse(volumestring);
                    muted = mutedstring == "1" ? true : false;
                    duration = int.Parse(durationstring) / 1000;
                }
                catch (Exception ex)
                {
                    MainController.writeDebug("RemoteMPC.PlayerStatus", "Error occured while reading values: " + ex.Message);
                    return null;
                }

                return new PlayerStatus(
                            Convert.ToInt32(volume),
                            ps,
                            filepath,
                            position,
                            muted,
                            duration);
            }

            public override string ToString()
            {
                return "State: " + State + "     Volume: " + Volume + "    Stream: " + StreamName + "   length: " + StreamLength;
            }

            /// <summary>
            /// The numeric values are the state numbers read from the status page, since fromString
            /// casts them directly.
            /// </summary>
            public enum PlayingState
            {
                Unknown = -1, Stop = 0, Paused = 1, Play = 2
            }

        }

        #endregion

        #region Player Interface Methods

        /// <summary>
        /// NotRunning only when no status is cached; otherwise the cached state maps one to one,
        /// with anything else reported as Unknown.
        /// </summary>
        public PlayerManager.Playerstatus getPlayerStatus()
        {
            if (!IsConnected)
                return PlayerManager.Playerstatus.NotRunning;
            switch (_cachedPlayStatus.State)
            {
                case PlayerStatus.PlayingState.Paused: return PlayerManager.Playerstatus.Paused;
                case PlayerStatus.PlayingState.Play: return PlayerManager.Playerstatus.Playing;
                case PlayerStatus.PlayingState.Stop: return PlayerManager.Playerstatus.Stopped;
                default: return PlayerManager.Playerstatus.Unknown;
            }
        }

        /// <summary>
        /// One command for both directions; hide and show check the cached state before calling it
        /// so it isn't toggled the wrong way.
        /// </summary>
        public void playPause()
        {
            sendCommand(889);
        }

        /// <summary>
        /// Without a slave connection this does nothing.
        /// </summary>
        public void stop()
        {
            if (SlaveConnection != null)
                SlaveConnection.StopPlayback();
        }

        /// <summary>
        /// After asking the slave to close, a background task waits 500 ms for the process and
        /// kills it if it is still running; disconnect then stops the polling loops without waiting
        /// for that task.
        /// </summary>
        public void quit()
        {
            if (SlaveConnection != null)
                SlaveConnection.CloseApplication();

            var proc = Process.GetProcessById(_playerProcessID);
            Task.Run(() =>
            {
                if (!proc.WaitForExit(500))
                    proc.Kill();
            });
            disconnect();
        }

        public void openStream(string url)
        {
            if (url.StartsWith("@SUPPORTS_AUDIO_VIDEO_REMOTE_JUMP"))
            {
                url = url.Remove(0, "@SUPPORTS_AUDIO_VIDEO_REMOTE_JUMP".Length);
                if (SlaveConnection != null)
                    SlaveConnection.OpenFileWithAudio(url);
                return;
            }
            if (SlaveConnection != null)
                SlaveConnection.OpenFile(url);

        }
        public void displayText(string text, int duration)
        {
            SlaveConnection.ShowOsdText(text, duration);
        }

        /// <summary>
        /// stream Length in seconds
        /// </summary>
        public int StreamLength
        {
            // Seconds, since fromString divides the page's value by 1000; before the first poll
            // this is the placeholder's -1.
            get
            {
                if (_cachedPlayStatus != null)
                    return _cachedPlayStatus.StreamLength;
                else
                    return 0;
            }
        }

        /// <summary>
        /// (stream) Playback position in seconds
        /// </summary>
        public int StreamPosition
        {
            get
            {
                if (_cachedPlayStatus != null)
                    return _cachedPlayStatus.Position;
                else
                    return 0;
            }
            set
            {
                // Zero and negative positions are ignored, so seeking to the very start is not
                // sent.
                if (value <= 0)
                    return;

                var o = LansaRio.Common.secondsToTimeString((int)value);
                // A time string with fewer than two colons gets an hours field prepended, so the
                // posted value always has hours, minutes and seconds.
                if (o.Count(c => c == ':') < 2)
                    o = "00:" + o;

                sendCommand("position", o, -1);
            }
        }
        /// <summary>
        /// Both accessors resolve the main window from the process id on each call, so they need
        /// the player process to be running.
        /// </summary>
        public Rectangle WindowPosition
        {
            get
            {
                return LansaRio.GUI.Tools.getWindowRect(Process.GetProcessById(_playerProcessID).MainWindowHandle);
            }
            set
            {
                LansaRio.GUI.Tools.MoveWindow(Process.GetProcessById(_playerProcessID).MainWindowHandle,
                            value.X, value.Y,
                            value.Width, value.Height);
            }
        }
        #endregion

        #region Send Commands
        /// <summary>
        /// The form holds the command name with its parameter, submit "Go!", wm_command when it is
        /// nonzero, and the parameter again as "extra" when it is non-null. The POST is not
        /// awaited, so the method returns before the request completes and its result is never
        /// inspected.
        /// </summary>
        public void sendCommand(string commandName, string param = null, int wm_command = 0)
        {
            Dictionary<string, string> formData = new Dictionary<string, string>();
            formData.Add(commandName, param);
            formData.Add("submit", "Go!");
            if (wm_command != 0)
                formData.Add("wm_command", wm_command.ToString());

            if (param != null)
                formData.Add("extra", param);

            var newfc = new FormUrlEncodedContent(formData);

            HttpClient client = new HttpClient();
            client.PostAsync(Address + "/command.html", newfc);
        }
        public void sendCommand(int command_id)
        {
            // Passing 0 keeps the other overload from adding a second "wm_command" key, which
            // Dictionary.Add would reject; the id goes out both as that field and as "extra".
            sendCommand("wm_command", command_id.ToString(), 0);
        }
        #endregion

        #region SlaveConnection Polling
        /// <summary>
        /// Asks the slave for the position every 100 ms until _closed is set; the thread is named
        /// only if unnamed because pool threads are reused.
        /// </summary>
        void startRemoteInterfacePolling_Slave()
        {
            _closed = false;
            Task.Run(() =>
            {
                if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "RemoteMPC Polling Slave";
                while (!_closed)
                {
                    Thread.Sleep(100);
                    SlaveConnection.AskForPosition();
                }
                MainController.writeDebug(this, "Player closed - poll closed");
            });
        }
        #endregion

        #region HTTP Polling
        /// <summary>
        /// Waits one second before the first poll, then polls every 100 ms, adding a one second
        /// pause after each failed fetch.
        /// </summary>
        void startRemoteInterfacePolling_HTTP()
        {
            _closed = false;
            Task.Run(() =>
            {
                if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "RemoteMPC Polling";
                Thread.Sleep(1000);

                while (!_closed)
                {
                    Thread.Sleep(100);

                    var newState = getNewPlayerStatus();

                    if (newState == null)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }

                    //fehler beim playerstart
                    if (newState.State == PlayerStatus.PlayingState.Unknown)
                        continue;

                    // Checked again because the fetch can take a while and the player may have
                    // closed meanwhile.
                    if (_closed)
                        break;

                    //nur weitermachen wenn sich playerstate seit letzer Überprüfung verändert hat
                    if (newState.Equals(_cachedPlayStatus))
                        continue;

                    // Runs on the first poll whose status differs from the cache, i.e. once the
                    // web interface is answering.
                    if (_startupAction != null)
                    {
                        _startupAction();
                        _startupAction = null;
                    }

                    // The comparison and the cache update run on a separate task, and the loop
                    // waits for it, so the next poll compares against this stored state. A failing
                    // event handler is logged and does not end the polling.
                    Task.Run(() =>
                    {
                        // Seconds left in the stream, e.g. length 3600 and position 3590 give 10.
                        var remaining_time = newState.StreamLength - newState.Position;

                        // A fallback placeholder, here with length 0, used if the cache is ever
                        // null.
                        if (_cachedPlayStatus == null)
                            _cachedPlayStatus = new PlayerStatus(0, PlayerStatus.PlayingState.Play, "", 0, false, 0);

                        // A new stream name raises StreamChanged with the old and new name and
                        // resets streamEnding, so StreamEnded can fire again for the new stream.
                        if (_cachedPlayStatus.StreamName != newState.StreamName)
                        {
                            if (StreamChanged != null)
                                StreamChanged(this, new Tuple<string, string>(_cachedPlayStatus.StreamName, newState.StreamName));

                            //neues Video startet
                            streamEnding = false;
                        }

                        // Stream resumed
                        if (_cachedPlayStatus.State != PlayerStatus.PlayingState.Play &&
                                newState.State == PlayerStatus.PlayingState.Play)
                        {
                            if (StreamResumed != null)
                                StreamResumed(this, null);
                        }

                        // Stream ended(paused)
                        if (_cachedPlayStatus.State != PlayerStatus.PlayingState.Paused &&
                                newState.State == PlayerStatus.PlayingState.Paused)
                        {
                            // A change to paused with no time remaining is treated as the end of
                            // the stream, unless StreamEnded already fired for it.
                            if (StreamPaused != null)
                                StreamPaused(this, null);

                            //Video zu ende
                            if (remaining_time == 0 && !streamEnding)
                            {
                                streamEnding = true;
                                // Raised on its own task so the update task and the polling loop
                                // do not wait for its handlers.
                                Task.Run(() => StreamEnded(this, null));
                            }
                        }

                        // Stream stopped
                        if (_cachedPlayStatus.State != PlayerStatus.PlayingState.Stop &&
                                newState.State == PlayerStatus.PlayingState.Stop)
                        {
                            if (StreamStopped != null)
                                StreamStopped(this, null);
                        }

                        // Near the end, StreamEnded fires early: with SecondsBeforeStreamEnd 10,
                        // length 3600 and position 3595, remaining is 5 and it fires; the pause at
                        // zero remaining later is then skipped because streamEnding is set.
                        if (_cachedPlayStatus.Position != newState.Position) //Stream Position changed
                        {
                            if (StreamPositionChanged != null)
                                StreamPositionChanged(this, new StreamPositionChanged(newState.Position, newState.StreamLength));

                            if ((remaining_time < MainSettings.getCurrent().WindowSettings.SecondsBeforeStreamEnd) &&
                                remaining_time > 0 &&
                                !streamEnding)
                            {
                                streamEnding = true;
                                Task.Run(() => StreamEnded(this, null));
                            }
                        }

                        // Reapplies the last title given to setTitle on a separate task.
                        if (_cachedPlayStatus.StreamLength != newState.StreamLength)
                        {
                            Task.Run(() =>
                            {
                                this.setTitle(_lastStreamName);
                            });
                        }

                        if (_cachedPlayStatus.Volume != newState.Volume)
                        {
                            if (VolumeChanged != null)
                                VolumeChanged(this, newState.Volume);
                        }

                        // Replaced only after every comparison above, so each check compares the
                        // previous status with the new one.
                        _cachedPlayStatus = newState;
                    }).ContinueWith(t => { if (t.IsFaulted) MainController.writeDebug(this, "Error while handling the player state: " + t.Exception.InnerException.Message); }).Wait();
                }

                // Reached once _closed ends the loop.
                MainController.writeDebug(this, "Player closed - poll closed");
            });
        }
        #endregion

        /// <summary>
        /// Only stops the polling loops; the slave connection and the process are left as they are.
        /// </summary>
        public void disconnect()
        {
            _closed = true;
        }

        /// <summary>
        /// hides the player
        /// </summary>
        /// <param name="pause">pauses the player</param>
        public void hide(bool mute, bool pause)
        {
            // Pauses only when the cached state isn't already Paused, because playPause toggles.
            if (pause && _cachedPlayStatus != null && _cachedPlayStatus.State != PlayerStatus.PlayingState.Paused)
                playPause();
            if (mute)
                IsMuted = true;
            var wnd = Process.GetProcessById(_playerProcessID).MainWindowHandle;
            var state = getWindowState(wnd);
            // The previous state is saved only when the window isn't already minimized, so a
            // second hide keeps the original state for show.
            if (state != LansaRio.GUI.WindowHelper.ShowWindowCommands.ShowMinimized)
            {
                oldWindowState = state;
                setWindowState(wnd, LansaRio.GUI.WindowHelper.ShowWindowCommands.ShowMinimized);
            }

        }
        /// <summary>
        /// shows the player
        /// </summary>
        /// <param name="unmute">unmutes the player</param>
        /// <param name="unpause">unpauses the player</param>
        public void show(bool unmute, bool unpause)
        {
            // Resumes only when the cached state isn't already Play, since playPause toggles.
            if (unpause && _cachedPlayStatus != null && _cachedPlayStatus.State != PlayerStatus.PlayingState.Play)
                playPause();

            // The mute state is always set: show(false, ...) mutes the player rather than leaving
            // it unchanged.
            IsMuted = !unmute;

            var wnd = Process.GetProcessById(_playerProcessID).MainWindowHandle;
            // A saved state of minimized or hidden would leave the window invisible, so Normal is
            // used instead.
            if (oldWindowState == LansaRio.GUI.WindowHelper.ShowWindowCommands.ShowMinimized ||
                oldWindowState == LansaRio.GUI.WindowHelper.ShowWindowCommands.Hide)
                oldWindowState = LansaRio.GUI.WindowHelper.ShowWindowCommands.Normal;
            setWindowState(wnd, oldWindowState);
        }

        /// <summary>
        /// Disposes the slave connection if one exists and stops both polling loops.
        /// </summary>
        public void Dispose()
        {
            if (SlaveConnection != null)
                SlaveConnection.Dispose();

            _closed = true;
        }
    }
}
