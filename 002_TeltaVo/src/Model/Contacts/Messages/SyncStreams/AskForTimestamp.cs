/*
 * Asks a contact for a timestamp of one of its players and matches the answer through a MessageId.
 * On receipt, execute gets the timestamp from the player manager using NatHost, then looks up the
 * URL of the entry that player is showing. It replies with a ResponseTimestamp that carries the
 * MessageId, the URL and any collected error text. The reply is sent back over the same connection
 * to the asking contact.
 */
using LansaRio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Plugins.Connection;
using System;
using System.Collections.Generic;

namespace TeltaVo.Model.Contacts.Messages.SyncStreams
{
    public class AskForTimestamp : NetworkMessage, IExecutableMessage, INeedsSenderInfo
    {
        public string MessageId { get; set; }
        public int PlayerId { get; set; }
        public string NatHost
        {
            get;
            set;
        }
        public AskForTimestamp(int playerId, string natHost = null, string messageId = null) : base(null)
        {
            // With no id given, a random one is created so that the answer can be told apart.
            if (messageId == null)
            {
                this.MessageId = LansaRio.Common.getRandomStr();
            }
            else
            {
                this.MessageId = messageId;
            }
            this.PlayerId = playerId;
            this.NatHost = natHost;
            // A blank NatHost falls back to the public pool.ntp.org server.
            if (String.IsNullOrWhiteSpace(this.NatHost))
            {
                this.NatHost = "pool.ntp.org";
            }
        }

        public AskForTimestamp(JObject header, byte[] blob = null) : base(header)
        {
        }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            Timestamp timestamp = null;
            // A failure here is only logged, and a reply is still sent.
            try
            {
                timestamp = MainController.getInstance().playerManager.getTimestamp(this.NatHost, this.PlayerId);
            }
            catch (Exception e)
            {
                MainController.writeDebug(this, "Following error occured while getting timestamp: " + e.Message);
            }

            string errormsg = null;
            if (timestamp == null)
            {
                errormsg = "Could not get timestamp";
            }

            string url = null;
            try
            {
                Dictionary<int, PlayerPlugin> plugins = MainController.getInstance().playerManager.getIndexToPlayer();
                PlayerPlugin player = null;
                // An unknown player id sets the error and throws only to skip the URL lookup; the
                // empty catch below swallows it.
                if (!plugins.TryGetValue(PlayerId, out player))
                {
                    MainController.writeDebug(this, ReceiverId + " asked for invalid player to sync via " + sender.Name);
                    errormsg = "Asked for invalid player id";
                    throw new Exception();
                }
                var entry = MainController.getInstance().playerManager.getEntryFromPlayer(player);
                url = entry.URL;
            }
            catch (Exception)
            {
            }
            if (url == null)
            {
                // The texts are joined with no separator. With no timestamp and no URL the result
                // is "Could not get timestampCould not get Stream Url"; with an invalid id it is
                // "Asked for invalid player idCould not get Stream Url".
                errormsg += "Could not get Stream Url";
            }

            // A null timestamp is sent without ATTACHED_TIMESTAMP; errormsg tells the asker why.
            ResponseTimestamp ts = new ResponseTimestamp(timestamp, this.MessageId, url, errormsg);
            // The local id (this message's ReceiverId) becomes the reply's sender, and the asker
            // becomes its receiver.
            ts.setSender(new Contact() { Id = ReceiverId });
            ts.ReceiverId = this.SenderId;
            sender.sendMessage(ts);
        }

        public void setSender(Contact contact)
        {
            SenderId = contact.Id;
        }
    }
}
