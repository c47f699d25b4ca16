/*
 * Runs MPC as a player plugin: it starts MPC processes, hands new streams to a running one, and
 * reports start and exit through PlayerStarted and PlayerClosed. When no player runs, startPlayer
 * launches a process on a background task. When one does run, it passes the stream on through the
 * remote controller or a second command-line call. playerInfo marks a running player; it is set
 * only after a start completes and cleared by the process Exited handler. _startPending and
 * _requestWhileStarting, guarded by _startLock, make concurrent start requests collapse into one
 * launch followed by the newest queued stream.
 */
using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using LansaRio.GUI;
using LansaRio.Net;

namespace TeltaVo.Plugins.Player
{
    public class MPC_Player : PlayerPlugin
    {
        public event PlayerStartedHandler PlayerStarted;

        public event EventHandler PlayerClosed;

        /// <summary>
        /// Non-null if player is running
        /// </summary>
        private PlayerInfo playerInfo = null;

        /// <summary>
        /// True while a background start is in progress; guarded by _startLock.
        /// </summary>
        private bool _startPending = false;
        /// <summary>
        /// A single lock covers both _startPending and _requestWhileStarting, so checking for a
        /// start in progress and queueing a request are atomic with respect to the task's final
        /// reset.
        /// </summary>
        private readonly object _startLock = new object();
        /// <summary>
        /// The newest stream asked for while a start was in progress; opened once the player runs.
        /// </summary>
        private Tuple<string, string, string> _requestWhileStarting;

        /// <summary>
        /// Stays false for the whole start task until its last steps, which is why a separate
        /// pending flag is needed to stop a second launch.
        /// </summary>
        public bool PlayerIsRunning
        { get { return playerInfo != null; } }

        public MPCSettings MPCSettings { get { return (MPCSettings)Settings; } }

        public string Name
        { get { return PlayerName; } }

        /// <summary>
        /// Fixed name compared against process names in getIDOfProcess, whichever executable is
        /// configured.
        /// </summary>
        public string ProcessName
        {get { return "mpc-be"; }}

        public PluginSettings Settings { get; private set; }

        public RemotePlayerController RemoteControl { get; private set; }

        /// <summary>
        /// RemoteControl is set only in the constructor, to a RemoteMPC, so this cast matches.
        /// </summary>
        public RemoteMPC RemoteMPCControl
        {
            get { return (RemoteMPC)RemoteControl; }
        }

        public bool CountsElapsedTimeOnEndlessStreams
        {
            get { return false; }
        }

        public static String PlayerName = "MPC Player";

        public MPC_Player()
        {
            Settings = new MPCSettings();
            RemoteControl = new RemoteMPC();
        }

        #region .public methods

        /// <summary>
        /// A null argument keeps the current settings. A non-null one replaces them and tells the
        /// remote controller whether the new executable is MPC-BE.
        /// </summary>
        public void initialize(PluginSettings settings)
        {
            if (settings == null)
            {
                if (Settings == null)
                    throw new ArgumentException("Can't initialize plugin without settings");
            }
            else
            {
                Settings = settings;
                if (RemoteMPCControl != null)
                    RemoteMPCControl.set_IS_MPC_BE(MPCSettings.IsMPCBE());
            }
        }

        public void Dispose()
        {
            RemoteMPCControl.Dispose();
        }

        /// <summary>
        /// Chooses one of four paths. With no running player, a new process starts on a background
        /// task. A running MPC-BE that supports direct change receives a jump command. With more
        /// than one MPC_Player registered, the URL goes through the remote controller. Otherwise
        /// the executable is called again with the URL and /play.
        /// </summary>
        public void startPlayer(string url, string streamName = "Stream", string soundURL = null)
        {
            // Runs before every branch, so the title is updated even when the request is only
            // queued.
            RemoteMPCControl.setTitle(streamName);
            if (!PlayerIsRunning)
            {
                lock (_startLock)
                {
                    if (_startPending)
                    {
                        // A start is under way: the newest request is kept instead of launching a
                        // second process, and handed over once the player runs.
                        _requestWhileStarting = Tuple.Create(url, streamName, soundURL);
                        return;
                    }
                    // Set under the lock before any slow work, so a call arriving during the
                    // launch sees it and queues its request instead.
                    _startPending = true;
                }
                // Signalled once the slave connection is up; the background task waits up to one
                // second for it.
                ManualResetEvent waitForSlaveConnection = new ManualResetEvent(false);
                if (_useSlaveConnection)
                {
                    // The slave connection is started on the main window's thread through
                    // BeginInvoke. Without a window, the pending flag is cleared before throwing,
                    // so a later call can start a player again.
                    var window = View.MainWindow.WindowInstance;
                    if (window != null)
                        window.BeginInvoke(new Action(() =>
                        {
                            RemoteMPCControl.startSlaveConnection();
                            waitForSlaveConnection.Set();
                        }));
                    else
                    {
                        lock (_startLock) { _startPending = false; }
                        throw new Exception("Could not create handle for MPC slave");
                    }
                }

                Task.Run(() =>
                {
                    try
                    {
                        // A slave connection that is not ready within 1000 ms aborts the start;
                        // the catch below then informs the user and raises PlayerClosed.
                        if (!waitForSlaveConnection.WaitOne(1000))
                            throw new Exception("Could not start slave connection in time");

                        // Builds the command line. For example, url v.mkv and soundURL a.mka give
                        // "v.mkv" /dub "a.mka", followed by the switches from Args such as /slave,
                        // /new and /webport.
                        string args = " \"" + url + "\"";
                        if (!string.IsNullOrWhiteSpace(soundURL))
                            args += " /dub \"" + soundURL + "\"";

                        // Reading Args has side effects: it picks a web port, writes
                        // RemoteControlAdress and reads the slave receiver handle, so it must come
                        // after the slave connection was started.
                        args += Args;

                        MainController.writeDebug(this, "starting mpc with args:\n" + args);

                        Process player = Common.executeNonBlocking(ExecutablePath, args, false);
                        // On Windows the start fails if MPC does not reach an idle input state
                        // within 10 seconds; on Linux this wait is skipped.
                        if (!Common.RunningOnLinux && !player.WaitForInputIdle(10000))
                            throw new TimeoutException("MPC did not start in time");

                        // ReSharper disable once PossibleNullReferenceException
                        RemoteMPCControl.playerStarted(player, MPCSettings);

                        // The window geometry is applied once, after the first StreamChanged
                        // event. The handler removes itself before doing anything, so later stream
                        // changes leave the window alone.
                        if (MPCSettings.UseCustomWindowSettings)
                        {
                            EventHandler<Tuple<string, string>> streamChangedEventhandler = null;
                            streamChangedEventhandler = (e, s) =>
                            {
                                RemoteMPCControl.StreamChanged -= streamChangedEventhandler;
                                Task.Run(() =>
                                {

                                    // Runs only if at least one geometry value is positive, so the
                                    // -1 defaults skip it; otherwise all four values are passed as
                                    // stored.
                                    if (MPCSettings.WindowWidth > 0 || MPCSettings.WindowHeight > 0 ||
                                        MPCSettings.WindowX > 0 || MPCSettings.WindowY > 0)
                                    {
                                        Thread.Sleep(100);
                                        // Polls every 25 ms until MPC has a main window, waits 50
                                        // ms more, then moves the window and stops. If the process
                                        // exits first, the loop ends without moving anything.
                                        while (!player.HasExited)
                                        {
                                            Thread.Sleep(25);
                                            if (player.MainWindowHandle != new IntPtr(0))
                                            {
                                                Thread.Sleep(50);
                                                LansaRio.GUI.Tools.MoveWindow(player.MainWindowHandle, MPCSettings.WindowX,
                                                    MPCSettings.WindowY, MPCSettings.WindowWidth,
                                                    MPCSettings.WindowHeight);
                                                return;
                                            }
                                        }
                                    }
                                });
                            };

                            RemoteMPCControl.StreamChanged += streamChangedEventhandler;
                        }

                        // Exited is raised only with EnableRaisingEvents set.
                        player.EnableRaisingEvents = true;
                        // On exit, the running marker is cleared, the remote controller and
                        // listeners are told, and the EntryChanged subscription is removed.
                        // Removing a handler that was never added is harmless, and any exception
                        // from reaching the playlist controller is swallowed.
                        player.Exited += (sender, eventArgs) =>
                        {
                            playerInfo = null;
                            RemoteMPCControl.playerClosed();
                            PlayerClosed?.Invoke(this, null);
                            try
                            {
                                // ReSharper disable once PossibleNullReferenceException
                                MainController.getInstance().playlistController.EntryChanged -= playlistController_EntryChanged;
                            }
                            catch (Exception)
                            {
                                // ignore if there is no problem anyway
                            }
                        };

                        PlayerStarted?.Invoke(this, player);
                        // Lets the player close itself when the entry it plays is canceled; the
                        // Exited handler removes this subscription again.
                        if (MPCSettings.CloseOnCancelBuffer)
                            // ReSharper disable once PossibleNullReferenceException
                            MainController.getInstance().playlistController.EntryChanged += playlistController_EntryChanged;

                        // playerInfo is set last, after events and subscriptions, so
                        // PlayerIsRunning turns true only for a fully started player.
                        playerInfo = new PlayerInfo(player.Id);
                        // An exit before this line may already have run the Exited handler.
                        if (player.HasExited) playerInfo = null;
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the start, including the timeouts, reaches the user as an
                        // error message, and PlayerClosed tells listeners that no player is
                        // running.
                        MainController.getInstance()
                            // ReSharper disable once PossibleNullReferenceException
                            .informUser(new Message("Error while starting MPC:", ex.Message, Message.MessageType.Error));
                        PlayerClosed?.Invoke(this, null);
                    }
                    finally
                    {
                        // Runs after success and failure alike: it clears the pending flag and
                        // takes the queued request under the lock. The queued stream is replayed
                        // only when the start succeeded, so the recursive call takes one of the
                        // running-player branches; after a failed start the request is dropped.
                        Tuple<string, string, string> next;
                        lock (_startLock)
                        {
                            _startPending = false;
                            next = _requestWhileStarting;
                            _requestWhileStarting = null;
                        }
                        if (next != null && PlayerIsRunning)
                            startPlayer(next.Item1, next.Item2, next.Item3);
                    }
                });
            }
            else if (MPCSettings.supportsDirectChange())
            {
                // Sends the jump marker followed by the URL, plus '|' and the sound URL when one
                // is given, as a single command.
                var cmd = MPCSettings.SUPPORTS_AUDIO_VIDEO_REMOTE_JUMP + url;
                if (soundURL != null)
                    cmd += "|" + soundURL;
                RemoteControl.openStream(cmd);
            }
            else if (
                MainController.getInstance()
                    .playerManager.getPlayers()
                    .FindAll(pp => pp is MPC_Player)
                    .Count > 1)
            {
                // With several MPC_Player instances registered, the URL goes through this player's
                // own remote controller, and the sound URL is not passed on.
                RemoteControl.openStream(url);
            }
            else
            {
                // Otherwise the executable is called again with the URL, an optional /dub sound
                // URL and /play, without the /new switch used for a fresh start.
                string cmd = " \"" + url + "\"";
                if (!String.IsNullOrWhiteSpace(soundURL))
                    cmd += " /dub \"" + soundURL + "\"";
                cmd += " /play";
                MainController.writeDebug(this, "opening stream in mpc with args:\n" + cmd);
                Common.executeNonBlocking(ExecutablePath, cmd, false);
            }

            // Only the first 500 characters of the URL are logged. This runs for every branch that
            // does not return early, including right after a background start has been scheduled.
            string loggedUrl = url;
            if (loggedUrl.Length > 500)
                loggedUrl = loggedUrl.Substring(0, 500);
            MainController.writeDebug(this, "Stream opened while player is running with url: " + loggedUrl);
        }

       /// <summary>
       /// Closes the player if the current entry is playing and is beiing canceled or removed
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
       void playlistController_EntryChanged(object sender, PlaylistEntry.Status e)
       {
           // Ignores the status argument. It quits the player only when the sender is a
           // PlaylistEntry whose stream job is missing or canceled and which is the entry this
           // player is showing.
           var entry = sender as PlaylistEntry;
           if(entry == null)
                return;
           if (entry.streamJob != null)
               if (!entry.streamJob.Canceled)
                   return;


           // ReSharper disable once PossibleNullReferenceException
           if (MainController.getInstance().playerManager.getEntryFromPlayer(this) != entry)//if entry not played, do nothing
               return;
           RemoteMPCControl.quit();
        }


        /// <summary>
        /// Built anew on every read from /slave with the receiver handle, /new, /webport with the
        /// port from getNextAvailableTCPPort(9876), then /minimized or /fullscreen when custom
        /// window settings are on. An example result is " /slave 4242 /new /webport 9877
        /// /fullscreen".
        /// </summary>
        public string Args
        {
            get
            {
                string args = "";

                int remote_control_port;

                if (_useSlaveConnection)
                {
                    int stream_receiver_handle = RemoteMPCControl.SlaveConnection.ReceiverHandle;
                    args += " /slave " + stream_receiver_handle;
                }

                args += " /new";

                remote_control_port = LansaRio.Net.Tools.getNextAvailableTCPPort(9876);
                args += " /webport " + remote_control_port;
                // Stored as the localhost URL of that port, replacing any value from an earlier
                // start.
                MPCSettings.RemoteControlAdress = "http://localhost:" + remote_control_port;

                if (MPCSettings.UseCustomWindowSettings)
                {
                    if (MPCSettings.windowState == MPCSettings.WindowState.Minimized)
                        args += " /minimized";

                    if (MPCSettings.windowState == MPCSettings.WindowState.Fullscreen)
                        args += " /fullscreen";
                }
                return args;
            }
        }

        /// <summary>
        /// Set to true and not changed anywhere in this class, so every start goes through the
        /// slave connection.
        /// </summary>
        private bool _useSlaveConnection = true;
        #endregion

        #region private methods

        /// <summary>
        /// Returns the first pid whose process name equals ProcessName, or -1 when none does.
        /// </summary>
        private int getIDOfProcess(string name, IEnumerable<int> processes)
        {
            foreach (int pid in processes)
            {
                if (Process.GetProcessById(pid).ProcessName == ProcessName)
                    return pid;
            }
            return -1;
        }

        /// <summary>
        /// Replaces backslashes with forward slashes, so C:\Program Files\MPC-HC\mpc-hc.exe becomes
        /// C:/Program Files/MPC-HC/mpc-hc.exe.
        /// </summary>
        public string ExecutablePath
        {
            get { return ((MPCSettings)Settings).ExecutablePath.Replace(@"\", @"/"); }
        }
        #endregion
    }
}
