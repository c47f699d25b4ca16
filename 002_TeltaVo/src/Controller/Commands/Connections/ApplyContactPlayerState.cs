/*
 * Mirrors a contact's player onto the local player. When the contact's chosen stream is running,
 * it hands over to a wrapped StartStreamSynced. When that stream is paused or not running, it
 * pauses local playback. When the contact is gone or has no streams, it can close the local
 * players. Every connection, contact, player and profile property is stored on the wrapped
 * command, which is created lazily, so the parameterless constructor followed by JSON_Init fills
 * in the same state the other constructors set. GetParameterDict builds the string parameters that
 * JSON_Init reads back.
 */
using TeltaVo.Exceptions;
using TeltaVo.Model.Contacts;
using TeltaVo.Plugins.Connection;
using TeltaVo.View.Components.DataGridViewCells;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TeltaVo.Controller.Commands.Connections
{
    /// <summary>
    /// This command applies the state of a contacts player to the own player
    /// </summary>
    public class ApplyContactPlayerState : ICommand, JSON_Parsable
    {
        #region ICommand-Impl
        public string Name
        {
            get
            {
                return COMMAND_NAME;
            }
        }

        #endregion
        /// <summary>
        /// These keys are shared by JSON_Init, getContract and GetParameterDict through these
        /// constants, so the three stay in step when a key is renamed here.
        /// </summary>
        public const string PARAM_CONNECTIONNAME = "ConnectionName";
        public const string PARAM_CONTACTID = "ContactId";
        public const string PARAM_PLAYERINDEX = "PlayerIndex";
        public const string PARAM_PLAYERPROFILE = "PlayerProfile";
        public const string PARAM_OWNPLAYERINDEX = "OwnPlayerIndex";
        public const string PARAM_SYNCCLOSEPLAYER = "SyncClosingPlayer";

        public const string COMMAND_NAME = "ApplyContactPlayerState";

        /// <summary>
        /// Each forwarding property creates a default StartStreamSynced on first access. This gives
        /// setters called by JSON_Init, on an instance made by the parameterless constructor, an
        /// object to write into, so no read or write touches a null WrappedCommand.
        /// </summary>
        public string ConnectionName
        {
            get
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                return WrappedCommand.ConnectionName;
            }
            set
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                WrappedCommand.ConnectionName = value;
            }
        }

        public ConnectionPlugin ConnectionPlugin
        {
            get
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                return WrappedCommand.ConnectionPlugin;
            }
            set
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                WrappedCommand.ConnectionPlugin = value;
            }
        }

        public PlayerPlugin OwnPlayer
        {
            get
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                return WrappedCommand.OwnPlayer;
            }
            set
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                WrappedCommand.OwnPlayer = value;
            }
        }


        public string PlayerProfile
        {
            get
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                return WrappedCommand.PlayerProfile;
            }
            set
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                WrappedCommand.PlayerProfile = value;
            }
        }

        /// <summary>
        /// ContactId is kept as the wrapped command's ReceiverId; Execute also uses it to look up
        /// the contact on the resolved connection.
        /// </summary>
        public string ContactId
        {
            get
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                return WrappedCommand.ReceiverId;
            }
            set
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                WrappedCommand.ReceiverId = value;
            }
        }

        /// <summary>
        /// This is stored as the wrapped command's PlayerId. Execute treats zero or below as "use
        /// the contact's first stream" and any other value as a PlayerId to match.
        /// </summary>
        public int ContactPlayerId
        {
            get
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                return WrappedCommand.PlayerId;
            }
            set
            {
                if (WrappedCommand == null)
                    WrappedCommand = new StartStreamSynced();
                WrappedCommand.PlayerId = value;
            }
        }

        /// <summary>
        /// Execute reads it to decide whether local players are closed; it is not passed to the wrapped command.
        /// </summary>
        public bool SyncClosingPlayer { get; set; }
        /// <summary>
        /// This holds all state except SyncClosingPlayer; Execute calls it only when the selected
        /// contact stream is neither paused nor not running.
        /// </summary>
        public StartStreamSynced WrappedCommand { get; set; }

        /// <summary>
        /// Needed for JSON
        /// </summary>
        public ApplyContactPlayerState()
        {
        }

        /// <summary>
        /// natHost is only passed on to the wrapped command; JSON_Init has no key for it, so this
        /// class never sets it for commands built from JSON.
        /// </summary>
        public ApplyContactPlayerState(string connectionName, string contactId, int playerId = -1, string natHost = null, PlayerPlugin ownPlayer = null, string playerprofile = null, bool syncPlayerClosing = true)
        {
            WrappedCommand = new StartStreamSynced(connectionName, contactId, playerId, natHost, ownPlayer, playerprofile);
            SyncClosingPlayer = syncPlayerClosing;
        }

        public ApplyContactPlayerState(ConnectionPlugin connectionPlugin, string contactId, int playerId = -1, string natHost = null, PlayerPlugin ownPlayer = null, string playerprofile = null, bool syncPlayerClosing = true)
        {
            WrappedCommand = new StartStreamSynced(connectionPlugin, contactId, playerId, natHost, ownPlayer, playerprofile);
            SyncClosingPlayer = syncPlayerClosing;
        }

        public void execute()
        {
            // A missing full license throws MissingFullLicenseException rather than logging and
            // returning, so the caller of execute sees the failure.
            if (MainController.licenseManagment.HasFullLicense == false)
                throw new MissingFullLicenseException("Full license is necessary to keep players synced");
            // A plugin given to a constructor is used as is; otherwise it is looked up by
            // ConnectionName and stored, so the getContact call and the wrapped command both use
            // it.
            if (this.ConnectionPlugin == null)
            {
                ConnectionPlugin = MainController.getInstance().connectionManager.getConnection(ConnectionName);
            }

            Contact theContact = MainController.getInstance().connectionManager.getContact(this.ConnectionPlugin, ContactId);
            // A null contact is only logged here; control then falls into the close branch below,
            // which also handles a contact whose StreamingStati list is empty.
            if (theContact == null)
            {
                MainController.writeDebug(this, "Contact " + ContactId + " from connection " + ConnectionName + " is not online anymore, closing players");
            }

            // A contact who is offline or has no streams leads to all local players being closed
            // when SyncClosingPlayer is set, not just the player given as OwnPlayer.
            if (theContact == null || theContact.Status.StreamingStati.Count <= 0)
            {


                //close if contact not watching
                if (SyncClosingPlayer && MainController.getInstance().playerManager.getPlayers(null).Count > 0)
                {
                    // The close command is queued rather than run inline, and Execute returns
                    // without calling the wrapped command.
                    Player.ClosePlayer CPC = new Player.ClosePlayer(null, true);
                    MainController.getInstance().commandQueue.enqueueCommand(CPC);
                }
                return;
            }

            StreamingStatus status = null;
            // Example: a ContactPlayerId of -1 (the JSON default) or 0 picks the first entry. A
            // value of 2 scans StreamingStati for an entry whose PlayerId is 2 and leaves status
            // null if none matches.
            if (ContactPlayerId <= 0)
            {
                status = theContact.Status.StreamingStati.First();
            }
            else
            {
                foreach (StreamingStatus statusToFind in theContact.Status.StreamingStati)
                {
                    if (statusToFind.PlayerId == ContactPlayerId)
                    {
                        status = statusToFind;
                        break;
                    }
                }
            }
            if (status == null)
            {
                MainController.writeDebug(this, "Contact " + theContact.FriendlyName + " doesn't have a player running with id " + ContactPlayerId);
                return;
            }

            // PlayerStatus is compared as text against the enum member names, so a contact
            // reporting "Paused" or "NotRunning" leads to local pausing instead of a synced start.
            if (status.PlayerStatus == Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.Paused)
                || status.PlayerStatus == Enum.GetName(typeof(PlayerManager.Playerstatus), PlayerManager.Playerstatus.NotRunning))
            {
                // With Switch and Play both false, the command gets an explicit non-playing state
                // rather than a toggle. It is executed directly, not queued, and targets OwnPlayer
                // or, when none is set, every local player.
                Player.PlayPausePlayer PPP = new Player.PlayPausePlayer();
                PPP.Switch = false;
                PPP.Play = false;
                if (OwnPlayer == null)
                    PPP.ApplyToAllPlayers = true;
                else
                    PPP.Playerplugin = OwnPlayer;
                PPP.execute();
                return;
            }

            // Only a contact stream in some other status reaches this call, which hands over to
            // StartStreamSynced with the connection, contact, player id, profile and own player
            // stored on it.
            WrappedCommand.execute();
        }

        public void JSON_Init(Newtonsoft.Json.Linq.JObject parameter)
        {
            // The last argument to getPropertyValue is true for ConnectionName, ContactId and
            // PlayerIndex and false for the other keys.
            IDictionary<string, JToken> dictionary = (JObject)parameter;
            ConnectionName = CommandFactory_JSON.getPropertyValue<string>(dictionary, PARAM_CONNECTIONNAME, null, true);
            ContactId = CommandFactory_JSON.getPropertyValue<string>(dictionary, PARAM_CONTACTID, null, true);
            ContactPlayerId = CommandFactory_JSON.getPropertyValue<int>(dictionary, PARAM_PLAYERINDEX, -1, true);
            PlayerProfile = CommandFactory_JSON.getPropertyValue<string>(dictionary, PARAM_PLAYERPROFILE, null, false);
            SyncClosingPlayer = CommandFactory_JSON.getPropertyValue<bool>(dictionary, PARAM_SYNCCLOSEPLAYER, true, false);

            // When OwnPlayerIndex is non-negative, it selects that player from the index map, and
            // OwnPlayer stays unset if the index is missing. With no index and no profile, the
            // first entry of the sorted list is used. With a profile and no index, OwnPlayer is
            // left unset.
            int ownPlayerIndex = CommandFactory_JSON.getPropertyValue<int>(dictionary, PARAM_OWNPLAYERINDEX, -1, false);
            if (ownPlayerIndex >= 0)
            {
                Dictionary<int, PlayerPlugin> playerDictionary = MainController.getInstance().playerManager.getIndexToPlayer();
                PlayerPlugin theplayer = null;
                if (playerDictionary.TryGetValue(ownPlayerIndex, out theplayer))
                    OwnPlayer = theplayer;
            }
            else if (PlayerProfile == null)
            {
                List<Tuple<int, PlayerPlugin>> index2PlayerSorted = MainController.getInstance().playerManager.getIndexToPlayerSorted();
                if (index2PlayerSorted.Count > 0)
                    OwnPlayer = index2PlayerSorted.First().Item2;
            }
        }

        /// <summary>
        /// This describes each key JSON_Init reads, with a type name and a required flag. The
        /// connection and profile entries also name a cell type from the DataGridViewCells
        /// namespace.
        /// </summary>
        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name, "Applies the player state to your own player. If the contact is not watching anything, all local players will be closed as well. Requires full license!",
                new JSONCommand_Contract.Property(PARAM_CONNECTIONNAME, "string", "Name of connection between you and the contact", true, typeof(ConnectionSelectionCell)),
                new JSONCommand_Contract.Property(PARAM_CONTACTID, "string", "Id (not Name!) of the contact running the target stream", true, null),
                new JSONCommand_Contract.Property(PARAM_PLAYERINDEX, "int", "Optional zerobased index of the contacts player to sync with, if none given first player is used", false, null),
                new JSONCommand_Contract.Property(PARAM_PLAYERPROFILE, "string", "Optional playerprofile name to start new player with in sync", false, typeof(PlayerProfileSelectionCell)),
                new JSONCommand_Contract.Property(PARAM_OWNPLAYERINDEX, "int", "Optionally give zerobased index of running player to use it to play synced stream", false, null),
                new JSONCommand_Contract.Property(PARAM_SYNCCLOSEPLAYER, "bool", "Optionally, if true the local player closes together with the contact ones. Default true.", false, null)
                );
        }

        /// <summary>
        /// Example: ("conn", "c1") yields ConnectionName, ContactId and PlayerIndex "0", because
        /// playerId defaults to 0 and only negative values are left out. A blank or whitespace
        /// profile and a negative ownPlayerIndex are omitted. SyncClosingPlayer is never written
        /// here.
        /// </summary>
        public static Dictionary<string, string> GetParameterDict(string connectionName, string contactId, int playerId = 0, string playerprofile = null, int ownPlayerIndex = -1)
        {
            Dictionary<string, string> result = new Dictionary<string, string>() 
            { 
                { PARAM_CONNECTIONNAME, connectionName }, 
                { PARAM_CONTACTID, contactId }
            };
            if (playerId >= 0)
                result.Add(PARAM_PLAYERINDEX, playerId.ToString());
            if (!String.IsNullOrWhiteSpace(playerprofile))
                result.Add(PARAM_PLAYERPROFILE, playerprofile);
            if (ownPlayerIndex >= 0)
                result.Add(PARAM_OWNPLAYERINDEX, ownPlayerIndex.ToString());
            return result;
        }
    }
}
