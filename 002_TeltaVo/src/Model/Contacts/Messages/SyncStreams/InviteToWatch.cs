/*
 * Invites a contact to watch a stream in sync. It carries the stream URL, the invitation text, a
 * friendly name, a player id and a Timestamp in the header. On receipt, execute resolves the
 * sender's name, fetches the stream's status asynchronously and then shows the user a message with
 * two options. "watch synced" enqueues StartStreamSynced with the inviter's timestamp wrapped in a
 * ResponseTimestamp. "add to playlist" only enqueues ResolveURL for the URL.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Connections;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Controller.Tools;
using TeltaVo.Plugins.Connection;
using System;
using System.Collections.Generic;

namespace TeltaVo.Model.Contacts.Messages.SyncStreams
{
    public class InviteToWatch : NetworkMessage, INeedsSenderInfo, IExecutableMessage
    {
        public string NatHost
        {
            get;
            set;
        }

        public string StreamURL { get; set; }

        public string Invitationtext
        {
            get;
            set;
        }

        public string FriendlyName { get; set; }

        public int PlayerId { get; set; }

        /// <summary>
        /// Header key under which the serialized Timestamp travels.
        /// </summary>
        private const string ATTACHED_TIMESTAMP = "ATTACHED_TIMESTAMP";
        /// <summary>
        /// Cache for AttachedTimestamp; it stays null until a value is set or a parse succeeds.
        /// </summary>
        private Timestamp attachedTimestamp = null;

        [JsonIgnore]
        public Timestamp AttachedTimestamp
        {
            get
            {
                if (attachedTimestamp != null)
                {
                    return attachedTimestamp;
                }
                // With no header entry, null is returned and nothing is cached.
                if (Header[ATTACHED_TIMESTAMP] == null)
                {
                    return null;
                }
                try
                {
                    // A parse failure is only logged, null is returned and the next read parses
                    // again.
                    attachedTimestamp = Timestamp.getFromJSON(Header[ATTACHED_TIMESTAMP] as JObject);
                }
                catch (Exception e)
                {
                    MainController.writeDebug(this, "got malformed message: '" + Header[ATTACHED_TIMESTAMP].ToString(Formatting.None) + "' Exception was: " + e.Message);
                }
                return attachedTimestamp;
            }
            set
            {
                attachedTimestamp = value;
                // Unlike ResponseTimestamp, the setter calls getSerializedJObj on the value
                // without a null check.
                Header[ATTACHED_TIMESTAMP] = attachedTimestamp.getSerializedJObj();
            }
        }

        public InviteToWatch(Timestamp timestamp, string streamUrl, int playerId, string invitationText, string friendlyname) : base(null)
        {
            this.StreamURL = streamUrl;
            this.Invitationtext = invitationText;
            this.FriendlyName = friendlyname;
            this.PlayerId = playerId;
            this.AttachedTimestamp = timestamp;
        }

        public InviteToWatch(JObject header, byte[] blob = null) : base(header)
        {
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            // The name is resolved synchronously, so the sender must be in this connection's
            // contact list.
            string senderName = contactManager.getConnectionsAndContacts()[sender].Find((con) => { return con.Id == SenderId; }).FriendlyName;
            StreamInfoFactory.GetHTMLInfo_Async(StreamURL, new
                Action<StreamStatus>((StreamStatus result) =>
                {
                    // The contact's invitation text is HTML-encoded, while the stream description
                    // is appended as it is; the two are separated by line breaks.
                    string txt = System.Net.WebUtility.HtmlEncode(Invitationtext) + "<br><br>" + result.getHtmlDescription(StreamURL);
                    MainController.getInstance().informUser(new Message(senderName + " invited you to watch a stream", txt,
                        Message.MessageType.Info, null, 45,
                        new List<MessageOption>
                        {
                            new MessageOption("watch synced", new Action(() =>
                            {
                                // The invitation's timestamp and URL are wrapped in a
                                // ResponseTimestamp with an empty message id and passed in through
                                // OtherPlayersResponseTimestamp.
                                ResponseTimestamp timestampresp =
                                    new ResponseTimestamp(this.AttachedTimestamp, "", this.StreamURL);
                                // Syncing always uses the local main player.
                                PlayerPlugin player = MainController.getInstance().playerManager.MainPlayer;
                                MainController.getInstance().commandQueue.enqueueCommand(new
                                    StartStreamSynced(sender, this.SenderId, this.PlayerId, null, player, null)
                                { OtherPlayersResponseTimestamp = timestampresp });

                            }), "watch synced", MessageOption.OptionType.Recomended),
                            new MessageOption("add to playlist", new Action(() =>
                            {
                                // This option only resolves the URL; it does not sync.
                                MainController.getInstance().commandQueue.enqueueCommand(new ResolveURL(StreamURL));
                            }), "add to playlist", MessageOption.OptionType.Default)

                        }));
                }
                ), false);
        }
    }
}
