/*
 * Shows a three-level tree: top-level nodes tagged with a ConnectionPlugin, their children tagged
 * with a Contact, and grandchildren tagged with a StreamingStatus. Manager callbacks arrive
 * through the public handlers, which marshal to the UI thread with BeginInvoke and then rebuild
 * the whole tree, replace one connection's contacts, update one contact's stream nodes in place,
 * rename a connection node or remove one. Node Names are built as connection, contact id and
 * stream index joined by "//", so the selection can be captured by name before a rebuild and found
 * again afterwards. Right-clicks build a fresh context menu from public static builders, whose
 * items enqueue commands on the MainController command queue when clicked. Icons live in two
 * static ImageLists shared by every instance and keyed by plugin name, plugin name plus status
 * message, and player status name.
 */
using LansaRio.GUI;

using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Tasks;
using TeltaVo.Plugins;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Connections;
using TeltaVo.Controller.Commands.GUI;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Plugins.Connection;
using TeltaVo.Plugins.EventSources;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using TeltaVo.Properties;
using mattmc3.dotmore.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Connections {
    public partial class ConnectionsTreeView : UserControl {

        /// <summary>
        /// Backing field for Darkmode; the context menu renderer also reads it, so menus follow the
        /// same theme as the tree.
        /// </summary>
        private bool _usingDarkmode;
        /// <summary>
        /// When true, NodeMouseClick returns at once, so no context menu is shown and the tree only
        /// serves for selecting nodes.
        /// </summary>
        public bool SelectionOnly { get; set; }
        /// <summary>
        /// Consulted only by refreshStreamingStatusNodes, where it makes a contact's stream child
        /// nodes be cleared on the next single-contact refresh.
        /// </summary>
        public bool HideStreamingStati { get; set; }

        /// <summary>
        /// Static, so every instance shares one list; createIcons fills it once, and its null check
        /// stops a second instance from building it again.
        /// </summary>
        private static ImageList _icons;
        /// <summary>
        /// Holds the same keys as _icons, with every image passed through getDarkImage, so
        /// switching lists never leaves a node's ImageKey without a match.
        /// </summary>
        private static ImageList _icons_dark;

        /// <summary>
        /// The setter swaps the tree colors, the border style and the whole ImageList; node
        /// ImageKeys stay unchanged because both lists use identical keys.
        /// </summary>
        public bool Darkmode {
            get {
                return _usingDarkmode;
            }
            set {
                if (value) {
                    // Near-black background with light gray text; the dark icons were recolored
                    // against the WindowSettings dark colors to suit it.
                    tv_Contacts.BackColor = Color.FromArgb(20, 20, 20);
                    tv_Contacts.ForeColor = Color.LightGray;
                    tv_Contacts.BorderStyle = BorderStyle.FixedSingle;
                    tv_Contacts.ImageList = _icons_dark;
                }
                else {
                    tv_Contacts.BackColor = SystemColors.Window;
                    tv_Contacts.ForeColor = SystemColors.ControlText;
                    tv_Contacts.BorderStyle = BorderStyle.Fixed3D;
                    tv_Contacts.ImageList = _icons;
                }
                // Stored only after the tree has been restyled; later context menus read this
                // value when picking their renderer.
                _usingDarkmode = value;
            }
        }

        /// <summary>
        /// Starts in light mode: the light list is assigned here, and Darkmode must be set
        /// afterwards to switch themes.
        /// </summary>
        public ConnectionsTreeView() {
            InitializeComponent();

            // Uses MainController.getInstance() to enumerate the connection plugins, so the
            // controller and its connectionManager must already be set up when the first instance
            // is constructed.
            createIcons();
            tv_Contacts.ImageList = _icons;

        }


        /// <summary>
        /// Replaces the child nodes of a single connection node with a fresh list of contact nodes.
        /// Unlike refreshTreeview it never adds a top-level node, so it only has an effect after a
        /// full rebuild has created the node for this plugin.
        /// </summary>
        public void ContactManager_ConnectionUpdate(ConnectionPlugin connection, List<Contact> contacts) {

            // Contact updates arrive off the UI thread, so the tree is changed only inside
            // BeginInvoke. Like the other handlers this one checks IsHandleCreated, because
            // BeginInvoke throws if the handle does not exist yet.
            if (!this.IsHandleCreated) {
                return;
            }
            this.BeginInvoke(
                new Action(() => {
                    // Every path out of this lambda must reach EndUpdate, which is why the early
                    // return below calls it first; a missed EndUpdate would leave the tree frozen
                    // and unpainted.
                    tv_Contacts.BeginUpdate();

                    // Captured before Clear, because clearing removes the selected node;
                    // setSelectedNode looks the same Name up again once the new nodes are in
                    // place.
                    string selectedNodeName = getSelectedNodename();

                    TreeNode connection_node = getConnectionTreenode(connection);
                    // Plugins are matched by reference on the node Tag; an unknown plugin means
                    // the update is dropped instead of queued.
                    if (connection_node == null) {
                        tv_Contacts.EndUpdate();
                        return;
                    }
                    // Expanding only when the node had no children before lets the first contact
                    // list open the node while later updates leave it as it is; for example, an
                    // empty node receiving 3 contacts is expanded, and a later update with 4
                    // contacts is not expanded again.
                    bool expand = connection_node.Nodes.Count == 0;

                    connection_node.Nodes.Clear();
                    connection_node.Nodes.AddRange(
                        getContactNodes(connection.Name, getConnectionNodeText(connection), contacts)
                    );

                    if (expand && connection_node.Nodes.Count > 0) {
                        connection_node.Expand();
                    }

                    setSelectedNode(selectedNodeName);
                    tv_Contacts.EndUpdate();
                }));
                                                  

        }



        /// <summary>
        /// Refreshes one contact node in place on the UI thread; the call is skipped, not deferred,
        /// until the control handle exists.
        /// </summary>
        public void connectionManager_ContactUpdate(ConnectionPlugin cp, Contact contact) {

            if (!this.IsHandleCreated) {
                return;
            }
            this.BeginInvoke((Action)delegate {
                refreshContactNode(cp, contact);
            });




        }

        /// <summary>
        /// Full rebuild on the UI thread from a snapshot of all connections and their contacts, in
        /// the dictionary's key order.
        /// </summary>
        public void ContactManager_CompleteUpdate(OrderedDictionary<ConnectionPlugin, List<Contact>> obj) {

            if (!this.IsHandleCreated) {
                return;
            }
            this.BeginInvoke((Action)delegate {
                refreshTreeview(obj);
            });
        }

        /// <summary>
        /// Removes a connection node and with it all of that connection's contact and stream nodes.
        /// </summary>
        public void ContactManager_DisconnectedConnection(ConnectionPlugin connection) {
            if (!this.IsHandleCreated) {
                return;
            }
            this.BeginInvoke((Action)delegate {
                removeConnection(connection);
            });
        }

        /// <summary>
        /// newInfo is not passed on; the node text is rebuilt from the plugin's current
        /// ConnectionInfo by getConnectionNodeText.
        /// </summary>
        public void ConnectionManager_ConnectionInfoChanged(ConnectionPlugin connection, string newInfo) {
            if (!this.IsHandleCreated) {
                return;
            }
            this.BeginInvoke((Action)delegate {
                this.setConnectionNodeText(connection);
            });

        }

        /// <summary>
        /// Returns one node per contact in list order; an empty list gives an empty array, which
        /// leaves the connection node without children.
        /// </summary>
        private TreeNode[] getContactNodes(string connectionTypeName, string connectionName, List<Contact> contacts) {

            List<TreeNode> nodes = new List<TreeNode>();
            foreach (var contact in contacts) {
                nodes.Add(getContactNode(connectionTypeName, connectionName, contact));
            }
            return nodes.ToArray();
        }

        /// <summary>
        /// Builds a contact node whose Name is connectionName + "//" + Id, for example "Home//42",
        /// and whose image key is plugin name + "_" + status message, for example "Chat_Online".
        /// That matches the per-status keys registered in createIcons.
        /// </summary>
        private TreeNode getContactNode(string connectionTypeName, string connectionName, Contact cont) {

            TreeNode tn = new TreeNode(cont.FriendlyName);
            tn.Name = connectionName + "//" + cont.Id;
            tn.Tag = cont;
            // SelectedImageKey is set to the same key on the next line so the icon does not change
            // when the node is selected.
            tn.ImageKey = connectionTypeName + "_" + cont.Status.StatusMessage;
            tn.SelectedImageKey = tn.ImageKey;
            tn.ToolTipText = cont.FriendlyName + "\nId: " + cont.Id;

            // Stream children are added here whenever the list is non-null, without checking
            // HideStreamingStati; only the in-place refresh path applies that flag.
            if (cont.Status.StreamingStati != null) {
                tn.Nodes.AddRange(
                    getStreamingStatusNodes(tn.Name, cont.Status.StreamingStati)
                    );
            }
            // The node is not yet part of a TreeView at this point; Expand marks it so that it
            // opens once it is inserted.
            tn.Expand();
            return tn;

        }

        /// <summary>
        /// Builds one node per streaming status, named parentName + "//" + index. The list is
        /// sorted in place, so the caller's list is left reordered by PlayerId.
        /// </summary>
        private TreeNode[] getStreamingStatusNodes(string parentNodeName, List<StreamingStatus> sss) {

            var nodes = new TreeNode[sss.Count];


            //order streaming stati by playerId

            sss.Sort(Comparer<StreamingStatus>.Create((a, b) => {
                // Ascending PlayerId order: PlayerIds 5 and 2 produce "…//0" for player 2 and
                // "…//1" for player 5.
                if(a.PlayerId > b.PlayerId) return 1;
                else if(b.PlayerId > a.PlayerId) return -1;
                return 0;
            }));



            // The index suffix comes from the sorted position, not from the PlayerId, so names
            // stay unique under one contact even if two statuses share an id.
            for (int i = 0; i < sss.Count; i++) {
               
                nodes[i] = getStreamingStatusNode(parentNodeName + "//" + i, sss[i]);
            }


            return nodes;

        }

        /// <summary>
        /// Creates a node or updates an existing one. Text, Name and image are assigned only when
        /// they differ, which avoids needless changes on nodes that refreshStreamingStatusNodes
        /// reuses. Tag and tooltip are always replaced.
        /// </summary>
        private TreeNode getStreamingStatusNode(string nodename, StreamingStatus ss, TreeNode tn = null) {
            string text = ss.CurrentlyWatching;
            if(tn == null) {
                tn = new TreeNode();
            }
            if(tn.Text != text) {
                tn.Text = text;
            }
            if(tn.Name != nodename) {
                tn.Name = nodename;
            }
            if(tn.ImageKey != ss.PlayerStatus) {
                // PlayerStatus is used directly as the image key, so it matches only the enum
                // names registered in createIcons, such as the keys for Playing and Paused.
                tn.ImageKey = ss.PlayerStatus;
                tn.SelectedImageKey = ss.PlayerStatus;
            }
            tn.Tag = ss;
            tn.ToolTipText = ss.CurrentlyWatching + "\nURL: " + ss.CurrentlyWatching_URL;
            return tn;
        }


        /// <summary>
        /// Builds both static image lists once per process. A 1×1 "default" bitmap and the Playing
        /// and Paused enum names are registered first, then each available plugin adds its protocol
        /// image under its Name and each status image under Name + "_" + status. Dictionary indexer
        /// assignment means a repeated key replaces the earlier image instead of throwing.
        /// </summary>
        private static void createIcons() {
            if (_icons != null) {
                return;
            }
            _icons = new ImageList();
            _icons_dark = new ImageList();

            // Enum.GetName yields the enum member names, the same strings later compared with
            // StreamingStatus.PlayerStatus when stream nodes pick their icon.
            var imgs = new Dictionary<string, Image>() {
                {"default", new Bitmap(1, 1)},
                {Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.Playing), Resources.Status_Play},
                {Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.Paused), Resources.Status_Pause},
            };
            foreach (ConnectionPlugin cp in MainController.getInstance().connectionManager.getAvailableConnectionPlugins()) {
                string key = cp.Name;
                imgs[key] = cp.ProtocolImage;
                foreach (var statusType in cp.StatiImages) {
                    key = cp.Name + "_" + statusType.Key;
                    imgs[key] = statusType.Value;
                }
            }

            // Both lists receive the keys in the same order, the dark one with the recolored
            // image, so keys and indexes match across the two themes.
            foreach (var img in imgs) {
                _icons.Images.Add(img.Key, img.Value);
                _icons_dark.Images.Add(img.Key, getDarkImage(img.Value));
            }
        }


        /// <summary>
        /// Discards all nodes and recreates one node per connection in the dictionary's key order.
        /// Each connection node gets ConnectionName as its Name, the plugin as its Tag and the
        /// plugin Name as its image key, and its contact children are named with that same
        /// ConnectionName.
        /// </summary>
        public void refreshTreeview(OrderedDictionary<ConnectionPlugin, List<Contact>> contacts) {
            tv_Contacts.BeginUpdate();

            string selectedNodeName = getSelectedNodename();

            // Clear runs inside BeginUpdate, so the tree is not repainted empty between clearing
            // and refilling.
            tv_Contacts.Nodes.Clear();



            foreach (ConnectionPlugin cp in contacts.Keys) {
                string cn = cp.ConnectionSettings.ConnectionName;
                TreeNode conn = new TreeNode(getConnectionNodeText(cp), getContactNodes(cp.Name, cn, contacts[cp]));
                conn.Name = cn;
                conn.Tag = cp;
                conn.ImageKey = cp.Name;
                conn.ToolTipText = cp.TooltipText;
                conn.SelectedImageKey = conn.ImageKey;
                tv_Contacts.Nodes.Add(conn);
            }

            // ExpandAll opens every level, including stream nodes, so a full rebuild discards any
            // collapsed state the user set.
            tv_Contacts.ExpandAll();

            // Restores the earlier selection by Name; if that node no longer exists, the selection
            // is left as the rebuild made it.
            setSelectedNode(selectedNodeName);
            tv_Contacts.EndUpdate();
        }

        /// <summary>
        /// Refreshes a connection node's label and tooltip from the plugin; it does nothing when
        /// the plugin has no node.
        /// </summary>
        public void setConnectionNodeText(ConnectionPlugin cp) {

            TreeNode conn = getConnectionTreenode(cp);
            if (conn == null) {
                return;
            }
            conn.Text = getConnectionNodeText(cp);
            conn.ToolTipText = cp.TooltipText;
        }

        /// <summary>
        /// Updates one contact node in place instead of rebuilding it, so the selection and the
        /// expansion of all other nodes are kept. The node is found by plugin reference and then by
        /// contact Id.
        /// </summary>
        public void refreshContactNode(ConnectionPlugin cp, Contact contact) {
            TreeNode t = findContactNode(cp, contact);
            if (t == null) {
                return;
            }

            if (t.Text != contact.FriendlyName) {
                t.Text = contact.FriendlyName;
            }

            // Same rule as in the per-connection update: a contact going from 0 to 2 streams is
            // expanded, while one going from 2 to 3 keeps its current state.
            bool expand = t.Nodes.Count <= 0;
            refreshStreamingStatusNodes(t, contact.Status);


            if (expand && t.Nodes.Count > 0) {
                t.Expand();

            }

        }

        /// <summary>
        /// Brings the children of a contact node in line with the status list: it appends blank
        /// nodes or removes nodes from the end until the counts match, then rewrites each node by
        /// index. For example, 3 child nodes and 1 status remove the last two nodes and rewrite the
        /// first. Unlike getStreamingStatusNodes, this path uses the list order as it is.
        /// </summary>
        private void refreshStreamingStatusNodes(TreeNode contactnode, ContactStatus conStatus) {
            // A null status, a null or empty stream list, or HideStreamingStati all lead to an
            // empty child list.
            if ( (conStatus == null || conStatus.StreamingStati == null || conStatus.StreamingStati.Count <= 0) ||
                HideStreamingStati) {
                // Clear is skipped when the node has no children anyway.
                if (contactnode.Nodes.Count <= 0) {
                    return;
                }
                contactnode.Nodes.Clear();
                return;
            }

            if (conStatus.StreamingStati.Count > contactnode.Nodes.Count) {
                int diff = conStatus.StreamingStati.Count - contactnode.Nodes.Count;
                for (int i = 0; i < diff; i++) {
                    // Blank placeholder nodes are filled in by the rewrite loop below.
                    contactnode.Nodes.Add(new TreeNode());
                }

            }
            if (conStatus.StreamingStati.Count < contactnode.Nodes.Count) {
                int diff = contactnode.Nodes.Count - conStatus.StreamingStati.Count;
                for (int i = 0; i < diff; i++) {
                    // Removal always takes the last node, so the nodes kept are the leading ones,
                    // and their names keep indexes 0 to count-1.
                    contactnode.Nodes.RemoveAt(contactnode.Nodes.Count - 1);
                }

            }
            // After the count adjustment the two counts are equal, so indexing the stream list by
            // i stays in range.
            for (int i = 0; i < contactnode.Nodes.Count; i++) {
                getStreamingStatusNode(contactnode.Name + "//" + i, conStatus.StreamingStati[i], contactnode.Nodes[i]);
            }
        }


        /// <summary>
        /// Recolors in two passes: white pixels first become DisabledColor_Dark, then black pixels
        /// become ForegroundColor_Dark, applied to the result of the first pass.
        /// </summary>
        private static Image getDarkImage(Image img) {
           

            return Tools.ChangeColor(Tools.ChangeColor(img, Color.White, WindowSettings.DisabledColor_Dark),
                      Color.Black, WindowSettings.ForegroundColor_Dark);
        }

        /// <summary>
        /// Finds the connection node by plugin reference and then the contact by Id, not by
        /// reference, so a newer Contact instance with the same Id still matches. Returns null when
        /// either level is missing.
        /// </summary>
        private TreeNode findContactNode(ConnectionPlugin cp, Contact contact) {
            TreeNode connectionNode = null;

            foreach (TreeNode up in tv_Contacts.Nodes) {
                if (up.Tag == cp) {
                    connectionNode = up;
                    break;
                }
            }

            if (connectionNode == null) {
                return null;
            }

            TreeNode contactnode = null;

            foreach (TreeNode contactNode in connectionNode.Nodes) {
                // The as cast lets children that are not Contact nodes be skipped instead of
                // throwing.
                Contact c = contactNode.Tag as Contact;
                if (c != null && c.Id == contact.Id) {
                    contactnode = contactNode;
                    break;
                }
            }
            return contactnode;

        }

        /// <summary>
        /// Removes only the first top-level node tagged with this plugin; the break ends the
        /// enumeration right after the collection has been changed.
        /// </summary>
        private void removeConnection(ConnectionPlugin connection) {
            tv_Contacts.BeginUpdate();
            foreach (TreeNode node in tv_Contacts.Nodes) {
                if (node.Tag == connection) {
                    node.Remove();
                    break;
                }
            }
            tv_Contacts.EndUpdate();

        }

        /// <summary>
        /// Returns null when nothing is selected, which setSelectedNode treats as a request to do
        /// nothing.
        /// </summary>
        private string getSelectedNodename() {
            if (tv_Contacts.SelectedNode != null) {
                return tv_Contacts.SelectedNode.Name;
            }
            return null;
        }

        private void setSelectedNode(string nodeName) {
            if (nodeName != null) {
                // Find searches every level of the tree and the first match wins, so the result
                // depends on node names being unique.
                var selNode = tv_Contacts.Nodes.Find(nodeName, true);
                if (selNode.Length > 0) {
                    tv_Contacts.SelectedNode = selNode[0];
                }

            }
        }

        /// <summary>
        /// Linear scan of the top-level nodes only; contact and stream nodes are never matched
        /// here.
        /// </summary>
        private TreeNode getConnectionTreenode(ConnectionPlugin cp) {

            foreach (TreeNode node in tv_Contacts.Nodes) {
                if (node.Tag == cp) {
                    return node;
                }
            }
            return null;

        }

        /// <summary>
        /// Produces, for example, "Home connected" from the connection name "Home" and the info
        /// "connected".
        /// </summary>
        private string getConnectionNodeText(ConnectionPlugin cp) {
            return cp.ConnectionSettings.ConnectionName + " " + cp.ConnectionInfo;
        }

        /// <summary>
        /// On a right-click it collects menu entries according to the clicked node's Tag type. It
        /// relies on the tree's fixed depth: a contact's parent holds the plugin, and a stream
        /// node's grandparent holds it. A new ContextMenuStrip is created for every click.
        /// </summary>
        private void tv_Contacts_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {
            if (SelectionOnly) {
                return;
            }
            if (e.Button != MouseButtons.Right) {
                return;
            }
            if (e.Node == null) {
                return;
            }
            List<ToolStripItem> menuEntries = new List<ToolStripItem>();

            if (e.Node.Tag is ConnectionPlugin) {
                var cp = e.Node.Tag as ConnectionPlugin;
                menuEntries.AddRange(getConnectionContextMenuItems(cp));
            }
            if (e.Node.Tag is Contact) {
                var contact = e.Node.Tag as Contact;
                // The parent of a contact node is always a connection node, so its Tag is the
                // plugin the contact belongs to.
                ConnectionPlugin cp = e.Node.Parent.Tag as ConnectionPlugin;

                menuEntries.AddRange(getContactContextMenuItems(cp, contact));
            }
            if (e.Node.Tag is StreamingStatus) {
                var ss = e.Node.Tag as StreamingStatus;
                Contact contact = e.Node.Parent.Tag as Contact;
                // For a stream node the plugin sits two levels up, its parent being the contact
                // node.
                TreeNode iconNode = e.Node.Parent.Parent;
                var ssitems = getStreamingStatusContextMenuItems(iconNode.Tag as ConnectionPlugin, contact, ss);
                
                menuEntries.AddRange(ssitems);

            }

            // Selecting the clicked node makes the highlight match the node the menu acts on,
            // because a right-click does not select it by itself.
            tv_Contacts.SelectedNode = e.Node;
            var ctxMenu = new ContextMenuStrip();

            ctxMenu.Items.AddRange(menuEntries.ToArray());

            ctxMenu.RenderMode = ToolStripRenderMode.System;
            // The renderer takes the current theme flag, so menus follow Darkmode.
            ctxMenu.Renderer = new CustomMenuItemRender(_usingDarkmode);

            // e.Location is in tree coordinates; the tree is docked to fill this control at 0,0,
            // so the same point serves as a control-relative position.
            ctxMenu.Show(this, e.Location);
        }


        /// <summary>
        /// Only stream nodes open a popup: its x comes from the default popup position converted to
        /// client space, its y from the hovered node's top, and the node's screen rectangle is
        /// passed along with the stream URL.
        /// </summary>
        private void tv_Contacts_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e) {
            if (e.Node == null) {
                return;
            }

            if (e.Node.Tag is StreamingStatus) {
                var ss = e.Node.Tag as StreamingStatus;

               var p = RectangleToScreen(e.Node.Bounds);
                
                Point pos = Tools.GetDefaultPopupPosition(this);
                pos = PointToClient(new Point(pos.X,0));
                var pt = new Point(pos.X, e.Node.Bounds.Top);
                Tools.showAndAutohideStreamInfoPopup(ss.CurrentlyWatching_URL, this, pt, null,  RectangleToScreen(e.Node.Bounds));
            }
        }

        private void ConnectionsTreeView_MouseDown(object sender, MouseEventArgs e) {
        }

        /// <summary>
        /// A left-button drag of a stream node starts a drag-and-drop carrying the stream URL as a
        /// string; other nodes and other buttons start nothing.
        /// </summary>
        private void tv_Contacts_ItemDrag(object sender, ItemDragEventArgs e) {
            if (e.Button != MouseButtons.Left) {
                return;
            }
            var node = e.Item as TreeNode;
            if (node == null) {
                return;
            }
            if (node.Tag is StreamingStatus) {
                var ss = node.Tag as StreamingStatus;
                DoDragDrop(ss.CurrentlyWatching_URL, DragDropEffects.All);

            }
        }

        /// <summary>
        /// Builds the contact menu in this order: favourite, feeds and sync commands, an optional
        /// invite, recommend items when the playlist has entries, plugin extras after a separator,
        /// then a separator, Attach Task and, when tasks exist, Remove Task. Each click handler
        /// captures cp and cont and creates its command only when clicked.
        /// </summary>
        public static ToolStripItem[] getContactContextMenuItems(ConnectionPlugin cp, Contact cont) {

            List<ToolStripItem> contactMenuItems = new List<ToolStripItem>();


            contactMenuItems.Add(new ToolStripMenuItemEx("Send favourite", Resources.bookmark,
                (ss, eve) => {
                    var cmd = new SendFavourite_withGUI(cp.ConnectionSettings.ConnectionName,
                                                                cont.Id,
                                                                null);
                    MainController.getInstance().commandQueue.enqueueCommand(cmd);
                }));
            contactMenuItems.Add(new ToolStripMenuItemEx("Send feeds", Resources.icon_Feed,
                (ss, eve) => {
                    var cmd = new SendFeed_withGUI(cp.ConnectionSettings.ConnectionName,
                                                           cont.Id,
                                                           null);
                    MainController.getInstance().commandQueue.enqueueCommand(cmd);
                }));

            contactMenuItems.Add(new ToolStripMenuItemEx("Sync all favourites and feeds", null,
                (ss, eve) => {
                    var cmd = new SyncFavAndFeed_withGUI(cp.ConnectionSettings.ConnectionName,
                                                         cont.Id);
                    MainController.getInstance().commandQueue.enqueueCommand(cmd);
                }));

            // The invite item appears only with a full license and a main player whose remote
            // control reports Playing; any exception here is logged and the rest of the menu is
            // still built.
            try {
                PlayerPlugin player = MainController.getInstance().playerManager.MainPlayer;

                if (MainController.licenseManagment.HasFullLicense && player != null && player.RemoteControl != null
                    && player.RemoteControl.getPlayerStatus() == PlayerManager.Playerstatus.Playing) {

                    MainController.getInstance().playerManager.getEntryFromPlayer(player);
                    contactMenuItems.Add(MainController.getInstance().connectionManager.create_InviteToWatch_MenuItem(cp, cont));
                }
            }
            catch (Exception e) {
                MainController.writeDebug("ConnectionTreeView", "Error while creating invite item: " + e.Message);
            }

            //send recommend stream menu items
            IReadOnlyList<PlaylistEntry> pl_enties = MainController.getInstance().playlistController.CurrentPlaylist.Entries;
            // Each playlist entry becomes a submenu item; the foreach variable is a new variable
            // on every iteration, so each handler recommends its own entry.
            if (pl_enties.Count > 0) {
                ToolStripMenuItemEx rsmi = new ToolStripMenuItemEx("Recommend stream", Resources.Recommend);
                foreach (var entry in pl_enties) {

                    rsmi.DropDownItems.Add(new ToolStripMenuItemEx(entry.FriendlyName, null,
                        (ss, eve) => {
                            var cmd = new RecommendStream_withGUI(cp.ConnectionSettings.ConnectionName,
                                                                    cont.Id,
                                                                    entry.URL,
                                                                    entry.FriendlyName);
                            MainController.getInstance().commandQueue.enqueueCommand(cmd);
                        }));
                }
                contactMenuItems.Add(rsmi);

                // The list of streams is built when the item is clicked, from the Entries
                // collection captured when the menu was built.
                ToolStripMenuItemEx rmsAllItem = new ToolStripMenuItemEx("Recommend own playlist", Resources.Recommend,
                        (ss, eve) => {
                            List<Tuple<string,string>> streams = new List<Tuple<string, string>>();
                            foreach (PlaylistEntry ple in pl_enties) {
                                streams.Add(new Tuple<string, string>(ple.FriendlyName, ple.URL));

                            }
                            var cmd = new RecommendStream_withGUI(cp.ConnectionSettings.ConnectionName,
                                                                    cont.Id,
                                                                    streams);
                            MainController.getInstance().commandQueue.enqueueCommand(cmd);
                        });
                contactMenuItems.Add(rmsAllItem);
            }



            // A null result from the plugin adds nothing, not even the separator.
            var cstsis = cp.getAdditonalContactMenuItems(cont);
            if (cstsis != null) {
                contactMenuItems.Add(new ToolStripSeparator());
                contactMenuItems.AddRange(cstsis);
            }

            contactMenuItems.Add(new ToolStripSeparator());

            contactMenuItems.Add(getContactAttachTaskMenuItems(cp, cont));


            //1. Add existing tasks.
            ToolStripItem removeTaskItem = getRemoveTaskMenuItems(cp, cont);
            // getRemoveTaskMenuItems returns null when the contact has no attached tasks, so the
            // item is added only when non-null.
            if (removeTaskItem != null) {
                contactMenuItems.Add(removeTaskItem);
            }
            return contactMenuItems.ToArray();



        }

        /// <summary>
        /// Without a full license this returns an Attach Task item holding a single disabled
        /// notice. Otherwise it offers three submenus, each with an Inform item that enqueues an
        /// AddTask whose trigger is the connection name with a null contact and the event name
        /// connectionOnline, connectionOffline or connectionChanged.
        /// </summary>
        public static ToolStripItem getConnectionAttachTaskMenuItems(ConnectionPlugin cp) {
            ToolStripMenuItemEx attachOption = new ToolStripMenuItemEx("Attach Task");

            if (!MainController.licenseManagment.HasFullLicense) {
                var noLicenseItem = new ToolStripMenuItemEx("Full license required");
                noLicenseItem.Enabled = false;
                attachOption.DropDownItems.Add(noLicenseItem);
                return attachOption;
            }


            // The connection name is read once and captured by all three handlers, so each task
            // refers to the name the connection had when the menu was built.
            string cid = cp.ConnectionSettings.ConnectionName;

            #region When connection establishes
            ToolStripMenuItemEx onEstablish = new ToolStripMenuItemEx("When connection establishes");
            onEstablish.DropDownItems.Add(new ToolStripMenuItemEx("Inform", null, (s, e) => {

                // The same text serves as the inform message and, below, as the task name.
                var informParams = InformUser.GetParameterDict(cid + " was established", null, null, 15);
                Macro taskMacro = new Macro(InformUser.CommandName, informParams);
                EventTrigger easyTrigger = ContactChecker.GetEventTrigger(cid, null, "connectionOnline");
                AddTask cmd = new AddTask(new TaskWrapper(cid + " was established", easyTrigger, taskMacro, true), true);
                MainController.getInstance().commandQueue.enqueueCommand(cmd);



            }));


            attachOption.DropDownItems.Add(onEstablish);
            #endregion

            #region when connection closes

            ToolStripMenuItemEx onClose = new ToolStripMenuItemEx("When connection closes");

            onClose.DropDownItems.Add(new ToolStripMenuItemEx("Inform", null, (s, e) => {

                var informParams = InformUser.GetParameterDict(cid + " was closed", null, null, 15);
                Macro taskMacro = new Macro(InformUser.CommandName, informParams);
                EventTrigger easyTrigger = ContactChecker.GetEventTrigger(cid, null, "connectionOffline");
                AddTask cmd = new AddTask(new TaskWrapper(cid + " was closed", easyTrigger, taskMacro, true), true);
                MainController.getInstance().commandQueue.enqueueCommand(cmd);



            }));
            attachOption.DropDownItems.Add(onClose);
            #endregion

            #region when connection is changed

            ToolStripMenuItemEx onChanged = new ToolStripMenuItemEx("When connection changes");
            onChanged.DropDownItems.Add(new ToolStripMenuItemEx("Inform", null, (s, e) => {

                var informParams = InformUser.GetParameterDict(cid + " changed", null, null, 15);
                Macro taskMacro = new Macro(InformUser.CommandName, informParams);
                EventTrigger easyTrigger = ContactChecker.GetEventTrigger(cid, null, "connectionChanged");
                AddTask cmd = new AddTask(new TaskWrapper(cid + " changed", easyTrigger, taskMacro, true), true);
                MainController.getInstance().commandQueue.enqueueCommand(cmd);



            }));
            attachOption.DropDownItems.Add(onChanged);
            #endregion




            return attachOption;

        }

        /// <summary>
        /// Offers one Remove Task entry per task attached to the connection as a whole, found with
        /// a null contact id. It returns null when there are none, so callers must check the result
        /// before adding it.
        /// </summary>
        public static ToolStripItem getConnectinoRemoveTaskMenuItems(ConnectionPlugin cp) {
            //1. Add existing tasks.
            ToolStripMenuItemEx removeOption = new ToolStripMenuItemEx("Remove Task");
            var tasks = ContactChecker.GetAttachedTasks(cp.ConnectionSettings.ConnectionName, null);
            //no tasks found
            if (tasks == null || tasks.Count == 0) {
                return null;
            }

            foreach (var task in tasks) {
                removeOption.DropDownItems.Add(
                        new ToolStripMenuItemEx(task.Name, null, (s, e) => {
                            var cmd = new RemoveTask(task, true);
                            MainController.getInstance().commandQueue.enqueueCommand(cmd);
                        }));
            }
            return removeOption;


        }

        /// <summary>
        /// Contact-level version of the attach menu: without a full license it holds a disabled
        /// notice; otherwise it offers Inform tasks for contactOnline, contactOffline and
        /// contactPlayerChanged, plus a Mirror play status task on contactPlayerChanged.
        /// </summary>
        public static ToolStripItem getContactAttachTaskMenuItems(ConnectionPlugin cp, Contact cont) {
            ToolStripMenuItemEx attachOption = new ToolStripMenuItemEx("Attach Task");

            if (!MainController.licenseManagment.HasFullLicense) {
                var noLicenseItem = new ToolStripMenuItemEx("Full license required");
                noLicenseItem.Enabled = false;
                attachOption.DropDownItems.Add(noLicenseItem);
                return attachOption;
            }


            string cid = cp.ConnectionSettings.ConnectionName;
            // The contact Id is copied into a local for the triggers, while the handlers also read
            // cont.Id and cont.FriendlyName when they run.
            string contactId = cont.Id;

            #region When contact comes online

            ToolStripMenuItemEx onlineItem = new ToolStripMenuItemEx("When contact comes online");
            onlineItem.DropDownItems.Add(new ToolStripMenuItemEx("Inform", null, (s, e) => {

                var informParams = InformAboutContact.GetParameterDict(cid, cont.Id, -1);
                Macro taskMacro = new Macro(InformAboutContact.CommandName, informParams);
                EventTrigger easyTrigger = ContactChecker.GetEventTrigger(cid, contactId, "contactOnline");
                AddTask cmd = new AddTask(new TaskWrapper(cont.FriendlyName + " is online", easyTrigger, taskMacro, true), true);
                MainController.getInstance().commandQueue.enqueueCommand(cmd);



            }));
            attachOption.DropDownItems.Add(onlineItem);

            #endregion
            #region when contact goes offline
            ToolStripMenuItemEx offlineItem = new ToolStripMenuItemEx("When contact goes offline");

            offlineItem.DropDownItems.Add(new ToolStripMenuItemEx("Inform", null, (s, e) => {

                var informParams = InformAboutContact.GetParameterDict(cid, cont.Id, -1);
                Macro taskMacro = new Macro(InformAboutContact.CommandName, informParams);
                EventTrigger easyTrigger = ContactChecker.GetEventTrigger(cid, contactId, "contactOffline");
                AddTask cmd = new AddTask(new TaskWrapper(cont.FriendlyName + " is offline", easyTrigger, taskMacro, true), true);
                MainController.getInstance().commandQueue.enqueueCommand(cmd);



            }));

            attachOption.DropDownItems.Add(offlineItem);
            #endregion
            #region when contact changes watch status

            ToolStripMenuItemEx changedItem = new ToolStripMenuItemEx("When contact changes playback");
            changedItem.DropDownItems.Add(new ToolStripMenuItemEx("Inform", null, (s, e) => {

                var informParams = InformAboutContact.GetParameterDict(cid, cont.Id, -1);
                Macro taskMacro = new Macro(InformAboutContact.CommandName, informParams);
                EventTrigger easyTrigger = ContactChecker.GetEventTrigger(cid, contactId, "contactPlayerChanged");
                AddTask cmd = new AddTask(new TaskWrapper(cont.FriendlyName + " changed playback", easyTrigger, taskMacro, true), true);
                MainController.getInstance().commandQueue.enqueueCommand(cmd);


            }));

            // Uses the same contactPlayerChanged trigger as the Inform item above but runs
            // ApplyContactPlayerState, and gives the task the same name as the Inform task.
            ToolStripMenuItemEx syncedItem = new ToolStripMenuItemEx("Mirror play status", null, (s, e) => {

                var ssParams = ApplyContactPlayerState.GetParameterDict(cid, contactId, 0, null, -1);
                Macro taskMacro = new Macro("ApplyContactPlayerState", ssParams);
                EventTrigger easyTrigger = ContactChecker.GetEventTrigger(cid, contactId, "contactPlayerChanged");
                AddTask cmd = new AddTask(new TaskWrapper(cont.FriendlyName + " changed playback", easyTrigger, taskMacro, true), true);
                MainController.getInstance().commandQueue.enqueueCommand(cmd);

            });
            syncedItem.InfoHTML = "Mirrors what this contact watches and closes the local<br>players if the contact doesn't watch anything.";

            changedItem.DropDownItems.Add(syncedItem);

            attachOption.DropDownItems.Add(changedItem);

            #endregion

            return attachOption;

        }

        /// <summary>
        /// With a null contact the lookup uses a null contact id, which gives the connection-level
        /// tasks; with a contact it gives that contact's tasks. It returns null when none are
        /// found.
        /// </summary>
        public static ToolStripItem getRemoveTaskMenuItems(ConnectionPlugin cp, Contact cont = null) {
            //1. Add existing tasks.
            ToolStripMenuItemEx removeOption = new ToolStripMenuItemEx("Remove Task");
            string cid = cp.ConnectionSettings.ConnectionName;
            string contactId = cont == null ? null : cont.Id;
            List<TaskWrapper> tasks = ContactChecker.GetAttachedTasks(cid, contactId);
            //no tasks found
            if (tasks == null || tasks.Count == 0) {
                return null;
            }

            // Each handler captures its own task from the loop and enqueues a RemoveTask for
            // exactly that task.
            foreach (var task in tasks) {
                removeOption.DropDownItems.Add(
                        new ToolStripMenuItemEx(task.Name, null, (s, e) => {
                            var cmd = new RemoveTask(task, true);
                            MainController.getInstance().commandQueue.enqueueCommand(cmd);
                        }));
            }
            return removeOption;

        }

        /// <summary>
        /// Builds the connection menu: disconnect, plugin extras after a separator when the plugin
        /// supplies any, then a separator, Attach Task and, when tasks exist, Remove Task.
        /// </summary>
        public static ToolStripItem[] getConnectionContextMenuItems(ConnectionPlugin con) {

            List<ToolStripItem> connMenuItems = new List<ToolStripItem>();

            connMenuItems.Add(new ToolStripMenuItemEx("disconnect", null,
            (s, eve) => {
                MainController.getInstance().commandQueue.enqueueCommand(new Disconnect(con));
            }));

            var csis = con.getAdditonalConnectionMenuItems();
            if(csis != null) {
                connMenuItems.Add(new ToolStripSeparator());
                connMenuItems.AddRange(csis);
            }
          
            
            
            connMenuItems.Add(new ToolStripSeparator());

            connMenuItems.Add(getConnectionAttachTaskMenuItems(con));


            //1. Add existing tasks.
            ToolStripItem removeTaskItem = getRemoveTaskMenuItems(con, null);
            if (removeTaskItem != null) {
                connMenuItems.Add(removeTaskItem);
            }



            return connMenuItems.ToArray();
        }


        /// <summary>
        /// Without a stream URL the menu holds a single disabled notice and nothing else. Otherwise
        /// it offers add to playlist, copy to clipboard, a Watch submenu, Watch synced and Keep
        /// playing synced. The connection name, contact id and player id are copied into locals
        /// when the menu is built.
        /// </summary>
        public static ToolStripItem[] getStreamingStatusContextMenuItems(ConnectionPlugin cp, Contact contact, StreamingStatus ss) {
            List<ToolStripItem> items = new List<ToolStripItem>();

            if (String.IsNullOrWhiteSpace(ss.CurrentlyWatching_URL)) {
                var nostreamitem = new ToolStripMenuItemEx("Missing stream URL");
                nostreamitem.Enabled = false;
                items.Add(nostreamitem);
                return items.ToArray();
            }

            int playerid = ss.PlayerId;
            string cid = cp.ConnectionSettings.ConnectionName;
            string rid = contact.Id;

            // Adding to the playlist goes through ResolveURL on the command queue instead of
            // adding the URL directly.
            items.Add(new ToolStripMenuItemEx("Add to playlist", Resources.add,
                (s, eve) => {
                    var cmd = new ResolveURL(ss.CurrentlyWatching_URL);
                    MainController.getInstance().commandQueue.enqueueCommand(cmd);


                }));
           
            items.Add(new ToolStripMenuItemEx("Copy URL to clipboard", null,
                (s, eve) => {

                    MainWindow.WindowInstance.setClipboardText(ss.CurrentlyWatching_URL);


                }));

            ToolStripMenuItemEx tsi_watch = new ToolStripMenuItemEx("Watch", Resources.Status_Play);
            tsi_watch.DropDownItems.AddRange(Tools.createPlayerContextMenuItems(ss.CurrentlyWatching_URL));

            items.Add(tsi_watch);




            // This snapshot is used only for the more-than-one check; the loops further down query
            // the player index again.
            var pl = MainController.getInstance().playerManager.getIndexToPlayer();

            //Playback synced menu Item
            ToolStripMenuItemEx tsi_watchSynced = null;


                // Without a full license this item still appears, holding a disabled notice.
                tsi_watchSynced = new ToolStripMenuItemEx("Watch synced", Resources.icon_playDirectly);
                tsi_watchSynced.InfoHTML = "Syncs the playback position of a local and the contacts selected player.";

                if (MainController.licenseManagment.HasFullLicense) {
                    // "Play" syncs into the current main player, whichever one that is at the time
                    // the menu is built.
                    tsi_watchSynced.DropDownItems.Add(new ToolStripMenuItemEx("Play", Resources.Status_Play,
                        (s, eve) => {
                            MainController.getInstance().commandQueue.enqueueCommand(
                                    new StartStreamSynced(cid, rid, playerid, null, MainController.getInstance().playerManager.MainPlayer)
                                );
                        }));




                    // One entry per player profile, passing the profile name; a null player
                    // argument is passed for the new-player case.
                    ToolStripMenuItemEx playInNewPlayerItem = new ToolStripMenuItemEx("Play in new player", Resources.icon_playPlus);
                    foreach (var pp in MainSettings.getCurrent().PlayerProfiles) {
                        playInNewPlayerItem.DropDownItems.Add(new ToolStripMenuItemEx(pp.Name, null, (s, eve) => {
                            MainController.getInstance().commandQueue.enqueueCommand(
                                        new StartStreamSynced(cid, rid, playerid, null, null, pp.Name)
                        );
                    }));
                }

                //if there are no player profiles assume user is happy with the default settings
                if (playInNewPlayerItem.DropDownItems.Count == 0) {
                    // With no profiles the item has no dropdown, so its own Click runs and starts
                    // a new player with a null profile.
                    playInNewPlayerItem.Click += (s, eve) => {
                        MainController.getInstance().commandQueue.enqueueCommand(
                                    new StartStreamSynced(cid, rid, playerid, null, null, null)
                        );
                    };
                }

                    tsi_watchSynced.DropDownItems.Add(playInNewPlayerItem);



                    ToolStripMenuItemEx playInExistingPlayerItem = new ToolStripMenuItemEx("Play in running player", Resources.icon_playDirectly);
                    // "Play in running player" is added only when more than one player is indexed;
                    // otherwise the item is created but never added.
                    if (pl.Count > 1) {
                        foreach (var playerEntry in MainController.getInstance().playerManager.getIndexToPlayer()) {
                            String shortName = MainController.getInstance().playerManager.getPlayerName(playerEntry.Value.RemoteControl);

                            playInExistingPlayerItem.DropDownItems.Add(new ToolStripMenuItemEx(shortName, null,
                                (s, eve) => {
                                    MainController.getInstance().commandQueue.enqueueCommand(
                                            new StartStreamSynced(cid, rid, playerid, null, playerEntry.Value)
                                        );
                                }));

                        }

                        tsi_watchSynced.DropDownItems.Add(playInExistingPlayerItem);
                    }
                }
                else {
                    var litem = new ToolStripMenuItemEx("Full license required");
                    litem.Enabled = false;
                    tsi_watchSynced.DropDownItems.Add(litem);

                }
                items.Add(tsi_watchSynced);

            //Keep playing synced menu item
            ToolStripMenuItemEx tsi_keepPlaying = null;
                tsi_keepPlaying = new ToolStripMenuItemEx("Keep playing synced", Resources.icon_playDirectly);
                tsi_keepPlaying.InfoHTML = "Keeps the new or running player in sync with the selected player of the contact.<br>" +
                                           "It will play new streams and keeps playbackpositions and pausing in sync.";

                // The same structure as Watch synced, but each entry enqueues KeepPlayingSynced
                // instead of a one-time StartStreamSynced.
                if (MainController.licenseManagment.HasFullLicense) {

                    tsi_keepPlaying.DropDownItems.Add(new ToolStripMenuItemEx("Play", Resources.Status_Play,
                        (s, eve) => {
                            MainController.getInstance().commandQueue.enqueueCommand(
                                    new KeepPlayingSynced(cid, rid, playerid, MainController.getInstance().playerManager.MainPlayer)
                                );
                        }));




                    // Profile entries pass the profile name with a null player; when there are no
                    // profiles the item itself becomes clickable below.
                    ToolStripMenuItemEx kpPlayInNewPlayerItem = new ToolStripMenuItemEx("Play in new player", Resources.icon_playPlus);
                    foreach (var pp in MainSettings.getCurrent().PlayerProfiles) {
                        kpPlayInNewPlayerItem.DropDownItems.Add(new ToolStripMenuItemEx(pp.Name, null, (s, eve) => {
                            MainController.getInstance().commandQueue.enqueueCommand(
                                      new KeepPlayingSynced(cid, rid, playerid, null, pp.Name)
                            );
                        }));
                    }

                    //if there are no player profiles assume user is happy with the default settings
                    if (kpPlayInNewPlayerItem.DropDownItems.Count == 0) {
                        kpPlayInNewPlayerItem.Click += (s, eve) => {
                            MainController.getInstance().commandQueue.enqueueCommand(
                                new KeepPlayingSynced(cid, rid, playerid, null, null)
                            );
                        };
                    }

                    tsi_keepPlaying.DropDownItems.Add(kpPlayInNewPlayerItem);


                    ToolStripMenuItemEx kpPlayInExistingPlayerItem = new ToolStripMenuItemEx("Play in running player", Resources.icon_playDirectly);
                    // As above, the running-player submenu is attached only when more than one
                    // player is indexed.
                    if (pl.Count > 1) {
                        foreach (var playerEntry in MainController.getInstance().playerManager.getIndexToPlayer()) {
                            String shortName = MainController.getInstance().playerManager.getPlayerName(playerEntry.Value.RemoteControl);

                            kpPlayInExistingPlayerItem.DropDownItems.Add(new ToolStripMenuItemEx(shortName, null,
                                (s, eve) => {
                                    MainController.getInstance().commandQueue.enqueueCommand(
                                        new KeepPlayingSynced(cid, rid, playerid, playerEntry.Value)
                                        );
                                }));

                        }

                        tsi_keepPlaying.DropDownItems.Add(kpPlayInExistingPlayerItem);
                    }
                }
                else {
                    var litem = new ToolStripMenuItemEx("Full license required");
                    litem.Enabled = false;
                    tsi_keepPlaying.DropDownItems.Add(litem);
                }
                items.Add(tsi_keepPlaying);



            return items.ToArray();

        }

        #region helper
        /// <summary>
        /// Null arguments clear the selection. Otherwise the first connection whose ConnectionName
        /// matches is searched for a contact with the given Id, and the search ends with that
        /// connection whether or not a contact was found.
        /// </summary>
        public void setSelectedContactNode(string connectionName, string contactId) {

            if (connectionName == null || contactId == null) {
                tv_Contacts.SelectedNode = null;
                return;
            }

            foreach (TreeNode connectionNode in tv_Contacts.Nodes) {
                ConnectionPlugin cp = connectionNode.Tag as ConnectionPlugin;
                if (cp.ConnectionSettings.ConnectionName == connectionName) {
                    foreach (TreeNode contactnode in connectionNode.Nodes) {
                        Contact c = contactnode.Tag as Contact;
                        if (c.Id == contactId) {
                            tv_Contacts.SelectedNode = contactnode;
                            break;
                        }
                    }
                    break;
                }
            }

        }

        /// <summary>
        /// For a connection node this returns the node's displayed text, which is the connection
        /// name plus its info, paired with null. For a contact node it returns the connection name
        /// and the contact Id. For a stream node it returns null, because its parent's Tag is a
        /// Contact and the cast to a plugin yields null.
        /// </summary>
        public Tuple<string,string> getSelectedContact() {
            if (tv_Contacts.SelectedNode == null) {
                return null;
            }

            if (tv_Contacts.SelectedNode.Tag is ConnectionPlugin) {
                return new Tuple<string, string>(tv_Contacts.SelectedNode.Text, null); 
            }


            ConnectionPlugin cp = tv_Contacts.SelectedNode.Parent.Tag as ConnectionPlugin;

            if (tv_Contacts.SelectedNode.Tag is Contact) {
                var contact = tv_Contacts.SelectedNode.Tag as Contact;
                string connectionName = cp.ConnectionSettings.ConnectionName;
                string contactName = contact.Id;
                return new Tuple<string, string>(connectionName, contactName);
                
            }
            return null;
        }
        #endregion helper

    }
}
