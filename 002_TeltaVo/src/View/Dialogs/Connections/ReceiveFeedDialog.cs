using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Feeds;
using TeltaVo.Model;

namespace TeltaVo.View.Dialogs.Connections
{
    /// <summary>
    /// Shows the feeds sent by a contact; the checked ones can be added.
    /// </summary>
    public partial class ReceiveFeedDialog : Form
    {
        public string ConnectionName { get; set; }
        public string SenderId { get; set; }
        public string SenderFriendlyName { get; set; }
        public string Comment { get; set; }

        public ReceiveFeedDialog(List<Feed> feeds)
        {
            InitializeComponent();
            if (feeds != null)
                foreach (var feed in feeds) clb_feeds.Items.Add(feed, true);
        }

        private void ReceiveFeedDialog_Load(object sender, EventArgs e)
        {
            tb_info.Text = (SenderFriendlyName ?? SenderId) + " (" + ConnectionName + ") sent you feeds."
                + (String.IsNullOrWhiteSpace(Comment) ? "" : "\r\n\r\nComment:\r\n" + Comment);
        }

        private void b_add_Click(object sender, EventArgs e)
        {
            var feeds = clb_feeds.CheckedItems.Cast<Feed>().ToList();
            if (feeds.Count > 0) MainController.getInstance().commandQueue.enqueueCommand(new AddFeeds(feeds));
            Close();
        }
    }
}
