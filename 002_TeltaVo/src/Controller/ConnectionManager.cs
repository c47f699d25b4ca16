/*
 * Keeps a registry of live connection plugins, each with its own contact list, and turns the
 * plugins' events into the manager's own events. Every startNewConnection overload ends in the
 * plugin overload. That overload hooks the plugin's events, adds an empty contact list and
 * connects on a background task. On success establishedConnection fills the list and starts
 * listening for messages; on close or a failed connect, Connection_closedConnection removes the
 * entry again. Incoming messages are parsed, raised as MessageArrived and executed when
 * executable, while the local user's player state is pushed to all connections as an UpdateContact
 * unless muted. WinForms menus are built from a snapshot of connections and contacts.
 */
using LansaRio;
using LansaRio.Serialization;
using mattmc3.dotmore.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using Message = TeltaVo.Model.Message;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages;
using TeltaVo.Model.Settings;
using TeltaVo.Plugins.Connection;
using TeltaVo.Properties;
using TeltaVo.View.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Windows.Forms;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Holds and manages the list of available connections
    /// </summary>
    public class ConnectionManager : IDisposable
    {
        /// <summary>
        /// Window for updateContact: an update whose JSON equals the stored contact is dropped if
        /// the last forwarded update for that connection and contact is less than 5000 ms old.
        /// </summary>
        private const int MINIMAL_MILLISECONDS_BETWEEN_SAMESTATUS = 5000;

        /// <summary>
        /// An action that is called when the Controller changes its ready state
        /// </summary>
        public event Action<OrderedDictionary<ConnectionPlugin, List<Contact>>> CompleteUpdate;

        /// <summary>
        /// An action that is called when a single connections contact list is changed.
        /// </summary>
        public event Action<ConnectionPlugin, List<Contact>> ConnectionUpdate;

        /// <summary>
        /// An action that is called when the current status message of a connection changes
        /// </summary>
        public event Action<ConnectionPlugin, string> ConnectionInfoChanged;

        /// <summary>
        /// An action that is called when a single contacts status changed
        /// </summary>
        public event Action<ConnectionPlugin, Contact> ContactUpdate;

        /// <summary>
        /// An action that is called when a connection was closed
        /// </summary>
        public event Action<ConnectionPlugin> ConnectionDisconnected;

        /// <summary>
        /// Temporary storage for incoming messages that are encapsulated in the other events
        /// </summary>
        public event Action<ConnectionPlugin, NetworkMessage> MessageArrived;

        /// <summary>
        /// Raised by the Muted setter with the new value, after the own contact has been sent to
        /// all connections.
        /// </summary>
        public event Action<bool> MuteChanged;

        /// <summary>
        /// Raised with the JSON built by getCurrentState whenever contacts, connections, connection
        /// info or the mute setting change.
        /// </summary>
        public event Action<JObject> StateChanged;

        /// <summary>
        /// Stays null until init runs, and Muted, getCurrentState and the player handlers read it,
        /// so init has to be called before any of them.
        /// </summary>
        private ConnectionSettings settings;

        /// <summary>
        /// Holds the connection and its corresponding contacts
        /// </summary>
        private OrderedDictionary<ConnectionPlugin, List<Contact>> Contacts { get; set; }

        /// <summary>
        /// Turns raw incoming messages into typed NetworkMessage instances in
        /// Connection_receivedMessage; a null result means the message is discarded.
        /// </summary>
        public MessageFactory messageFactory { get; private set; }

        /// <summary>
        /// Reads and writes the mute flag in the connection settings, so the value is kept with
        /// those settings rather than in this manager.
        /// </summary>
        public bool Muted
        {
            get { return settings.Muted; }
            set
            {
                settings.Muted = value;
                // Monitor locks are reentrant, so the nested lock in getConnections on the same
                // thread does not block here.
                lock (locker)
                {
                    foreach (var con in getConnections())
                    {
                        // A fresh own contact is built per connection, so clearing its streaming
                        // list for one connection cannot affect the message sent to another.
                        var ownContact = getOwnContact();
                        // When muting, the own contact is sent with an empty streaming list, so
                        // peers see the user online but playing nothing; when unmuting, the full
                        // list of playing entries is sent.
                        if (value) { ownContact.Status.StreamingStati = new List<StreamingStatus>(); }
                        var msg = new UpdateContact(ownContact);
                        con.sendMessage(msg);
                    }
                }
                if (MuteChanged != null) { MuteChanged.Invoke(value); }
                informAboutStateChange();
            }
        }

        public ConnectionManager()
        {
            Contacts = new OrderedDictionary<ConnectionPlugin, List<Contact>>();
            messageFactory = new MessageFactory();
        }

        /// <summary>
        /// Stores the settings and installs the handler that executes incoming messages. With auto
        /// reconnect on, it queues one Connect command per activated profile instead of connecting
        /// directly.
        /// </summary>
        public void init(ConnectionSettings conSettings)
        {
            this.settings = conSettings;
            // Runs for every raised MessageArrived: executable messages carry out their own
            // action, given this manager and the connection they came from; other messages only
            // reach outside subscribers.
            MessageArrived += (connection, message) =>
            {
                if (message is IExecutableMessage) { ((IExecutableMessage)message).execute(this, connection); }
            };
            if (settings.AutoReconnectOnStartup)
            {
                foreach (var conProfile in settings.ConnectionProfiles)
                {
                    if (conProfile.Settings.IsActivated)
                        MainController.getInstance().commandQueue.enqueueCommand(new Commands.Connections.Connect(conProfile));
                }
            }   
        }

        /// <summary>
        /// Replaces the contact list of one known connection in place, so the list object kept in
        /// Contacts stays the same; updates for a plugin that is not registered are ignored.
        /// </summary>
        public void updateContacts(ConnectionPlugin cp, List<Contact> newContacts)
        {
            lock (locker)
            {
                List<Contact> conts = null;
                if (!Contacts.TryGetValue(cp, out conts))
                {
                    return;
                }
                conts.Clear();
                conts.AddRange(newContacts);
                if (ConnectionUpdate != null) ConnectionUpdate(cp, conts);
                informAboutStateChange();
            }
        }

        private Dictionary<String, DateTime> _contactLastTimeUpdate = new Dictionary<string, DateTime>();

        /// <summary>
        /// Merges one contact into a registered connection's list: unknown ids are appended, known
        /// ids are overwritten property by property on the stored object. Then ContactUpdate and
        /// StateChanged are raised, unless the update is a throttled repeat.
        /// </summary>
        public void updateContact(ConnectionPlugin cp, Contact contact)
        {
            lock (locker)
            {
                // Key combines connection name and contact id, so equal ids on two connections are
                // throttled separately.
                var _cacheKey = cp.ConnectionSettings.ConnectionName + "\n" + contact.Id;
                List<Contact> conts = null;
                if (!Contacts.TryGetValue(cp, out conts))
                {
                    return;
                }
                Contact oldContact = conts.Find(oc => (oc.Id == contact.Id));
                if (oldContact == null) conts.Add(contact); // new contact detected
                else
                {
                    // check, whether there has been really something changed
                    var str_newC = (contact.getJsonObj()).ToString(Formatting.None);
                    var str_oldC = (oldContact.getJsonObj()).ToString(Formatting.None);
                    // Unchanged JSON is only suppressed while the last forwarded update is younger
                    // than the window. Example: identical updates at 0 s, 3 s and 6 s: 0 s passes
                    // (no entry yet), 3 s is dropped (3 s < 5 s), 6 s passes (6 s after the stored
                    // 0 s), because a dropped update does not refresh the timestamp.
                    if (str_newC == str_oldC && _contactLastTimeUpdate.ContainsKey(_cacheKey) && DateTime.UtcNow - _contactLastTimeUpdate[_cacheKey] < TimeSpan.FromMilliseconds(MINIMAL_MILLISECONDS_BETWEEN_SAMESTATUS))
                    {
                        // contact is still the same and last update time also, so not inform other plugins
                        return;
                    }
                    else
                    {
                        // contact has changed so update in all collections
                        CommonTools.copyProperyValuesTo(contact, oldContact);
                    }
                }
                // Subscribers get the incoming contact object, not the stored one, even when its
                // values were copied into an existing entry.
                if (ContactUpdate != null) ContactUpdate(cp, contact);
                // remember last udate time
                this._contactLastTimeUpdate[_cacheKey] = DateTime.UtcNow;
                informAboutStateChange();
            }
        }

        /// <summary>
        /// Returns a new list of the registered plugins, so callers can iterate or let entries be
        /// removed without touching Contacts during the loop.
        /// </summary>
        public List<ConnectionPlugin> getConnections()
        {
            lock (locker)
            {
                List<ConnectionPlugin> cons = new List<ConnectionPlugin>(Contacts.Keys);
                return cons;
            }
        }

        /// <summary>
        /// Matches on the connection name from the plugin's settings and returns null when none
        /// matches; with duplicate names the first in registration order wins.
        /// </summary>
        public ConnectionPlugin getConnection(string connectionName)
        {
            return getConnections().Find(cp => cp.ConnectionSettings.ConnectionName == connectionName);
        }

        /// <summary>
        /// Looks the contact up in a snapshot rather than the live lists. Returns null for a null
        /// or unregistered connection, or when no contact has the id.
        /// </summary>
        public Contact getContact(ConnectionPlugin connection, string contactId)
        {
            OrderedDictionary<ConnectionPlugin, List<Contact>> conconAll = null;
            lock (locker)
            {
                conconAll = getConnectionsAndContacts();
            }
            if (connection == null || !conconAll.ContainsKey(connection)) { return null; }
            return conconAll[connection].Find(con => con.Id == contactId);
        }

        public Contact getContact(string connectionId, string contactId)
        {
            return getContact(getConnection(connectionId), contactId);
        }

        /// <summary>
        /// Flattens all contact lists in connection order into one new list; contacts with the same
        /// id on two connections both appear.
        /// </summary>
        public List<Contact> getContacts()
        {
            lock (locker)
            {
                List<Contact> contacts = new List<Contact>();
                foreach (KeyValuePair<ConnectionPlugin, List<Contact>> conContactPair in Contacts)
                {
                    contacts.AddRange(conContactPair.Value);
                }
                return contacts;
            }
        }

        /// <summary>
        /// Builds a snapshot: a new ordered dictionary with new lists per connection, in the same
        /// order, holding the contact entries as they are, so handlers and menus can read it
        /// outside the lock.
        /// </summary>
        public OrderedDictionary<ConnectionPlugin, List<Contact>> getConnectionsAndContacts()
        {
            lock (locker)
            {
                OrderedDictionary<ConnectionPlugin, List<Contact>> ret = new OrderedDictionary<ConnectionPlugin, List<Contact>>();
                foreach (var con in Contacts.Keys)
                {
                    List<Contact> cons = new List<Contact>();
                    foreach (var c in Contacts[con])
                    {
                        cons.Add(c);
                    }
                    ret.Add(con, cons);
                }
                return ret;
            }
        }

        public List<ConnectionPlugin> getAvailableConnectionPlugins()
        {
            return PluginFactory.getInstance().getPluginsOfType<ConnectionPlugin>();
        }
        /// <summary>
        /// Builds the local user as a contact with no name or id and status "online", plus one
        /// streaming status per player that currently has an entry. Example: three players, two
        /// with entries, gives two streaming statuses, each with player index, entry name, URL and
        /// the player status name.
        /// </summary>
        public Contact getOwnContact()
        {
            var indexToPlayer = MainController.getInstance().playerManager.getIndexToPlayer();
            List<StreamingStatus> strstat = new List<StreamingStatus>();
            foreach (var indexPlayer in indexToPlayer)
            {
                PlaylistEntry entry = MainController.getInstance().playerManager.getEntryFromPlayer(indexPlayer.Value);
                if (entry != null)
                {
                    StreamingStatus sts = new StreamingStatus(indexPlayer.Key, entry.FriendlyName, entry.URL, Enum.GetName(typeof(PlayerManager.Playerstatus), indexPlayer.Value.RemoteControl.getPlayerStatus()));
                    strstat.Add(sts);
                }
            }
            var me = new Contact()
            {
                FriendlyName = null,
                Id = null,
                Status = new ContactStatus()
                {
                    StatusMessage = "online",
                    StreamingStati = strstat
                }
            };
            return me;
        }

        /// <summary>
        /// Called when the first connection is added and undone in unregisterOwnEvents when the
        /// last one closes, so player changes are only broadcast while at least one connection
        /// exists.
        /// </summary>
        private void registerOwnEvents()
        {
            MainController.getInstance().playerManager.PlayerInfoChanged += PlayerManager_PlayerInfoChanged;
            MainController.getInstance().playerManager.PlayerAdded += PlayerManager_PlayerAdded;
            MainController.getInstance().playerManager.PlayerRemoved += PlayerManager_PlayerRemoved;
        }

        private void unregisterOwnEvents()
        {
            MainController.getInstance().playerManager.PlayerInfoChanged -= PlayerManager_PlayerInfoChanged;
            MainController.getInstance().playerManager.PlayerAdded -= PlayerManager_PlayerAdded;
            MainController.getInstance().playerManager.PlayerRemoved -= PlayerManager_PlayerRemoved;
        }

        /// <summary>
        /// Produces the state sent with StateChanged, shaped as
        /// {"settings":{"Muted":...},"connections":[{"Name","Description","ConnectionInfo","Contacts":[...]}]},
        /// with connections in registration order and each contact as its own JSON.
        /// </summary>
        public JObject getCurrentState()
        {
            lock (locker)
            {
                JObject gesJson = new JObject();
                JObject jsonConSets = new JObject();
                jsonConSets.Add("Muted", Muted);
                gesJson.Add("settings", jsonConSets);
                JArray cons = new JArray();
                foreach (KeyValuePair<ConnectionPlugin, List<Contact>> connContacts in Contacts)
                {
                    var con = connContacts.Key;
                    var contacts = connContacts.Value;
                    JObject conJS = new JObject();
                    conJS.Add("Name", con.ConnectionSettings.ConnectionName);
                    conJS.Add("Description", con.Description);
                    conJS.Add("ConnectionInfo", con.ConnectionInfo);
                    JArray contactsArray = new JArray();
                    foreach (var cont in contacts)
                    {
                        contactsArray.Add(cont.getJsonObj());
                    }
                    conJS.Add("Contacts", contactsArray);
                    cons.Add(conJS);
                }
                gesJson.Add("connections", cons);
                return gesJson;
            }
        }

        /// <summary>
        /// Finds an available plugin by its Name and throws PluginNotAvilableException if none
        /// matches. It then builds a new settings object of the same runtime type as that plugin's
        /// settings and fills it from the parameters.
        /// </summary>
        public void startNewConnection(string connectionPluginName, Dictionary<string, string> parameter)
        {
            ConnectionPlugin toUse = null;
            foreach (ConnectionPlugin conPlug in getAvailableConnectionPlugins())
            {
                if (conPlug.Name == connectionPluginName)
                {
                    toUse = conPlug;
                    break;
                }
            }
            if (toUse == null)
            {
                throw new PluginNotAvilableException("No connection available wih name " + connectionPluginName);
            }
            // The settings type needs a public parameterless constructor; otherwise GetConstructor
            // returns null and the Invoke call fails.
            var conSet = (ConnectionPluginSettings)toUse.ConnectionSettings.GetType().GetConstructor(System.Type.EmptyTypes).Invoke(new object[] { });
            conSet.initWithParameters(parameter);
            startNewConnection(conSet);
        }

        /// <summary>
        /// Creates a new plugin for the profile's settings, then sets the connection name from the
        /// profile after initialization, so the registry, lookups and menus use the profile name.
        /// </summary>
        public void startNewConnection(ConnectionProfile connectionSettingsProfile)
        {
            var conPlugin = PluginFactory.getNewInstanceOf(connectionSettingsProfile.Settings) as ConnectionPlugin;
            conPlugin.initialize(connectionSettingsProfile.Settings);
            conPlugin.ConnectionSettings.ConnectionName = connectionSettingsProfile.Name;
            startNewConnection(conPlugin);
        }

        /// <summary>
        /// Creates and initializes a new plugin for the settings, registers it, and returns it so
        /// the caller can keep a reference to the connection it started.
        /// </summary>
        public ConnectionPlugin startNewConnection(ConnectionPluginSettings connectionSettings)
        {
            var connection = PluginFactory.getNewInstanceOf(connectionSettings) as ConnectionPlugin;
            connection.initialize(connectionSettings);
            startNewConnection(connection);
            return connection;
        }

        /// <summary>
        /// Final step for all overloads: a null plugin or settings that fail checkSettings are
        /// dropped without any event. The receivedMessage handler is not attached here but in
        /// establishedConnection, so nothing is parsed before the connection is up.
        /// </summary>
        public void startNewConnection(ConnectionPlugin connection)
        {
            if (connection == null) return;
            if (!connection.Settings.checkSettings()) return;
            connection.connectionInfoChanged += Connection_connectionInfoChanged;
            connection.closedConnection += Connection_closedConnection;
            connection.establishedConnection += establishedConnection;
            // The count is taken before the Add below, so the player events are registered exactly
            // when the first connection is added.
            if (getConnections().Count <= 0)
            {
                registerOwnEvents();
            }
            // The empty entry is what lets updateContacts and updateContact accept data for this
            // plugin before the connection is established.
            Contacts.Add(connection, new List<Contact>());
            // Connect runs off the caller's thread. A thrown exception is logged and handled as a
            // close, which unhooks the plugin and removes its entry again.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    connection.connect();
                }
                catch (Exception e)
                {
                    MainController.writeDebug(this, "Error while establishing connection to '" + connection.ToString() + "': " + e);
                    Connection_closedConnection(connection, null);
                }
            });
            // Subscribers get a snapshot on a background task, so they run outside the lock and do
            // not hold up the caller.
            if (CompleteUpdate != null)
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    CompleteUpdate(getConnectionsAndContacts());
                });
            }
            informAboutStateChange();
        }

        /// <summary>
        /// Each of these player handlers sends a freshly built own contact to every connection;
        /// while muted they send nothing, because the Muted setter already sent the cleared state.
        /// </summary>
        private void PlayerManager_PlayerAdded(PlayerPlugin pp)
        {
            if (settings.Muted) { return; }
            lock (locker)
            {
                foreach (var c in getConnections())
                {
                    var msg = new UpdateContact(getOwnContact());
                    c.sendMessage(msg);
                }
            }
        }

        private void PlayerManager_PlayerChangedEntry(object sender, PlaylistEntry e)
        {
            if (settings.Muted) { return; }
            lock (locker)
            {
                foreach (var c in getConnections())
                {
                    var msg = new UpdateContact(getOwnContact());
                    c.sendMessage(msg);
                }
            }
        }

        private void PlayerManager_PlayerInfoChanged(PlaylistEntry pe, RemotePlayerController rmc)
        {
            if (settings.Muted) { return; }
            lock (locker)
            {
                foreach (var c in getConnections())
                {
                    var msg = new UpdateContact(getOwnContact());
                    c.sendMessage(msg);
                }
            }
        }

        private void PlayerManager_PlayerRemoved(PlayerPlugin pp)
        {
            if (settings.Muted) { return; }
            lock (locker)
            {
                foreach (var c in getConnections())
                {
                    var msg = new UpdateContact(getOwnContact());
                    c.sendMessage(msg);
                }
            }
        }

        /// <summary>
        /// Discards messages without a type or that the factory cannot parse. Then MessageArrived
        /// is raised on a background task, so the plugin's event returns without waiting for
        /// handlers or executed messages.
        /// </summary>
        private void Connection_receivedMessage(object sender, NetworkMessage msg)
        {
            if (msg.Type == null)
            {
                MainController.writeDebug(this, "Invalid message, type was null, withdraw it.");
                return;
            }
            NetworkMessage message = messageFactory.getMessage(msg);
            if (message == null)
            {
                MainController.writeDebug(this, "Could not parse incoming message, withdraw it.");
                return;
            }
            System.Threading.Tasks.Task.Run(() =>
            {
                if (MessageArrived != null) { MessageArrived(sender as ConnectionPlugin, message); }
            });
        }

        /// <summary>
        /// Forwards a plugin's status text with the plugin as sender, then publishes the new state,
        /// which includes each connection's ConnectionInfo.
        /// </summary>
        private void Connection_connectionInfoChanged(object sender, string e)
        {
            if (ConnectionInfoChanged != null) { ConnectionInfoChanged(sender as ConnectionPlugin, e); }
            informAboutStateChange();
        }

        /// <summary>
        /// Handles the plugin's first successful connect: it unhooks itself, starts receiving
        /// messages and replaces the placeholder list with the plugin's connected contacts, or an
        /// empty list when the plugin returns null.
        /// </summary>
        private void establishedConnection(object sender, EventArgs e)
        {
            ConnectionPlugin cp = sender as ConnectionPlugin;
            cp.establishedConnection -= establishedConnection;
            cp.receivedMessage += Connection_receivedMessage;
            lock (locker)
            {
                List<Contact> conContacts = cp.getConnectedContacts();
                Contacts[cp] = conContacts != null ? conContacts : new List<Contact>();
                if (CompleteUpdate != null)
                {
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        CompleteUpdate(getConnectionsAndContacts());
                    });
                }
                informAboutStateChange();
            }
            MainController.writeDebug(this, "Successfully established connection '" + cp.ToString() + "'");
        }

        /// <summary>
        /// Handles a closed or failed connection, including the call from the connect task with
        /// null event args. It unhooks the plugin, removes its entry and contacts, notifies
        /// subscribers and the user, and stops listening to player events once no connection is
        /// left.
        /// </summary>
        private void Connection_closedConnection(object sender, EventArgs e)
        {
            var cp = sender as ConnectionPlugin;
            cp.closedConnection -= Connection_closedConnection;
            cp.receivedMessage -= Connection_receivedMessage;
            cp.connectionInfoChanged -= Connection_connectionInfoChanged;
            lock (locker)
            {
                Contacts.Remove(cp);
                if (CompleteUpdate != null)
                {
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        CompleteUpdate(getConnectionsAndContacts());
                    });
                }
            }
            if (ConnectionDisconnected != null) { ConnectionDisconnected(cp); }
            informAboutStateChange();
            MainController.getInstance().informUser(new Message("Connection closed", "Connection " + cp.ConnectionSettings.ConnectionName + " was closed", Message.MessageType.Info));
            if (getConnections().Count <= 0)
            {
                unregisterOwnEvents();
            }
        }

        /// <summary>
        /// Guards Contacts and the update timestamps; Monitor's reentrancy lets locked methods call
        /// getConnections and getConnectionsAndContacts, which lock again.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// Returns null when there is no connection or no contact at all. The submenu holds
        /// Recommend and Send entries, plus Invite only when the entry is currently playing; clicks
        /// queue the matching command for the chosen connection and contact.
        /// </summary>
        public ToolStripMenuItem create_PlaylistManager_MenuItem(PlaylistEntry entry, int? timeInStream = null)
        {
            var connsAndContacts = getConnectionsAndContacts();

            if (connsAndContacts.Count <= 0) { return null; }
            if (getContacts().Count <= 0) { return null; }

            ToolStripMenuItem ret = new ToolStripMenuItemEx("Connections / Contacts");
            ret.Image = Resources.icon_connect;
            ret.ToolTipText = "Contains all actions concerning contacts and connections";

            if (MainController.getInstance().playerManager.entryIsPlayed(entry))
            {
                var invTW_menuItem = create_InviteToWatch_MenuItem(entry, connsAndContacts);
                ret.DropDownItems.Add(invTW_menuItem);
            }

            // Recommend item
            ToolStripMenuItemEx tsmi_recommend = new ToolStripMenuItemEx("Recommend stream", Resources.Recommend);
            if (timeInStream.HasValue)
            {
                // With a start time, the label shows it and the same value goes with the queued
                // command, so the recipient gets the stream from that point.
                tsmi_recommend.Text = tsmi_recommend.Text + " from " + timeInStream.Value.secondsToTimeString();
            }
            tsmi_recommend.ToolTipText = "Recommend this stream to another contact";
            applyConnectionsContacts(ref tsmi_recommend, (connection, contact) =>
                {
                    MainController.getInstance().commandQueue.enqueueCommand(new Commands.Connections.RecommendStream_withGUI(connection.ConnectionSettings.ConnectionName, contact.Id, entry.URL, entry.FriendlyName, timeInStream));
                }, connsAndContacts);

            // Upload item
            var tsmi_uploadTo = new ToolStripMenuItemEx("Send stream to ", Resources.Export);
            if (timeInStream.HasValue)
            {
                tsmi_uploadTo.Text = tsmi_uploadTo.Text + " from " + timeInStream.Value.secondsToTimeString();
            }
            tsmi_uploadTo.ToolTipText = "Starts uploading a stream directly to the selected contact";
            applyConnectionsContacts(ref tsmi_uploadTo, (connection, contact) =>
                {
                    MainController.getInstance().commandQueue.enqueueCommand(new Commands.Connections.ShareStream_Offer(entry, connection.ConnectionSettings.ConnectionName, contact.Id));
                }, connsAndContacts);
            ret.DropDownItems.Add(tsmi_recommend);
            ret.DropDownItems.Add(tsmi_uploadTo);
            return ret;
        }

        /// <summary>
        /// Without a snapshot it takes one itself. Only with a full license does it list contacts;
        /// a click invites with the index of the first player playing the entry and does nothing if
        /// none plays it anymore. Otherwise a single disabled hint item is added.
        /// </summary>
        public ToolStripMenuItem create_InviteToWatch_MenuItem(PlaylistEntry entry, OrderedDictionary<ConnectionPlugin, List<Contact>> consAndCons = null)
        {
            if (consAndCons == null) consAndCons = getConnectionsAndContacts();
            var ret = new ToolStripMenuItemEx("Invite to watch", Resources.icon_invite_watch);
            ret.ToolTipText = "Invite a contact to watch this stream together with you";
            if (MainController.licenseManagment.HasFullLicense) applyConnectionsContacts(ref ret, (connection, contact) =>
            {
                var playertoUse = MainController.getInstance().playerManager.getPlayers(entry);
                if (playertoUse != null && playertoUse.Count > 0)
                {
                    var playerIndex = MainController.getInstance().playerManager.getIndexOf(playertoUse[0].RemoteControl);
                    MainController.getInstance().commandQueue.enqueueCommand(new Commands.Connections.InviteToWatch_withGUI(connection.ConnectionSettings.ConnectionName, contact.Id, entry.URL, entry.FriendlyName, playerIndex));
                }
            }, consAndCons);
            else
            {
                var nofullLic = new ToolStripMenuItemEx("Requires full license");
                nofullLic.Enabled = false;
                ret.DropDownItems.Add(nofullLic);
            }
            return ret;
        }

        /// <summary>
        /// Builds the invite item for one known contact. The player-to-entry map is read once when
        /// the menu is built, so clicks use the players and entries of that moment; with no playing
        /// entry the item has an empty submenu.
        /// </summary>
        public ToolStripMenuItem create_InviteToWatch_MenuItem(ConnectionPlugin connection, Contact contact)
        {
            var ret = new ToolStripMenuItemEx("Invite to watch", Resources.icon_invite_watch);
            ret.ToolTipText = "Invite the contact to watch this stream together with you";
            var playerToEntry = MainController.getInstance().playerManager.getPlayersToEntry();
            // With exactly one playing entry the item itself is clickable and uses the player
            // that plays it; otherwise a submenu lists every player with its entry.
            if (playerToEntry.Count == 1)
            {
                ret.Click += (e, s) =>
                {
                    var foundPlayer = playerToEntry.Keys.First();

                    var playerIndex = MainController.getInstance().playerManager.getIndexOf(foundPlayer.RemoteControl);
                    var entry = playerToEntry[foundPlayer];
                    MainController.getInstance().commandQueue.enqueueCommand(new Commands.Connections.InviteToWatch_withGUI(connection.ConnectionSettings.ConnectionName, contact.Id, entry.URL, entry.FriendlyName, playerIndex));
                };
            }
            else
            {
                foreach (var pe in playerToEntry)
                {
                    var entry = pe.Value;
                    var foundPlayer = pe.Key;
                    var playerindex = MainController.getInstance().playerManager.getIndexOf(foundPlayer.RemoteControl);
                    var item = new ToolStripMenuItemEx("Player " + playerindex + ": " + entry.FriendlyName, null, (s, e) =>
                    {
                        MainController.getInstance().commandQueue.enqueueCommand(new Commands.Connections.InviteToWatch_withGUI(connection.ConnectionSettings.ConnectionName, contact.Id, entry.URL, entry.FriendlyName, playerindex));
                    });
                    ret.DropDownItems.Add(item);
                }
            }
            return ret;
        }

        /// <summary>
        /// Multi-selection variant: the name and URL pairs are collected once while the menu is
        /// built, and a click queues one recommend command carrying all selected streams.
        /// </summary>
        public ToolStripMenuItem create_PlaylistManager_MenuItem(List<PlaylistEntry> entries)
        {
            var connsAndContacts = getConnectionsAndContacts();
            if (connsAndContacts.Count <= 0) { return null; }
            if (getContacts().Count <= 0) { return null; }
            ToolStripMenuItem ret = new ToolStripMenuItemEx("Connections / Contacts");
            ret.Image = Resources.icon_connect;
            ret.ToolTipText = "Contains all actions concerning contacts and connections";
            ToolStripMenuItemEx tsmi_recommend = new ToolStripMenuItemEx("Recommend streams", Resources.Recommend);
            tsmi_recommend.ToolTipText = "Recommend the selected streams to another contact";

            List<Tuple<string, string>> name2Url = new List<Tuple<string, string>>();
            foreach (var entry in entries)
            {
                name2Url.Add(new Tuple<string, string>(entry.FriendlyName, entry.URL));
            }
            applyConnectionsContacts(ref tsmi_recommend, (connection, contact) =>
            {
                MainController.getInstance().commandQueue.enqueueCommand(new Commands.Connections.RecommendStream_withGUI(connection.ConnectionSettings.ConnectionName, contact.Id, name2Url));
            }, connsAndContacts);
            ret.DropDownItems.Add(tsmi_recommend);
            return ret;
        }

        /// <summary>
        /// Same null rules as the playlist menus: no connection or no contact gives null; otherwise
        /// one Recommend submenu for the given URL and name.
        /// </summary>
        public ToolStripMenuItemEx create_Recommend_MenuItem(string url, string friendlyName)
        {
            var connsAndContacts = getConnectionsAndContacts();
            if (connsAndContacts.Count <= 0) { return null; }
            if (getContacts().Count <= 0) { return null; }
            ToolStripMenuItemEx ret = new ToolStripMenuItemEx("Connections / Contacts");
            ret.Image = Resources.icon_connect;
            ret.ToolTipText = "Contains all actions concerning contacts and connections";
            ToolStripMenuItemEx tsmi_recommend = new ToolStripMenuItemEx("Recommend stream", Resources.Recommend);
            tsmi_recommend.ToolTipText = "Recommend this stream to another contact";
            applyConnectionsContacts(ref tsmi_recommend, (connection, contact) =>
            {
                MainController.getInstance().commandQueue.enqueueCommand(new Commands.Connections.RecommendStream_withGUI(connection.ConnectionSettings.ConnectionName, contact.Id, url, friendlyName));
            }, connsAndContacts);
            ret.DropDownItems.Add(tsmi_recommend);
            return ret;
        }

        /// <summary>
        /// Adds the connection and contact submenus to an existing parent with a caller-supplied
        /// click action; without a full license or without connections the parent is left
        /// unchanged.
        /// </summary>
        public void Create_Custom_MenuItems(Action<ConnectionPlugin, Contact> callback, ToolStripMenuItemEx tsmi_parent)
        {
            if (!MainController.licenseManagment.HasFullLicense) return; //no menu for contacts
            var connsAndContacts = getConnectionsAndContacts();
            if (connsAndContacts.Count <= 0) return;
            applyConnectionsContacts(ref tsmi_parent, callback, connsAndContacts);
        }

        /// <summary>
        /// Adds one submenu per connection that has contacts, showing the protocol image, and one
        /// item per contact with the status image for its status message, or none if the plugin has
        /// no image for it. Each item's click calls the action with its own connection and contact.
        /// </summary>
        private void applyConnectionsContacts(ref ToolStripMenuItemEx menuItem, Action<ConnectionPlugin, Contact> onClickAction, OrderedDictionary<ConnectionPlugin, List<Contact>> consAndCons)
        {
            foreach (var conCon in consAndCons)
            {
                if (conCon.Value.Count <= 0) continue;
                var con = conCon.Key;
                ToolStripMenuItemEx tsmi_con = new ToolStripMenuItemEx(con.ConnectionSettings.ConnectionName, con.ProtocolImage);
                foreach (Contact contact in conCon.Value)
                {
                    Image statusimage = null;
                    con.StatiImages.TryGetValue(contact.Status.StatusMessage, out statusimage);
                    tsmi_con.DropDownItems.Add(contact.FriendlyName, statusimage, (s, e) =>
                    {
                        onClickAction(conCon.Key, contact);
                    });
                }
                menuItem.DropDownItems.Add(tsmi_con);
            }
        }

        /// <summary>
        /// Builds the full JSON state only when someone listens, since getCurrentState serializes
        /// every contact of every connection.
        /// </summary>
        private void informAboutStateChange()
        {
            if (StateChanged != null)
            {
                StateChanged(getCurrentState());
            }
        }

        /// <summary>
        /// Cleans up all connections and resources
        /// </summary>
        public void Dispose()
        {
            // Iterates a copy from getConnections, so entries removed while disconnecting do not
            // disturb the loop.
            foreach (ConnectionPlugin con in getConnections())
            {
                con.disconnect();
            }
        }
    }
}
