/*
 * Carries a single stream recommendation: a URL, a name, a position and a comment. When executed
 * on the receiving side, it becomes an InformUser command on the main command queue, titled with
 * the sender's friendly name. The sender is looked up only among the contacts of the connection
 * the message arrived on, with a placeholder name when it is not found.
 */
using LansaRio;
using LansaRio.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo;
using TeltaVo.Model;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.GUI;
using TeltaVo.Plugins.Connection;
using System;
using System.Windows.Forms;

namespace TeltaVo.Model.Contacts.Messages
{
    public class RecommendStream : NetworkMessage, IExecutableMessage,INeedsSenderInfo
    {
        public String URL 
        {
            get;
            set;
        }
        public String FriendlyName {
            get;
            set;
        }
        public int StreamPosition
        {
            get;
            set;
        }
        public String Comment {
            get;
            set;
        }

        /// <summary>
        /// Creates the message.
        /// </summary>
        /// <param name="url">The URL containing the stream.</param>
        /// <param name="friendlyName">The name of the stream.</param>
        /// <param name="comment">An optional comment.</param>
        public RecommendStream(String url, String friendlyName, int streamPosition, String comment)
            : base(null)
        {
            this.Comment = comment;
            this.URL = url;
            this.FriendlyName = friendlyName;
            this.StreamPosition = streamPosition;
        }

        /// <summary>
        /// Leaves URL, name and comment unset. They are filled from the header after construction,
        /// which is what MessageFactory.getMessage does.
        /// </summary>
        public RecommendStream(JObject header, byte[] blob = null)
            : base(header)
        { }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            var connectionsAndContacts = contactManager.getConnectionsAndContacts();
            var senderContact = connectionsAndContacts.ContainsKey(sender) ? connectionsAndContacts[sender].Find(con => con.Id == SenderId) : null;
            var senderName = senderContact != null ? senderContact.FriendlyName : "Unknown contact";
            // StreamPosition is not passed on here. The notification gets the title, the comment,
            // the URL and 45 as its last argument.
            MainController.getInstance().commandQueue.enqueueCommand(new InformUser(senderName + " recommended " + this.FriendlyName, this.Comment, this.URL, 45));
        }

        public void setSender(Contact contact)
        {
            this.SenderId = contact.Id;
        }
    }
}
