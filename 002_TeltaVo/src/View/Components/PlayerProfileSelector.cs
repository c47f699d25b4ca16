/*
 * Shows a "default" entry followed by every stored player profile in a combo box, and turns user
 * actions into commands on the main controller's command queue instead of changing settings
 * directly. Selecting an item, or adding, editing or removing a profile through the settings
 * button's context menu, enqueues SelectPlayerProfile, AddPlayerProfile, EditPlayerProfile,
 * RemovePlayerProfile and SaveSettings commands. The player manager's
 * SelectedPlayerProfile_Changed event feeds back in, rebuilding the list and reselecting by name.
 * The two flags below guard the handlers while the list is rebuilt or while running in the
 * designer.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Controller.Commands.Settings;

namespace TeltaVo.View.Components
{
	public partial class PlayerProfileSelector : UserControl
	{
		/// <summary>
		/// Stays false in the designer, so the click handler, the index-change handler and the
		/// SelectedPlayerProfile setter do nothing there.
		/// </summary>
		private bool initialized = false;
		/// <summary>
		/// True only while updatePlayerprofiles(int) refills the combo box, so the selection
		/// changes it causes don't enqueue SelectPlayerProfile commands.
		/// </summary>
		private bool ignoreChange = false;

        private ToolTip toolTip1 = new ToolTip();

		public PlayerProfileSelector()
		{
			this.InitializeComponent();

            // Returns before any access to MainController or MainSettings, leaving initialized
            // false.
            if (this.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
				return;

			this.initialized = true;

            if (!MainController.licenseManagment.HasFullLicense)
            {
                this.toolTip1.AutoPopDelay = 5000;
                this.toolTip1.InitialDelay = 100;
                this.toolTip1.ReshowDelay = 500;
                this.toolTip1.ShowAlways = true;

                this.toolTip1.SetToolTip(this.b_settings, "You can only add one player profile in the free version");
            }

			// FindIndex gives -1 when nothing matches, and +1 turns that into index 0, the
			// "default" entry; a match at profile index 2 becomes combo index 3 because "default"
			// occupies index 0.
			int selectedIndex = MainSettings.getCurrent().PlayerProfiles.FindIndex((pp) => (pp.ToString() == MainSettings.getCurrent().WindowSettings.LastSelectedPlayer));
			this.updatePlayerprofiles(selectedIndex + 1);

			MainController.getInstance().playerManager.SelectedPlayerProfile_Changed += this.PlayerProfileSelector_SelectedPlayerProfileChange;
		}

		private void PlayerProfileSelector_SelectedPlayerProfileChange(PlayerProfile plp)
		{
			// updatePlayerprofiles(string) calls Invoke, which needs a window handle, so events
			// arriving before the handle exists are dropped.
			if (!this.IsHandleCreated)
				return;

			this.updatePlayerprofiles(plp.Name);
		}

        private bool darkmode = false;
        public bool UseDarkmode
        {
            get { return this.darkmode; }
            set
            {
                // An unchanged value returns early, so colours and child controls are only touched
                // on a real switch.
                if (this.darkmode == value)
                    return;

                if (value)
                {
                    this.BackColor = WindowSettings.BackgroundColor_Dark;
                    this.ForeColor = WindowSettings.ForegroundColor_Dark;
                }
                else
                {
                    this.BackColor = SystemColors.Control;
                    this.ForeColor = SystemColors.ControlText;
                }

                this.b_settings.UseDarkmode = value;
                this.cb_PlayerProfil.UseDarkmode = value;

                this.darkmode = value;
            }
        }

        private void b_settings_Click(object sender, EventArgs e)
		{
			if (!this.initialized)
				return;

			Button sender_button = (Button)sender;
			// The menu is built on every click, so its enabled states reflect the current license,
			// profile count and selection.
			ContextMenuStrip settingsMenu = this.createContextMenu();
			settingsMenu.Show(sender_button, new Point(0, sender_button.Bounds.Bottom));
		}

		private ContextMenuStrip createContextMenu()
		{
			ContextMenuStrip contMenu = new ContextMenuStrip();
			contMenu.Renderer = new CustomMenuItemRender(this.darkmode);

			ToolStripMenuItem addPlayerProfile = new ToolStripMenuItem("add new", Properties.Resources.add, (object sender, EventArgs ev) =>
			{
				this.addPP();
			});
            // Without a full license, adding is allowed only while no profile is stored; "default"
            // is not in PlayerProfiles and does not count.
            addPlayerProfile.Enabled = MainController.licenseManagment.HasFullLicense || MainSettings.getCurrent().PlayerProfiles.Count < 1;
			contMenu.Items.Add(addPlayerProfile);

			ToolStripMenuItem editPlayerProfile = new ToolStripMenuItem("edit selected", null, (object sender, EventArgs ev) =>
			{
				this.editPP(this.cb_PlayerProfil.SelectedItem as PlayerProfile);
			});
			contMenu.Items.Add(editPlayerProfile);

			ToolStripMenuItem removePlayerProfile = new ToolStripMenuItem("remove selected", Properties.Resources.Remove, (object sender, EventArgs ev) =>
			{
				this.removePP(cb_PlayerProfil.SelectedItem as PlayerProfile);
			});
			// "default" is a string item, not a PlayerProfile, so it cannot be removed.
			removePlayerProfile.Enabled = this.cb_PlayerProfil.SelectedItem is PlayerProfile;

			contMenu.Items.Add(removePlayerProfile);

			return contMenu;
		}

		private void addPP()
		{
			List<string> currentNames = new List<string>();
			foreach (PlayerProfile pp in MainSettings.getCurrent().PlayerProfiles)
			{
				currentNames.Add(pp.Name);
			}

			// The new profile copies the current selection (or the default profile) under a name
			// not already in currentNames.
			PlayerProfileDialog dial = new PlayerProfileDialog(this.SelectedPlayerProfile.getCopy(LansaRio.Common.getNextFreeName(currentNames, "new Player Profil", false)), currentNames);
			if (dial.ShowDialog() == DialogResult.OK)
			{
				// Added, then saved, then selected, in queue order.
				MainController.getInstance().commandQueue.enqueueCommand(new AddPlayerProfile(dial.Result));
				MainController.getInstance().commandQueue.enqueueCommand(new SaveSettings(null));
				MainController.getInstance().commandQueue.enqueueCommand(new SelectPlayerProfile(dial.Result));
			}
		}

		private void editPP(PlayerProfile pp)
		{
			// A null profile means the "default" entry is selected; the else branch edits a
			// profile built from the default player plugin's settings, with renaming disabled.
			if (pp != null)
			{
				// The dialog works on a copy, so the stored profile changes only through the
				// EditPlayerProfile command after OK.
				PlayerProfile ppCopy = pp.getCopy(null);

				List<string> currentNames = new List<string>();
				foreach (PlayerProfile pp2 in MainSettings.getCurrent().PlayerProfiles)
				{
					currentNames.Add(pp2.Name);
				}

				PlayerProfileDialog dial = new PlayerProfileDialog(ppCopy, currentNames);
				if (dial.ShowDialog() == DialogResult.OK)
				{
					EditPlayerProfile ppChange = new EditPlayerProfile(pp, dial.Result);
					MainController.getInstance().commandQueue.enqueueCommand(ppChange);
					MainController.getInstance().commandQueue.enqueueCommand(new SaveSettings(null));
				}
			}
			else
			{
				PluginSettings defaultSettings = PluginFactory.getInstance().Default_PlayerPlugin.Settings;
				PlayerProfile defaultPP = new PlayerProfile("default", defaultSettings);
				PlayerProfile defaultPPCopy = defaultPP.getCopy(null);

				PlayerProfileDialog dial = new PlayerProfileDialog(defaultPPCopy, null)
				{
					AllowNameChange = false
				};
				if (dial.ShowDialog() == DialogResult.OK)
				{
					EditPlayerProfile ppChange = new EditPlayerProfile(dial.Result, null);
					MainController.getInstance().commandQueue.enqueueCommand(ppChange);
					MainController.getInstance().commandQueue.enqueueCommand(new SaveSettings(null));
				}
			}
		}

		private void removePP(PlayerProfile pp)
		{
			if (pp != null)
			{
				// Removal runs wrapped inside the SaveSettings command; the list is then rebuilt
				// at index 0, so the default profile is the one selected.
				MainController.getInstance().commandQueue.enqueueCommand(new SaveSettings(new RemovePlayerProfile(pp)));
				this.updatePlayerprofiles();
				MainController.getInstance().commandQueue.enqueueCommand(new SelectPlayerProfile(this.SelectedPlayerProfile));
			}
		}

		private void updatePlayerprofiles(string ppName)
		{
			int selectedIndex = MainSettings.getCurrent().PlayerProfiles.FindIndex((pp) => (pp.Name == ppName));
			// Invoke runs the rebuild on the control's UI thread, since this is reached from the
			// player manager's event.
			this.Invoke(new Action(() => 
			{
				this.updatePlayerprofiles(selectedIndex + 1);
			}));
		}

        /// <summary>
        /// Index 0 is always the "default" string entry; profile i sits at index i + 1.
        /// </summary>
        private void updatePlayerprofiles(int index = 0)
        {
			this.ignoreChange = true;
			this.cb_PlayerProfil.Items.Clear();

			this.cb_PlayerProfil.Items.Add("default");
            this.cb_PlayerProfil.Items.AddRange(MainSettings.getCurrent().PlayerProfiles.ToArray());
            this.cb_PlayerProfil.SelectedIndex = index;
			this.ignoreChange = false;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PlayerProfile SelectedPlayerProfile
		{
			get
			{
                if (this.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                    return null;

                // With "default" or nothing selected, the shared default profile is returned
                // instead of null.
                if (!(this.cb_PlayerProfil.SelectedItem is PlayerProfile pp))
					return this.getDefaultPlayerProfile();

				return pp;
			}
			set
			{
				if (!this.initialized)
					return;

				// Null selects the "default" entry and enqueues a SelectPlayerProfile with no
				// profile.
				if(value == null)
				{
					this.cb_PlayerProfil.SelectedIndex = 0;
					MainController.getInstance().commandQueue.enqueueCommand(new SelectPlayerProfile());
					return;
				}

				bool fund = false;
				// Items are matched with Equals; a value not in the list is appended and selected
				// as the last item.
				foreach (object pluginItem in this.cb_PlayerProfil.Items)
				{
					if (!(pluginItem is PlayerProfile tmpPluginItem))
						continue;

					if (!tmpPluginItem.Equals(value))
						continue;

					this.cb_PlayerProfil.SelectedItem = pluginItem;
					MainController.getInstance().commandQueue.enqueueCommand(new SelectPlayerProfile(pluginItem as PlayerProfile));
					fund = true;
					break;
				}

				if (!fund)
				{
					this.cb_PlayerProfil.Items.Add(value);
					MainController.getInstance().commandQueue.enqueueCommand(new SelectPlayerProfile(value));

					this.cb_PlayerProfil.SelectedIndex = this.cb_PlayerProfil.Items.Count - 1;
				}
			}
		}
		
        private PlayerProfile getDefaultPlayerProfile()
        {
            return PlayerProfile.getDefaultPlayerProfile();
        }

        internal void ApplySettings()
		{
			// Re-sends the current selection, which is the default profile when "default" is
			// chosen.
			MainController.getInstance().commandQueue.enqueueCommand(new SelectPlayerProfile(this.SelectedPlayerProfile));
		}

		private void cb_PlayerProfil_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skips the index changes caused by rebuilding the list, so only user choices enqueue
			// a selection.
			if (this.ignoreChange)
				return;

			if (!this.initialized)
				return;

			MainController.getInstance().commandQueue.enqueueCommand(new SelectPlayerProfile(this.SelectedPlayerProfile));
		}
	}
}
