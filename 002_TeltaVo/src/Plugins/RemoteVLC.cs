/*
 * Drives an external VLC player process over a VLCRemote connection: it sends playback, volume and
 * window commands, and raises events when the player's state changes. playerStarted opens the
 * connection, either through the process or through a configured address. It then starts a
 * background loop that polls the player every 100 ms and parses the reply into PlayerState
 * snapshots. Change events are dispatched on thread-pool tasks, which then replace the cached
 * snapshot. Commands share one static lock around the connection and need playerStarted to have
 * run, since they call vlcRemote directly. playerClosed and quit give the player 500 ms to shut
 * down before killing its process, and nulling vlcRemote ends the polling loop.
 */
using System;
using LansaRio.GUI;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TeltaVo.Controller;
using TeltaVo.Model;
using LansaRio;
using TeltaVo.Plugins.Player;

namespace TeltaVo.Plugins
{
    //#########################################################################################################
    [Serializable]
    public class RemoteVLCSettings : PluginSettings
    {
        /// <summary>
        /// Ties these settings to the RemoteVLC plugin type.
        /// </summary>
        public RemoteVLCSettings() : base(typeof(RemoteVLC), true)
        {
        }
    }
    //#########################################################################################################

    public class RemoteVLC : RemotePlayerController, Plugin, IDisposable
    {
        //-----------------------------------------------------------------------------------------------------
        // Events
        //-----------------------------------------------------------------------------------------------------
        public event System.EventHandler EstablishedConnection;
        public event System.EventHandler StreamEnded;
        public event System.EventHandler StreamStopped;
        public event System.EventHandler StreamPaused;
        public event System.EventHandler StreamResumed;

        public event System.EventHandler<int> VolumeChanged;
        /// <summary>
        /// The tuple carries the previous stream name first and the new one second, as built in
        /// informAboutStatusChange.
        /// </summary>
        public event System.EventHandler<Tuple<string, string>> StreamChanged;
        /// <summary>
        /// Raised from the polling task with the current time and total length, and only while the
        /// total length is non-zero.
        /// </summary>
        public event System.EventHandler<StreamPositionChanged> StreamPositionChanged;
        //-----------------------------------------------------------------------------------------------------

        private static readonly object locker = new object();

        public string Name
        {
            get
            {
                return "VLC Remote";
            }
        }

        //-----------------------------------------------------------------------------------------------------
        // Player Commands
        //-----------------------------------------------------------------------------------------------------
        private PlayerState _cachedPlayStatus = new PlayerState(0, PlayerState.PLAY_STATUS_PLAYING, "");

        /// <summary>
        /// The getter reads the cached snapshot, so it lags a change sent through the setter until
        /// the poll loop has seen it. The setter goes straight to the connection and does not
        /// update the cache.
        /// </summary>
        public int Volume
        {
            get
            {
                // The cache is created non-null and replaced only with new snapshots, so this
                // fallback to 0 is defensive.
                if (_cachedPlayStatus != null)
                    return _cachedPlayStatus.Volume;
                return 0;
            }
            set
            {
                vlcRemote.SetVolume(value);
            }
        }

        public int ProcessId
        {
            get
            {
                return playerProcessID;
            }
        }

        /// <summary>
        /// GetProcessById throws ArgumentException once the player process has exited. A minimized
        /// or hidden window counts as not visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                var state = Tools.getWindowState(System.Diagnostics.Process.GetProcessById(playerProcessID).MainWindowHandle);
                return state == WindowHelper.ShowWindowCommands.Normal || state == WindowHelper.ShowWindowCommands.ShowMaximized;
            }
        }

        public bool IsConnected
        {
            get
            {
                if (vlcRemote == null) return false;
                return vlcRemote.IsConnected;
            }
        }

        /// <summary>
        /// A value of -1 means not muted; any other value is the volume saved when muting began.
        /// </summary>
        int oldVolume = -1;
        public bool IsMuted
        {
            get
            {
                return oldVolume > -1;
            }
            set
            {
                if (value)
                {
                    // The volume is saved only on the first mute, so muting twice cannot overwrite
                    // it with 0. For example, at volume 80, muting stores 80 and sets 0; muting
                    // again keeps 80; unmuting restores 80 and resets the field to -1.
                    if (oldVolume == -1)
                        oldVolume = this.Volume;
                    this.Volume = 0;
                }
                else
                {
                    // Unmuting while not muted does nothing, so no volume command is sent.
                    if (oldVolume > -1)
                    {
                        this.Volume = oldVolume;
                        oldVolume = -1;
                    }
                }
            }
        }
        //-----------------------------------------------------------------------------------------------------

        public PluginSettings Settings { get; private set; }

        private RemoteVLCSettings remoteVLCSettings
        {
            get
            {
                // Settings is only ever assigned a RemoteVLCSettings in the constructor, and its
                // setter is private, so this cast holds.
                return (RemoteVLCSettings)Settings;
            }
        }

        //-----------------------------------------------------------------------------------------------------
        // Constructor
        //-----------------------------------------------------------------------------------------------------
        public RemoteVLC()
            : base()
        {
            this.Settings = new RemoteVLCSettings();
        }
        //-----------------------------------------------------------------------------------------------------

        public void initialize(PluginSettings settings)
        {

        }

        //-----------------------------------------------------------------------------------------------------
        // Dispose Method
        //-----------------------------------------------------------------------------------------------------
        public void Dispose()
        {
            // Nulling the connection makes the polling loop exit at its next check.
            vlcRemote = null;
        }
        //-----------------------------------------------------------------------------------------------------

        private VLCRemote vlcRemote;
        private int playerProcessID;

        //-----------------------------------------------------------------------------------------------------
        // Normal Player Methods and additional Helper Methods
        //-----------------------------------------------------------------------------------------------------

        //-----------------------------------------------------------------------------------------------------
        // Open Connection to the Player
        //-----------------------------------------------------------------------------------------------------
        public void playerStarted(System.Diagnostics.Process process, VLCSettings settings)
        {
            // The id is stored before connecting so the failure path below can check whether the
            // process is still alive.
            playerProcessID = process.Id;

            try
            {
                // With no configured address the connection is made through the process itself;
                // otherwise the configured address is used.
                if (String.IsNullOrEmpty(settings.RemoteControlAdress))
                    vlcRemote = new VLCRemote(process);
                else
                    vlcRemote = new VLCRemote(settings.RemoteControlAdress);
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Probing the process id tells the two failures apart. GetProcessById throws if
                // the player already exited, giving the "closed" message; otherwise the generic
                // connection error is thrown.
                try
                {
                    System.Diagnostics.Process.GetProcessById(playerProcessID);
                }
                catch (Exception)
                {
                    throw new Exception("Player closed before remote connection could be established!");
                }

                throw new Exception("Could not establish remote connection to the player.");
            }
            //---------------------------------------------
            // Polling-Methode für den Player-Status
            //---------------------------------------------
            Task.Run(new Action(pollStatus));
            //---------------------------------------------

            if (EstablishedConnection != null)
                EstablishedConnection(this, null);
        }
        //-----------------------------------------------------------------------------------------------------
        //-----------------------------------------------------------------------------------------------------
        public void playerClosed()
        {
            // Locked to avoid a NullReferenceException at shutdown (after quit was called)
            lock (locker)
            {
                // Closing runs on a pool task bounded to 500 ms. If it does not finish in time,
                // the process is killed, while the task itself keeps running. The lock is held for
                // the whole wait. An exception from close surfaces from Wait as an
                // AggregateException.
                if (vlcRemote != null &&
                    !Task.Run(() =>
                    {
                        vlcRemote.close();
                        vlcRemote = null;
                        // The reset snapshot has no state, stream name or volume.
                        _cachedPlayStatus = new PlayerState(0, "", "");
                    }).Wait(500))
                {
                    try
                    {
                        // GetProcessById throws ArgumentException when the process has already
                        // exited; that case is swallowed because there is nothing left to kill.
                        if (System.Diagnostics.Process.GetProcessById(playerProcessID) != null)
                            System.Diagnostics.Process.GetProcessById(playerProcessID).Kill();
                    }
                    catch (ArgumentException) { }
                }
            }
            
        }

        /// <summary>
        /// Polls the current status of the player every 100ms
        /// until the status or the actual video changes.
        /// </summary>
        private void pollStatus()
        {
            // A thread's name can be assigned only once, and pool threads may be reused, so it is
            // set only when still unset.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "RemoteVLC Polling";
            PlayerState curState = null;
            // The connection is checked again after the sleep because playerClosed, quit or
            // Dispose may null it in the meantime.
            while (vlcRemote != null)
            {
                Thread.Sleep(100);
                if (vlcRemote == null)
                    break;
                // A value of -1 means "unknown this tick". It is replaced only when the time or
                // length changed, so an unchanged tick can never trigger the stream-end check.
                int remainingTime = -1;
                string status = vlcRemote.GetStatus;
                curState = PlayerState.fromString(status, _cachedPlayStatus);
                // Time and length are stored in the snapshot, so Equals also detects pure position
                // changes and events fire on playback progress.
                curState.CurTime = vlcRemote.Position;
                curState.TotalLength = vlcRemote.TotalTime;
                // Events are dispatched on a separate task so slow handlers do not delay the next
                // poll. The cache is replaced at the end of that task.
                if (!_cachedPlayStatus.Equals(curState))
                {
                    Task.Run(new Action(() =>
                    {
                        if (curState.StreamName != _cachedPlayStatus.StreamName)
                        {
                            // A new stream clears the end latch so StreamEnded can fire again for
                            // it.
                            streamEnding = false;
                        }
                        // Only a change of status raises these events. A change to Unknown raises
                        // none of them.
                        if (curState.PlayerStatus != _cachedPlayStatus.PlayerStatus)
                        {
                            // These three events are raised only when a handler is attached.
                            if (curState.PlayerStatus == PlayerManager.Playerstatus.Playing && this.StreamResumed != null)
                                this.StreamResumed(this, null);
                            if (curState.PlayerStatus == PlayerManager.Playerstatus.Paused && this.StreamPaused != null)
                                this.StreamPaused(this, null);
                            if (curState.PlayerStatus == PlayerManager.Playerstatus.Stopped && this.StreamStopped != null)
                                this.StreamStopped(this, null);
                        }
                        if (curState.Volume != _cachedPlayStatus.Volume)
                        {
                            if (VolumeChanged != null)
                                VolumeChanged(this, curState.Volume);
                        }
                        if (curState.CurTime != _cachedPlayStatus.CurTime || curState.TotalLength != _cachedPlayStatus.TotalLength)
                        {
                            // For example, a total of 300 and a current time of 290 give 10
                            // remaining.
                            remainingTime = curState.TotalLength - curState.CurTime;
                            
                            if (StreamPositionChanged != null && curState.TotalLength != 0)
                                StreamPositionChanged(this, new StreamPositionChanged(curState.CurTime, curState.TotalLength));
                            // A negative current time forces the remaining time to 0, after the
                            // position event has already fired.
                            if (curState.CurTime < 0)
                                remainingTime = 0;
                        }

                        var oldvalue = streamEnding;

                        // The latch is set once, while playing, when the remaining time is between
                        // 0 and the configured threshold. For example, with a threshold of 15 and
                        // 10 remaining it becomes true; with 20 remaining it stays false.
                        if (!streamEnding && curState.PlayerStatus == PlayerManager.Playerstatus.Playing)
                                streamEnding = remainingTime <= MainSettings.getCurrent().WindowSettings.SecondsBeforeStreamEnd && remainingTime > -1;


                        // StreamEnded fires only on the false-to-true transition, so at most once
                        // per stream until a stream change clears the latch.
                        if ((oldvalue != streamEnding) && streamEnding)
                        {
                            Console.WriteLine("stream ended");
                            if (StreamEnded != null)
                                StreamEnded(this, null);
                            streamEnding = true;
                        }
                        // The cache is replaced after the comparisons above, so each of them
                        // checks the new snapshot against the previous one.
                        _cachedPlayStatus = curState;
                    }));
                }
            }
            // Reached once the connection has been nulled; the loop has no other exit.
            MainController.writeDebug(this, "Player closed - poll closed");
        }

        /// <summary>
        /// Informs about a changed state of the player
        /// to companion classes (MainForm, PlaylistController)
        /// </summary>
        /// <param name="newState">Abgefragter Status des Players</param>
        private void informAboutStatusChange(PlayerState newState)
        {
            // A snapshot without a state string is ignored entirely, so no events fire.
            if (newState.State == null)
                return;

            // Comparison is against the cache, so the caller must update the cache only after this
            // returns, as playPause does.
            if (newState.Volume != _cachedPlayStatus.Volume)
            {
                if (VolumeChanged != null)
                    VolumeChanged(this, newState.Volume);
            }

            // The state is trimmed before matching, so surrounding whitespace is tolerated; any
            // other value raises no playback event.
            switch (newState.State.Trim())
            {
                case PlayerState.PLAY_STATUS_PAUSE:
                    if (StreamPaused != null)
                        StreamPaused(this, null);
                    break;
                case PlayerState.PLAY_STATUS_PLAYING:
                    if (null != StreamResumed)
                        StreamResumed(this, null);
                    break;
                case PlayerState.PLAY_STATUS_STOPPING:
                    if (StreamStopped != null)
                        StreamStopped(this, null);
                    break;
            }

            // StreamChanged fires only when the name differs and a handler is attached.
            if (newState.StreamName != _cachedPlayStatus.StreamName && StreamChanged != null)
            {
                var playlist = MainController.getInstance().playlistController.CurrentPlaylist;
                if (StreamChanged != null)
                    StreamChanged(this, new Tuple<string, string>(_cachedPlayStatus.StreamName, newState.StreamName));
            }
        }

        /// <summary>
        /// Informs the player, that the connection will be closed
        /// </summary>
        public void disconnect()
        {

        }
        //-----------------------------------------------------------------------------------------------------
        //-----------------------------------------------------------------------------------------------------
        //-----------------------------------------------------------------------------------------------------

        bool streamEnding;

        /// <summary>
        /// Pausing and muting happen under the lock. Passing mute false unmutes and restores any
        /// saved volume.
        /// </summary>
        public void hide(bool mute, bool pause)
        {
            lock (locker)
            {
                if (pause)
                    vlcRemote.Pause();
                IsMuted = mute;
            }

            var proc = System.Diagnostics.Process.GetProcessById(playerProcessID);
            // Mainwindow-Handle
            var handle = WindowHelper.getMainWindowHandle(proc);
            //---------------------------------------------
            // aktuellen-FensterStatus speichern
            //---------------------------------------------
            var oldstate = Tools.getWindowState(handle);
            // The state is saved only when the window is not already minimized, so a second hide
            // keeps the state from before the first.
            if (oldstate != WindowHelper.ShowWindowCommands.ShowMinimized)
            {
                oldWindowState = oldstate;
                Tools.setWindowState(handle, WindowHelper.ShowWindowCommands.ShowMinimized);
            }
            //---------------------------------------------
        }

        WindowHelper.ShowWindowCommands oldWindowState;

        /// <summary>
        /// Passing unmute false mutes the player, since the flag is inverted into IsMuted.
        /// </summary>
        public void show(bool unmute, bool unpause)
        {
            lock (locker)
            {
                if (unpause)
                    vlcRemote.Play();
                IsMuted = !unmute;
            }

            var proc = System.Diagnostics.Process.GetProcessById(playerProcessID);
            // Mainwindow-Handle
            var handle = WindowHelper.getMainWindowHandle(proc);
            //---------------------------------------------
            // vorigen-FensterStatus wiederherstellen
            //---------------------------------------------
            if (oldWindowState == WindowHelper.ShowWindowCommands.ShowMinimized
                || oldWindowState == WindowHelper.ShowWindowCommands.Hide)
                oldWindowState = WindowHelper.ShowWindowCommands.Normal;
            // A saved minimized or hidden state was replaced with Normal just above, so show never
            // restores the window into one of those states.
            Tools.setWindowState(handle, oldWindowState);
            //---------------------------------------------
        }
        
        /// <summary>
        /// Reports NotRunning without a connection. Otherwise it maps the cached state string,
        /// which can lag the player by up to one poll.
        /// </summary>
        public PlayerManager.Playerstatus getPlayerStatus()
        {
            if (!this.IsConnected)
                return PlayerManager.Playerstatus.NotRunning;

            switch (_cachedPlayStatus.State)
            {
                case "paused":
                    return PlayerManager.Playerstatus.Paused;
                case "playing":
                    return PlayerManager.Playerstatus.Playing;
                case "stopped":
                    return PlayerManager.Playerstatus.Stopped;
                default:
                    return PlayerManager.Playerstatus.Unknown;
            }
        }

        /// <summary>
        /// Returns the player's raw status text unparsed; this throws if there is no connection.
        /// </summary>
        public string getStatus()
        {
            lock (locker)
            {
                return vlcRemote.GetStatus;
            }
        }

        public void playPause()
        {
            lock (locker)
            {
                // A stopped player is started again, and the cache is set to playing at once
                // without raising events. Any other cached state pauses the player.
                if (_cachedPlayStatus.State == PlayerState.PLAY_STATUS_STOPPING)
                {
                    vlcRemote.Play();
                    _cachedPlayStatus = new PlayerState(_cachedPlayStatus.Volume, PlayerState.PLAY_STATUS_PLAYING, _cachedPlayStatus.StreamName);
                }
                else
                {
                    vlcRemote.Pause();
                    PlayerState curState = new PlayerState(_cachedPlayStatus.Volume, PlayerState.PLAY_STATUS_PAUSE, _cachedPlayStatus.StreamName);
                    // Listeners are informed off the lock and calling thread. The cache is updated
                    // only afterwards, so informAboutStatusChange compares against the old state.
                    Task.Run(() =>
                    {
                        informAboutStatusChange(curState);
                        _cachedPlayStatus = curState;
                    });
                }
            }
        }

        public void stop()
        {
            lock (locker)
            {
                vlcRemote.Stop();
            }
        }

        /// <summary>
        /// Quit runs on a pool task bounded to 500 ms, and the process is killed if it does not
        /// finish. ArgumentException means the process is already gone.
        /// </summary>
        public void quit()
        {
            if (!Task.Run(() =>
                {
                    if (vlcRemote != null)
                        lock (locker)
                        {
                            vlcRemote.Quit(playerProcessID);
                        }
                }).Wait(500))
            {
                try
                {
                    if (System.Diagnostics.Process.GetProcessById(playerProcessID) != null)
                        System.Diagnostics.Process.GetProcessById(playerProcessID).Kill();
                }
                catch (ArgumentException) { }
            }
            // Nulling the connection under the lock ends the polling loop and makes StreamLength
            // and StreamPosition return 0.
            lock (locker)
                vlcRemote = null;
        }


        /// <summary>
        /// Passes the URL to the connection's Add command under the lock.
        /// </summary>
        public void openStream(string url)
        {
            lock (locker)
            {
                vlcRemote.Add(url);
            }
        }

        public void displayText(string text, int duration)
        {
            lock (locker)
            {
                vlcRemote.DisplayText(text, duration);
            }
        }

        /// <summary>
        /// Returns 0 when there is no connection instead of throwing.
        /// </summary>
        public int StreamLength
        {
            get
            {
                lock (locker)
                {
                    if (vlcRemote == null)
                        return 0;
                    else
                        return vlcRemote.TotalTime;
                }
            }
        }

        public int StreamPosition
        {
            get
            {
                lock (locker)
                {
                    if (vlcRemote == null)
                        return 0;
                    else
                        return vlcRemote.Position;
                }
            }
            // Seeking requires a connection; a null connection throws here, unlike the getter.
            set
            {
                lock (locker)
                {
                    vlcRemote.Position = value;
                }
            }
        }

        /// <summary>
        /// Uses the process's MainWindowHandle directly, whereas hide and show obtain the handle
        /// through WindowHelper.
        /// </summary>
        public Rectangle WindowPosition
        {
            get
            {
                var proc = System.Diagnostics.Process.GetProcessById(playerProcessID);
                // Mainwindow-Handle
                var handle = proc.MainWindowHandle;

                return Tools.getWindowRect(handle);
            }
            set
            {
                var proc = System.Diagnostics.Process.GetProcessById(playerProcessID);
                // Mainwindow-Handle
                var handle = proc.MainWindowHandle;

                Tools.MoveWindow(handle, value.X, value.Y, value.Width, value.Height);
            }
        }

        public void sendCommand(string command, string param)
        {
            lock (locker)
            {
                vlcRemote.SendCommand(command, param);
            }
        }

        /// <summary>
        /// A snapshot of the player: volume, state and stream name are fixed at construction, while
        /// the times are filled in by the poll loop. Equals compares all five values to detect any
        /// change.
        /// </summary>
        private class PlayerState : IEquatable<PlayerState>
        {
            
            /// <summary>
            /// Raw status words as they appear in the player's status text, compared
            /// case-sensitively.
            /// </summary>
            public const string PLAY_STATUS_PLAYING = "playing";
            public const string PLAY_STATUS_STOPPING = "stopped";
            public const string PLAY_STATUS_PAUSE = "paused";

            public int Volume { get; private set; }
            public string State { get; private set; }
            public string StreamName { get; private set; }

            public int TotalLength { get; set; }
            public int CurTime { get; set; }

            public PlayerState(int volume, string state, string streamName)
            {
                this.Volume = volume;
                this.State = state;
                this.StreamName = streamName;
            }

            public bool Equals(PlayerState other)
            {
                if (other == null)
                    return false;
                return State == other.State
                    && StreamName == other.StreamName
                    && Volume == other.Volume
                    && CurTime == other.CurTime
                    && TotalLength == other.TotalLength
                    ;
            }

            /// <summary>
            /// Keeps only lines wrapped as "( ... )" and strips the two-character brackets. For
            /// example, "( state playing )" yields the state "playing". When an entry appears more
            /// than once, the last one wins. Missing entries leave the state and name null and the
            /// volume 0.
            /// </summary>
            public static PlayerState fromString(string statusChange, PlayerState oldState)
            {
                var objects = statusChange.Split('\n').Where(elem => elem.StartsWith("( ")).Where(elem => elem.EndsWith(" )")).Select(elem => elem.Substring(2, elem.Length - 4));
                string statusStr = null;
                string filename = null;
                int curVolume = 0;
                foreach (string obj in objects)
                {
                    // Replace removes every occurrence of the key, not just the leading one.
                    if (obj.Contains("state "))
                    {
                        statusStr = obj.Replace("state ", "");
                    }
                    if (obj.Contains("new input:"))
                    {
                        filename = obj.Replace("new input: ", "");
                    }
                    if (obj.Contains("audio volume: "))
                    {
                        // Convert.ToInt32 throws FormatException if the text after the key is not
                        // a number.
                        curVolume = Convert.ToInt32(obj.Replace("audio volume: ", ""));
                        // Rescales from a 0–256 range to 0–100 with integer division. For example,
                        // 128 gives 50 and 255 gives 99.
                        curVolume = (curVolume * 100) / 256;
                    }
                }

                return new PlayerState(Convert.ToInt32(curVolume), statusStr, filename);
            }

            /// <summary>
            /// A null or unrecognized state maps to Unknown.
            /// </summary>
            public PlayerManager.Playerstatus PlayerStatus
            {
                get
                {
                    if (State == PLAY_STATUS_PLAYING)
                        return global::TeltaVo.Controller.PlayerManager.Playerstatus.Playing;
                    if (State == PLAY_STATUS_PAUSE)
                        return global::TeltaVo.Controller.PlayerManager.Playerstatus.Paused;
                    if (State == PLAY_STATUS_STOPPING)
                        return global::TeltaVo.Controller.PlayerManager.Playerstatus.Stopped;
                    return global::TeltaVo.Controller.PlayerManager.Playerstatus.Unknown;
                }
            }

            /// <summary>
            /// Leaves out the times, so two snapshots that differ only in position print the same.
            /// </summary>
            public override string ToString()
            {
                return "State: " + this.State + "     Volume: " + this.Volume + "    Stream: " + this.StreamName;
            }
        }
    }
}
