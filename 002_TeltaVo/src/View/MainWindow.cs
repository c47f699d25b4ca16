/*
 * Main form that ties the user interface to the shared MainController. Clipboard changes, history
 * entries, favourites, drag-and-drop and tray-menu clicks are all turned into commands on
 * MainController's command queue, and the form reacts to controller events (messages, finished
 * resolving, download bandwidth) by updating notifications, settings and the tray tooltip. The
 * favourites, history, settings and tray menus are rebuilt each time they open, so they reflect
 * the current settings. The field activeContextMenuStrip links the favourites drop-down, the tray
 * menu and the right-click menus: while it is non-null, their Closing handlers cancel closing, so
 * a right-click menu can sit on top of them.
 */
using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Model.Tasks;
using TeltaVo.Properties;
using TeltaVo.View.Common;
using TeltaVo.View.Components;
using TeltaVo.View.Connections;
using TeltaVo.View.TaskManagerGUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.View
{
	public partial class MainWindow : Form
	{
		/// <summary>
		/// Display time passed to every ShowBalloonTip call made for controller messages.
		/// </summary>
		private const int BALLON_TIME = 5000;

		/// <summary>
		/// Raises ClipboardContentChanged with the new text, which is routed to resolveURL;
		/// setCliboardListener switches it on or off and sets whether Shift must be held.
		/// </summary>
		private LansaRio.GUI.ClipboardListener _clipboardListener;

		/// <summary>
		/// Watches the current playlist's downloads; its per-entry byte deltas become the tray icon
		/// tooltip.
		/// </summary>
		DownloadObserver downloadObserver;

		/// <summary>
		/// Set by the public constructor; the folder right-click menu is shown relative to this
		/// instance.
		/// </summary>
		public static MainWindow WindowInstance;

		/// <summary>
		/// Starts false, so a first assignment of false to UseDarkMode changes nothing.
		/// </summary>
		private bool _useDarkMode;

		/// <summary>
		/// Raised with the new TopMost value whenever applySettings or the "Always on top" item
		/// changes it.
		/// </summary>
		public event Action<bool> TopMostChanged;

		/// <summary>
		/// Exposes the tray icon so other code can reach it, for example to read its screen
		/// rectangle.
		/// </summary>
		public Controls.EnhancedNotifyIcon EnhancedNotifyIcon => notifyIcon1;

		/// <summary>
		/// Recolours the menu strip and form and passes the flag on to the four child components
		/// and an open connections window.
		/// </summary>
		public bool UseDarkMode
		{
			get
			{
				return _useDarkMode;
			}
			set
			{
				// Returning early on an unchanged value means the colours and renderer are only
				// rebuilt on a real switch.
				if (_useDarkMode == value) return;

				if (value)
				{
					this.MainMenuStrip.ForeColor = WindowSettings.ForegroundColor_Dark;
					this.MainMenuStrip.BackColor = WindowSettings.BackgroundColor_Dark;
					// The renderer is replaced as well as the colours, so drop-down menus follow
					// the theme.
					this.MainMenuStrip.Renderer = new CustomMenuItemRender(true);
					this.ForeColor = WindowSettings.ForegroundColor_Dark;
					this.BackColor = WindowSettings.BackgroundColor_Dark;
				}
				else
				{
					this.MainMenuStrip.ForeColor = SystemColors.ControlText;
					this.MainMenuStrip.BackColor = SystemColors.Control;
					this.MainMenuStrip.Renderer = new CustomMenuItemRender(false);
					this.ForeColor = SystemColors.ControlText;
					this.BackColor = SystemColors.Control;
				}
				playerProfileSelector.UseDarkmode = value;
				this.qualitySelector1.UseDarkmode = value;
				resolverView1.UseDarkmode = value;
				playlistManager1.UseDarkmode = value;
				if (ConnectionWindow != null)
					ConnectionWindow.UseDarkmode = value;
				this.Invalidate();
				// The field is written last, so the early-return check compares against the
				// previous value while the controls are being updated.
				_useDarkMode = value;
			}
		}

		/// <summary>
		/// Shows controller messages in the form's own style when system notifications are turned
		/// off in the settings.
		/// </summary>
		public Common.NotificationHandler Notficationhandler = new NotificationHandler();

		/// <summary>
		/// Only builds the controls; it sets no WindowInstance, listeners or event handlers, unlike
		/// the public constructor.
		/// </summary>
		private MainWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// True until the first Shown event has run; CreateParams and MainWindow_Shown both check
		/// it.
		/// </summary>
		bool firstShown = true;

        /// <summary>
        /// Non-null only while the connections window is open; its FormClosed handler sets it back
        /// to null.
        /// </summary>
        public ConnectionsWindow ConnectionWindow;

        /// <summary>
        /// Reused by tsmi_Tasks_Click for as long as its handle exists.
        /// </summary>
        private TeltaVo.View.TaskManagerGUI.Taskmanager_Window _taskManagerWindow;

        /// <summary>
        /// Copied from the StartMinimzed setting in applySettings.
        /// </summary>
        bool preventStealingFocus;

		/// <summary>
		/// Set when a favourites right-click menu opens and cleared when it closes or a favourite
		/// is chosen; while set, the favourites drop-downs and the tray menu refuse to close.
		/// </summary>
		private ContextMenuStrip activeContextMenuStrip;

		/// <summary>
		/// Read when the window handle is created: during the first show with StartMinimzed
		/// enabled, the window is created without activating, so a window that starts minimized
		/// does not take focus; once firstShown is false, later handles are created without the
		/// style.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				var cp = base.CreateParams;
				if (preventStealingFocus && firstShown)
					cp.ExStyle |= 0x08000000;    // WS_EX_NOACTIVATE
				return cp;
			}
		}
        
        /// <summary>
        /// The bool parameter is not used; it only tells this constructor apart from the private
        /// parameterless one.
        /// </summary>
        public MainWindow(bool ignore)
		{
			WindowInstance = this;
			this.InitializeComponent();

			// Under Linux the window is made 50 pixels wider than the designer size.
			if (LansaRio.Common.RunningOnLinux)
			{
				this.Width += 50;
			}
			// The window stays invisible until MainWindow_Shown has applied StartMinimzed and sets
			// Opacity back to 1, so a window meant to start minimized is never drawn first at
			// normal size.
			Opacity = 0;

			this._clipboardListener = new LansaRio.GUI.ClipboardListener();
			_clipboardListener.ClipboardContentChanged += new Action<string>(resolveURL);

			// The light renderer is set explicitly because UseDarkMode starts false, so
			// applySettings assigning false would return early and set no renderer.
			this.MainMenuStrip.Renderer = new CustomMenuItemRender(false);
			applySettings();
			setTitle();
			this.notifyIcon1.Icon = Resources.TaskbarIcon1;
			if (LansaRio.Common.RunningOnLinux)
			{
				notifyIcon1.Visible = false;
			}
			// Every controller message is handled through BeginInvoke so the controls are touched
			// on the window's thread, whichever thread raises the event.
			MainController.getInstance().MessageCreated += (msg) =>
			{
				this.BeginInvoke(new Action(() =>
				{
					// With system notifications turned off, every message type goes to the form's
					// own notification handler and the tray balloon is skipped.
					if (!MainSettings.getCurrent().WindowSettings.UseSystemNotifications)
					{
						this.Notficationhandler.showMessage(msg);
						return;
					}
					ToolTipIcon tipIcon = ToolTipIcon.None;
					if (msg.Type == Model.Message.MessageType.Error)
					{
						tipIcon = ToolTipIcon.Error;
					}
					// Info messages are dropped when only errors should be shown; error messages
					// always reach the balloon, and other types get no icon.
					if (msg.Type == Model.Message.MessageType.Info)
					{
						tipIcon = ToolTipIcon.Info;
						if (MainSettings.getCurrent().WindowSettings.OnlyShowErrorNotifications) return;
					}

					// A message with an attached command gets a click handler: clicking the
					// balloon enqueues that command. An empty title or content is replaced by a
					// single space in both branches.
					if (msg.AttachedCommand != null)
					{
						notifyIcon1.ShowBalloonTip(BALLON_TIME,
							string.IsNullOrEmpty(msg.Title) ? " " : msg.Title,
							string.IsNullOrEmpty(msg.Content) ? " " : msg.Content,
							tipIcon,
							new EventHandler((object s, EventArgs e) =>
							{
								MainController.getInstance().commandQueue.enqueueCommand(msg.AttachedCommand);
							}));
					}
					else notifyIcon1.ShowBalloonTip(
						BALLON_TIME,
						string.IsNullOrEmpty(msg.Title) ? " " : msg.Title,
						string.IsNullOrEmpty(msg.Content) ? " " : msg.Content,
						tipIcon);
				}));
			};

			// The observer is bound to the playlist that is current at construction time.
			downloadObserver = new Controller.DownloadObserver(MainController.getInstance().playlistController.CurrentPlaylist);
			downloadObserver.DownloadStatusChanged += new Action<Dictionary<TeltaVo.Model.PlaylistEntry, long>>(downloadObserver_DownloadStatusChanged);

			// Only plain URL resolves are recorded; when a favourite was resolved (fav not null)
			// neither the last URL nor the history changes.
			MainController.getInstance().resolverManager.FinishedResolving += (token, result, fav, ex) =>
			{
				if (fav != null)
					return;

				// Only the first entry's URL is remembered and added to history, and only when
				// resolving succeeded with at least one entry.
				if (result != null && ex == null && result.Entries.Count > 0)
				{
					string url = result.Entries[0].URL;
					if (MainSettings.getCurrent().WindowSettings.RememberLastURL && !String.IsNullOrEmpty(url))
						MainSettings.getCurrent().WindowSettings.LastURL = url;

					if (MainSettings.getCurrent().WindowSettings.KeepInHistory &&
						!string.IsNullOrEmpty(url))
					{
						MainSettings.getCurrent().WindowSettings.addToHistory(url);
					}
				}
			};

			// An invalid license has already been replaced by the free one; the user only decides
			// whether the invalid file is deleted.
			if (MainController.licenseManagment.LastLoadedLicenseWasInvalid)
			{
				if (MessageBox.Show("The loaded License was invalid. Current License set to free.\nShould the invalid license be removed?", "Invalid license found",
						MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					LicenseManagment.removeLicenseFile();
				}
			}
		}

		private void MainWindow_Load(object sender, EventArgs e)
		{
			// Mono raises Load again whenever ShowInTaskbar rebuilds the window; the body runs once.
			this.Load -= MainWindow_Load;
			// Fills the Feeds menu; the StartDirectly setting is read once here, when the window
			// loads.
			MainController.getInstance().feedManager.createToolStripMenu(this.tSMI_Feeds, MainSettings.getCurrent().WindowSettings.StartDirectly);

			// Keeps the favourites drop-down open while a right-click menu belongs to it, since
			// clicking in that menu would otherwise close the drop-down underneath.
			this.tSMI_Favourites.DropDown.Closing += (s, ev) =>
			{
				ev.Cancel = activeContextMenuStrip != null;
			};
		}

		/// <summary>
		/// Called by the download observer; the tooltip is rebuilt from the total of all entries'
		/// byte deltas.
		/// </summary>
		void downloadObserver_DownloadStatusChanged(Dictionary<PlaylistEntry, long> obj)
		{
			notifyIcon1.Text = getNotifyIconText(obj);
		}

		/// <summary>
		/// The border size is applied on every Shown event, while the start-minimized handling and
		/// making the window visible happen only the first time.
		/// </summary>
		private void MainWindow_Shown(object sender, EventArgs e)
		{
			WindowSettings.setWindowBorderSize(this);
			if (firstShown)
			{
				firstShown = false;
				if (MainSettings.getCurrent().WindowSettings.StartMinimzed)
				{
					WindowState = FormWindowState.Minimized;
				}
				this.Opacity = 1;
			}
			// Initialization is reported from a thread-pool task so the UI thread is not held up
			// by it.
			Task.Run(() =>
			{
				MainController.SetProgrameInitialized();
			});
		}

		/// <summary>
		/// Builds the window title from product name, version, an optional free-version marker and
		/// an optional suffix, e.g. "TeltaVo - v. X FREE VERSION - extra" with a free license and
		/// additional "extra".
		/// </summary>
		private void setTitle(string additional = "")
		{
			string title = Application.ProductName + " - v. " + Resources.Version;
			if (!MainController.licenseManagment.ActiveLicense.IsFullLicense())
            {
				title += " FREE VERSION";
            }
			if (!string.IsNullOrEmpty(additional))
				title += " - " + additional;
			this.Text = title;
		}

		/// <summary>
		/// Applies the window settings to this form and its components; it runs at construction and
		/// again after the full settings dialog closes.
		/// </summary>
		private void applySettings()
		{
			// TopMost is always false when running in Mono, whatever AlwaysOnTop says.
			TopMost = !LansaRio.Common.RunningInMono && MainSettings.getCurrent().WindowSettings.AlwaysOnTop;
			if (TopMostChanged != null)
				TopMostChanged.Invoke(TopMost);
			this.UseDarkMode = MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow;
			// Must be set before the window handle is created, because CreateParams reads it at
			// that point.
			this.preventStealingFocus = MainSettings.getCurrent().WindowSettings.StartMinimzed;
			resolverView1.ShowFavouriteButton = MainSettings.getCurrent().WindowSettings.ShowAddToFavouritesButton;
			playerProfileSelector.ApplySettings();
			setCliboardListener();
			// Puts the last remembered URL back into the resolver box.
			resolverView1.CurrentText = MainSettings.getCurrent().WindowSettings.LastURL;

			this.tSMI_Favourites.Text = MainSettings.getCurrent().WindowSettings.AmericanEnglish ? "Favorites" : "Favourites";



			// Load main menu items from plugins
			List<Plugin> loadedPlugins = new List<Plugin>(PluginFactory.getInstance().LoadedPlugins);
			// Each plugin that implements GuiIntegrated may return one main-menu item; a null
			// return adds nothing. Each call of this method inserts the returned items at the
			// index one less than the Info menu's position.
			List<GuiIntegrated> loadedIntegratedPlugins = loadedPlugins.FindAll(plugin => plugin is GuiIntegrated).Cast<GuiIntegrated>().ToList();
			foreach(GuiIntegrated plugin in loadedIntegratedPlugins)
            {
				ToolStripMenuItem tsmi = plugin.getMainMenustripItem();
				if(tsmi != null)
					MainMenuStrip.Items.Insert(MainMenuStrip.Items.IndexOf(Tsmi_Info) - 1,tsmi);
			}
		}

		/// <summary>
		/// Reads both clipboard settings fresh, so it can be called again after a settings command
		/// has changed them.
		/// </summary>
		private void setCliboardListener()
		{
			this.setCliboardListener(MainSettings.getCurrent().WindowSettings.AddLinksFromClipboard, MainSettings.getCurrent().WindowSettings.ShiftPressedToAddLink);
		}

		/// <summary>
		/// When onlyWhenShiftPressed is false, ExtraPressedKey is null and no key is required for a
		/// clipboard link to be taken.
		/// </summary>
		private void setCliboardListener(bool activateClipboardListener, bool onlyWhenShiftPressed)
		{
			this._clipboardListener.ListenToClipboard = activateClipboardListener;
			if (onlyWhenShiftPressed)
				this._clipboardListener.ExtraPressedKey = Keys.Shift;
			else
				this._clipboardListener.ExtraPressedKey = null;
		}

		/// <summary>
		/// Turns a favourite or a folder of favourites into a queued command: with startDirectly it
		/// is resolved and played at once, otherwise only resolved and the user is told whether
		/// that worked.
		/// </summary>
		private void setFavourite(IFavourite fav, bool startDirectly = false)
		{
			// Clearing the active context menu first lets the favourite menus close again after
			// the selection.
			activeContextMenuStrip = null;
			if (startDirectly)
			{
				var command = new Controller.Commands.ResolveAndPlay(fav, false);
				MainController.getInstance().commandQueue.enqueueCommand(command);
				return;
			}
			// resolve first
			var resolveFavCommand = new Controller.Commands.Resolving.ResolveFavourite(fav, false);
			// Item2 of the result carries the exception; when it is set, an error message is shown
			// and no success message follows.
			resolveFavCommand.Finished += (s, result) =>
			{
				if (result.Item2 != null)
				{
					MainController.getInstance().informUser(new Model.Message("An error occured while loading favourite.", "Error was: " + result.Item2.Message, Model.Message.MessageType.Error));
					return;
				}
				MainController.getInstance().informUser(new Model.Message("Favourite loaded successfully", "Loaded: " + fav.Name, Model.Message.MessageType.Info));
			};
			MainController.getInstance().commandQueue.enqueueCommand(resolveFavCommand);
		}

		/// <summary>
		/// Asking is optional; any answer other than Yes cancels the close and keeps the window.
		/// </summary>
		private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (MainSettings.getCurrent().WindowSettings.AskBeforeClosing &&
				MessageBox.Show("Are you sure you want to close TeltaVo?", "Close TeltaVo?", MessageBoxButtons.YesNo) !=
				DialogResult.Yes)
			{
				e.Cancel = true;
				return;
			}
			// Stops clipboard listening and hides the tray icon before the controller shuts down;
			// if any of these throw, Application.Exit ends the program instead.
			try
			{
				this._clipboardListener.endListening();
				notifyIcon1.Visible = false;
				MainController.Exit();
			}
			catch (Exception)
			{
				Application.Exit();
			}
		}

		private void MainWindow_Resize(object sender, EventArgs e)
		{
			// While Hide everything keeps the window hidden, a non-minimized resize is Mono's stale one
			// from the rebuild; the restore branch of HideEverything sets the state itself.
			if (TeltaVo.Controller.Commands.GUI.HideEverything.oldMainWindowState.HasValue
				&& this.WindowState != FormWindowState.Minimized)
				return;
			// Minimizing hides the taskbar button only when MinimizeToTray is set; any other state
			// restores the button and brings the window to the front.
			if (this.WindowState == FormWindowState.Minimized)
			{
				if (MainSettings.getCurrent().WindowSettings.MinimizeToTray)
				{
					this.ShowInTaskbar = false;
				}
			}
			else
			{
				this.TopLevel = true;
				this.BringToFront();
				this.Activate();
				this.ShowInTaskbar = true;
			}

		}

		/// <summary>
		/// Saves the whole current playlist as a new favourite list named by the user; cancelling
		/// the name dialog adds nothing.
		/// </summary>
		void addFavouriteList()
		{
			var dialog = new InsertTextDialog("Favouritelist name", "Set the name of the new favouritelist", "New Playlist");
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			// The player profile comes from the player manager's selection, not directly from
			// playerProfileSelector.
			var command = new Controller.Commands.Favourites.AddFavourites()
			{
				Favourites = MainController.getInstance().playlistController.CurrentPlaylist.Entries,
				ListName = dialog.Result,
				playerProfile = MainController.getInstance().playerManager.SelectedPlayerProfile
			};
			MainController.getInstance().commandQueue.enqueueCommand(command);
		}

		/// <summary>
		/// Entry point for clipboard text and middle-clicked history entries: with StartDirectly
		/// the URL is resolved and played, otherwise only resolved into the playlist.
		/// </summary>
		private void resolveURL(string url)
		{
			if (MainSettings.getCurrent().WindowSettings.StartDirectly)
			{
				MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay(url));
			}
			else
			{
				MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Resolving.ResolveURL(url,null,null));
			}
		}

		/// <summary>
		/// Goes through the clipboard listener, the same way the favourites "copy url to clipboard"
		/// item does.
		/// </summary>
		public void setClipboardText(string text)
		{
			this._clipboardListener.setClipboardValue(text);

		}

		/// <summary>
		/// Files are accepted as Copy and text as Link; when both formats are present the text
		/// check runs last, so Link wins.
		/// </summary>
		void MainWindow_DragEnter(object sender, DragEventArgs e)
		{
			//https://stackoverflow.com/questions/21102181/drag-and-drop-text-between-windows-forms
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Copy;

			if (e.Data.GetDataPresent(DataFormats.StringFormat))
				e.Effect = DragDropEffects.Link;
		}
        
        /// <summary>
        /// The dropped data is handled by Tools.HandleDrop.
        /// </summary>
        public void MainWindow_DragDrop(object sender, DragEventArgs e)
		{
			Tools.HandleDrop(e);
		}

		/// <summary>
		/// The settings drop-down is rebuilt each time it opens, so every check mark shows the
		/// current settings value.
		/// </summary>
		private void settingsToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			WindowSettings sett = MainSettings.getCurrent().WindowSettings;
			settingsToolStripMenuItem.DropDownItems.Clear();

			// Each toggle enqueues a ChangeSettings command keyed "WindowSettings." plus the
			// property name, with the negated value read at click time.
			var item_PlayDirectly = new Controls.ToolStripMenuItemEx("Directly play added entries", null, new EventHandler((s, eve) =>
            {
                MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Settings.ChangeSettings("WindowSettings." + nameof(sett.StartDirectly), !sett.StartDirectly));
            }))
			{
				Checked = sett.StartDirectly
			};
			var item_AutoResolve = new Controls.ToolStripMenuItemEx("Add resolved urls to history", null, new EventHandler((s, eve) =>
            {
                MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Settings.ChangeSettings("WindowSettings." + nameof(sett.KeepInHistory), !sett.KeepInHistory));
            }))
			{
				Checked = sett.KeepInHistory
			};

			// The parameter picks which clipboard setting is flipped: false for
			// AddLinksFromClipboard, true for ShiftPressedToAddLink.
			Action<bool> applyClipboardChange = (bool shiftSetting) =>
			{
				Controller.Commands.InformsWhenFinished command = null;
				if (!shiftSetting)
					command = new Controller.Commands.Settings.ChangeSettings("WindowSettings." + nameof(sett.AddLinksFromClipboard), !sett.AddLinksFromClipboard);
				else
					command = new Controller.Commands.Settings.ChangeSettings("WindowSettings." + nameof(sett.ShiftPressedToAddLink), !sett.ShiftPressedToAddLink);

				// The listener is reconfigured only after the command has finished, and via Invoke
				// so it happens on the window's thread.
				command.Finished += (s, eve) =>
				{
					this.Invoke(new Action(() =>
					{
						this.setCliboardListener();
					}));
				};
				MainController.getInstance().commandQueue.enqueueCommand(command);
			};


			// After the toggle is queued, the drop-down is hidden if AddLinksFromClipboard reads
			// true at that moment.
			var item_closeviaClipboard = new Controls.ToolStripMenuItemEx("Add links from clipboard", null, new EventHandler((s, eve) =>
			{
				applyClipboardChange(false);
				if (sett.AddLinksFromClipboard)
					settingsToolStripMenuItem.HideDropDown();
            }))
			{
				Checked = sett.AddLinksFromClipboard,
			};

			// The "only if shift is pressed" sub-item exists only while links are taken from the
			// clipboard.
			if (sett.AddLinksFromClipboard)
			{
                item_closeviaClipboard.DropDownItems.Add(new Controls.ToolStripMenuItemEx("only add if shift is pressed", null, new EventHandler((s, eve) =>
                {
                    applyClipboardChange(true);
                }))
				{
					Checked = sett.ShiftPressedToAddLink,
				});
			}
			var item_ShowOnlyErrors = new Controls.ToolStripMenuItemEx("Hide notifications", null, new EventHandler((s, eve) =>
            {
                MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Settings.ChangeSettings("WindowSettings." + nameof(sett.OnlyShowErrorNotifications), !sett.OnlyShowErrorNotifications));
            }))
			{
				Checked = sett.OnlyShowErrorNotifications,
				InfoHTML = "If checked, only error notifications are shown",
			};
			// One ChangeSettings command sets the main window, notification, preview window and
			// search dark-mode settings to the same value, and the visible windows are switched at
			// once without waiting for the command.
			var item_DarkTheme = new Controls.ToolStripMenuItemEx("Use dark theme", null, new EventHandler((s, eve) =>
			{
				bool darkmode = !sett.UseDarkThemeForMainWindow;

				Dictionary<string, object> newSettings = new Dictionary<string, object>();
				newSettings.Add("WindowSettings." + nameof(sett.UseDarkThemeNotifications), darkmode);
				newSettings.Add("WindowSettings." + nameof(sett.UseDarkThemeForTaskbarPreviewWindow), darkmode);
				newSettings.Add("WindowSettings." + nameof(sett.UseDarkThemeForMainWindow), darkmode);
				newSettings.Add("SearchSettings.DarkMode", darkmode);
				Controller.Commands.Settings.ChangeSettings changeCommand = new Controller.Commands.Settings.ChangeSettings(newSettings);
				MainController.getInstance().commandQueue.enqueueCommand(changeCommand);

				this.UseDarkMode = darkmode;
				TaskbarPreviewWindow.SetDarkmode(darkmode);
				if (MainController.getInstance().searchManager.SearchWindow != null)
					MainController.getInstance().searchManager.SearchWindow.setDarkmode(darkmode);
			}))
			{
				Checked = sett.UseDarkThemeForMainWindow,
				InfoHTML = "Switch between dark and bright theme<br>This affects:<br>" +
				"  - Main window<br>" +
				"  - Preview window<br>" +
				"  - Notifications and info popups (like this one)<br>" +
				"  - Search window<br><br>" +
				"The themes can be changed separately."
			};
			// TopMost is applied at once from the negated setting, so it matches the value the
			// queued command will store; under Mono it stays false.
			var item_AlwaysOnTop = new Controls.ToolStripMenuItemEx("Always on top", null, new EventHandler((s, eve) =>
			{
				TopMost = !LansaRio.Common.RunningInMono && !MainSettings.getCurrent().WindowSettings.AlwaysOnTop;
				if (TopMostChanged != null)
					TopMostChanged.Invoke(TopMost);
                MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Settings.ChangeSettings("WindowSettings." + nameof(sett.AlwaysOnTop), !sett.AlwaysOnTop));
			}))
			{
				Checked = sett.AlwaysOnTop,
				InfoHTML = "If checked this window will always in front of all other windows"
			};


			// The full settings dialog is modal; afterwards applySettings re-reads everything it
			// may have changed.
			var item_AdvancedSettings = new Controls.ToolStripMenuItemEx("Open all settings", Resources.Settings, new EventHandler((s, eve) =>
			{
				var dialog = new SettingsWindow();
				dialog.ShowDialog();
				applySettings();
			}));
			ToolStripItem[] tsi = new ToolStripItem[]
			{
				item_PlayDirectly,
				item_AutoResolve,
				item_closeviaClipboard,
				item_ShowOnlyErrors,
				item_DarkTheme,
				item_AlwaysOnTop,
				new ToolStripSeparator(),
				item_AdvancedSettings,
			};
			settingsToolStripMenuItem.DropDownItems.AddRange(tsi);
		}

		/// <summary>
		/// The history items are rebuilt each time the menu opens.
		/// </summary>
		private void tSMI_History_DropDownOpening(object sender, EventArgs e)
		{
			tSMI_History.DropDownItems.Clear();
			tSMI_History.DropDownItems.AddRange(getHistoryTSMI_Items());
		}

		/// <summary>
		/// Builds a "clear history" item, a separator and one item per history URL. startDirectly
		/// is true for the tray menu and makes a left click play the URL whatever the StartDirectly
		/// setting says.
		/// </summary>
		private ToolStripItem[] getHistoryTSMI_Items(bool startDirectly = false)
		{
			List<ToolStripItem> tsmi_History = new List<ToolStripItem>();
			ToolStripItem item_ClearItems = new Controls.ToolStripMenuItemEx("clear history", Resources.icon_ClearBuffer, new EventHandler((s, eve) =>
            {
                // The history list is cleared directly in the settings object, not through a
                // command.
                MainSettings.getCurrent().WindowSettings.History.Clear();
                tSMI_History.HideDropDown();
            }));
			item_ClearItems.Size = new Size(100, item_ClearItems.Size.Height);
			tsmi_History.Add(item_ClearItems);
			tsmi_History.Add(new ToolStripSeparator());
			
			List<string> historyCopy = MainSettings.getCurrent().WindowSettings.History;
			// Without a full license only the last three entries are listed: for five entries,
			// GetRange(2, 3) returns the entries at indexes 2, 3 and 4.
			if (!MainController.licenseManagment.HasFullLicense && historyCopy.Count > 3)
            {
				historyCopy = historyCopy.GetRange(historyCopy.Count - 3, 3);
            }

			foreach (var entry in historyCopy)
			{
				ToolStripMenuItem item_Download = new Controls.ToolStripMenuItemEx(entry
                    , null, 
					new EventHandler((s, eve) =>
                    {
                        if (startDirectly || MainSettings.getCurrent().WindowSettings.StartDirectly)
                        {
                            MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay(entry));
                            return;
                        }
                        MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Resolving.ResolveURL(entry,null,null));
                    }))
                {
                    StreamPreviewURL = entry
                };
                // A middle click goes through resolveURL, which follows only the StartDirectly
                // setting, not the startDirectly argument.
                item_Download.MouseDown += (s, eve) =>
                {
                    if (eve.Button == MouseButtons.Middle)
                        resolveURL(entry);
                };
				item_Download.Size = new Size(100, item_Download.Size.Height);
				tsmi_History.Add(item_Download);
			}
			return tsmi_History.ToArray();
		}

		/// <summary>
		/// The dialog gets a copy made by a JSON round trip, so edits are discarded on cancel and
		/// only an OK replaces the stored favourites.
		/// </summary>
		private void tsMI_EditFavourites_Click(object sender, EventArgs e)
		{
			var dialog = new FavouritesDialog(FavouriteFolder.fromJSON(MainSettings.getCurrent().Favourites.toJSON()));
			dialog.UseDarkmode = this.UseDarkMode;
			dialog.TopMost = this.TopMost;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				MainSettings.getCurrent().Favourites = dialog.Result;
			}
		}

		/// <summary>
		/// Enables or disables the add items for the current license and selection each time the
		/// pointer enters the menu, then rebuilds the favourites list.
		/// </summary>
		private void tSMI_Favourites_MouseEnter(object sender, EventArgs e)
		{
			bool unlicensed = !MainController.licenseManagment.HasFullLicense;
			// The limit counts only top-level favourites: an unlicensed user with two favourites
			// (Count 2 > 1) can add no more.
			bool enoughFavourites = MainSettings.getCurrent().Favourites.Favourites.Count > 1;
			var limitationReached = unlicensed && enoughFavourites;

			tsmi_addTofavWithPlayer.Enabled = (this.playlistManager1.MarkedEntry != null && !limitationReached);
			if (limitationReached)
			{
				tsmi_addTofavWithPlayer.ToolTipText = "Only two favourites can be added in free version";
			} else
			{
				tsmi_addTofavWithPlayer.ToolTipText = "";
			}
			this.tSMI_AddCurrentToFavourite.Enabled = (this.playlistManager1.MarkedEntry != null && !limitationReached);
			if (limitationReached)
			{
				this.tSMI_AddCurrentToFavourite.ToolTipText = "Only two favourites can be added in free version";
			}
			else
			{
				this.tSMI_AddCurrentToFavourite.ToolTipText = "";
			}
			// Adding the whole playlist needs a full license and at least one playlist entry.
			this.tSMI_AddPlaylistToFavourites.Enabled = MainController.getInstance().playlistController.CurrentPlaylist.Entries.Count > 0 && !unlicensed;
			if (unlicensed)
			{
				this.tSMI_AddPlaylistToFavourites.ToolTipText = "Not available in the free version";
			}
			else
			{
				this.tSMI_AddPlaylistToFavourites.ToolTipText = "";
			}
			this.update_tSMI_Favourites(tSMI_Favourites);
		}

		/// <summary>
		/// Removes the items after the last separator and appends the current favourites tree; the
		/// fixed add and edit items above the separator are kept.
		/// </summary>
		public void update_tSMI_Favourites(ToolStripDropDownItem tSMI_Favourites)
        {
			activeContextMenuStrip = null;

			for (var item = tSMI_Favourites.DropDownItems[tSMI_Favourites.DropDownItems.Count - 1]; 
				!(item is ToolStripSeparator); 
				item = tSMI_Favourites.DropDownItems[tSMI_Favourites.DropDownItems.Count - 1])
			{
				tSMI_Favourites.DropDownItems.RemoveAt(tSMI_Favourites.DropDownItems.Count - 1);
            }

			// The items are first collected into a list because adding an item to another
			// drop-down takes it out of its old one, which would change the collection while it is
			// being enumerated.
			if (MainSettings.getCurrent().Favourites.Favourites.Count > 0 || MainSettings.getCurrent().Favourites.SubFolders.Count > 0)
            {
                // add
                List<ToolStripItem> playlistItems = new List<ToolStripItem>();
                foreach (ToolStripItem playlist in createFavourite_TSMI(MainSettings.getCurrent().Favourites).DropDownItems)
                {
                    playlistItems.Add(playlist);
                }

                foreach (ToolStripItem playlist in playlistItems)
                {
                    tSMI_Favourites.DropDownItems.Add(playlist);
                }
            }
			else
			{
				// A disabled placeholder fills the list when there are no favourites or folders.
				ToolStripMenuItem emptyPlaylist = new Controls.ToolStripMenuItemEx("Favourites are listed here");
				emptyPlaylist.Enabled = false;
				tSMI_Favourites.DropDownItems.Add(emptyPlaylist);
			}
        }

		/// <summary>
		/// Builds a menu item for a folder recursively, with one child per subfolder followed by
		/// one per favourite. startDirectly is true for the tray menu, where a left click plays at
		/// once.
		/// </summary>
		public ToolStripMenuItem createFavourite_TSMI(FavouriteFolder ff, bool startDirectly = false)
		{
			ToolStripMenuItem favourite = new Controls.ToolStripMenuItemEx(ff.Name);
			// The drop-down stays open while a right-click menu is active and when an item was
			// clicked; explicit calls such as closeFavouriteMenustrip close it.
			favourite.DropDown.Closing += (sender, e) =>
			{
                e.Cancel = this.activeContextMenuStrip != null || e.CloseReason == ToolStripDropDownCloseReason.ItemClicked;
            };
			// The widest favourite name, measured in the default font, becomes the width of every
			// favourite item in this folder.
			int maxWidth = 0;
			foreach(var fav in ff.Favourites)
            {
                int width = TextRenderer.MeasureText(fav.Name, SystemFonts.DefaultFont).Width;
				if (maxWidth < width) maxWidth = width;
            }
			
			
			// The folder gets the watched image only when all its favourites are watched and every
			// subfolder's item carries an image; a folder with no favourites and no subfolders
			// therefore also shows as watched.
			bool allWatched = true;
			foreach (var folder in ff.SubFolders)
			{
				ToolStripMenuItem newff = createFavourite_TSMI(folder, startDirectly);
				allWatched &= (newff.Image != null);
				newff.MouseDown += (s,eve) =>
				{
					ContextMenuStrip cm;
                    // A middle click loads the folder following only the StartDirectly setting and
                    // leaves the menus open; a left click also honours startDirectly and closes
                    // them; any other button except right does nothing.
                    if (eve.Button == MouseButtons.Middle)
					{
						this.setFavourite(folder, MainSettings.getCurrent().WindowSettings.StartDirectly);
                        return;
                    }
					else if (eve.Button == MouseButtons.Left)
					{
						this.setFavourite(folder, startDirectly || MainSettings.getCurrent().WindowSettings.StartDirectly);
                        closeFavouriteMenustrip();
						return;
                    }
					else if (eve.Button != MouseButtons.Right)
						return;

					// A new right-click menu is built on every click; setting
					// activeContextMenuStrip keeps the parent drop-downs open underneath it.
					cm = new ContextMenuStrip();

                    activeContextMenuStrip = cm;

                    cm.Renderer = new CustomMenuItemRender(UseDarkMode);
					cm.Items.Add(new Controls.ToolStripMenuItemEx("mark all unseen", Resources.Cancel_Watched, new EventHandler((se, ev) =>
					{
						var command = new Controller.Commands.Favourites.SetFavouritesSeenStatus(folder, false);
						MainController.getInstance().commandQueue.enqueueCommand(command);
					})
					));
					cm.Items.Add(new Controls.ToolStripMenuItemEx("mark all seen", Resources.Watched, new EventHandler((se, ev) =>
					{
						var command = new Controller.Commands.Favourites.SetFavouritesSeenStatus(folder, true);
						MainController.getInstance().commandQueue.enqueueCommand(command);
					})
					));
					cm.Items.Add(new ToolStripSeparator());
					cm.Items.Add(new Controls.ToolStripMenuItemEx("add all to playlist", Resources.add, new EventHandler((se, ev) =>
					{
						// An empty folder adds nothing; otherwise all favourites of the folder and
						// its subfolders are flattened into a temporary folder and loaded
						// together.
						if (folder.Favourites.Count == 0 && folder.SubFolders.Count == 0)
							return;

						var favList = folder.getAllInnerFavourites();
						var copyff = new FavouriteFolder();
						copyff.Favourites.AddRange(favList);
                        setFavourite(copyff, startDirectly || MainSettings.getCurrent().WindowSettings.StartDirectly);
					})
					));
					cm.Items.Add(new Controls.ToolStripMenuItemEx("add random favourite", Resources.icon_Random, new EventHandler((se, ev) =>
					{
						var favList = folder.getAllInnerFavourites();
						if (favList.Count <= 0)
							return;
						// Next(favList.Count) returns an index from 0 to Count - 1, so for three
						// favourites one of indexes 0, 1 or 2 is loaded.
						var rand = favList[LansaRio.Common.ThreadSafeRandom.ThisThreadsRandom.Next(favList.Count)];
                        setFavourite(rand, startDirectly || MainSettings.getCurrent().WindowSettings.StartDirectly);
					})
					));
					cm.Items.Add(new Controls.ToolStripMenuItemEx("add all in random order", Resources.icon_Random_list, new EventHandler((se, ev) =>
					{
						if (folder.Favourites.Count == 0 && folder.SubFolders.Count == 0)
							return;
						var favList = folder.getAllInnerFavourites();
						LansaRio.Common.shuffleList(favList);
						FavouriteFolder copyff = new FavouriteFolder();
						copyff.Favourites.AddRange(favList);
                        setFavourite(copyff, startDirectly || MainSettings.getCurrent().WindowSettings.StartDirectly);
					})
					));
					// The send item appears only when there is at least one contact.
					if (MainController.getInstance().connectionManager.getContacts().Count > 0)
					{
						cm.Items.Add(new Controls.ToolStripMenuItemEx("Send to contact", Resources.icon_connect, new EventHandler((se, ev) =>
						{
							Controller.Commands.Connections.SendFavourite_withGUI command = new Controller.Commands.Connections.SendFavourite_withGUI(null, null, folder);
							MainController.getInstance().commandQueue.enqueueCommand(command);
						})
						));
					}
					cm.Items.Add(new ToolStripSeparator());
					cm.Items.Add(new Controls.ToolStripMenuItemEx("remove", Resources.Remove, new EventHandler((se, ev) =>
					{
						Controller.Commands.Favourites.RemoveFavourite command = new Controller.Commands.Favourites.RemoveFavourite(folder);
						MainController.getInstance().commandQueue.enqueueCommand(command);
					})
					));
                    // The menu opens 5 pixels up and left of the cursor, so the cursor starts
                    // inside it and the MouseLeave handler closes it once the pointer moves out.
                    var mousePos = this.PointToClient(Cursor.Position);
                    mousePos.Offset(-5, -5);
                    cm.Show(MainWindow.WindowInstance, mousePos);

                    cm.MouseLeave += (sender, e) =>
                    {
                        cm.Close();
                    };
					// Entering the menu keeps the folder item selected, so its highlight stays
					// visible while the menu is used.
					cm.MouseEnter += (se, ev) =>
					{
						newff.Select();
					};
					// On closing, un clears the active menu and closes the favourites drop-down
					// and tray menu.
					cm.Closing += un;
                };
				favourite.DropDownItems.Add(newff);
			}
			foreach (var fav in ff.Favourites)
			{
				// StreamPreviewURL is set to the favourite's address, as for history items.
				ToolStripItem item = new Controls.ToolStripMenuItemEx(fav.Name)
				{
					StreamPreviewURL = fav.Address
				};
				item.Size = new Size(maxWidth, item.Size.Height);
				if (fav.Watched)
					item.Image = Resources.Watched;
				allWatched &= fav.Watched;

				item.MouseDown += (s, eve) =>
				{
                    ContextMenuStrip cm;

					// Right click opens the per-favourite menu; any other button loads the
					// favourite.
					if (eve.Button == MouseButtons.Right)
					{
						cm = new ContextMenuStrip();

                        activeContextMenuStrip = cm;

                        cm.Renderer = new CustomMenuItemRender(UseDarkMode);
						cm.Items.Add(new Controls.ToolStripMenuItemEx("add to playlist", Resources.add, new EventHandler((sender, ev) =>
						{
							var command = new Controller.Commands.Resolving.ResolveURL(fav.Address,null,null);
							MainController.getInstance().commandQueue.enqueueCommand(command);
						})
						));
						cm.Items.Add(new Controls.ToolStripMenuItemEx("open link", Resources.icon_Openlink, new EventHandler((sender, ev) =>
						{
							LansaRio.Net.Tools.openLinkInBrowser(fav.Address);
						})
						));
						cm.Items.Add(new Controls.ToolStripMenuItemEx("copy url to clipboard", null, new EventHandler((sender, ev) =>
						{
							this._clipboardListener.setClipboardValue(fav.Address);
						})
						));
						// Only the opposite of the current seen state is offered.
						if (fav.Watched)
							cm.Items.Add(new Controls.ToolStripMenuItemEx("mark unseen", Resources.Cancel_Watched, new EventHandler((se, ev) =>
							{
								var command = new Controller.Commands.Favourites.SetFavouritesSeenStatus(fav, false);
								MainController.getInstance().commandQueue.enqueueCommand(command);
							})
							));
						else
							cm.Items.Add(new Controls.ToolStripMenuItemEx("mark seen", Resources.Watched, new EventHandler((se, ev) =>
							{
								var command = new Controller.Commands.Favourites.SetFavouritesSeenStatus(fav, true);
								MainController.getInstance().commandQueue.enqueueCommand(command);
							})
							));
						if (MainController.getInstance().connectionManager.getContacts().Count > 0)
						{
							cm.Items.Add(new Controls.ToolStripMenuItemEx("Send to contact", Resources.icon_connect, new EventHandler((se, ev) =>
							{
								Controller.Commands.Connections.SendFavourite_withGUI command = new Controller.Commands.Connections.SendFavourite_withGUI(null, null, fav);
								MainController.getInstance().commandQueue.enqueueCommand(command);
							})
							));
						}
						cm.Items.Add(new Controls.ToolStripMenuItemEx("remove", Resources.Remove, new EventHandler((se, ev) =>
						{
							Controller.Commands.Favourites.RemoveFavourite command = new Controller.Commands.Favourites.RemoveFavourite(fav);
							MainController.getInstance().commandQueue.enqueueCommand(command);
						})
						));
						
						Point relativeMousePos = this.PointToClient(Cursor.Position);
						relativeMousePos.Offset(-5, -5);
						cm.Show(this, relativeMousePos);
                        cm.MouseLeave += (sender, e) =>
                        {
                            cm.Close();
                        };
						cm.MouseEnter += (se, ev) =>
						{
							item.Select();
						};
						// On closing, uo closes the favourite menus through
						// closeFavouriteMenustrip.
						cm.Closing += uo;
					}
					else
					{
						// In the tray menu a middle click clears startDirectly, so the favourite
						// is only resolved unless the StartDirectly setting is on; the flag is the
						// method parameter shared by this menu's handlers, so it stays cleared for
						// their later clicks.
						if (startDirectly)
						{
							startDirectly = !(eve.Button == MouseButtons.Middle);
						}
                        setFavourite(fav, startDirectly || MainSettings.getCurrent().WindowSettings.StartDirectly);
                        closeFavouriteMenustrip();
					}
				};
				favourite.DropDownItems.Add(item);
			}
			if (allWatched)
				favourite.Image = Resources.Watched;
			return favourite;
		}

		/// <summary>
		/// Adds the marked playlist entry; the menu item is enabled only while an entry is marked.
		/// </summary>
		private void tSMI_AddCurrentToFavourite_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Favourites.AddFavourite()
			{
				Entry = this.playlistManager1.MarkedEntry
			});
		}

		/// <summary>
		/// Same as adding the marked entry, but the profile chosen in playerProfileSelector is
		/// stored with it.
		/// </summary>
		private void tsmi_addTofavWithPlayer_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Favourites.AddFavourite()
			{
				Entry = this.playlistManager1.MarkedEntry,
				Playerprofile = this.playerProfileSelector.SelectedPlayerProfile
			});
		}

		private void tSMI_AddPlaylistToFavourites_Click(object sender, EventArgs e)
		{
			this.addFavouriteList();
		}

		/// <summary>
		/// Toggles the connections window: the first click opens it with this window's theme and
		/// TopMost, a second click closes it, and FormClosed sets the field back to null.
		/// </summary>
		private void tsmi_Connections_Click(object sender, EventArgs e)
		{
            if (ConnectionWindow == null)
            {
                ConnectionWindow = new ConnectionsWindow();
                ConnectionWindow.UseDarkmode = this.UseDarkMode;
				ConnectionWindow.TopMost = this.TopMost;
                ConnectionWindow.Show();
                ConnectionWindow.FormClosed += (s, eve) =>
                {
                    ConnectionWindow = null;
                };
            } else
            {
                ConnectionWindow.Close();
            }
		}

		/// <summary>
		/// An existing task manager window with a live handle is focused instead of opening a
		/// second one.
		/// </summary>
		private void tsmi_Tasks_Click(object sender, EventArgs e)
		{
			if (_taskManagerWindow != null && _taskManagerWindow.IsHandleCreated)
			{
				_taskManagerWindow.Focus();
				return;
			}
			_taskManagerWindow = new TaskManagerGUI.Taskmanager_Window(UseDarkMode);
			_taskManagerWindow.TopMost = this.TopMost;
			_taskManagerWindow.Show();
		}

        private void tsmi_About_Click(object sender, EventArgs e)
        {
            new Dialogs.AboutDialouge().ShowDialog();
        }

		/// <summary>
		/// Does nothing when the log file is missing; read errors are shown to the user as an error
		/// message.
		/// </summary>
		private void tsmi_ShowLog_Click(object sender, EventArgs e)
		{
			try
			{
				if (File.Exists(MainController.LogFilePath))
				{
					string content = File.ReadAllText(MainController.LogFilePath);
					var dialog = new ShowLongTextDialog("TeltaVo log", "The log is shown below. It can also be found in the file:\n" + MainController.LogFilePath, content, true);
					Action<string> debugTextHandler = null;
					// New debug messages are appended to the open dialog with a time stamp, after
					// the file content read at opening.
					debugTextHandler = (string msg) =>
					{
						if(dialog != null)
							dialog.AddText(DateTime.Now.ToLongTimeString() + " - " + msg + "\r\n");
					};
					FormClosedEventHandler handler = null;
					// On close, the handler removes itself and the debug subscription, so messages
					// stop being sent to the closed dialog.
					handler = (s, eve) =>
					{
						dialog.FormClosed -= handler;
						MainController.DebugMessageWritten -= debugTextHandler;

						dialog = null;
					};
					MainController.DebugMessageWritten += debugTextHandler;
					dialog.FormClosed += handler;
					dialog.Show();

				}
			} catch(Exception ex)
            {
				MainController.getInstance().informUser(new Model.Message("Failed to load show logs", 
					"Following error ocurred while trying to load the logs: " + ex.Message, 
					Model.Message.MessageType.Error));
			}
		}

		/// <summary>
		/// The title is rebuilt after the dialog, so the free-version marker follows a license
		/// change.
		/// </summary>
		private void tsmi_ActiveLicense_Click(object sender, EventArgs e)
		{
			new Dialogs.LicenseDialog()
			{
				TopMost = this.TopMost,
				UsedLicense = MainController.licenseManagment.ActiveLicense,
			}.ShowDialog();
			this.setTitle(string.Empty);
		}

		/// <summary>
		/// Both the support and issue items open a fixed address in the browser.
		/// </summary>
		private void tsmI_Support_Click(object sender, EventArgs e)
		{
			LansaRio.Net.Tools.openLinkInBrowser("https://vendor.example/support/");
		}

		private void tsmi_createIssue_Click(object sender, EventArgs e)
		{
			LansaRio.Net.Tools.openLinkInBrowser("https://github.com/example-vendor/example-player/issues");
		}

		/// <summary>
		/// Each tutorial item enqueues a fixed video address to be resolved and played, whatever
		/// the StartDirectly setting.
		/// </summary>
		private void basicUsageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay("https://www.youtube.com/watch?v=vxOG8CuCWVM"));
		}

		private void usingFavouritesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay("https://www.youtube.com/watch?v=5NgdCAV01VU"));
		}

		private void usingPlayerProfilesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay("https://www.youtube.com/watch?v=uHfd9Z8QphI"));
		}

		private void convertingStreamsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay("https://www.youtube.com/watch?v=cXREB2mR5Dg"));
		}

		private void tsmi_Tut_multiplePlayers_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay("https://www.youtube.com/watch?v=gD0DFMB8DQw"));
		}

		private void tsmi_Tut_Feeds_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay("https://www.youtube.com/watch?v=FXJuplExY5E"));
		}

		private void tsmi_tut_RemoteControl_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay("https://www.youtube.com/watch?v=c5MiA_UcHFQ"));
		}

		private void tsmi_tut_previewWindow_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay("https://www.youtube.com/watch?v=zL472taI4Ok"));
		}

		private void tsmi_Tutorial_Connections_Click(object sender, EventArgs e)
		{
			MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.ResolveAndPlay("https://www.youtube.com/watch?v=046QHUPggAM"));
		}
        #region EnhancedNotifyIcon

        /// <summary>
        /// Screen rectangle of the tray icon, taken from the notify icon.
        /// </summary>
        public Rectangle TaskbarIconRect => notifyIcon1.GetIconRect();

        /// <summary>
        /// The tray context menu currently built; cleared when it closes so closing paths do not
        /// close it twice.
        /// </summary>
        private ContextMenuStrip taskbarIconContextMenu = null;

        /// <summary>
        /// Builds a new tray context menu on every right mouse down: favourites at top level, then
        /// history, feeds, plugin items, a show or hide item and Close.
        /// </summary>
        private void updateNotifyIcon()
		{
			ContextMenuStrip cm = new ContextMenuStrip();
            taskbarIconContextMenu = cm;
            // Closing is cancelled while a favourites right-click menu is open; otherwise the
            // field is cleared before Close is called, so this handler does not run the close
            // again.
            cm.Closing += (sender, e) =>
            {
                if (this.activeContextMenuStrip != null)
                {
                    // a submenu is open, don't close
                    e.Cancel = true;
                    return;
                }
                if (this.taskbarIconContextMenu != null)
                {
                    var menu = this.taskbarIconContextMenu;
                    this.taskbarIconContextMenu = null;
                    menu.Close();
                }
            };

            cm.Renderer = new CustomMenuItemRender(this.UseDarkMode);
            // add content
            if (MainSettings.getCurrent().Favourites.Favourites.Count > 0 || MainSettings.getCurrent().Favourites.SubFolders.Count > 0)
            {
                // startDirectly true makes a left click in the tray favourites play at once; the
                // items are moved into the tray menu through a list for the same reason as in
                // update_tSMI_Favourites.
                ToolStripMenuItem FavouriteMenu = createFavourite_TSMI(MainSettings.getCurrent().Favourites, true);
				// move subitems
				List<ToolStripMenuItem> itmes = new List<ToolStripMenuItem>();
				foreach(ToolStripMenuItem item in FavouriteMenu.DropDownItems)
                {
					itmes.Add(item);
                }

				foreach (ToolStripMenuItem item in itmes)
				{
					cm.Items.Add(item);
				}
				cm.Items.Add(new ToolStripSeparator());
            }

			var historyMenu = new Controls.ToolStripMenuItemEx("History", Resources.history);
			// The tray history also plays directly on left click.
			historyMenu.DropDownItems.AddRange(getHistoryTSMI_Items(true));
			cm.Items.Add(historyMenu);

			var tsmi_feed = new Controls.ToolStripMenuItemEx("Feeds", Resources.icon_Feed);
			MainController.getInstance().feedManager.createToolStripMenu(tsmi_feed, true);
			cm.Items.Add(tsmi_feed);

			cm.Items.Add(new ToolStripSeparator());

			// Load taskbar icon menu items from plugins
			List<Plugin> loadedPlugins = new List<Plugin>(PluginFactory.getInstance().LoadedPlugins);
			List<GuiIntegrated> loadedIntegratedPlugins = loadedPlugins.FindAll(plugin => plugin is GuiIntegrated).Cast<GuiIntegrated>().ToList();
			List<ToolStripMenuItem> tsmis = new List<ToolStripMenuItem>();
			foreach (GuiIntegrated plugin in loadedIntegratedPlugins)
			{
				// Plugins may return several tray items or null; the plugin block and its
				// separator are added only when at least one item was returned.
				ToolStripMenuItem[] items = plugin.getTaskbarIconMenustripItem();
				if (items != null)
					tsmis.AddRange(items);
			}
			if(tsmis.Count > 0)
            {
                cm.Items.AddRange(tsmis.ToArray());
                cm.Items.Add(new ToolStripSeparator());
            }
            // End plugin section

			string visibilityString = null;
			// The label matches the action the item will take in the current window state.
			if (WindowState == FormWindowState.Minimized)
			{
				visibilityString = "Open main window";
			} else
			{
				visibilityString = "Hide main window";
			}
			ToolStripMenuItem openCloseWindow = new Controls.ToolStripMenuItemEx(visibilityString, null, (obj, sender) =>
			{
				if (WindowState == FormWindowState.Minimized)
				{
					WindowState = FormWindowState.Normal;
					ShowInTaskbar = true; // Mono raises no Resize on restoring, which would set it
				}
				else
				{
					// ShowInTaskbar rebuilds the window, which Mono does in its normal state, so it is changed first
					if (MainSettings.getCurrent().WindowSettings.MinimizeToTray) ShowInTaskbar = false;
					WindowState = FormWindowState.Minimized;
				}
			});
			cm.Items.Add(openCloseWindow);

			// Close goes through FormClosing, so the AskBeforeClosing prompt still applies.
			cm.Items.Add(new Controls.ToolStripMenuItemEx("Close", Resources.Remove, (sender, args) => Close()));
            notifyIcon1.ContextMenuStrip = cm;
        }

        #endregion

        /// <summary>
        /// With UseMiddleMouseOnTaskbaricon, a middle click toggles the preview window and a left
        /// click shows or minimizes the main window; without it a left click toggles the preview
        /// window.
        /// </summary>
        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
		{
			if (MainSettings.getCurrent().WindowSettings.UseMiddleMouseOnTaskbaricon)
			{
				if (e.Button == MouseButtons.Middle)
				{
					// The popup is closed only when it is visible and set to stay open; in every
					// other case ShowPopup is called.
					if (TaskbarPreviewWindow.PopupVisible && TaskbarPreviewWindow.StayOpen)
					{
						TaskbarPreviewWindow.ClosePopup(false);
					}
					else
					{
						TaskbarPreviewWindow.ShowPopup();
					}
				}
				if(e.Button == MouseButtons.Left)
                {
                    if (this.WindowState == FormWindowState.Minimized)
                    {
                        this.WindowState = FormWindowState.Normal;
                        this.ShowInTaskbar = true;
                    }
                    else
                    {
                        // ShowInTaskbar is changed before minimizing, in the same order as the
                        // tray menu's hide item.
                        if (MainSettings.getCurrent().WindowSettings.MinimizeToTray) this.ShowInTaskbar = false;
                        this.WindowState = FormWindowState.Minimized;
                    }
                }
			}
			else if (e.Button == MouseButtons.Left)
			{
				if (TaskbarPreviewWindow.PopupVisible && TaskbarPreviewWindow.StayOpen)
				{
					TaskbarPreviewWindow.ClosePopup(false);
				}
				else
				{
					TaskbarPreviewWindow.ShowPopup();
				}
			}
		}

		/// <summary>
		/// The tray menu is rebuilt on right mouse down, before the context menu is shown.
		/// </summary>
		private void notifyIcon_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				updateNotifyIcon();
		}

		/// <summary>
		/// Tooltip text is the product name plus, when the summed deltas are above zero, a
		/// bandwidth line: deltas of 1500 and 500 give a line with SizeSuffix(2000) followed by
		/// "/s".
		/// </summary>
		private string getNotifyIconText(Dictionary<PlaylistEntry, long> deltaBytes)
		{
			var text = new StringBuilder();
			text.AppendLine(Application.ProductName);

			long overall = 0;
			foreach (var entry in deltaBytes.Keys)
			{
				long delta = deltaBytes[entry];
				overall += delta;
			}
			if (overall > 0)
			{
				text.AppendLine("Overall used bandwidth: " + LansaRio.Common.SizeSuffix(overall) + "/s");
			}
			return text.ToString();
		}


		/// <summary>
		/// Clears the active right-click menu first, so the Closing handlers stop cancelling, then
		/// closes the favourites drop-down if shown and the tray menu if one is open.
		/// </summary>
		private void closeFavouriteMenustrip()
		{
			this.activeContextMenuStrip = null;
			if (this.tSMI_Favourites.DropDown.Visible)
				this.tSMI_Favourites.DropDown.Close();
			if(this.taskbarIconContextMenu != null)
			{
				this.taskbarIconContextMenu.Close();
				this.taskbarIconContextMenu = null;
			}
        }

		/// <summary>
		/// Closing handler for folder right-click menus; unlike closeFavouriteMenustrip it closes
		/// the favourites drop-down without checking whether it is visible.
		/// </summary>
		private void un(object sender, ToolStripDropDownClosingEventArgs e)
		{
			activeContextMenuStrip = null;
			this.tSMI_Favourites.DropDown.Close();
			if (this.taskbarIconContextMenu != null)
			{
				this.taskbarIconContextMenu.Close();
				this.taskbarIconContextMenu = null;
			}
		}

		/// <summary>
		/// Closing handler for favourite right-click menus.
		/// </summary>
		private void uo(object sender, ToolStripDropDownClosingEventArgs e)
		{
			closeFavouriteMenustrip();
		}

		/// <summary>
		/// Raised by the enhanced icon once the pointer has stayed over it; the preview opens only
		/// when ShowPreviewWindowWhenMouseOver is set.
		/// </summary>
		private void notifyIcon1_MouseStays(object sender, EventArgs e)
		{
			if (MainSettings.getCurrent().WindowSettings.ShowPreviewWindowWhenMouseOver)
			{
				TaskbarPreviewWindow.ShowPopup();
			}
		}

		/// <summary>
		/// Leaving the icon closes the preview only under the same setting.
		/// </summary>
		private void notifyIcon1_MouseLeave(object sender, EventArgs e)
		{
			if (MainSettings.getCurrent().WindowSettings.ShowPreviewWindowWhenMouseOver)
			{
				TaskbarPreviewWindow.ClosePopup(false);
			}
		}

		/// <summary>
		/// Starts an endless background loop that every two seconds prints, for each task of the
		/// StreamOnlineChecker plugin, its name, command name and "url" trigger parameter to the
		/// console; each click starts one more loop.
		/// </summary>
		private void tsmi_startnamedpipe_Click(object sender, EventArgs e)
		{
			Task.Run(() =>
			{
				while (true)
				{
					Thread.Sleep(2000);
					List<TaskWrapper> tasks = MainController.getInstance().taskManager.GetAllTasks(TeltaVo.Plugins.EventSources.StreamOnlineChecker.PLUGINNAME);
					Console.WriteLine("\n");
					foreach (TaskWrapper task in tasks)
					{
						Console.WriteLine("Task: " + task.Name + " \t\tattached command: " + task.AttachedMacro.CommandName + "\t\t\tURL: " + task.Trigger.TriggerParams["url"]);
					}
				}
			});
		}
		/// <summary>
		/// Enqueues four InformUser commands, each carrying a name and an address.
		/// </summary>
		private void tsmi_Debug_togglePlayer_Click(object sender, EventArgs e)
		{
			var stream1 = new TeltaVo.Controller.Commands.GUI.InformUser("stream1", null, "https://twitch.tv/examplechannel1");
			var stream2 = new TeltaVo.Controller.Commands.GUI.InformUser("stream2", null, "https://twitch.tv/examplechannel2");
			var stream3 = new TeltaVo.Controller.Commands.GUI.InformUser("stream3", null, "https://twitch.tv/examplechannel3");
			var stream4 = new TeltaVo.Controller.Commands.GUI.InformUser("stream4", null, "https://twitch.tv/examplechannel4");
			MainController.getInstance().commandQueue.enqueueCommand(stream1);
			MainController.getInstance().commandQueue.enqueueCommand(stream2);
			MainController.getInstance().commandQueue.enqueueCommand(stream3);
			MainController.getInstance().commandQueue.enqueueCommand(stream4);
		}

		/// <summary>
		/// Starts an endless background loop that prints, every second, whether notifications are
		/// allowed; each click starts one more loop.
		/// </summary>
		private void tsmi_Debug_ShowContacts_Click(object sender, EventArgs e)
		{
			Task.Run(() =>
			{
				while (true)
				{
					Thread.Sleep(1000);
					System.Console.WriteLine("Accept notifications: {0}", LansaRio.GUI.Tools.CheckIfNotificationsAllowed());
				}
			});
		}
	}
}
