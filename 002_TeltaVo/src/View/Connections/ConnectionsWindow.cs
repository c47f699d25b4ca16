/*
 * Shows a side window, docked against the main window's right edge, that lists connections and
 * contacts in a tree and offers menus to add connection profiles, start connections, open settings
 * and toggle mute. On load it fills the tree from the connection manager, subscribes the tree and
 * the mute handler to the manager's events, and starts following the main window's moves,
 * minimising and topmost state. Closing the form removes those same subscriptions. The static
 * builders getAddItems and getConnectionItems make fresh menu items from the current settings on
 * each call, and the window rebuilds its Add and Connect drop-downs on every hover. The mute icon
 * is picked from the manager's Muted flag and the current dark mode.
 */
using LansaRio.GUI;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Connections;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Plugins.Connection;
using TeltaVo.Properties;
using TeltaVo.View.Common;
using TeltaVo.View.SetupWizard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Connections
{
    public class ConnectionsWindow : Form
    {
        private bool _usedarkmode;
        /// <summary>
        /// Switching mode recolours the menu, the form and the tree, and sets the tree's own
        /// Darkmode flag.
        /// </summary>
        public bool UseDarkmode
        {
            get
            {
                return _usedarkmode;
            }
            set
            {
                if (value)
                {
                    menuStrip1.ForeColor = WindowSettings.ForegroundColor_Dark;
                    menuStrip1.BackColor = WindowSettings.BackgroundColor_Dark;
                    menuStrip1.Renderer = new CustomMenuItemRender(true);
                    this.ForeColor = WindowSettings.ForegroundColor_Dark;
                    this.BackColor = WindowSettings.BackgroundColor_Dark;
                    contactsTreeView.ForeColor = WindowSettings.ForegroundColor_Dark;
                    contactsTreeView.BackColor = WindowSettings.BackgroundColor_Dark;
                    // Dark icon variants are built only the first time dark mode is turned on and
                    // then stay cached; light mode keeps using the resource icons, so nothing is
                    // rebuilt when toggling back and forth.
                    if (_image_mute_dark == null)
                        _image_mute_dark = createDarkImage(_image_mute);
                    if (_image_unmute_dark == null)
                        _image_unmute_dark = createDarkImage(_image_unmute);
                }
                else
                {
                    menuStrip1.ForeColor = SystemColors.ControlText;
                    menuStrip1.BackColor = SystemColors.Control;
                    menuStrip1.Renderer = new CustomMenuItemRender(false);
                    this.ForeColor = SystemColors.ControlText;
                    this.BackColor = SystemColors.Control;
                    contactsTreeView.ForeColor = SystemColors.ControlText;
                    contactsTreeView.BackColor = SystemColors.Control;
                }
                contactsTreeView.Darkmode = value;
                _usedarkmode = value;
                // Runs after _usedarkmode is assigned, because connectionManager_MuteChanged reads
                // that field to pick the light or dark icon; swapping the order would show the
                // icon for the previous mode.
                connectionManager_MuteChanged(MainController.getInstance().connectionManager.Muted);
                Invalidate();
            }
        }

        /// <summary>
        /// Light icons come straight from resources; the two dark fields stay null until dark mode
        /// is first enabled.
        /// </summary>
        private Image _image_mute = Resources.icon_Connection_mute;
        private Image _image_unmute = Resources.icon_Connection_unmute;
        private Image _image_mute_dark;
        private Image _image_unmute_dark;

        /// <summary>
        /// Gates MainWindow_Move: only while true does this window follow the main window.
        /// </summary>
        private bool attachedToMainWindow = true;

        private IContainer components = null;
        private TableLayoutPanel tlp;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem tsmi_Add;
        private ToolStripMenuItem tsmi_Connect;
        private ConnectionsTreeView contactsTreeView;
        private ToolStripMenuItem tsmi_Change;
        private ToolStripMenuItem tsmi_Mute;

        public ConnectionsWindow()
        {
            InitializeComponent();
            // Assigning a renderer overrides the System render mode set in InitializeComponent, so
            // the menu starts with the light custom look.
            menuStrip1.Renderer = new CustomMenuItemRender(false);
        }

        /// <summary>
        /// The tree is filled from the current snapshot before the update handlers are attached.
        /// Each subscription here has a matching removal in unregisterWindow, and the window is
        /// placed at the main window's right edge with the same top and height.
        /// </summary>
        private void registerWindow()
        {
            contactsTreeView.refreshTreeview(MainController.getInstance().connectionManager.getConnectionsAndContacts());
            MainController.getInstance().connectionManager.CompleteUpdate += contactsTreeView.ContactManager_CompleteUpdate;
            MainController.getInstance().connectionManager.ConnectionUpdate += contactsTreeView.ContactManager_ConnectionUpdate;
            MainController.getInstance().connectionManager.ContactUpdate += contactsTreeView.connectionManager_ContactUpdate;
            MainController.getInstance().connectionManager.ConnectionDisconnected += contactsTreeView.ContactManager_DisconnectedConnection;
            MainController.getInstance().connectionManager.ConnectionInfoChanged += contactsTreeView.ConnectionManager_ConnectionInfoChanged;
            MainController.getInstance().connectionManager.MuteChanged += connectionManager_MuteChanged;
            MainWindow mainWindow = MainWindow.WindowInstance;
            this.Left = mainWindow.Right;
            this.Top = mainWindow.Top;
            this.Height = mainWindow.Height;
            mainWindow.Move += MainWindow_Move;
            mainWindow.Resize += MainWindow_Resize;
            mainWindow.TopMostChanged += MainWindow_TopMostChanged;
        }

        /// <summary>
        /// Called from FormClosing so the connection manager and the main window stop raising
        /// events into a closed form.
        /// </summary>
        private void unregisterWindow()
        {
            MainController.getInstance().connectionManager.CompleteUpdate -= contactsTreeView.ContactManager_CompleteUpdate;
            MainController.getInstance().connectionManager.ConnectionUpdate -= contactsTreeView.ContactManager_ConnectionUpdate;
            MainController.getInstance().connectionManager.ContactUpdate -= contactsTreeView.connectionManager_ContactUpdate;
            MainController.getInstance().connectionManager.ConnectionDisconnected -= contactsTreeView.ContactManager_DisconnectedConnection;
            MainController.getInstance().connectionManager.ConnectionInfoChanged -= contactsTreeView.ConnectionManager_ConnectionInfoChanged;
            MainController.getInstance().connectionManager.MuteChanged -= connectionManager_MuteChanged;
            MainWindow mainWindow = MainWindow.WindowInstance;
            mainWindow.Move -= MainWindow_Move;
            mainWindow.Resize -= MainWindow_Resize;
            mainWindow.TopMostChanged -= MainWindow_TopMostChanged;
        }

        /// <summary>
        /// Two chained ChangeColor calls, the second working on the first's result: black is mapped
        /// to the dark button foreground, then white to the dark background.
        /// </summary>
        private static Bitmap createDarkImage(Image original)
        {
            var first = (Bitmap)Tools.ChangeColor(original, Color.Black, WindowSettings.ForegroundColorButton_Dark);
            return (Bitmap)Tools.ChangeColor(first, Color.White, WindowSettings.BackgroundColor_Dark);
        }

        /// <summary>
        /// Returns true at once when the plugin's settings already pass checkSettings. Otherwise
        /// the user is asked; answering No returns false, and answering Yes runs the setup GUI for
        /// this one plugin and returns false only if Show_CheckGUI reports false.
        /// </summary>
        private static bool checkSettings(Plugin cp)
        {
            if (!cp.Settings.checkSettings())
            {
                if (MessageBox.Show("The " + cp.Name + " plugin has not been setup yet, want to do it now?", "Connection setup necessary", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    if (!SetupWizard.Tools.Show_CheckGUI(new List<Plugin>() { cp }, false))
                        return false;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// One menu item per available connection plugin, each with the plugin's protocol image.
        /// </summary>
        public static ToolStripMenuItem[] getAddItems()
        {
            List<ToolStripMenuItem> output = new List<ToolStripMenuItem>();
            List<ConnectionPlugin> plugs = MainController.getInstance().connectionManager.getAvailableConnectionPlugins();
            List<ConnectionProfile> availableForConnectionSettings = MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles;
            // Names of the existing profiles, collected once when the menu is built and handed to
            // the edit dialog.
            List<string> usedNames = new List<string>();
            foreach (var item in availableForConnectionSettings)
            {
                usedNames.Add(item.Name);
            }
            foreach (var plugin in plugs)
            {
                ToolStripMenuItem tsmi = new ToolStripMenuItem(plugin.Name);
                tsmi.Click += (s, ev) =>
                {

                    // Stop here if the plugin is not set up and the user declined or the setup did
                    // not succeed.
                    if (!checkSettings(plugin))
                    {
                        return;
                    }

                    ConnectionPlugin cp = (ConnectionPlugin)PluginFactory.getNewInstanceWithCopiedSettings(plugin.Settings);
                    ConnectionPluginSettings setts = cp.ConnectionSettings;
                    // The proposed profile name starts from the plugin's name and is checked
                    // against the names of all saved profiles.
                    string name = LansaRio.Common.getNextFreeName(MainSettings.getCurrent().ConnectionSettings.getConnectionProfilenames(), cp.Name, false);
                    setts.ConnectionName = name;
                    ConnectionEditDialog ced = new ConnectionEditDialog(new ConnectionProfile(name, setts), usedNames, true);
                    // Only an OK from the dialog adds the profile; StartDiretly additionally
                    // queues a Connect command for it.
                    if (ced.ShowDialog() == DialogResult.OK)
                    {
                        MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles.Add(ced.Result);
                        if (ced.StartDiretly)
                            MainController.getInstance().commandQueue.enqueueCommand(new Connect(ced.Result));
                    }
                };
                tsmi.Image = plugin.ProtocolImage;
                output.Add(tsmi);
            }
            return output.ToArray();
        }

        /// <summary>
        /// parent and cms are the menus hosting the items, and either may be null; they are closed
        /// when a connection starts and kept open while an item's right-click menu is shown.
        /// </summary>
        public static ToolStripMenuItem[] getConnectionItems(ToolStripMenuItem parent, ContextMenuStrip cms)
        {
            List<ToolStripMenuItem> output = new List<ToolStripMenuItem>();
            List<ConnectionProfile> availableForConnection = MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles;
            // With no profiles the result is a single disabled hint item, so the drop-down is
            // never empty.
            if (availableForConnection.Count == 0)
            {
                ToolStripMenuItem tsmi = new ToolStripMenuItem("Add a connection first")
                {
                    Enabled = false
                };
                output.Add(tsmi);
                return output.ToArray();
            }

            // A profile counts as running when some live connection's ConnectionName equals the
            // profile's Name; matching is by name only.
            List<string> activeConnections = new List<string>();
            foreach (var item in MainController.getInstance().connectionManager.getConnections())
            {
                activeConnections.Add(item.ConnectionSettings.ConnectionName);
            }
            foreach (var connectionProfile in availableForConnection)
            {
                ToolStripMenuItem tsmi = new ToolStripMenuItem(connectionProfile.Name);
                // Running profiles are shown disabled with the connect icon and get no click or
                // right-click handlers.
                if (activeConnections.Contains(connectionProfile.Name))
                {
                    tsmi.Image = Resources.icon_connect;
                    tsmi.ToolTipText = "Connection is already running";
                    tsmi.Enabled = false;
                }
                else
                {
                    tsmi.Click += (s, ev) =>
                    {
                        // Before connecting, the plugin named by the profile's PluginClass must
                        // pass checkSettings; only then are the host menus closed and the Connect
                        // command queued.
                        if (!checkSettings(PluginFactory.getInstance().getPluginInstance(connectionProfile.Settings.PluginClass)))
                            return;
                        if (parent != null)
                            parent.DropDown.Close();
                        if (cms != null)
                            cms.Close();
                        MainController.getInstance().commandQueue.enqueueCommand(new Connect(connectionProfile));
                    };
                    tsmi.MouseDown += (s, eve) =>
                    {
                        // Declared inside the MouseDown handler, so each right-click gets its own
                        // flag, shared only by the closures created in that same call.
                        ContextMenuStrip activeContextMenuStrip = null;
                        if (eve.Button == MouseButtons.Right)
                        {
                            if (parent != null)
                            {
                                // While this right-click menu is open, the host menu refuses to
                                // close for any reason other than an explicit Close() call, which
                                // keeps it visible under the small menu. The flag is cleared on
                                // every closing attempt.
                                parent.DropDown.Closing += (sender, e) =>
                                {
                                    if (activeContextMenuStrip != null && e.CloseReason != ToolStripDropDownCloseReason.CloseCalled)
                                    {
                                        e.Cancel = true;
                                    }
                                    activeContextMenuStrip = null;
                                };
                            }

                            if (cms != null)
                            {
                                cms.Closing += (sender, e) =>
                                {
                                    if (activeContextMenuStrip != null && e.CloseReason != ToolStripDropDownCloseReason.CloseCalled)
                                    {
                                        e.Cancel = true;
                                    }
                                    activeContextMenuStrip = null;
                                };
                            }

                            ContextMenuStrip cm = new ContextMenuStrip();
                            activeContextMenuStrip = cm;
                            cm.Renderer = new CustomMenuItemRender(false);
                            cm.Items.Add(new ToolStripMenuItem("edit settings", Resources.Settings, (se, ev) =>
                            {
                                // Editing replaces the profile at its own index so the list order
                                // stays the same, then saves the settings; the profile must still
                                // be in the list, as IndexOf returns -1 otherwise.
                                ConnectionEditDialog ced = new ConnectionEditDialog(connectionProfile, null);
                                if (ced.ShowDialog() == DialogResult.OK)
                                {
                                    int ind = MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles.IndexOf(connectionProfile);
                                    MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles.RemoveAt(ind);
                                    MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles.Insert(ind, ced.Result);
                                    MainSettings.getCurrent().saveSettings();
                                }
                            }));

                            // The cursor is converted to the main window's client coordinates and
                            // moved 5 pixels up and left, so the menu opens with the pointer
                            // already inside it; leaving it closes it, via the MouseLeave handler
                            // below.
                            Point pos = MainWindow.WindowInstance.PointToClient(Cursor.Position);
                            pos.Offset(-5, -5);
                            cm.Show(MainWindow.WindowInstance, pos);

                            // Selects the hovered entry and the menu's first item so both show as
                            // highlighted.
                            tsmi.Select();
                            cm.Items[0].Select();

                            cm.MouseLeave += (sender, e) =>
                            {
                                cm.Close();
                            };

                            cm.MouseEnter += (sender, e) =>
                            {
                            };


                            // Clearing the flag first lets the following Close() calls shut the
                            // host menus, so closing the small menu also dismisses the whole menu
                            // chain.
                            cm.Closing += (sender, e) =>
                            {
                                activeContextMenuStrip = null;
                                if (parent != null)
                                    parent.DropDown.Close();
                                if (cms != null)
                                    cms.Close();
                            };
                        }
                    };
                }
                output.Add(tsmi);
            }
            return output.ToArray();
        }


        /// <summary>
        /// Uses the rectangle WindowHelper returns for the main window's handle, so this window
        /// stays glued to its right edge with matching top and height.
        /// </summary>
        private void MainWindow_Move(object sender, EventArgs e)
        {
            if (attachedToMainWindow)
            {
                Rectangle rect = WindowHelper.GetWindowRectangle(((Form)sender).Handle);
                this.Left = rect.Right;
                this.Top = rect.Top;
                this.Height = rect.Height;
            }
        }

        /// <summary>
        /// The taskbar button is shown only while the main window is not minimised.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            Form f = (Form)sender;
            ShowInTaskbar = f.WindowState != FormWindowState.Minimized;
        }

        private void MainWindow_TopMostChanged(bool topmost)
        {
            TopMost = topmost;
        }

        /// <summary>
        /// Rebuilt on every hover so the list reflects plugins and profile names as they are now.
        /// </summary>
        private void tsmi_Add_MouseEnter(object sender, EventArgs e)
        {
            tsmi_Add.DropDownItems.Clear();
            tsmi_Add.DropDownItems.AddRange(getAddItems());
        }

        /// <summary>
        /// Rebuilt on every hover so newly added profiles and running connections show correctly;
        /// tsmi_Connect is passed as the host to close.
        /// </summary>
        private void tsmi_Connect_MouseEnter(object sender, EventArgs e)
        {
            tsmi_Connect.DropDownItems.Clear();
            tsmi_Connect.DropDownItems.AddRange(getConnectionItems(tsmi_Connect, null));
        }

        private void ContactsWindow_Load(object sender, EventArgs e)
        {
            registerWindow();
            // Takes the topmost state from whichever form is active at load time; with no active
            // form the designer default stays.
            Form form = Form.ActiveForm;
            if (form != null)
                TopMost = form.TopMost;
            // Replaces the designer's placeholder icon and tooltip with ones matching the current
            // mute state.
            connectionManager_MuteChanged(MainController.getInstance().connectionManager.Muted);
        }

        private void tsmi_Change_Click(object sender, EventArgs e)
        {
            // Opens modally, so this window waits until the settings dialog closes.
            SettingsWindow x = new SettingsWindow("Connection Settings");
            x.ShowDialog();
        }

        private void tsmi_Mute_Click(object sender, EventArgs e)
        {
            // Only flips the manager's flag; the icon changes when the manager raises MuteChanged,
            // which this window handles.
            MainController.getInstance().connectionManager.Muted = !MainController.getInstance().connectionManager.Muted;
        }

        private void ContactsWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            unregisterWindow();
        }

        /// <summary>
        /// The tooltip names the action a click would perform, which is the opposite of the current
        /// state.
        /// </summary>
        private void connectionManager_MuteChanged(bool muted)
        {
            if (muted)
            {
                tsmi_Mute.Image = _usedarkmode ? _image_mute_dark : _image_mute;
                tsmi_Mute.ToolTipText = "Unmute connection\nCurrently: muted\nIf muted no information about watched streams are sent";
            }
            else
            {
                tsmi_Mute.Image = _usedarkmode ? _image_unmute_dark : _image_unmute;
                tsmi_Mute.ToolTipText = "Mute connection\nCurrently: not muted\nIf muted no information about watched streams are sent";
            }
        }

        /// <summary>
        /// Only the components container is disposed here; the base class disposes the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menu strip and the filling layout panel that holds the tree; the mute item
        /// starts with the light mute icon and a placeholder tooltip until Load updates it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConnectionsWindow));
            this.tlp = new TableLayoutPanel();
            this.menuStrip1 = new MenuStrip();
            this.tsmi_Add = new ToolStripMenuItem();
            this.tsmi_Connect = new ToolStripMenuItem();
            this.tsmi_Change = new ToolStripMenuItem();
            this.tsmi_Mute = new ToolStripMenuItem();
            this.contactsTreeView = new ConnectionsTreeView();
            this.tlp.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlp
            // 
            this.tlp.ColumnCount = 1;
            this.tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlp.Controls.Add(this.contactsTreeView, 0, 0);
            this.tlp.Dock = DockStyle.Fill;
            this.tlp.Location = new Point(0, 24);
            this.tlp.Margin = new Padding(0);
            this.tlp.Name = "tlp";
            this.tlp.RowCount = 1;
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tlp.Size = new Size(269, 421);
            this.tlp.TabIndex = 0;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.tsmi_Add,
            this.tsmi_Connect,
            this.tsmi_Change,
            this.tsmi_Mute});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new Padding(0, 2, 0, 2);
            this.menuStrip1.RenderMode = ToolStripRenderMode.System;
            this.menuStrip1.ShowItemToolTips = true;
            this.menuStrip1.Size = new Size(269, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // tsmi_Add
            // 
            this.tsmi_Add.Name = "tsmi_Add";
            this.tsmi_Add.Padding = new Padding(0, 0, 4, 0);
            this.tsmi_Add.Size = new Size(34, 20);
            this.tsmi_Add.Text = "Add";
            this.tsmi_Add.ToolTipText = "Enter your desired Username here";
            this.tsmi_Add.MouseEnter += new EventHandler(this.tsmi_Add_MouseEnter);
            // 
            // tsmi_Connect
            // 
            this.tsmi_Connect.Name = "tsmi_Connect";
            this.tsmi_Connect.Padding = new Padding(0, 0, 4, 0);
            this.tsmi_Connect.Size = new Size(55, 20);
            this.tsmi_Connect.Text = "Connect";
            this.tsmi_Connect.MouseEnter += new EventHandler(this.tsmi_Connect_MouseEnter);
            // 
            // tsmi_Change
            // 
            this.tsmi_Change.Name = "tsmi_Change";
            this.tsmi_Change.Padding = new Padding(0, 0, 4, 0);
            this.tsmi_Change.Size = new Size(54, 20);
            this.tsmi_Change.Text = "Settings";
            this.tsmi_Change.Click += new EventHandler(this.tsmi_Change_Click);
            // 
            // tsmi_Mute
            // 
            this.tsmi_Mute.Image = Resources.icon_Connection_mute;
            this.tsmi_Mute.Name = "tsmi_Mute";
            this.tsmi_Mute.Size = new Size(28, 20);
            this.tsmi_Mute.ToolTipText = "Mute or unmute TeltaVo\r\nCurrently: \r\nIf muted no information about watched streams are send via any connection";
            this.tsmi_Mute.Click += new EventHandler(this.tsmi_Mute_Click);
            // 
            // contactsTreeView
            // 
            this.contactsTreeView.Dock = DockStyle.Fill;
            this.contactsTreeView.Location = new Point(0, 0);
            this.contactsTreeView.Margin = new Padding(0);
            this.contactsTreeView.Name = "contactsTreeView";
            this.contactsTreeView.Size = new Size(269, 421);
            this.contactsTreeView.TabIndex = 0;
            // 
            // ConnectionsWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(269, 445);
            this.Controls.Add(this.tlp);
            this.Controls.Add(this.menuStrip1);
            this.DoubleBuffered = true;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "ConnectionsWindow";
            this.Text = "Connections";
            this.FormClosing += new FormClosingEventHandler(this.ContactsWindow_FormClosing);
            this.Load += new EventHandler(this.ContactsWindow_Load);
            this.tlp.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
