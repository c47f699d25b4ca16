using LansaRio;
using LansaRio.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo;
using TeltaVo.Model;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Favourites;
using TeltaVo.Controller.Commands.Feeds;
using TeltaVo.Model.Contacts;
using TeltaVo.Plugins.Connection;
using TeltaVo.View;
using TeltaVo.View.Dialogs.Connections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.Model.Contacts.Messages
{
    /// <summary>
    /// Message containg one or multiple Feeds.
    /// </summary>
    public class SendFeed : NetworkMessage, IExecutableMessage,INeedsSenderInfo
    {
        /// <summary>
        /// Header key under which the feeds travel as an array of feed objects.
        /// </summary>
        public const String FEEDS_STRING = "Feeds";

        List<Feed> feeds;
        /// <summary>
        /// Gets the feeds attached to this message.
        /// </summary>
        [JsonIgnore]
        public List<Feed> Attached_Feeds
        {
            get
            {
                // Once parsed or set, the cached list is returned and the header is not read
                // again.
                if (feeds != null)
                    return feeds;
                else
                {
                    if (this.Header[FEEDS_STRING] == null)
                        return null;
                    try
                    {
                        if (this.Header[FEEDS_STRING] != null)
                        {
                            feeds = new List<Feed>();
                            // Each element is cast to JObject. A non-object element throws, the
                            // error is logged, and the feeds parsed before it stay cached.
                            foreach (JObject token in (this.Header[FEEDS_STRING]).ToArray())
                            {
                                this.feeds.Add(Feed.fromJObject(token));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MainController.writeDebug(this, "got malformed message: \'" + this.Header[FEEDS_STRING].ToString(Formatting.None) + "\' Exception was: " + ex.Message);
                    }
                    return feeds;
                }
            }
            set
            {
                // Setting the list also rewrites the header. The property is JsonIgnore'd, so the
                // header is what gets sent, and a null list throws in the loop.
                this.feeds = value;
                JArray jarray = new JArray();
                foreach (var feed in this.feeds)
                {
                    jarray.Add(feed.getJObject(false));
                }
                this.Header[FEEDS_STRING] = jarray;
            }
        }
        public String Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Creates the message.
        /// </summary>
        /// <param name="feeds">The feeds to send.</param>
        /// <param name="comment">An optional comment.</param>
        public SendFeed(List<Feed> feeds, String comment)
            : base(null)
        {
            this.Comment = comment;
            this.Attached_Feeds = feeds;
        }

        public SendFeed(JObject header, byte[] blob = null)
            : base(header)
        { }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            // Silly way to avaoid frameworks design issue. Using: window.BeginInvoke it may finalize.
            /**
                Adding this to a event, which's raised by the connection plugin will crash this program!
                After some searching i found out that background threads ignore MessageBoxOptions.DefaultDesktopOnly
                which is needed to open the dialog from the process.

                This is one wayt to solve this problem, as adding dekstop rights would be another way but i dont
                want to go this route since it would require opening all desktops.
            * **/
            var tem = this.Attached_Feeds;
            // BeginInvoke returns at once, so execute finishes before the dialog exists. The feeds
            // are parsed beforehand on the calling thread, and the lambda only uses the result.
            TeltaVo.View.MainWindow.WindowInstance.BeginInvoke((Action)(() =>
                {
                    var rec = new ReceiveFeedDialog(tem);
                    rec.TopMost = MainSettings.getCurrent().WindowSettings.AlwaysOnTop;
                    rec.ConnectionName = sender.ConnectionSettings.ConnectionName;
                    rec.SenderId = this.SenderId;
                    rec.Comment = this.Comment;
                    try
                    {
                        // A connection missing from the map or no matching contact throws here.
                        // The exception is swallowed, SenderFriendlyName stays unset, and the
                        // dialog still opens.
                        rec.SenderFriendlyName = contactManager.getConnectionsAndContacts()[sender].Find(con => con.Id == this.SenderId).FriendlyName;
                    }
                    catch (Exception)
                    { }
                    rec.Show();
                }));
        }

        public void setSender(Contact contact)
        {
            this.SenderId = contact.Id;
        }
    }
}
