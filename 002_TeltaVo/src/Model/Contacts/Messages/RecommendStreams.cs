/*
 * Carries a list of recommended streams as name/URL pairs, plus a comment. On receipt it shows
 * them to the user with options to play them all or add them to the playlist. The pairs are stored
 * in the message header under ENTRIES as one flat array, so they travel with the header when the
 * message is serialized. Name2Url converts between that array and a list of tuples on demand.
 * execute looks up the sender's name, lists the encoded stream names and enqueues resolving
 * commands that carry only the URLs.
 */
using LansaRio;
using LansaRio.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo;
using TeltaVo.Model;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Plugins.Connection;
using TeltaVo.Plugins.EventSources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace TeltaVo.Model.Contacts.Messages
{
    public class RecommendStreams : NetworkMessage, IExecutableMessage, INeedsSenderInfo
    {
        const string ENTRIES = "ENTRIES";
        /// <summary>
        /// Cache for Name2Url. Once it is filled, the header is no longer read.
        /// </summary>
        List<Tuple<String, String>> _name2Url;
        [JsonIgnore]
        public List<Tuple<string, string>> Name2Url
        {
            get
            {
                if (_name2Url != null)
                    return _name2Url;
                // With no ENTRIES in the header there is nothing to decode, so null is returned
                // without caching, and a later header change can still be picked up.
                if (this.Header[ENTRIES] == null)
                    return null;
                try
                {
                    if (this.Header[ENTRIES] != null)
                    {
                        _name2Url = new List<Tuple<string, string>>();
                        var jarray = this.Header[ENTRIES].ToArray();
                        // Entries alternate name and URL, e.g. [a, u1, b, u2] becomes (a, u1) and
                        // (b, u2). With an odd count, the last read goes past the end; the
                        // exception is logged and the pairs read so far are kept.
                        for (int i = 0; i < jarray.Length; i += 2)
                        {
                            this._name2Url.Add(new Tuple<string, string>(jarray[i].ToString(), jarray[i + 1].ToString()));
                        }
                    }
                }
                catch (Exception ex)
                {
                    MainController.writeDebug(this, "got malformed message: \'" + this.Header[ENTRIES].ToString(Formatting.None) + "\' Exception was: " + ex.Message);
                }

                return _name2Url;
            }
            set
            {
                _name2Url = value;
                // Writes the pairs back as the same flat array so that the header matches the
                // cache. value must not be null, because it is enumerated.
                var jarray = new JArray();
                foreach (var mapping in _name2Url)
                {
                    jarray.Add(mapping.Item1);
                    jarray.Add(mapping.Item2);
                }
                this.Header[ENTRIES] = jarray;
            }
        }
        public String Comment { get; set; }

        /// <summary>
        /// Creates the message.
        /// </summary>
        /// <param name="name2Url">The names and URLs of the streams.</param>
        /// <param name="comment">An optional comment.</param>
        public RecommendStreams(List<Tuple<String, String>> name2Url, String comment)
            : base(null)
        {
            this.Comment = comment;
            this.Name2Url = name2Url;
        }

        public RecommendStreams(JObject header, byte[] blob = null)
            : base(header)
        { }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            var connectionsAndContacts = contactManager.getConnectionsAndContacts();
            var senderContact = connectionsAndContacts.ContainsKey(sender) ? connectionsAndContacts[sender].Find(con => con.Id == SenderId) : null;
            var senderName = senderContact != null ? senderContact.FriendlyName : "Unknown contact";
            String contentString = "";
            // The option callbacks capture this separate list and run later, when the user picks
            // an option.
            var recStreams = new List<Tuple<String, String>>();
            foreach (var name2Url in this.Name2Url)
            {
                recStreams.Add(new Tuple<String, String>(name2Url.Item1, name2Url.Item2));
                contentString += "<div style=\"padding-bottom:5px;\">" + WebUtility.HtmlEncode(name2Url.Item1) + "</div>";
            }
            var options = new List<MessageOption>();
            options.Add(new MessageOption("Play", () =>
            {
                var resolveandplay = new ResolveAndPlay();
                // Only the URLs are passed on; the names are used just for display.
                resolveandplay.URLs = recStreams.Select(e => e.Item2).ToList();
                MainController.getInstance().commandQueue.enqueueCommand(resolveandplay);
            }, "Play", MessageOption.OptionType.Recomended));
            options.Add(new MessageOption("Add to playlist", () =>
            {
                MainController.getInstance().commandQueue.enqueueCommand(new ResolveURLs(recStreams.Select(e => e.Item2).ToList(), true));
            }, "Add to playlist"));


            var message = new Message(
                "Stream recommendations",
                "<b>" + WebUtility.HtmlEncode(senderName) + "</b> recommended you following streams:" + "<br><br>" + contentString + "<br><b>" + WebUtility.HtmlEncode(this.Comment) + "</b>",
                Message.MessageType.Info,
                showTime: 45,
                options: options
                );

            MainController.getInstance().informUser(message);
        }

        public void setSender(Contact contact)
        {
            this.SenderId = contact.Id;
        }
    }
}
