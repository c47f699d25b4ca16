/*
 * Starts a local player on a contact's stream and keeps it following that contact's player until
 * the sync is canceled. execute checks the license, resolves the connection and contact, and
 * snapshots the contact's state. keepSynced then runs a background task: it enqueues
 * StartStreamSynced, waits up to ten seconds for a local player, subscribes to contact updates,
 * disconnects and player removals, and then blocks. Each matching contact update is compared with
 * the last snapshot, and a pause or apply-state command is enqueued when the contact's player
 * status or URL changes. Cancel unsubscribes, releases the blocked task and raises Finished.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Components.DataGridViewCells;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TeltaVo.Controller.Commands.Connections
{
    /// <summary>
    /// Command to open a new player with same stream as contact and always try to keep it in sync with the contacts stream
    /// </summary>
    public class KeepPlayingSynced : ICommand, JSON_Parsable, LongLasting, InformsWhenFinished, Cancelable
    {
        public string Name { get { return "KeepPlayingSynced"; } }
        /// <summary>
        /// Set only as the last step of Cancel, after Finished has been raised.
        /// </summary>
        public bool Canceled { get; private set; }
        public string ConnectionName { get; set; }
        /// <summary>
        /// Optional here; when null, execute looks it up by ConnectionName.
        /// </summary>
        public ConnectionPlugin ConnectionPlugin { get; set; }
        /// <summary>
        /// The local player that follows the contact. When null, a new player is started and this
        /// is filled in by the NewStartedPlayerCreated callback.
        /// </summary>
        public PlayerPlugin OwnPlayer { get; set; }
        /// <summary>
        /// Read from JSON. When it is set and no OwnPlayerIndex is given, JSON_Init does not fall
        /// back to an existing player.
        /// </summary>
        public string PlayerProfile { get; set; }
        public string ContactId { get; set; }
        /// <summary>
        /// Matched against StreamingStatus.PlayerId of the contact; the JSON parameter for it is
        /// named PlayerIndex.
        /// </summary>
        public int ContactPlayerId { get; set; }
        public event EventHandler<Object> Finished;
        /// <summary>
        /// Created in execute; the background task blocks on it until Cancel sets it.
        /// </summary>
        private ManualResetEventSlim _waitTillFinish;
        /// <summary>
        /// Signals that OwnPlayer is usable. It starts already set when a player was supplied.
        /// </summary>
        private ManualResetEventSlim _waitForPlayer;
        /// <summary>
        /// Deep copy of the contact at the last handled update, so later changes to the live
        /// contact object don't move the comparison baseline.
        /// </summary>
        private Contact _lastContactState;
        /// <summary>
        /// Used together with JSON_Init, which fills the properties afterwards.
        /// </summary>
        public KeepPlayingSynced() : base()
        {

        }
        /// <summary>
        /// Leaves ConnectionPlugin null; execute resolves it from the name.
        /// </summary>
        public KeepPlayingSynced(string connectionName, string receiverId, int playerId, PlayerPlugin ownPlayer = null, string playerprofile = null)
        {
            this.ConnectionName = connectionName;
            this.ContactId = receiverId;
            this.ContactPlayerId = playerId;
            this.OwnPlayer = ownPlayer;
            this.PlayerProfile = playerprofile;
        }
        /// <summary>
        /// connectionPlugin must not be null, because its settings are read for ConnectionName.
        /// </summary>
        public KeepPlayingSynced(ConnectionPlugin connectionPlugin, string receiverId, int contactPlayerId, PlayerPlugin ownPlayer = null, string playerprofile = null)
        {
            this.ConnectionPlugin = connectionPlugin;
            this.ConnectionName = connectionPlugin.ConnectionSettings.ConnectionName;
            this.ContactId = receiverId;
            this.ContactPlayerId = contactPlayerId;
            this.OwnPlayer = ownPlayer;
            this.PlayerProfile = playerprofile;
        }

        /// <summary>
        /// Returns quickly because the long-running sync happens in keepSynced's task. An unknown
        /// contact or player id only informs the user and returns, and Finished is not raised then.
        /// </summary>
        public void execute()
        {
            if (!MainController.licenseManagment.HasFullLicense)
            {
                throw new MissingFullLicenseException("Full license is necessary to keep players synced");
            }
            _waitTillFinish = new ManualResetEventSlim();
            if (ConnectionPlugin == null)
            {
                ConnectionPlugin = MainController.getInstance().connectionManager.getConnection(ConnectionName);
            }
            Contact contact = MainController.getInstance().connectionManager.getContact(ConnectionPlugin, ContactId);
            if (contact == null)
            {
                Message msg = new Message("Unknown contact", "No contact with given id '" + ContactId + "'", Model.Message.MessageType.Error);
                MainController.getInstance().informUser(msg);
                return;
            }

            // This snapshot becomes the baseline that the first contact update is compared
            // against.
            _lastContactState = contact.getDeepCopy();
            // Checks up front that the contact currently exposes the requested player; otherwise
            // there is nothing to follow.
            StreamingStatus playerState = _lastContactState.Status.StreamingStati.Find(ss => ss.PlayerId == ContactPlayerId);
            if (playerState == null)
            {
                Message msg = new Message("Invalid playerId", "The contact '" + ContactId + "' has no player with id " + ContactPlayerId, Model.Message.MessageType.Error);
                MainController.getInstance().informUser(msg);
                return;
            }
            keepSynced();
        }
        private void keepSynced()
        {
            //runs in new thread cause it blocks until canceled
            Task.Run(() =>
            {
                // Names only threads that have no name yet, so a pool thread that already carries
                // one keeps it.
                if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "KeepPlayingSynced for " + ContactId;
                StartStreamSynced sss = new StartStreamSynced(ConnectionPlugin, ContactId, ContactPlayerId, null, OwnPlayer);
                if (OwnPlayer == null)
                {
                    // The handler is attached and _waitForPlayer is created before the command is
                    // enqueued, so the creation callback cannot fire unseen or find no event to
                    // set.
                    sss.NewStartedPlayerCreated += (rpc) => { this.OwnPlayer = MainController.getInstance().playerManager.getPlayerFromRemote(rpc); _waitForPlayer.Set(); };
                    _waitForPlayer = new ManualResetEventSlim(false);
                }
                else
                {
                    _waitForPlayer = new ManualResetEventSlim(true);
                }
                MainController.getInstance().commandQueue.enqueueCommand(sss);
                // Waits at most 10000 ms and continues either way; the OwnPlayer check below
                // decides whether a player actually arrived.
                _waitForPlayer.Wait(10000);

                // Reached on timeout, or when mapping the remote control to a player gave null.
                if (OwnPlayer == null)
                {
                    MainController.getInstance().informUser(new Message("Error while starting player", "Could not keep players synced because the player ddi not start", Model.Message.MessageType.Error));
                    this.Cancel();
                    return;
                }
                // Events are hooked only once a player exists, so the update handler never runs
                // with a null OwnPlayer.
                this.registerEvents();
                // Keeps this task alive until Cancel sets the event.
                _waitTillFinish.Wait();
            });
        }

        /// <summary>
        /// Removal of any other player is ignored; only losing the synced player stops the sync.
        /// </summary>
        private void playerManager_PlayerRemoved(PlayerPlugin pp)
        {
            if (OwnPlayer == pp)
            {
                MainController.writeDebug(this, "Player no longer kept synced cause own player was close");
                this.Cancel();
            }
        }

        /// <summary>
        /// Runs for every contact update of every connection, so it first filters by connection
        /// name and contact id.
        /// </summary>
        private void connectionManager_ContactUpdate(ConnectionPlugin cp, Contact contact)
        {
            if (cp.ConnectionSettings.ConnectionName != ConnectionName) return;
            if (contact.Id != ContactId) return;
            // Without a baseline no comparison is possible, so the sync stops.
            if (_lastContactState == null)
            {
                Cancel();
                return;
            }

            Contact contactCopy = contact.getDeepCopy();
            // Offline is detected by the literal status message "offline".
            if (contactCopy.Status.StatusMessage == "offline")
            {
                Message msg = new Message("Player sync ended", "Player sync ended cause '" + contact.FriendlyName + "' went offline.", Message.MessageType.Info, showTime: 15);
                MainController.getInstance().informUser(msg);
                Cancel();
                return;
            }

            StreamingStatus newPlayerState = contact.Status.StreamingStati.Find(ss => ss.PlayerId == ContactPlayerId);
            StreamingStatus oldPlayerState = _lastContactState.Status.StreamingStati.Find(ss => ss.PlayerId == ContactPlayerId);
            // The player missing from either the new or the previous state is treated as the
            // contact having closed it.
            if (newPlayerState == null || oldPlayerState == null)
            {
                Message msg = new Message("Player sync ended", "Player sync ended cause '" + contact.FriendlyName + "' closed the player.", Message.MessageType.Info, showTime: 15);
                MainController.getInstance().informUser(msg);
                Cancel();
                return;
            }
            // Nothing relevant changed. Returning without replacing the baseline is fine because
            // the compared fields are equal.
            if (newPlayerState.PlayerStatus == oldPlayerState.PlayerStatus && newPlayerState.CurrentlyWatching_URL == oldPlayerState.CurrentlyWatching_URL)
            {
                return;
            }

            ICommand cmd = null;
            // Statuses arrive as strings, so they are compared with the enum names. Any of these
            // three states pauses the local player.
            if (newPlayerState.PlayerStatus == Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.Paused)
                || newPlayerState.PlayerStatus == Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.NotRunning)
                || newPlayerState.PlayerStatus == Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.Stopped))
            {
                PlaylistEntry pe = MainController.getInstance().playerManager.getEntryFromRemote(OwnPlayer.RemoteControl);
                // Skips the pause when the local entry has a fixed length and less than 3 remains,
                // for example TotalLength 600 and CurPosition 598 gives 2, so a player that is
                // nearly at its end is left to finish.
                if (!((pe != null && pe.StreamInformation.IsFixedLength && (pe.StreamInformation.TotalLength - pe.CurPosition) < 3)))
                {
                    cmd = new TeltaVo.Controller.Commands.Player.PlayPausePlayer(OwnPlayer, true, false, false);
                }
            }
            else
            {
                // Any other status, such as a running player or a changed URL, is mirrored by
                // applying the contact's full player state to the local player.
                cmd = new ApplyContactPlayerState(ConnectionName, ContactId, ContactPlayerId, null, OwnPlayer);
            }
            if (cmd != null) MainController.getInstance().commandQueue.enqueueCommand(cmd);
            // The baseline advances even when no command was enqueued, so the same change is not
            // acted on twice.
            _lastContactState = contactCopy;
        }
        private void ConnectionManager_ConnectionDisconnected(ConnectionPlugin cp)
        {
            if (cp.ConnectionSettings.ConnectionName == ConnectionName)
            {
                Cancel();
            }
        }

        /// <summary>
        /// Called once per run from the background task; unregisterEvents removes exactly these
        /// handlers.
        /// </summary>
        private void registerEvents()
        {
            MainController.getInstance().connectionManager.ContactUpdate += new Action<ConnectionPlugin, Contact>(connectionManager_ContactUpdate);
            MainController.getInstance().connectionManager.ConnectionDisconnected += new Action<ConnectionPlugin>(ConnectionManager_ConnectionDisconnected);
            MainController.getInstance().playerManager.PlayerRemoved += new Action<PlayerPlugin>(playerManager_PlayerRemoved);
        }
        private void unregisterEvents()
        {
            MainController.getInstance().connectionManager.ContactUpdate -= connectionManager_ContactUpdate;
            MainController.getInstance().connectionManager.ConnectionDisconnected -= ConnectionManager_ConnectionDisconnected;
            MainController.getInstance().playerManager.PlayerRemoved -= playerManager_PlayerRemoved;
        }

        /// <summary>
        /// Alternative to the constructors. PlayerIndex is required, and ConnectionPlugin stays
        /// null for execute to resolve.
        /// </summary>
        public void JSON_Init(JObject parameter)
        {
            IDictionary<String, JToken> par = parameter;
            this.ConnectionName = CommandFactory_JSON.getPropertyValue<string>(par, "ConnectionName", null, required: true);
            this.ContactId = CommandFactory_JSON.getPropertyValue<string>(par, "ContactId", null, required: true);
            this.ContactPlayerId = CommandFactory_JSON.getPropertyValue(par, "PlayerIndex", -1, required: true);
            this.PlayerProfile = CommandFactory_JSON.getPropertyValue<string>(par, "PlayerProfile", null, required: false);
            int playerIndex = CommandFactory_JSON.getPropertyValue(par, "OwnPlayerIndex", -1, required: false);
            // An OwnPlayerIndex that matches no running player leaves OwnPlayer null, so a new
            // player gets started.
            if (playerIndex >= 0)
            {
                Dictionary<int, PlayerPlugin> players = MainController.getInstance().playerManager.getIndexToPlayer();
                PlayerPlugin player = null;
                if (players.TryGetValue(playerIndex, out player))
                {
                    this.OwnPlayer = player;
                }

            }
            else if (this.PlayerProfile == null)
            {
                // With neither OwnPlayerIndex nor PlayerProfile, the first player of the sorted
                // index list is reused. With no players, OwnPlayer stays null and a new one is
                // started.
                List<Tuple<int, PlayerPlugin>> indexPlayers = MainController.getInstance().playerManager.getIndexToPlayerSorted();
                if (indexPlayers.Count > 0)
                {
                    this.OwnPlayer = indexPlayers.First().Item2;
                }
            }
        }

        /// <summary>
        /// Can be reached from the background task and from each event handler. Handlers are
        /// removed first so no further command is enqueued, then the waiting task is released, then
        /// listeners are told.
        /// </summary>
        public void Cancel()
        {
            unregisterEvents();
            _waitTillFinish.Set();
            if (Finished != null)
            {
                Finished(this, this);
            }
            this.Canceled = true;
        }

        /// <summary>
        /// Describes the JSON parameters; the property names must match the keys read in JSON_Init.
        /// </summary>
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(
                "KeepPlayingSynced",
                "Always keeps a local player in sync with contacts player",
                    new JSONCommand_Contract.Property(
                        "ConnectionName",
                        "string",
                        "Name of connection between you and the contact",
                        true, typeof(ConnectionSelectionCell)
                    ),
                    new JSONCommand_Contract.Property(
                         "ContactId",
                        "string",
                        "Id (not Name!) of the contact running the target stream",
                        true
                    ),
                    new JSONCommand_Contract.Property(
                        "PlayerIndex",
                        "int",
                        "Zerobased index of the contacts player to sync with",
                        true
                    ),
                    new JSONCommand_Contract.Property(
                        "PlayerProfile",
                        "string",
                        "Optional playerprofile name to start new player with in sync",
                        false, typeof(PlayerProfileSelectionCell)
                    ),
                    new JSONCommand_Contract.Property(
                        "OwnPlayerIndex",
                        "int",
                        "Optionally give zerobased index of running player to use it to play synced stream",
                        false
                    )
            );
        }

    }
}
