/*
 * Adapts one mpv player process, reached through an MPVRemote connection on a named pipe, to the
 * player-controller and plugin contracts the rest of the program uses. playerStarted opens the
 * connection and subscribes to the remote's events; the handlers fill cached fields for status,
 * volume, position, total time and stream name and re-raise them as this class's own events, so
 * most getters return cached values instead of asking the player. Commands to the remote are
 * serialized through one static lock. Besides playback control, the class loads subtitles, hides
 * and restores the player window through Win32 helpers, builds a context menu on the main window's
 * UI thread when the player asks for one, and shuts the connection down in playerClosed, killing
 * the process if closing stalls. Most members use mpvRemote without a null check, so playerStarted
 * must succeed before they are called.
 */
using LansaRio.GUI;
using Gma.System.MouseKeyHook;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Tools;
using TeltaVo.Model;
using TeltaVo.Properties;
using TeltaVo.View;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Playerstatus = TeltaVo.Controller.PlayerManager.Playerstatus;
using Tools = LansaRio.GUI.Tools;

namespace TeltaVo.Plugins.Remote
{
    /// <summary>
    /// Each instance is bound to the single process whose ID playerStarted stores.
    /// </summary>
    public class RemoteMPV : RemotePlayerController, Plugin, IDisposable
    {
        #region Fields
        /// <summary>
        /// Null until playerStarted connects, and set back to null by the background close in
        /// playerClosed; IsConnected, quit, Dispose and disconnect check for null, most other
        /// members do not.
        /// </summary>
        MPVRemote mpvRemote;
        private int playerProcessID;
        /// <summary>
        /// Written only by the remote's event handlers, and read back by getPlayerStatus while a
        /// connection exists.
        /// </summary>
        private Playerstatus cachedPlayerStatus;
        /// <summary>
        /// Stays 0 until filesizeChanged accepts a total time, and is reset to 0 on every stream
        /// change; IsLive treats 0 as live.
        /// </summary>
        private int cachedTotalTime;
        private string cachedStreamName;
        private int cachedPosition;
        private int cachedVolume;
        /// <summary>
        /// Makes StreamEnded fire once per stream; openStream and MpvRemote_StreamChangedTo clear
        /// it again.
        /// </summary>
        private bool streamEnding;
        /// <summary>
        /// Window state saved by hide just before hiding, so that show can put it back.
        /// </summary>
        private WindowHelper.ShowWindowCommands oldWindowState;
        /// <summary>
        /// Static, so commands from every instance, not only this one, share a single lock.
        /// </summary>
        private static readonly object locker = new object();
        #endregion

        #region PlayerPlugin
        public event EventHandler EstablishedConnection;
        public event EventHandler StreamEnded;
        public event EventHandler StreamStopped;
        public event EventHandler StreamPaused;
        public event EventHandler StreamResumed;
        public event EventHandler<int> VolumeChanged;
        /// <summary>
        /// The tuple carries the previous stream name first and the new one second.
        /// </summary>
        public event EventHandler<Tuple<string, string>> StreamChanged;
        public event EventHandler<StreamPositionChanged> StreamPositionChanged;

        public string Name
        {
            get
            {
                return "MPV Remote";
            }
        }

        /// <summary>
        /// The getter returns the volume from the last volumeChanged event; the setter only sends
        /// the new value, so a read straight after a write can still return the old volume until
        /// mpv reports back.
        /// </summary>
        public int Volume
        {
            get
            {
                return cachedVolume;
            }
            set
            {
                mpvRemote.setVolume(value);
            }
        }

        public int ProcessId
        {
            get { return playerProcessID; }
        }

        /// <summary>
        /// Looks the process up on every call; Process.GetProcessById throws ArgumentException once
        /// that process is no longer running.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                var state = Tools.getWindowState(Process.GetProcessById(playerProcessID).MainWindowHandle);
                return state == WindowHelper.ShowWindowCommands.Show
                    || state == WindowHelper.ShowWindowCommands.Normal;
            }
        }

        public bool IsConnected
        {
            get
            {
                if (mpvRemote == null)
                {
                    return false;
                }
                return mpvRemote.IsConnected;
            }
        }

        /// <summary>
        /// -1 means not muted; any value of 0 or more is the volume to restore, so the muted state
        /// comes from this field and not from mpv's volume.
        /// </summary>
        private int oldVolume = -1;
        /// <summary>
        /// Example: at volume 40, setting true stores 40 and sends 0; setting true again keeps the
        /// stored 40; setting false sends 40 and returns the field to -1. Setting false while not
        /// muted does nothing.
        /// </summary>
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
                    if (oldVolume < 0)
                    {
                        oldVolume = Volume;
                    }
                    Volume = 0;
                }
                else
                {
                    if (oldVolume > -1)
                    {
                        Volume = oldVolume;
                        oldVolume = -1;
                    }
                }
            }
        }

        public PluginSettings Settings { get; private set; }

        /// <summary>
        /// The cast succeeds because Settings has a private setter and the constructor is the only
        /// place shown that assigns it, always with a RemoteMPVSettings.
        /// </summary>
        private RemoteMPVSettings remoteMPVSettings
        {
            get
            {
                return (RemoteMPVSettings)Settings;
            }
        }

        public RemoteMPV()
        {
            Settings = new RemoteMPVSettings();
        }

        public void initialize(PluginSettings settings)
        {

        }

        /// <summary>
        /// Only detaches the event handlers; closing the pipe and the process is left to
        /// playerClosed.
        /// </summary>
        public void Dispose()
        {
            if (mpvRemote != null)
            {
                unregisterEvents();
            }
        }

        /// <summary>
        /// Without a connection this reports NotRunning no matter what is cached; otherwise it
        /// returns whatever the last pause, resume or stop event stored.
        /// </summary>
        public Playerstatus getPlayerStatus()
        {
            if (IsConnected == false)
            {
                return Playerstatus.NotRunning;
            }
            return cachedPlayerStatus;
        }

        /// <summary>
        /// The branch follows mpvRemote.IsPlaying, not cachedPlayerStatus.
        /// </summary>
        public void playPause()
        {
            lock (locker)
            {
                if (!mpvRemote.IsPlaying)
                {
                    mpvRemote.Play();
                }
                else
                {
                    mpvRemote.Pause();
                }
            }
        }

        public void stop()
        {
            lock (locker)
            {
                mpvRemote.Stop();
            }
        }

        /// <summary>
        /// Unlike stop, this checks for null, so it is harmless after playerClosed has cleared the
        /// remote.
        /// </summary>
        public void quit()
        {
            lock (locker)
            {
                if (mpvRemote != null)
                {
                    mpvRemote.Quit();
                }
            }
        }
        public void displayText(string text, int duration)
        {
            lock (locker)
            {
                mpvRemote.DisplayText(text, duration);
            }
        }
        /// <summary>
        /// The list of subtitles is fetched synchronously, while the chosen track downloads
        /// asynchronously inside addSubtitles, so the confirmation text appears before the track
        /// has actually loaded.
        /// </summary>
        public void setSubtitles(string url, string subtitleCode)
        {
            var subtitles = SubtitleFactory.GetAvailableSubtitles(url);
            Subtitle subtitle = SubtitleFactory.GetMatchingSubtitle(subtitles, subtitleCode);
            if (subtitle != null)
            {
                addSubtitles(subtitle);
                displayText("Set subtitles for '" + subtitleCode + "'", 5000);
            }
            else
            {
                displayText("No subtitle found", 10000);
            }
        }
        /// <summary>
        /// Runs in the completion callback of GetSubtitle_Async: an exception or empty Content only
        /// shows a message, otherwise the current subtitles are removed and, after a 200 ms pause,
        /// the downloaded text is added.
        /// </summary>
        public void addSubtitles(Subtitle sub)
        {
            SubtitleFactory.GetSubtitle_Async(sub, (Subtitle finishSub, Exception ex) =>
            {
                if (ex != null)
                {
                    MainController.writeDebug(this, "Error while getting subtitles: " + ex.Message);
                    displayText("Could not load subtitle", 15000);
                }
                else
                {
                    if (finishSub.Content == null)
                    {
                        displayText("Could not load subtitle", 15000);
                        return;
                    }
                    removeSubtitles();
                    System.Threading.Thread.Sleep(200);
                    
                    var hex = LansaRio.Common.byteArrayToString(System.Text.Encoding.UTF8.GetBytes(finishSub.Content));
                    addSubtitles("hex://" + hex, finishSub.Title, finishSub.Language);
                }
            });
        }
        /// <summary>
        /// title and language stay null unless the caller supplies them, and are forwarded
        /// unchanged.
        /// </summary>
        public void addSubtitles(string path, string title = null, string language = null)
        {
            lock (locker)
            {
                mpvRemote.addSubtitles(path, title, language);
            }
        }
        public void removeSubtitles()
        {
            lock (locker)
            {
                mpvRemote.removeSubtitles();
            }
        }

        /// <summary>
        /// Clearing streamEnding lets the end-of-stream check fire again for the newly added
        /// stream.
        /// </summary>
        public void openStream(string url)
        {
            lock (locker)
            {
                mpvRemote.Add(url);
                streamEnding = false;
            }
        }

        public int StreamLength
        {
            get
            {
                return cachedTotalTime;
            }
        }

        /// <summary>
        /// Reads return the cached position; writes go straight to the remote under the lock and do
        /// not update the cache.
        /// </summary>
        public int StreamPosition
        {
            get
            {
                return cachedPosition;
            }
            set
            {
                lock (locker)
                {
                    mpvRemote.Position = value;
                }
            }
        }

        /// <summary>
        /// True whenever no total time has been accepted, which also covers the time between a
        /// stream change and the next accepted total.
        /// </summary>
        public bool IsLive
        {
            get
            {
                return (cachedTotalTime == 0);
            }
        }

        /// <summary>
        /// Both the getter and the setter act on the main window of the stored process ID.
        /// </summary>
        public Rectangle WindowPosition
        {
            get
            {
                return Tools.getWindowRect(Process.GetProcessById(playerProcessID).MainWindowHandle);
            }
            set
            {
                Tools.MoveWindow(Process.GetProcessById(playerProcessID).MainWindowHandle, value.X, value.Y, value.Width, value.Height);
            }
        }

        #endregion
        #region Communication

        /// <summary>
        /// The PID is stored before connecting so that, on IOException, the code can check whether
        /// the process still exists and choose between a player-closed message and a
        /// connection-failed one. Events are registered before EstablishedConnection fires, so its
        /// listeners see every later change.
        /// </summary>
        public void playerStarted(Process process, string namedPipeName)
        {
            this.playerProcessID = process.Id;
            try
            {
                this.mpvRemote = new MPVRemote(namedPipeName);
            }
            catch (IOException)
            {
                try
                {
                    Process.GetProcessById(playerProcessID);
                }
                catch (Exception)  //the player has closed
                {
                    throw new Exception("Player closed before remote connection could be established!");
                }
                throw new Exception("Could not establish remote connection to the player.");
            }
            registerEvents();

            if(EstablishedConnection != null)
            {
                EstablishedConnection(this, null);
            }
        }

        /// <summary>
        /// Wraps the single param in a one-element argument array.
        /// </summary>
        public void sendCommand(string command, string param)
        {
            lock (locker)
            {
                mpvRemote.SendCommand(new MPVJsonCommand(command, new string[] { param }));
            }
        }

        /// <summary>
        /// Called once per connection; unregisterEvents has to detach exactly this list, or
        /// handlers would stay attached to the old remote.
        /// </summary>
        private void registerEvents()
        {
            mpvRemote.StreamStopped += this.MpvRemote_StreamStopped;
            mpvRemote.StreamResumed += this.MpvRemote_StreamResumed;
            mpvRemote.StreamPaused += this.MpvRemote_StreamPaused;
            mpvRemote.StreamEnded += this.mpvRemote_StreamEnded;
            mpvRemote.volumeChanged += this.MpvRemote_volumeChanged;
            mpvRemote.PositionChanged += this.MpvRemote_PositionChanged;
            mpvRemote.receivedTotalTime += this.MpvRemote_receivedTotalTime;
            mpvRemote.filesizeChanged += this.MpvRemote_filesizeChanged;
            mpvRemote.StreamChangedTo += this.MpvRemote_StreamChangedTo;

            mpvRemote.WantMinimize += this.mpvRemote_WantMinimize;
            mpvRemote.ShowMenu += this.mpvRemote_ShowMenu;
            mpvRemote.OpenUrl += mpvRemote_OpenUrl;
        }
       
        private void unregisterEvents()
        {
            mpvRemote.StreamStopped -= this.MpvRemote_StreamStopped;
            mpvRemote.StreamResumed -= this.MpvRemote_StreamResumed;
            mpvRemote.StreamPaused -= this.MpvRemote_StreamPaused;
            mpvRemote.StreamEnded -= this.mpvRemote_StreamEnded;
            mpvRemote.volumeChanged -= this.MpvRemote_volumeChanged;
            mpvRemote.PositionChanged -= this.MpvRemote_PositionChanged;
            mpvRemote.receivedTotalTime -= this.MpvRemote_receivedTotalTime;
            mpvRemote.filesizeChanged -= this.MpvRemote_filesizeChanged;
            mpvRemote.StreamChangedTo -= this.MpvRemote_StreamChangedTo;

            mpvRemote.WantMinimize -= this.mpvRemote_WantMinimize;
            mpvRemote.ShowMenu -= this.mpvRemote_ShowMenu;
            mpvRemote.OpenUrl -= this.mpvRemote_OpenUrl;
        }

        /// <summary>
        /// Only a different name resets the total time and the two candidates filesizeChanged
        /// relies on. StreamChanged is raised before cachedStreamName is overwritten, which is what
        /// lets the tuple carry the previous name.
        /// </summary>
        private void MpvRemote_StreamChangedTo(string obj)
        {
            streamEnding = false;
            if (cachedStreamName != obj)
            {
                cachedTotalTime = 0;
                oldTotalTime = 0;
                oldFilesize = 0;
                if(StreamChanged != null)
                {
                    StreamChanged(this, new Tuple<string, string>(cachedStreamName, obj));
                }
                cachedStreamName = obj;
            }
        }

        /// <summary>
        /// Candidate total time; it becomes StreamLength only after a positive filesize arrives.
        /// </summary>
        private int oldTotalTime = 0;
        /// <summary>
        /// The value is only stored here; MpvRemote_filesizeChanged decides whether it is used.
        /// </summary>
        private void MpvRemote_receivedTotalTime(int obj)
        {
            oldTotalTime = obj;
            //I don't trust this event .. it contains inaccurate values
        }

        private long oldFilesize = 0;
        /// <summary>
        /// Example: a total of 3600 arrives and then a filesize of 5000000, so cachedTotalTime
        /// becomes 3600; if the filesize or the candidate never turns positive, cachedTotalTime
        /// stays 0 and IsLive remains true.
        /// </summary>
        private void MpvRemote_filesizeChanged(long filesize)
        {
            oldFilesize = filesize;
            if (filesize > 0 && oldTotalTime > 0)
            {
                cachedTotalTime = oldTotalTime;
            }
        }

        /// <summary>
        /// Repeated positions are dropped. A new position is forwarded on a thread-pool task, then
        /// used for automatic subtitles and for the near-end check.
        /// </summary>
        private void MpvRemote_PositionChanged(int obj)
        {
            if (cachedPosition == obj)
            {
                return;
            }
            cachedPosition = obj;
            if (StreamPositionChanged != null)
            {
                Task.Run(() =>
                {
                    // Checked again inside the task because subscribers can detach between the
                    // outer check and the moment the task runs.
                    if (StreamPositionChanged != null)
                    {
                        StreamPositionChanged.Invoke(this, new TeltaVo.Controller.StreamPositionChanged(obj, cachedTotalTime));
                    }
                });
            }


            int RemainingTime = cachedTotalTime - obj;
            // Position 1 is the trigger, and comparing with _lastSubtitledUrl means a seek back to
            // 1 on the same URL does not fetch subtitles again.
            if(obj == 1 && Model.MainSettings.getCurrent().WindowSettings.AutomaticSubtitlesForPlayer )
            {
                var playingEntry = MainController.getInstance().playerManager.getEntryFromRemote(this);
                if (playingEntry != null && playingEntry.URL != _lastSubtitledUrl)
                {
                    _lastSubtitledUrl = playingEntry.URL;
                    Task.Run(() => {
                        setSubtitles(_lastSubtitledUrl, Model.MainSettings.getCurrent().WindowSettings.PreferredSubtitlesForPlayer);
                    });
                }
            }
            // Example: with a total of 600 and SecondsBeforeStreamEnd of 10, position 595 leaves 5
            // remaining and ends the stream; at 600 the remainder is 0 and this path does not
            // fire. With a live total of 0 the remainder is negative, so it never fires.
            if (RemainingTime < TeltaVo.Model.MainSettings.getCurrent().WindowSettings.SecondsBeforeStreamEnd && RemainingTime > 0)
            {
                mpvRemote_StreamEnded();
            }
        }

        /// <summary>
        /// Reached both from the remote's own end event and from the near-end check in
        /// MpvRemote_PositionChanged; streamEnding lets only the first of these raise StreamEnded,
        /// on a separate task.
        /// </summary>
        private void mpvRemote_StreamEnded()
        {
            if (streamEnding == false)
            {
                streamEnding = true;
                Task.Run(() =>
                {
                    StreamEnded(this, null);
                });
            }
        }

        /// <summary>
        /// The cache is updated first, so handlers reading Volume already see the new value.
        /// </summary>
        private void MpvRemote_volumeChanged(int volume)
        {
            cachedVolume = volume;
            if (VolumeChanged != null)
            {
                VolumeChanged(this, volume);
            }
        }

        private void MpvRemote_StreamPaused()
        {
            cachedPlayerStatus = Playerstatus.Paused;
            if (StreamPaused != null)
            {
                StreamPaused(this, null);
            }
        }

        private void MpvRemote_StreamResumed()
        {
            cachedPlayerStatus = Playerstatus.Playing;
            if (StreamResumed != null)
            {
                StreamResumed(this, null);
            }

        }

        /// <summary>
        /// The status changes only after StreamStopped has been raised, so its handlers still read
        /// the previous status through getPlayerStatus.
        /// </summary>
        private void MpvRemote_StreamStopped()
        {
            if (StreamStopped != null)
            {
                StreamStopped(this, null);
            }
            cachedPlayerStatus = Playerstatus.Stopped;
        }
        #endregion
        #region win32functions
        /// <summary>
        /// A minimize request from the player only hides the window, leaving both volume and
        /// playback as they are.
        /// </summary>
        private void mpvRemote_WantMinimize()
        {
            hide(false, false);
        }
        /// <summary>
        /// The entry is looked up on the calling thread, then the menu is built and shown on the
        /// main window's UI thread through BeginInvoke, since it creates WinForms controls.
        /// </summary>
        private void mpvRemote_ShowMenu()
        {
            var played_entry = MainController.getInstance().playerManager.getEntryFromRemote(this);
            TeltaVo.View.MainWindow.WindowInstance.BeginInvoke(new Action(() =>
            {
                ContextMenuStrip cm = new ContextMenuStrip();
                cm.Renderer = new CustomMenuItemRender(Model.MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow);
                
                // Shared by the parent-item click handlers and the global mouse hook below: a
                // click on an item that has a submenu sets it so the hook's next check does not
                // close the menu.
                bool preventClose = false;
                {
                    ToolStripMenuItem playItem = null;
                    // The label and icon depend on the status at the moment the menu opens.
                    if (getPlayerStatus() == Playerstatus.Playing)
                    {
                        playItem = new ToolStripMenuItem("Pause", Resources.Status_Pause);
                    }
                    else
                    {
                        playItem = new ToolStripMenuItem("Play", Resources.Status_Play);
                    }

                    playItem.MouseDown += (s, e) =>
                    {
                        playPause();
                    };

                    cm.Items.Add(playItem);
                    if (played_entry != null)
                    {
                        var change_stream = new ToolStripMenuItemEx("Change stream: ", Resources.icon_Openlink);
                        var player = MainController.getInstance().playerManager.getPlayerFromRemote(this);
                        foreach (var entry in MainController.getInstance().playlistController.CurrentPlaylist.Entries)
                        {
                            // The entry now playing carries the play icon; clicking any entry
                            // queues a PlayStream for it on this same player.
                            var item = new ToolStripMenuItemEx(entry.FriendlyName, entry == played_entry ? Resources.Status_Play : null);
                            item.MouseDown += (s, e) =>
                            {
                                MainController.getInstance().commandQueue.enqueueCommand(new PlayStream(entry, 1, player));
                            };
                            change_stream.DropDownItems.Add(item);
                        }
                        cm.Items.Add(change_stream);
                        var clipbutton = View.Tools.getClipMenutItemStrip(played_entry, null, TeltaVo.Controller.MainController.licenseManagment.HasFullLicense);
                        if(clipbutton != null)
                        {
                            cm.Items.Add(clipbutton);
                        }
                    }
                    cm.Items.Add(new ToolStripSeparator());
                    int audio_output_position = 0;
                    var audiomenu = new ToolStripMenuItemEx("Audio output:");
                    {
                        // Each item's Tag holds the device GUID, which is sent as wasapi/<GUID>
                        // for mpv's audio-device property.
                        MouseEventHandler deviceHandler = (object s, MouseEventArgs e) =>
                        {
                            ToolStripMenuItem menuItem = s as ToolStripMenuItem;
                            mpvRemote.SendCommand(MPVJsonCommand.SetPropertyCommand("audio-device", "wasapi/" + menuItem.Tag.ToString() ));
                            displayText("Audio device: " + menuItem.Text, 1500);
                        };
                        foreach (var devinfo in LansaRio.Devices.SoundDevices.get_AudioDeviceinfos(true))
                        {
                            var deviceitem = new ToolStripMenuItem(devinfo.Name);
                            deviceitem.Tag = devinfo.GUID;
                            deviceitem.MouseDown += deviceHandler;
                            audiomenu.DropDownItems.Add(deviceitem);
                        }
                        // Add returns the new index; the subtitles menu is later inserted at that
                        // index, which pushes audio output down so subtitles appear directly above
                        // it.
                        audio_output_position = cm.Items.Add(audiomenu);

                        //subtitles
                        if (played_entry != null && Controller.Tools.SubtitleFactory.SubtitlesAvailable(played_entry.URL))
                        {
                            var item_subtitle = new ToolStripMenuItemEx("Subtitles");
                            // Shows loading... until the asynchronous list arrives, and is then
                            // renamed to hide or None available; clicking it removes subtitles
                            // whatever its text.
                            var item_placeholder = new ToolStripMenuItemEx("loading...");
                            item_placeholder.MouseDown += (e, s) => 
                            {
                                removeSubtitles();
                            };
                            item_subtitle.DropDownItems.Add(item_placeholder);

                            // The callback may arrive on another thread, so every change to the
                            // menu items is sent back to the UI thread.
                            SubtitleFactory.GetAvailableSubtitles_Async(played_entry.URL, (subtitles, exce) => {
                                MainWindow.WindowInstance.BeginInvoke(new Action(() =>
                                {
                                    if (exce != null)
                                    {
                                        MainController.writeDebug(this, "Error while getting subtitles: " + exce.Message);
                                        item_placeholder.Text = "None available";
                                    }
                                    else if (subtitles != null)
                                    {
                                        item_placeholder.Text = "hide";
                                        item_subtitle.DropDownItems.Add(new ToolStripSeparator());
                                        foreach (var sub in subtitles)
                                        {
                                            var item = new ToolStripMenuItemEx(sub.Title + " [" + sub.Language + "]");
                                            item.MouseDown += (e, s) =>
                                            {
                                                addSubtitles(sub);
                                            };
                                            item_subtitle.DropDownItems.Add(item);
                                        }
                                    }
                                    else
                                    {
                                        item_placeholder.Text = "None available";
                                    }
                                }));
                            });
                       
                            cm.Items.Insert(audio_output_position, item_subtitle);
                        }
                    }

                    //PlaybackMenu
                    cm.Items.Add(new ToolStripSeparator());
                    var playbackmenu = new ToolStripMenuItem("Playback:");
                    ToolStripMenuItem playback_loop;
                    {
                        // The loop state is captured when the menu is built, and a click sends the
                        // opposite of that captured value rather than reading mpv again.
                        var isLoop = mpvRemote.IsLooping;
                        playback_loop = new ToolStripMenuItem("loop");
                        playback_loop.Checked = isLoop;
                        playback_loop.MouseDown += (s, e) =>
                        {
                            if (isLoop)
                            {
                                mpvRemote.SendCommand(MPVJsonCommand.SetPropertyCommand("loop", "no"));
                                displayText("Not looping", 1500);
                            }
                            else
                            {
                                mpvRemote.SendCommand(MPVJsonCommand.SetPropertyCommand("loop", "yes"));
                                displayText("Looping", 1500);
                            }
                        };
                        playbackmenu.DropDownItems.Add(playback_loop);

                        playbackmenu.DropDownItems.Add(new ToolStripSeparator());

                        // Each speed item stores a boxed float in Tag, which is why every Tag is
                        // assigned with a float cast; the unboxing cast here would throw for any
                        // other type.
                        MouseEventHandler speedChangedHandler = (s, e) =>
                        {
                            var toolstripItem = s as ToolStripMenuItem;
                            mpvRemote.PlaybackSpeed = (float)toolstripItem.Tag;
                            displayText("Speed: " + toolstripItem.Tag.ToString() + "x", 1500);
                        };

                        // A tolerance of 0.01 marks the active speed, so 1.249 still puts the icon
                        // on the 1.25x item.
                        var currentSpeed = mpvRemote.PlaybackSpeed;
                        {
                            var speed05 = new ToolStripMenuItem("0.5x speed", (Math.Abs(currentSpeed - 0.5f) < 0.01f) ? Resources.Status_Play : null) { Tag = (float)0.5 };
                            speed05.MouseDown += speedChangedHandler;
                            playbackmenu.DropDownItems.Add(speed05);

                            var speed10 = new ToolStripMenuItem("normal speed", (Math.Abs(currentSpeed - 1f) < 0.01f) ? Resources.Status_Play : null) { Tag = (float)1 };
                            speed10.MouseDown += speedChangedHandler;
                            playbackmenu.DropDownItems.Add(speed10);

                            var speed125 = new ToolStripMenuItem("1.25x speed", (Math.Abs(currentSpeed - 1.25f) < 0.01f) ? Resources.Status_Play : null) { Tag = (float)1.25 };
                            speed125.MouseDown += speedChangedHandler;
                            playbackmenu.DropDownItems.Add(speed125);

                            var speed200 = new ToolStripMenuItem("2x speed", (Math.Abs(currentSpeed - 2.00f) < 0.01f) ? Resources.Status_Play : null) { Tag = (float)2.00 };
                            speed200.MouseDown += speedChangedHandler;
                            playbackmenu.DropDownItems.Add(speed200);

                            var speed400 = new ToolStripMenuItem("4x speed", (Math.Abs(currentSpeed - 4.00f) < 0.01f) ? Resources.Status_Play : null) { Tag = (float)4.00 };
                            speed400.MouseDown += speedChangedHandler;
                            playbackmenu.DropDownItems.Add(speed400);

                            cm.Items.Add(playbackmenu);

                            var displayMenu = new ToolStripMenuItem("Display:");
                            // Both properties are read synchronously while the menu is built; a
                            // box counts as checked only when data exists and equals yes, and Hide
                            // borders is checked when border is off.
                            JObject ontop_message = mpvRemote.SendCommand(MPVJsonCommand.GetPropertyCommand("ontop"));
                            bool ontop_enabled = ontop_message["data"] != null && ontop_message["data"].ToString() == "yes" ;
                            JObject border_message = mpvRemote.SendCommand(MPVJsonCommand.GetPropertyCommand("border"));
                            bool border_enabled = border_message["data"] != null && border_message["data"].ToString() == "yes";

                            {
                                var alwaysontop = new ToolStripMenuItem("Always on top");
                                alwaysontop.Checked = ontop_enabled;
                                alwaysontop.MouseDown += (s, e) =>
                                {
                                    // cycle toggles relative to mpv's current state, unlike the
                                    // loop item, which sends a fixed value.
                                    mpvRemote.SendCommand("cycle ontop"); 
                                };
                                displayMenu.DropDownItems.Add(alwaysontop);

                                var fullscreen = new ToolStripMenuItem("Hide borders");
                                fullscreen.Checked = !border_enabled;
                                fullscreen.MouseDown += (s, e) =>
                                {
                                    mpvRemote.SendCommand("cycle border");
                                };
                                displayMenu.DropDownItems.Add(fullscreen);
                            }

                            cm.Items.Add(displayMenu);
                            // Shown only while no total time is known, which is the same condition
                            // minimizeLatency requires before doing anything.
                            if (cachedTotalTime == 0)
                            {
                                ToolStripMenuItem lowlag = new ToolStripMenuItem("minimize latency", Resources.time);
                                lowlag.MouseDown += (sender, args) =>
                                {
                                    minimizeLatency();
                                };
                                cm.Items.Add(lowlag);
                            }

                            // The menu has to be closed explicitly here because AutoClose is off
                            // on non-Linux systems.
                            ToolStripMenuItem closeItem = new ToolStripMenuItem("close", Resources.Remove);
                            closeItem.MouseDown += (sender, args) =>
                            {
                                quit();
                                cm.Close();
                            };
                            cm.Items.Add(closeItem);
                            // Hovering an item closes every open submenu first and then opens the
                            // hovered item's own submenu if it has children; the try blocks only
                            // log failures to read DropDownItems.
                            EventHandler openHandler = (object s, EventArgs eve) =>
                            {
                                //show and hide submenus to force the client area to be recalculated
                                foreach (var z in cm.Items)
                                {
                                    var item = z as ToolStripMenuItem;
                                    if (item != null)
                                    {
                                        item.HideDropDown();
                                    }
                                }
                                var currentitem = s as ToolStripMenuItem;
                                if (currentitem != null)
                                {
                                    bool hasChildren = false;
                                    try
                                    {
                                        hasChildren = currentitem.DropDownItems != null && currentitem.DropDownItems.Count > 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        MainController.writeDebug(this, "error while getting items " + ex);
                                    }
                                    if (hasChildren)
                                    {
                                        currentitem.ShowDropDown();
                                    }
                                }
                            };
                            // On Linux none of this is wired up, and AutoClose is switched back on
                            // after the menu is shown.
                            if (!LansaRio.Common.RunningOnLinux)
                            {
                                foreach (var z in cm.Items)
                                {
                                    var item = z as ToolStripMenuItem;
                                    if(item != null)
                                    {
                                        item.MouseEnter += openHandler;
                                        bool haveChildren = false;
                                        try
                                        {
                                           haveChildren = item.DropDownItems != null && item.DropDownItems.Count > 0;
                                        }
                                        catch(Exception ex)
                                        {
                                            MainController.writeDebug(this, "error while getting items " + ex);
                                        }
                                        if(haveChildren)
                                        {
                                            item.MouseDown += (sender, e) =>
                                            {
                                                preventClose = true;
                                                cm.Focus();
                                            };
                                        }
                                    }
                                }
                            }
                            // The menu opens 10 px right of and 10 px above the cursor, growing
                            // below and to the left.
                            var cp = Cursor.Position;
                            cp.Offset(10, -10);
                            //we will close the context menu in another way
                            cm.AutoClose = false;
                            cm.Show(cp, ToolStripDropDownDirection.BelowLeft);

                            if (!LansaRio.Common.RunningOnLinux)
                            {
                                // The global mouse hook is added only on the first MouseEnter into
                                // the menu, and this handler removes itself so the hook is
                                // installed once. Each global click waits 100 ms on a task so a
                                // parent item's MouseDown can set preventClose first; if it is
                                // still false, the menu closes on the UI thread and the hook
                                // handler detaches, and preventClose is reset in both cases.
                                EventHandler mouseMenuOpenedHandler = null;
                                mouseMenuOpenedHandler = delegate (object sender, EventArgs e)
                                {
                                    cm.MouseEnter -= mouseMenuOpenedHandler;

                                    //close the menu when we click the mouse outside of it
                                    IKeyboardMouseEvents globalEvents = Gma.System.MouseKeyHook.Hook.GlobalEvents();
                                    MouseEventHandler mouseHandler = null;
                                    mouseHandler = (object mouse_sender, MouseEventArgs mouse_event) =>
                                    {
                                        Task.Run(() =>
                                        {
                                            System.Threading.Thread.Sleep(100);
                                            if (preventClose == false)
                                            {
                                                MainWindow.WindowInstance.BeginInvoke(new Action(() =>
                                                {
                                                    cm.Close();
                                                }));
                                                globalEvents.MouseDown -= mouseHandler;
                                            }
                                            preventClose = false;
                                        });
                                    };
                                    globalEvents.MouseDown += mouseHandler;
                                };
                                cm.MouseEnter += mouseMenuOpenedHandler;
                            }
                            else
                            {
                                cm.AutoClose = true;
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// The URL is resolved and played through a ResolveAndPlay command queued for this player;
        /// an Exception in the Finished argument shows a failure message, while any other result
        /// replaces the on-screen text with an empty string.
        /// </summary>
        private void mpvRemote_OpenUrl(string url)
        {
            var player = TeltaVo.Controller.MainController.getInstance().playerManager.getPlayerFromRemote(this);
            var resove = new ResolveAndPlay(url, null, null, false, player);
            resove.Finished += (sender, e) =>
            {
                if(e is Exception)
                {
                    displayText("Failed to resolve URL", 3000);
                }
                else
                {
                    displayText("", 1000);
                }
            };
            MainController.getInstance().commandQueue.enqueueCommand(resove);
        }
        #endregion
        #region Menu handlers
        private void playPauseItem_MouseDown(object s, MouseEventArgs e)
        {
            playPause();
        }

        /// <summary>
        /// Expects Tag to hold the device GUID and sends it in the same wasapi/&lt;GUID&gt; form as
        /// the audio menu.
        /// </summary>
        private void audioDeviceItem_MouseDown(object s, MouseEventArgs e)
        {
            var menuItem = s as ToolStripMenuItem;
            mpvRemote.SendCommand(MPVJsonCommand.SetPropertyCommand("audio-device", "wasapi/" + menuItem.Tag.ToString() ));
            displayText("Audio device: " + menuItem.Text, 1500);
        }

        private void hideSubtitlesItem_MouseDown(object e, MouseEventArgs s)
        {
            removeSubtitles();
        }

        /// <summary>
        /// Tag must hold a boxed float, as with the speed items built in mpvRemote_ShowMenu.
        /// </summary>
        private void speedItem_MouseDown(object s, MouseEventArgs e)
        {
            var toolstripItem = s as ToolStripMenuItem;
            mpvRemote.PlaybackSpeed = (float)toolstripItem.Tag;
            displayText("Speed: " + toolstripItem.Tag.ToString() + "x", 1500);
        }

        private void alwaysOnTopItem_MouseDown(object s, MouseEventArgs e)
        {
            mpvRemote.SendCommand("cycle ontop");
        }

        private void hideBordersItem_MouseDown(object s, MouseEventArgs e)
        {
            mpvRemote.SendCommand("cycle border");
        }
       

        private void minimizeLatencyItem_MouseDown(object sender, MouseEventArgs args)
        {
            minimizeLatency();
        }
        #endregion

        /// <summary>
        /// For live streams only: mutes and plays at 4x until the remote reports a low cache, and
        /// then a one-shot handler restores 1x and the volume read at the start. The handler is
        /// attached before speeding up and detaches itself, so later low-cache events do nothing.
        /// </summary>
        public void minimizeLatency()
        {
            if (IsLive == false)
            {
                return;
            }

            // This local shadows the oldVolume field and holds the cached Volume at the time of
            // the call.
            var oldVolume = Volume;
            Action handleLowCache = null;
            handleLowCache = (() =>
            {
                mpvRemote.cacheRanLow -= handleLowCache;
                mpvRemote.PlaybackSpeed = 1f;
                mpvRemote.setVolume(oldVolume);
            });
            mpvRemote.cacheRanLow += handleLowCache;
            mpvRemote.setVolume(0);
            mpvRemote.PlaybackSpeed = 4f;
        }
       
        /// <summary>
        /// Switches mpv's keep-open off while leaving the pipe connection open.
        /// </summary>
        public void disconnect()
        {
            if(mpvRemote != null)
            {
                mpvRemote.SendCommand(MPVJsonCommand.SetPropertyCommand("keep-open", "no"));
            }
        }

        /// <summary>
        /// Detaches handlers under the lock, then closes the remote on a task and waits 500 ms; if
        /// the close does not finish, the process is killed, and ArgumentException means it had
        /// already exited. The remote becomes null only if the close task gets that far.
        /// </summary>
        public void playerClosed()
        {
            lock (locker)
            {
                if (mpvRemote != null)
                {
                    unregisterEvents();
                    //the remote seems to freeze sometimes .. an timeout can help to get around .. 
                    if(Task.Run(() =>
                    {
                        mpvRemote.close();
                        mpvRemote = null;

                    }).Wait(500) == false)
                    {
                        try
                        {
                            if(Process.GetProcessById(playerProcessID) != null)
                            {
                                Process.GetProcessById(playerProcessID).Kill();
                            }
                        }
                        catch(ArgumentException)//process not found
                        {

                        }
                    }
                }
            }          
        }
        /// <summary>
        /// Pause and mute run under the lock, then the window is hidden. The previous state is
        /// saved only when the window is not already hidden, so a second hide keeps the state from
        /// the first.
        /// </summary>
        public void hide(bool mute,bool pause) //we dont actually minimize the player, instead we remove it from the screen completely
        {
            lock (locker)
            {
                if (pause)
                {
                    mpvRemote.Pause();
                }
                IsMuted = mute;
            }
            var h = WindowHelper.getMainWindowHandle(Process.GetProcessById(playerProcessID));
            var w = WindowHelper.ShowWindowCommands.Hide;
            var cs = Tools.getWindowState(h);
            if (cs != WindowHelper.ShowWindowCommands.Hide)
            {
                oldWindowState = cs;
                Tools.setWindowState(h, w);
            }  
        }

        /// <summary>
        /// IsMuted is set to !unmute, so show(false, …) mutes the player. A saved state of Hide or
        /// HideOverlapped is replaced with Show, so restoring always makes the window visible.
        /// </summary>
        public void show(bool unmute,bool unpause)
        {
            lock(locker)
            {

                if(unpause)
                {
                    mpvRemote.Play();
                }
                IsMuted = !unmute;
            }
            
            var h = WindowHelper.getMainWindowHandle(Process.GetProcessById(playerProcessID));
            if (oldWindowState == WindowHelper.ShowWindowCommands.Hide || oldWindowState == WindowHelper.ShowWindowCommands.HideOverlapped)
            {
                oldWindowState = WindowHelper.ShowWindowCommands.Show;
            }
            Tools.setWindowState(h, oldWindowState);
        }
        #region cache
        /// <summary>
        /// Last URL for which automatic subtitles were requested; it is set before the background
        /// request starts, so the next position event for the same URL does not start a second one.
        /// </summary>
        private string _lastSubtitledUrl;
        #endregion
    }
}
