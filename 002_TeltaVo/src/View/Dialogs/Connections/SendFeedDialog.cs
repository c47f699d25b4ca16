using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages;
using TeltaVo.Plugins.Connection;

namespace TeltaVo.View.Dialogs.Connections
{
    /// <summary>
    /// Lets the user pick feeds, a connection and a contact; Result is the message to send.
    /// </summary>
    public partial class SendFeedDialog : Form
    {
        public List<Feed> SelectedFeeds
        {
            get { return clb_feeds.CheckedItems.Cast<Feed>().ToList(); }
            set
            {
                foreach (var feed in value)
                {
                    if (feed == null) continue;
                    if (!clb_feeds.Items.Contains(feed)) clb_feeds.Items.Insert(0, feed);
                    clb_feeds.SetItemChecked(clb_feeds.Items.IndexOf(feed), true);
                }
            }
        }

        public string ConnectionName
        {
            get { return (cb_connection.SelectedItem as ConnectionPlugin)?.ConnectionSettings.ConnectionName; }
        }

        public NetworkMessage Result { get; private set; }

        public SendFeedDialog()
        {
            InitializeComponent();
            clb_feeds.Items.AddRange(MainController.getInstance().feedManager.Feeds.ToArray());
            cb_connection.Items.AddRange(MainController.getInstance().connectionManager.getConnections().ToArray());
        }

        public void setReceiver(string connectionName, string receiverId)
        {
            foreach (ConnectionPlugin cp in cb_connection.Items)
                if (cp.ConnectionSettings.ConnectionName == connectionName) cb_connection.SelectedItem = cp;
            foreach (Contact c in cb_contact.Items)
                if (c.Id == receiverId) cb_contact.SelectedItem = c;
        }

        private void cb_connection_SelectedIndexChanged(object sender, EventArgs e)
        {
            cb_contact.Items.Clear();
            var cp = cb_connection.SelectedItem as ConnectionPlugin;
            var contacts = MainController.getInstance().connectionManager.getConnectionsAndContacts();
            if (cp != null && contacts.ContainsKey(cp)) cb_contact.Items.AddRange(contacts[cp].ToArray());
            if (cb_contact.Items.Count > 0) cb_contact.SelectedIndex = 0;
        }

        private void cb_contact_Format(object sender, ListControlConvertEventArgs e)
        {
            var c = e.ListItem as Contact;
            if (c != null) e.Value = String.IsNullOrWhiteSpace(c.FriendlyName) ? c.Id : c.FriendlyName;
        }

        private void cb_connection_Format(object sender, ListControlConvertEventArgs e)
        {
            e.Value = (e.ListItem as ConnectionPlugin)?.ConnectionSettings.ConnectionName;
        }

        private void b_ok_Click(object sender, EventArgs e)
        {
            var contact = cb_contact.SelectedItem as Contact;
            var feeds = SelectedFeeds;
            if (feeds.Count == 0 || contact == null) return;
            Result = new SendFeed(feeds, tb_comment.Text) { ReceiverId = contact.Id };
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
