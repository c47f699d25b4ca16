namespace TeltaVo.View
{
	partial class MainWindow
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tSMI_History = new System.Windows.Forms.ToolStripMenuItem();
			this.tSMI_Favourites = new System.Windows.Forms.ToolStripMenuItem();
			this.tSMI_AddCurrentToFavourite = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_addTofavWithPlayer = new System.Windows.Forms.ToolStripMenuItem();
			this.tSMI_AddPlaylistToFavourites = new System.Windows.Forms.ToolStripMenuItem();
			this.tsMI_EditFavourites = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tSMI_Feeds = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_Connections = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_Tasks = new System.Windows.Forms.ToolStripMenuItem();
			this.Tsmi_Info = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_ShowLog = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_About = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_ActiveLicense = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_watch_Tutorials = new System.Windows.Forms.ToolStripMenuItem();
			this.basicUsageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.usingFavouritesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.usingPlayerProfilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_tut_previewWindow = new System.Windows.Forms.ToolStripMenuItem();
			this.convertingStreamsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_Tut_multiplePlayers = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_Tut_Feeds = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_tut_RemoteControl = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_Tutorial_Connections = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmI_Support = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_Debug = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_startnamedpipe = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_Debug_togglePlayer = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi_Debug_ShowContacts = new System.Windows.Forms.ToolStripMenuItem();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.resolverView1 = new TeltaVo.View.Components.ResolverView();
			this.playerProfileSelector = new TeltaVo.View.Components.PlayerProfileSelector();
			this.playlistManager1 = new TeltaVo.View.Components.PlaylistManager();
			this.qualitySelector1 = new TeltaVo.View.Components.QualitySelector();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.notifyIcon1 = new TeltaVo.View.Controls.EnhancedNotifyIcon();
			this.tsmi_createIssue = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.settingsToolStripMenuItem,
			this.tSMI_History,
			this.tSMI_Favourites,
			this.tSMI_Feeds,
			this.tsmi_Connections,
			this.tsmi_Tasks,
			this.Tsmi_Info,
			this.tsmi_Debug});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
			this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.menuStrip1.Size = new System.Drawing.Size(370, 24);
			this.menuStrip1.TabIndex = 6;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// settingsToolStripMenuItem
			// 
			this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
			this.settingsToolStripMenuItem.Padding = new System.Windows.Forms.Padding(0);
			this.settingsToolStripMenuItem.Size = new System.Drawing.Size(50, 20);
			this.settingsToolStripMenuItem.Text = "Settings";
			this.settingsToolStripMenuItem.DropDownOpening += new System.EventHandler(this.settingsToolStripMenuItem_DropDownOpening);
			// 
			// tSMI_History
			// 
			this.tSMI_History.Name = "tSMI_History";
			this.tSMI_History.Padding = new System.Windows.Forms.Padding(0);
			this.tSMI_History.Size = new System.Drawing.Size(45, 20);
			this.tSMI_History.Text = "History";
			this.tSMI_History.DropDownOpening += new System.EventHandler(this.tSMI_History_DropDownOpening);
			// 
			// tSMI_Favourites
			// 
			this.tSMI_Favourites.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tSMI_AddCurrentToFavourite,
			this.tsmi_addTofavWithPlayer,
			this.tSMI_AddPlaylistToFavourites,
			this.tsMI_EditFavourites,
			this.toolStripSeparator1});
			this.tSMI_Favourites.Name = "tSMI_Favourites";
			this.tSMI_Favourites.Padding = new System.Windows.Forms.Padding(0);
			this.tSMI_Favourites.Size = new System.Drawing.Size(62, 20);
			this.tSMI_Favourites.Text = "Favourites";
			this.tSMI_Favourites.MouseEnter += new System.EventHandler(this.tSMI_Favourites_MouseEnter);
			// 
			// tSMI_AddCurrentToFavourite
			// 
			this.tSMI_AddCurrentToFavourite.Name = "tSMI_AddCurrentToFavourite";
			this.tSMI_AddCurrentToFavourite.Size = new System.Drawing.Size(225, 22);
			this.tSMI_AddCurrentToFavourite.Text = "Add selected to favourites";
			this.tSMI_AddCurrentToFavourite.Click += new System.EventHandler(this.tSMI_AddCurrentToFavourite_Click);
			// 
			// tsmi_addTofavWithPlayer
			// 
			this.tsmi_addTofavWithPlayer.Name = "tsmi_addTofavWithPlayer";
			this.tsmi_addTofavWithPlayer.Size = new System.Drawing.Size(225, 22);
			this.tsmi_addTofavWithPlayer.Text = "Add selected with player profile";
			this.tsmi_addTofavWithPlayer.Click += new System.EventHandler(this.tsmi_addTofavWithPlayer_Click);
			// 
			// tSMI_AddPlaylistToFavourites
			// 
			this.tSMI_AddPlaylistToFavourites.Name = "tSMI_AddPlaylistToFavourites";
			this.tSMI_AddPlaylistToFavourites.Size = new System.Drawing.Size(225, 22);
			this.tSMI_AddPlaylistToFavourites.Text = "Add Playlist to favourites";
			this.tSMI_AddPlaylistToFavourites.Click += new System.EventHandler(this.tSMI_AddPlaylistToFavourites_Click);
			// 
			// tsMI_EditFavourites
			// 
			this.tsMI_EditFavourites.Image = global::TeltaVo.Properties.Resources.Settings;
			this.tsMI_EditFavourites.Name = "tsMI_EditFavourites";
			this.tsMI_EditFavourites.Size = new System.Drawing.Size(225, 22);
			this.tsMI_EditFavourites.Text = "Edit favourites";
			this.tsMI_EditFavourites.Click += new System.EventHandler(this.tsMI_EditFavourites_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(222, 6);
			// 
			// tSMI_Feeds
			// 
			this.tSMI_Feeds.Name = "tSMI_Feeds";
			this.tSMI_Feeds.Padding = new System.Windows.Forms.Padding(0);
			this.tSMI_Feeds.Size = new System.Drawing.Size(40, 20);
			this.tSMI_Feeds.Text = "Feeds";
			// 
			// tsmi_Connections
			// 
			this.tsmi_Connections.CheckOnClick = true;
			this.tsmi_Connections.Name = "tsmi_Connections";
			this.tsmi_Connections.Padding = new System.Windows.Forms.Padding(0);
			this.tsmi_Connections.Size = new System.Drawing.Size(70, 20);
			this.tsmi_Connections.Text = "Connections";
			this.tsmi_Connections.Click += new System.EventHandler(this.tsmi_Connections_Click);
			// 
			// tsmi_Tasks
			// 
			this.tsmi_Tasks.CheckOnClick = true;
			this.tsmi_Tasks.Name = "tsmi_Tasks";
			this.tsmi_Tasks.Padding = new System.Windows.Forms.Padding(0);
			this.tsmi_Tasks.Size = new System.Drawing.Size(38, 20);
			this.tsmi_Tasks.Text = "Tasks";
			this.tsmi_Tasks.Click += new System.EventHandler(this.tsmi_Tasks_Click);
			// 
			// Tsmi_Info
			// 
			this.Tsmi_Info.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsmi_ShowLog,
			this.tsmi_About,
			this.tsmi_ActiveLicense,
			this.tsmi_watch_Tutorials,
			this.tsmI_Support,
			this.tsmi_createIssue});
			this.Tsmi_Info.Name = "Tsmi_Info";
			this.Tsmi_Info.Padding = new System.Windows.Forms.Padding(0);
			this.Tsmi_Info.Size = new System.Drawing.Size(31, 20);
			this.Tsmi_Info.Text = "Info";
			// 
			// tsmi_ShowLog
			// 
			this.tsmi_ShowLog.Image = global::TeltaVo.Properties.Resources.history;
			this.tsmi_ShowLog.Name = "tsmi_ShowLog";
			this.tsmi_ShowLog.Size = new System.Drawing.Size(167, 22);
			this.tsmi_ShowLog.Text = "Show log";
			this.tsmi_ShowLog.Click += new System.EventHandler(this.tsmi_ShowLog_Click);
			// 
			// tsmi_About
			// 
			this.tsmi_About.Image = global::TeltaVo.Properties.Resources.icon_Random;
			this.tsmi_About.Name = "tsmi_About";
			this.tsmi_About.Size = new System.Drawing.Size(167, 22);
			this.tsmi_About.Text = "About";
			this.tsmi_About.Click += new System.EventHandler(this.tsmi_About_Click);
			// 
			// tsmi_ActiveLicense
			// 
			this.tsmi_ActiveLicense.Name = "tsmi_ActiveLicense";
			this.tsmi_ActiveLicense.Size = new System.Drawing.Size(167, 22);
			this.tsmi_ActiveLicense.Text = "Show active license";
			this.tsmi_ActiveLicense.Click += new System.EventHandler(this.tsmi_ActiveLicense_Click);
			// 
			// tsmi_watch_Tutorials
			// 
			this.tsmi_watch_Tutorials.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.basicUsageToolStripMenuItem,
			this.usingFavouritesToolStripMenuItem,
			this.usingPlayerProfilesToolStripMenuItem,
			this.tsmi_tut_previewWindow,
			this.convertingStreamsToolStripMenuItem,
			this.tsmi_Tut_multiplePlayers,
			this.tsmi_Tut_Feeds,
			this.tsmi_tut_RemoteControl,
			this.tsmi_Tutorial_Connections});
			this.tsmi_watch_Tutorials.Image = global::TeltaVo.Properties.Resources.icon_playDirectly;
			this.tsmi_watch_Tutorials.Name = "tsmi_watch_Tutorials";
			this.tsmi_watch_Tutorials.Size = new System.Drawing.Size(167, 22);
			this.tsmi_watch_Tutorials.Text = "Watch tutorial";
			this.tsmi_watch_Tutorials.ToolTipText = "Clicking on an entry starts a tuorial video";
			// 
			// basicUsageToolStripMenuItem
			// 
			this.basicUsageToolStripMenuItem.Name = "basicUsageToolStripMenuItem";
			this.basicUsageToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
			this.basicUsageToolStripMenuItem.Text = "Basic Usage";
			this.basicUsageToolStripMenuItem.Click += new System.EventHandler(this.basicUsageToolStripMenuItem_Click);
			// 
			// usingFavouritesToolStripMenuItem
			// 
			this.usingFavouritesToolStripMenuItem.Name = "usingFavouritesToolStripMenuItem";
			this.usingFavouritesToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
			this.usingFavouritesToolStripMenuItem.Text = "Using favourites";
			this.usingFavouritesToolStripMenuItem.Click += new System.EventHandler(this.usingFavouritesToolStripMenuItem_Click);
			// 
			// usingPlayerProfilesToolStripMenuItem
			// 
			this.usingPlayerProfilesToolStripMenuItem.Name = "usingPlayerProfilesToolStripMenuItem";
			this.usingPlayerProfilesToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
			this.usingPlayerProfilesToolStripMenuItem.Text = "Using Player profiles";
			this.usingPlayerProfilesToolStripMenuItem.Click += new System.EventHandler(this.usingPlayerProfilesToolStripMenuItem_Click);
			// 
			// tsmi_tut_previewWindow
			// 
			this.tsmi_tut_previewWindow.Name = "tsmi_tut_previewWindow";
			this.tsmi_tut_previewWindow.Size = new System.Drawing.Size(171, 22);
			this.tsmi_tut_previewWindow.Text = "Preview window";
			this.tsmi_tut_previewWindow.Click += new System.EventHandler(this.tsmi_tut_previewWindow_Click);
			// 
			// convertingStreamsToolStripMenuItem
			// 
			this.convertingStreamsToolStripMenuItem.Name = "convertingStreamsToolStripMenuItem";
			this.convertingStreamsToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
			this.convertingStreamsToolStripMenuItem.Text = "Converting streams";
			this.convertingStreamsToolStripMenuItem.Click += new System.EventHandler(this.convertingStreamsToolStripMenuItem_Click);
			// 
			// tsmi_Tut_multiplePlayers
			// 
			this.tsmi_Tut_multiplePlayers.Name = "tsmi_Tut_multiplePlayers";
			this.tsmi_Tut_multiplePlayers.Size = new System.Drawing.Size(171, 22);
			this.tsmi_Tut_multiplePlayers.Text = "Multiple players";
			this.tsmi_Tut_multiplePlayers.Click += new System.EventHandler(this.tsmi_Tut_multiplePlayers_Click);
			// 
			// tsmi_Tut_Feeds
			// 
			this.tsmi_Tut_Feeds.Name = "tsmi_Tut_Feeds";
			this.tsmi_Tut_Feeds.Size = new System.Drawing.Size(171, 22);
			this.tsmi_Tut_Feeds.Text = "Using Feeds";
			this.tsmi_Tut_Feeds.Click += new System.EventHandler(this.tsmi_Tut_Feeds_Click);
			// 
			// tsmi_tut_RemoteControl
			// 
			this.tsmi_tut_RemoteControl.Name = "tsmi_tut_RemoteControl";
			this.tsmi_tut_RemoteControl.Size = new System.Drawing.Size(171, 22);
			this.tsmi_tut_RemoteControl.Text = "Remote control";
			this.tsmi_tut_RemoteControl.Click += new System.EventHandler(this.tsmi_tut_RemoteControl_Click);
			// 
			// tsmi_Tutorial_Connections
			// 
			this.tsmi_Tutorial_Connections.Name = "tsmi_Tutorial_Connections";
			this.tsmi_Tutorial_Connections.Size = new System.Drawing.Size(171, 22);
			this.tsmi_Tutorial_Connections.Text = "Connections";
			this.tsmi_Tutorial_Connections.Click += new System.EventHandler(this.tsmi_Tutorial_Connections_Click);
			// 
			// tsmI_Support
			// 
			this.tsmI_Support.Image = global::TeltaVo.Properties.Resources.Support;
			this.tsmI_Support.Name = "tsmI_Support";
			this.tsmI_Support.Size = new System.Drawing.Size(167, 22);
			this.tsmI_Support.Text = "Support";
			this.tsmI_Support.Click += new System.EventHandler(this.tsmI_Support_Click);
			// 
			// tsmi_Debug
			// 
			this.tsmi_Debug.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsmi_startnamedpipe,
			this.tsmi_Debug_togglePlayer,
			this.tsmi_Debug_ShowContacts});
			this.tsmi_Debug.Enabled = false;
			this.tsmi_Debug.Name = "tsmi_Debug";
			this.tsmi_Debug.Padding = new System.Windows.Forms.Padding(0);
			this.tsmi_Debug.Size = new System.Drawing.Size(42, 20);
			this.tsmi_Debug.Text = "Debug";
			this.tsmi_Debug.Visible = false;
			// 
			// tsmi_startnamedpipe
			// 
			this.tsmi_startnamedpipe.Name = "tsmi_startnamedpipe";
			this.tsmi_startnamedpipe.Size = new System.Drawing.Size(178, 22);
			this.tsmi_startnamedpipe.Text = "Start namedpipe";
			this.tsmi_startnamedpipe.Click += new System.EventHandler(this.tsmi_startnamedpipe_Click);
			// 
			// tsmi_Debug_togglePlayer
			// 
			this.tsmi_Debug_togglePlayer.Name = "tsmi_Debug_togglePlayer";
			this.tsmi_Debug_togglePlayer.Size = new System.Drawing.Size(178, 22);
			this.tsmi_Debug_togglePlayer.Text = "hide/show first player";
			this.tsmi_Debug_togglePlayer.Click += new System.EventHandler(this.tsmi_Debug_togglePlayer_Click);
			// 
			// tsmi_Debug_ShowContacts
			// 
			this.tsmi_Debug_ShowContacts.Name = "tsmi_Debug_ShowContacts";
			this.tsmi_Debug_ShowContacts.Size = new System.Drawing.Size(178, 22);
			this.tsmi_Debug_ShowContacts.Text = "Show contacts";
			this.tsmi_Debug_ShowContacts.Click += new System.EventHandler(this.tsmi_Debug_ShowContacts_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.resolverView1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.playerProfileSelector, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.playlistManager1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.qualitySelector1, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 24);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(370, 334);
			this.tableLayoutPanel1.TabIndex = 29;
			// 
			// resolverView1
			// 
			this.resolverView1.CurrentText = "";
			this.resolverView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.resolverView1.Location = new System.Drawing.Point(3, 3);
			this.resolverView1.MaxDropdownHeight = 0;
			this.resolverView1.Name = "resolverView1";
			this.resolverView1.ShowFavouriteButton = true;
			this.resolverView1.Size = new System.Drawing.Size(364, 26);
			this.resolverView1.TabIndex = 28;
			this.resolverView1.Tasks = null;
			this.resolverView1.UseDarkmode = false;
			// 
			// playerProfileSelector
			// 
			this.playerProfileSelector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.playerProfileSelector.Location = new System.Drawing.Point(3, 307);
			this.playerProfileSelector.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.playerProfileSelector.Name = "playerProfileSelector";
			this.playerProfileSelector.Size = new System.Drawing.Size(364, 27);
			this.playerProfileSelector.TabIndex = 19;
			this.playerProfileSelector.UseDarkmode = false;
			// 
			// playlistManager1
			// 
			this.playlistManager1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.playlistManager1.Location = new System.Drawing.Point(3, 35);
			this.playlistManager1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.playlistManager1.MarkedEntry = null;
			this.playlistManager1.Name = "playlistManager1";
			this.playlistManager1.ShowRecordingTime = false;
			this.playlistManager1.Size = new System.Drawing.Size(364, 245);
			this.playlistManager1.TabIndex = 21;
			this.playlistManager1.UseDarkmode = false;
			// 
			// qualitySelector1
			// 
			this.qualitySelector1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.qualitySelector1.Location = new System.Drawing.Point(3, 280);
			this.qualitySelector1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.qualitySelector1.Name = "qualitySelector1";
			this.qualitySelector1.Size = new System.Drawing.Size(364, 27);
			this.qualitySelector1.StreamInformation = null;
			this.qualitySelector1.TabIndex = 23;
			this.qualitySelector1.UseDarkmode = false;
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.None;
			this.notifyIcon1.ContextMenu = null;
			this.notifyIcon1.ContextMenuStrip = null;
			this.notifyIcon1.Icon = null;
			this.notifyIcon1.MS_TillMouseStaysFired = 100;
			this.notifyIcon1.Tag = null;
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.MouseLeave += new System.EventHandler(this.notifyIcon1_MouseLeave);
			this.notifyIcon1.MouseStays += new System.EventHandler(this.notifyIcon1_MouseStays);
			this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
			this.notifyIcon1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDown);
			// 
			// tsmi_createIssue
			// 
			this.tsmi_createIssue.Name = "tsmi_createIssue";
			this.tsmi_createIssue.Size = new System.Drawing.Size(167, 22);
			this.tsmi_createIssue.Text = "Create an issue";
			this.tsmi_createIssue.Click += new System.EventHandler(this.tsmi_createIssue_Click);
			// 
			// MainWindow
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(370, 358);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.MinimumSize = new System.Drawing.Size(336, 220);
			this.Name = "MainWindow";
			this.Text = "TeltaVo";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainWindow_FormClosing);
			this.Load += new System.EventHandler(this.MainWindow_Load);
			this.Shown += new System.EventHandler(this.MainWindow_Shown);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainWindow_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainWindow_DragEnter);
			this.Resize += new System.EventHandler(this.MainWindow_Resize);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem tSMI_History;
		private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem tSMI_Favourites;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem tSMI_AddCurrentToFavourite;
		private TeltaVo.View.Components.QualitySelector qualitySelector1;
		public TeltaVo.View.Components.PlaylistManager playlistManager1;
		public TeltaVo.View.Components.PlayerProfileSelector playerProfileSelector;
		private TeltaVo.View.Controls.EnhancedNotifyIcon notifyIcon1;
		private System.Windows.Forms.ToolStripMenuItem tsMI_EditFavourites;
		private System.Windows.Forms.ToolStripMenuItem tSMI_AddPlaylistToFavourites;
		private System.Windows.Forms.ToolStripMenuItem tsmi_Debug;
		private TeltaVo.View.Components.ResolverView resolverView1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ToolStripMenuItem tsmi_addTofavWithPlayer;
		private System.Windows.Forms.ToolStripMenuItem Tsmi_Info;
		private System.Windows.Forms.ToolStripMenuItem tsmi_About;
		private System.Windows.Forms.ToolStripMenuItem tsmi_ShowLog;
		private System.Windows.Forms.ToolStripMenuItem tSMI_Feeds;
		private System.Windows.Forms.ToolStripMenuItem tsmi_ActiveLicense;
		private System.Windows.Forms.ToolStripMenuItem tsmi_startnamedpipe;
		private System.Windows.Forms.ToolStripMenuItem tsmi_watch_Tutorials;
		private System.Windows.Forms.ToolStripMenuItem basicUsageToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem usingFavouritesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem usingPlayerProfilesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem convertingStreamsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem tsmi_Tut_multiplePlayers;
		private System.Windows.Forms.ToolStripMenuItem tsmi_Tut_Feeds;
		private System.Windows.Forms.ToolStripMenuItem tsmi_tut_RemoteControl;
		private System.Windows.Forms.ToolStripMenuItem tsmi_tut_previewWindow;
		private System.Windows.Forms.ToolStripMenuItem tsmi_Debug_togglePlayer;
		private System.Windows.Forms.ToolStripMenuItem tsmi_Debug_ShowContacts;
		private System.Windows.Forms.ToolStripMenuItem tsmi_Connections;
		private System.Windows.Forms.ToolStripMenuItem tsmi_Tutorial_Connections;
		private System.Windows.Forms.ToolStripMenuItem tsmI_Support;
		private System.Windows.Forms.ToolStripMenuItem tsmi_Tasks;
		private System.Windows.Forms.ToolStripMenuItem tsmi_createIssue;
	}
}
