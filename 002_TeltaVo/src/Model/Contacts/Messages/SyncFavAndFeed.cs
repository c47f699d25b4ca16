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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.Model.Contacts.Messages
{
    /// <summary>
    /// Recommend a Feed to synchronize.
    /// </summary>
    public class SyncFavAndFeed : NetworkMessage, IExecutableMessage,INeedsSenderInfo
    {
        /// <summary>
        /// Header key for the feed array; same layout as in SendFeed.
        /// </summary>
        public const String FEEDS_STRING = "Feeds";
        /// <summary>
        /// Header key for the favourite folder, stored as the JSON produced by
        /// FavouriteFolder.toJSON.
        /// </summary>
        public const String FAVOURITEFOLDER_STRING = "FavouriteFolder";

        IFavourite favourite = null;
        /// <summary>
        /// Gets the favourites attached to this message.
        /// </summary>
        [JsonIgnore]
        public IFavourite Attached_Favourite
        {
            get
            {
                if (favourite != null)
                    return favourite;
                else
                {
                    if (this.Header[FAVOURITEFOLDER_STRING] == null)
                        return null;
                    try
                    {
                        if (this.Header[FAVOURITEFOLDER_STRING] != null)
                        {
                            // The token is turned back into a string for fromJSON. A parse failure
                            // is logged, and the property stays null until the next read.
                            favourite = FavouriteFolder.fromJSON(this.Header[FAVOURITEFOLDER_STRING].ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        MainController.writeDebug(this, "got malformed message: \'" + this.Header[FAVOURITEFOLDER_STRING].ToString(Formatting.None) + "\' Exception was: " + ex.Message);
                    }
                    return favourite;
                }
            }
            set
            {
                this.favourite = value;
                // Only a FavouriteFolder is written to the header; any other IFavourite is kept in
                // the field and not sent.
                if (value is FavouriteFolder)
                    this.Header[FAVOURITEFOLDER_STRING] = (value as FavouriteFolder).toJSON(false, false, false);
            }
        }
        List<Feed> feeds;

        /// <summary>
        /// Gets the feeds attached to this message.
        /// </summary>
        [JsonIgnore]
        public List<Feed> Attached_Feeds
        {
            get
            {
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
                            // Each element must be a JObject. On a bad element the error is logged
                            // and the feeds read before it are kept.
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
                this.feeds = value;
                JArray jarray = new JArray();
                foreach (var feed in this.feeds)
                {
                    jarray.Add(feed.getJObject(false));
                }
                this.Header[FEEDS_STRING] = jarray;
            }
        }

        /// <summary>
        /// Captures the local favourites and feeds at construction; later local changes are not
        /// reflected in the message.
        /// </summary>
        public SyncFavAndFeed()
            : base(null)
        {
            // The settings favourites are serialized and parsed back, then the setter serializes
            // them again with all toJSON flags false for the header.
            var fav = MainSettings.getCurrent().Favourites.toJSON(true, true, true);
            this.Attached_Favourite = FavouriteFolder.fromJSON(fav);
            // ToList fixes the feed set as it is now, independent of later changes to the feed
            // manager.
            this.Attached_Feeds = MainController.getInstance().feedManager.Feeds.ToList();
        }
        /// <summary>
        /// Creates the messsage.
        /// </summary>
        public SyncFavAndFeed(JObject header, byte[] blob = null)
            : base(header)
        { }

        public void execute(ConnectionManager contactManager, ConnectionPlugin sender)
        {
            var tem = this.Attached_Feeds;
            var friendlyName = (String)null;
            try
            {
                // A connection missing from the map or an unmatched SenderId throws here and
                // leaves friendlyName null.
                friendlyName = contactManager.getConnectionsAndContacts()[sender].Find(con => con.Id == SenderId).FriendlyName;
            }
            catch (Exception)
            { }

            // A sync from a sender not found among the contacts of this connection is dropped
            // without asking the user.
            if (friendlyName == null)
                return;

            // Silly way to avaoid frameworks design issue. Using: window.BeginInvoke it may finalize.
            /**
                Adding this to a event, which's raised by the connection plugin will crash this program!
                After some searching i found out that background threads ignore MessageBoxOptions.DefaultDesktopOnly
                which is needed to open the dialog from the process.

                This is one wayt to solve this problem, as adding dekstop rights would be another way but i dont
                want to go this route since it would require opening all desktops.
            * **/
            TeltaVo.View.MainWindow.WindowInstance.BeginInvoke((Action)(() =>
                {
                    // Accept sync?
                    if (MessageBox.Show("Do you want to REPLACE your feeds and favourites with the one from:\n" + friendlyName + "\n"+SenderId+"\nvia " + sender.ConnectionSettings.ConnectionName, "Accept sync from " + friendlyName, MessageBoxButtons.YesNo) == DialogResult.Yes)
                        if (MessageBox.Show("Are you sure? You will loose all your current feeds and favourites.", "Really sync up?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            // The replacement only happens after two Yes answers; any No leaves
                            // everything unchanged. Each remove comes before its insert or add, so
                            // the local data ends as exactly the received set, and the four steps
                            // are queued as one command.
                            var cmd = new ExecuteCommandList(new List<ICommand> { 
                            new RemoveALLFavourites(), // remove all favourites
                            new InsertFavourite(this.Attached_Favourite, null, true), // insert favourites
                            new RemoveAllFeeds(), // remove all feeds
                            new AddFeeds(this.Attached_Feeds) // add feeds
                        });
                            // execute commands
                            MainController.getInstance().commandQueue.enqueueCommand(cmd);
                        }
                }));
        }

        public void setSender(Contact contact)
        {
            this.SenderId = contact.Id;
        }
    }
}
