/*
 * Lets the user pick one running player from a combo box and control it with play/pause, next,
 * previous, close and a settings menu, while showing its play position. Load subscribes to the
 * player manager and fills the combo box. Player list changes, remote control events and entry
 * changes are each marshalled to the UI thread with BeginInvoke. There they rebuild the list or
 * call updatePlayerValues, which sets the buttons, tooltips and time preview from the selected
 * player's state. User actions are enqueued as commands on the main controller's command queue
 * rather than run directly, and DestroyHandle removes the player manager subscriptions.
 */
using LansaRio;
using static LansaRio.GUI.Tools;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Model;
using TeltaVo.Plugins.Remote;
using TeltaVo.View.Common;
using TeltaVo.Plugins.ExternalApp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TeltaVo.Controller.Commands;
using TeltaVo.View.Controls;
using TeltaVo.Controller.Tools;

namespace TeltaVo.View.Components.Widgets.PlayerController
{
    public partial class PlayerController : UserControl, Widget
    {
        /// <summary>
        /// The player whose remote control events are subscribed. Only registerPlayer and
        /// unregisterPlayer set it, so it can briefly differ from SelectedPlayer, which reads the
        /// combo box.
        /// </summary>
        private Controller.PlayerPlugin selectedPlayer = null;
        private bool _usingDarkmode = false;
        /// <summary>
        /// Set while playerManager_PlayersChanged clears and refills the combo box, so
        /// cb_Players_SelectedIndexChanged ignores the index changes those calls raise;
        /// PlayerController_SizeChanged also checks it.
        /// </summary>
        private bool ignoreChange { get; set; }
        /// <summary>
        /// True while the stream info popup is open, so further hovers don't open a second one; the
        /// popup's closed callback resets it.
        /// </summary>
        private bool _htmlTooltipVisisble = false;

        /// <summary>
        /// Typed view of Settings: null when Settings is null, and the cast throws if Settings
        /// holds a different PluginSettings type.
        /// </summary>
        public PlayerControllerSettings PCSettings
        {
            get { return ((PlayerControllerSettings)Settings); }
            set { Settings = value; }
        }
        public Controller.PluginSettings Settings { get; set; }

        public string Description
        {
            get
            {
                return "You can control and check all running players with this widget. Especially when using multiple monitors, this can come in handy.";
            }
        }
        public Image PreviewImage
        {
            get
            {
                return Properties.Resources.preview_PlayController;
            }
        }

        public bool UseDarkmode
        {
            get
            {
                return _usingDarkmode;
            }
            // Applies dark or system colors to the widget itself and passes the flag on to the
            // five buttons and the combo box; the label and time preview get no flag here.
            set
            {
                if (value)
                {
                    BackColor = Model.WindowSettings.BackgroundColor_Dark;
                    ForeColor = Model.WindowSettings.ForegroundColor_Dark;
                }
                else
                {
                    BackColor = SystemColors.Control;
                    ForeColor = SystemColors.ControlText;
                }
                b_close.UseDarkmode = value;
                b_next.UseDarkmode = value;
                b_settings.UseDarkmode = value;
                b_previous.UseDarkmode = value;
                b_play.UseDarkmode = value;
                cb_Players.UseDarkmode = value;
                _usingDarkmode = value;
            }
        }

        /// <summary>
        /// Read from the combo box's current item; null when nothing is selected or the item is not
        /// a player proxy.
        /// </summary>
        public PlayerPlugin SelectedPlayer
        {
            get
            {
                ComboBoxProxy<PlayerPlugin> cbPlayer = cb_Players.SelectedItem as ComboBoxProxy<PlayerPlugin>;
                if (cbPlayer == null) return null;
                return cbPlayer.Value;
            }
        }

        public PlayerController()
        {            
            InitializeComponent();
            // In the designer, stop after building the controls; settings and hover hooks are only
            // needed at run time.
            if (DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;
            Settings = new PlayerControllerSettings();
            initialize(Settings);

            this.Name = "Widget_PlayerController";
            // Every control from Tools.GetAllControllsOF gets the hover handler, so hovering
            // anywhere on the widget can open the stream info popup.
            foreach (Control con in Tools.GetAllControllsOF(this, false))
            {
                con.MouseHover += con_MouseHover;
            }

        }
        /// <summary>
        /// Skips InitializeComponent, so no child controls exist on an instance built this way;
        /// only Settings and Name are set.
        /// </summary>
        public PlayerController(PluginFactory.StubConstructorArg temp) { this.Settings = new PlayerControllerSettings(); this.Name = "Widget_PlayerController"; }

        #region init, register & Co
        public void initialize(PluginSettings settings)
        {
            // A null argument keeps a deep copy of the current settings instead of clearing them;
            // Settings ends up null only when both are null.
            if (settings == null && Settings != null) settings = LansaRio.Common.getDeepCopy(Settings);
            this.Settings = settings;

        }
        public void showInitialSetup()
        {
        }
        /// <summary>
        /// Called from PlayerController_Load; each call adds one more subscription per event, so it
        /// must stay paired with unregisterPlayermanagerEvents.
        /// </summary>
        public void registerPlayermanagerEvents()
        {
            MainController.getInstance().playerManager.PlayerAdded += playerManager_PlayersChanged;
            MainController.getInstance().playerManager.PlayerRemoved += playerManager_PlayersChanged;
            MainController.getInstance().playerManager.PlayerChangedEntry += PlayerManager_PlayerChangedEntry;
        }
        public void unregisterPlayermanagerEvents()
        {
            // Passes true to skip the display refresh, since this runs from DestroyHandle while
            // the handle is going away.
            unregisterPlayer(true);
            MainController.getInstance().playerManager.PlayerAdded -= playerManager_PlayersChanged;
            MainController.getInstance().playerManager.PlayerRemoved -= playerManager_PlayersChanged;
            MainController.getInstance().playerManager.PlayerChangedEntry -= PlayerManager_PlayerChangedEntry;
        }

        /// <summary>
        /// pp must not be null, because RemoteControl is read before anything else. A player
        /// without a remote control is still selected, but it gets no event hooks. The refresh is
        /// queued with BeginInvoke, so it runs on the UI thread after the current handler returns.
        /// </summary>
        public void registerPlayer(PlayerPlugin pp)
        {
            if (pp.RemoteControl != null)
            {
                pp.RemoteControl.StreamPositionChanged += RemoteControl_StreamPositionChanged;
                pp.RemoteControl.StreamPaused += RemoteControl_StreamStatusChanged;
                pp.RemoteControl.StreamResumed += RemoteControl_StreamStatusChanged;
                pp.RemoteControl.StreamStopped += RemoteControl_StreamStatusChanged;
            }
            this.selectedPlayer = pp;
            this.BeginInvoke(new Action(updatePlayerValues));
        }
        public void unregisterPlayer(bool ignoreUpdate = false)
        {
            if (selectedPlayer != null && selectedPlayer.RemoteControl != null)
            {
                selectedPlayer.RemoteControl.StreamPositionChanged -= RemoteControl_StreamPositionChanged;
            }
            this.selectedPlayer = null;
            // Refreshing with selectedPlayer null puts the widget into its empty state: zero time,
            // hidden close and settings buttons, disabled transport buttons.
            if (!ignoreUpdate) updatePlayerValues();
        }
        #endregion

        #region EventHandling
        /// <summary>
        /// Entry changes from other players' remote controls are ignored; only the selected
        /// player's remote triggers a refresh. The handle check comes first because BeginInvoke
        /// throws without a handle.
        /// </summary>
        private void PlayerManager_PlayerChangedEntry(object sender, PlaylistEntry e)
        {
            if (selectedPlayer == null) return;
            RemotePlayerController rpc = sender as RemotePlayerController;
            if (selectedPlayer.RemoteControl == rpc)
            {
                if (this.IsHandleCreated) this.BeginInvoke(new Action(() => { updatePlayerValues(); }));
            }
        }

        /// <summary>
        /// Pause, resume and stop all share this handler and trigger a full refresh on the UI
        /// thread.
        /// </summary>
        private void RemoteControl_StreamStatusChanged(object sender, EventArgs e)
        {
            if (this.IsHandleCreated) this.BeginInvoke(new Action(updatePlayerValues));
        }

        /// <summary>
        /// Only the time preview changes on a position tick, so this avoids the playlist lookups
        /// that updatePlayerValues does.
        /// </summary>
        private void RemoteControl_StreamPositionChanged(object sender, StreamPositionChanged e)
        {
            Action delUpdateDisplay = new Action(() =>
            {
                tp_playTime.TotalSeconds = e.TotalTime;
                tp_playTime.CurrentSeconds = e.CurTime;
            });
            if (this.IsHandleCreated) this.BeginInvoke(delUpdateDisplay);
        }

        /// <summary>
        /// Rebuilds the combo box from the player manager's names and then picks the selection.
        /// With no players, the box is disabled and the player dropped. If the selected player is
        /// gone, the first item is selected and registered. If it is still listed, its index is
        /// selected again. With no prior selection, the first item is registered. Example: players
        /// A, B, C with B selected; B closes, the list becomes A, C, index 0 is chosen and A is
        /// registered.
        /// </summary>
        private void playerManager_PlayersChanged(Controller.PlayerPlugin pp = null)
        {
            Action updater = new Action(() =>
            {
                ignoreChange = true;
                object prevSelection = cb_Players.SelectedItem;
                cb_Players.Items.Clear();
                Dictionary<Controller.PlayerPlugin, string> players = MainController.getInstance().playerManager.getPlayernames();
                List<ComboBoxProxy<Controller.PlayerPlugin>> playerProxies = new List<ComboBoxProxy<Controller.PlayerPlugin>>();
                foreach (KeyValuePair<Controller.PlayerPlugin, string> playerAndName in players)
                {
                    playerProxies.Add(new ComboBoxProxy<Controller.PlayerPlugin>(playerAndName.Value, playerAndName.Key));
                }
                cb_Players.Items.AddRange(playerProxies.ToArray());
                // Reset before the SelectedIndex assignments below, so those do reach
                // cb_Players_SelectedIndexChanged. That handler does nothing there: selectedPlayer
                // is either null or already equals the chosen item.
                ignoreChange = false;

                if (players == null || players.Count <= 0)
                {
                    cb_Players.Enabled = false;
                    unregisterPlayer();
                    return;
                }
                cb_Players.Enabled = true;
                if (selectedPlayer != null)
                {
                    if (!(new List<PlayerPlugin>(players.Keys)).Contains(selectedPlayer))
                    {
                        // Unregistering first leaves selectedPlayer null, so the SelectedIndex
                        // change on the next line doesn't make the index handler register a
                        // player; the explicit registerPlayer call does it instead.
                        unregisterPlayer();
                        cb_Players.SelectedIndex = 0;
                        registerPlayer((cb_Players.SelectedItem as ComboBoxProxy<Controller.PlayerPlugin>).Value);
                        return;
                    }
                    else
                    {
                        // Falls back to 0, though the Contains check above means the loop finds
                        // the player.
                        int selection = 0;
                        for (int i = 0; i < cb_Players.Items.Count; i++)
                        {
                            Controller.PlayerPlugin cpp = (cb_Players.Items[i] as ComboBoxProxy<Controller.PlayerPlugin>).Value;
                            if (selectedPlayer == cpp)
                            {
                                selection = i;
                                break;
                            }
                        }
                        cb_Players.SelectedIndex = selection;
                    }
                }
                else
                {
                    cb_Players.SelectedIndex = 0;
                    registerPlayer((cb_Players.SelectedItem as ComboBoxProxy<Controller.PlayerPlugin>).Value);
                }
            });
            // Without a handle the rebuild is dropped rather than queued.
            if (this.IsHandleCreated) this.BeginInvoke(updater);
        }

        /// <summary>
        /// Stores the user's resizing in the settings so the widget size persists; skipped while
        /// the combo box is being rebuilt.
        /// </summary>
        private void PlayerController_SizeChanged(object sender, EventArgs e)
        {
            if (PCSettings == null) return;
            if (!ignoreChange)
            {
                PCSettings.WidgetHeight = this.Height;
                PCSettings.WidgetWidth = this.Width;
            }
        }

        private void PlayerController_Load(object sender, EventArgs e)
        {
            // The handle exists by Load, so the BeginInvoke calls in the player list rebuild can
            // run.
            registerPlayermanagerEvents();
            playerManager_PlayersChanged();
        }

        private void b_play_Click(object sender, EventArgs e)
        {
            if (selectedPlayer != null)
            {
                MainController.getInstance().commandQueue.enqueueCommand(new PlayPausePlayer(selectedPlayer));
            }
        }
        private void b_next_Click(object sender, EventArgs e)
        {
            // updatePlayerValues disables this button when there is no player or no next entry
            // distinct from the current one, which keeps a null player from reaching this command
            // through a click.
            MainController.getInstance().commandQueue.enqueueCommand(new PlayNextEntry(selectedPlayer));
        }
        private void b_previous_Click(object sender, EventArgs e)
        {
            MainController.getInstance().commandQueue.enqueueCommand(new PlayPreviousEntry(selectedPlayer));
        }
        private void b_close_Click(object sender, EventArgs e)
        {
            // Closes the player shown in the combo box, which can differ from selectedPlayer
            // during a switch.
            if (cb_Players.SelectedItem != null)
            {
                ClosePlayer cp = new ClosePlayer((cb_Players.SelectedItem as ComboBoxProxy<Controller.PlayerPlugin>).Value);
                MainController.getInstance().commandQueue.enqueueCommand(cp);
            }
        }

        /// <summary>
        /// Builds a fresh menu on each click: chat popout items for the player's current entry,
        /// then Hide or Show player depending on whether the remote control is visible, then a
        /// latency item for live streams. p is the button's bottom-right corner, and BelowLeft
        /// opens the menu below it, extending leftwards.
        /// </summary>
        private void b_settings_Click(object sender, EventArgs e)
        {
            if (SelectedPlayer == null) return;            
            Button settingsButton = (Button)sender;
            var contextMenu = new ContextMenuStrip();
            Point p = new Point(settingsButton.Width, settingsButton.Height);

            List<Controller.Plugin> loadedPlugins = new List<Controller.Plugin>(Controller.PluginFactory.getInstance().LoadedPlugins);            
            var chatPopouts = Controller.PluginFactory.getInstance().getPluginInstance(typeof(ChatPopout)) as ChatPopout;
            var chatPopoutMenus = chatPopouts.getPlaylistMenuItems(new PlaylistEntry[] { MainController.getInstance().playerManager.getEntryFromPlayer(SelectedPlayer) });
            if (chatPopoutMenus != null) contextMenu.Items.AddRange(chatPopoutMenus);

            if (SelectedPlayer.RemoteControl != null && SelectedPlayer.RemoteControl.IsVisible)
            {
                TeltaVo.View.Controls.ToolStripMenuItemEx hidePLayerItem = new Controls.ToolStripMenuItemEx("Hide player", null, new EventHandler((object s, EventArgs ev) =>
                {
                    HidePlayer cp = new HidePlayer(SelectedPlayer);
                    MainController.getInstance().commandQueue.enqueueCommand(cp);
                }));
                contextMenu.Items.Add(hidePLayerItem);
            }
            else if (SelectedPlayer.RemoteControl != null)
            {
                TeltaVo.View.Controls.ToolStripMenuItemEx showPlayerItem = new Controls.ToolStripMenuItemEx("Show player", null, new EventHandler((object s, EventArgs ev) =>
                {
                    ShowPlayer cp = new ShowPlayer(SelectedPlayer);
                    MainController.getInstance().commandQueue.enqueueCommand(cp);
                }));
                contextMenu.Items.Add(showPlayerItem);
            }
            // The latency item appears only when the remote is a RemoteMPV on a live stream; it
            // acts on MouseDown rather than Click.
            var remoteControl = selectedPlayer.RemoteControl as Plugins.Remote.RemoteMPV;
            if (remoteControl != null)
            { 
                if (remoteControl.IsLive)
                {
                    var latencyItem = new ToolStripMenuItem("minimize latency", Properties.Resources.time);
                    latencyItem.MouseDown += (se, args) =>
                    {
                        remoteControl.minimizeLatency();
                    };
                    contextMenu.Items.Add(latencyItem);
                }
            }            
            contextMenu.Renderer = new CustomMenuItemRender(UseDarkmode);
            contextMenu.Show(settingsButton, p, ToolStripDropDownDirection.BelowLeft);
        }

        /// <summary>
        /// Per-widget settings with a default size of 200 high by 186 wide. getDeepCopy hides the
        /// base version: it makes a new instance and copies the fields in with
        /// PluginFactory.copySettingsInto.
        /// </summary>
        public class PlayerControllerSettings : WidgetSettingsParent
        {
            public PlayerControllerSettings() : base(typeof(PlayerController)) { WidgetHeight = 200; WidgetWidth = 186; }

            public new PlayerControllerSettings getDeepCopy(bool includeTempSettings = false)
            {
                PlayerControllerSettings settings = new PlayerControllerSettings();
                PluginFactory.copySettingsInto(this, settings);
                return settings;
            }
        }
        #endregion

        private void con_MouseHover(object sender, EventArgs e)
        {
            // Skipped while a popup is open, while the combo box is disabled (no players), or when
            // the selected player has no current entry.
            if (_htmlTooltipVisisble) return;
            if (!cb_Players.Enabled) return;
            var player = this.SelectedPlayer;
            if (player == null) return;
            var entry = MainController.getInstance().playerManager.getEntryFromPlayer(player);
            if (entry == null) return;
            var widgetRect = this.RectangleToScreen(ClientRectangle);

            Tools.showAndAutohideStreamInfoPopup(entry.URL, this, null, null, widgetRect, tooltipClosedCallback: new Action(() =>
            {
                _htmlTooltipVisisble = false;
            }));
            // Set after the call; the close callback puts it back to false.
            _htmlTooltipVisisble = true;
        }

        protected override void DestroyHandle()
        {
            // Drops the player manager subscriptions before the handle is gone, so later events
            // don't reach a control that has no handle.
            unregisterPlayermanagerEvents();
            base.DestroyHandle();
        }

        private void cb_Players_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreChange) return;
            // A negative index means the selection was cleared, so the widget falls back to its
            // empty state.
            if ((sender as ComboBox).SelectedIndex < 0)
            {
                unregisterPlayer();
                updatePlayerValues();
                return;
            }
            var selectedProcess = (cb_Players.SelectedItem as ComboBoxProxy<Controller.PlayerPlugin>).Value;
            // Switches only when a player is already registered and a different one is picked; the
            // first registration comes from playerManager_PlayersChanged. registerPlayer already
            // queues a refresh, and the direct call shows the new player's state at once.
            if (selectedPlayer != null && selectedPlayer != selectedProcess)
            {
                unregisterPlayer();
                registerPlayer(selectedProcess);
                updatePlayerValues();
            }
        }

        /// <summary>
        /// A player without a remote control is treated like no player. Otherwise the current
        /// status, position and length are read, and the current entry's neighbours are looked up
        /// in the current playlist. Previous and next are enabled only when a neighbour exists and
        /// is not the current entry. For example, if getNext returns the same entry in a one-entry
        /// playlist, Next is disabled and its tooltip cleared.
        /// </summary>
        private void updatePlayerValues()
        {
            if (selectedPlayer == null || selectedPlayer.RemoteControl == null)
            {
                tp_playTime.CurrentSeconds = 0;
                tp_playTime.TotalSeconds = 0;
                b_close.Visible = false;
                b_settings.Visible = false;
                b_play.Enabled = false;
                b_next.Enabled = false;
                b_previous.Enabled = false;
                return;
            }
            Controller.PlayerManager.Playerstatus status = selectedPlayer.RemoteControl.getPlayerStatus();
            int position = selectedPlayer.RemoteControl.StreamPosition;
            int length = selectedPlayer.RemoteControl.StreamLength;


            var curEntry = MainController.getInstance().playerManager.getEntryFromRemote(selectedPlayer.RemoteControl);
            var curPlaylist = MainController.getInstance().playlistController.CurrentPlaylist;

            var next = curPlaylist.getNext(curEntry);
            var prev = curPlaylist.getPrevious(curEntry);
            string nextName = null;
            string prevName = null;
            if (next != null && next != curEntry) nextName = next.FriendlyName;
            if (prev != null && prev != curEntry) prevName = prev.FriendlyName;

            // The play icon shows while not running, paused or stopped, and the pause icon in
            // every other status, matching the toggle that PlayPausePlayer sends.
            if (status == Controller.PlayerManager.Playerstatus.NotRunning || status == Controller.PlayerManager.Playerstatus.Paused || status == Controller.PlayerManager.Playerstatus.Stopped)
            {
                b_play.Image = Properties.Resources.Status_Play;
            }
            else
            {
                b_play.Image = Properties.Resources.Status_Pause;
            }
            tp_playTime.CurrentSeconds = position;
            tp_playTime.TotalSeconds = length;
            if (prevName != null)
            {
                b_previous.Enabled = true;
                toolTip1.SetToolTip(b_previous, prevName);
            }
            else
            {
                b_previous.Enabled = false;
                toolTip1.SetToolTip(b_previous, "");
            }
            if (nextName != null)
            {
                b_next.Enabled = true;
                toolTip1.SetToolTip(b_next, nextName);
            }
            else
            {
                b_next.Enabled = false;
                toolTip1.SetToolTip(b_next, "");
            }
            b_play.Enabled = true;
            b_close.Visible = true;
            b_settings.Visible = true;
        }
    }
}
