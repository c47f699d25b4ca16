using System;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Model.Settings;
using TeltaVo.View.Common;

namespace TeltaVo.View.Dialogs
{
    public partial class FeedSettingsDialog : Form
    {
        public FeedManagerSettings Result { get; private set; }

        public int PreselectedIndex
        {
            get { return lb_feeds.SelectedIndex; }
            set { if (value < lb_feeds.Items.Count) lb_feeds.SelectedIndex = value; }
        }

        public FeedSettingsDialog(FeedManagerSettings settings)
        {
            InitializeComponent();
            Result = settings;
            cb_checkPeriodically.Checked = settings.CheckPeriodically;
            nud_seconds.Value = Math.Max(nud_seconds.Minimum, Math.Min(nud_seconds.Maximum, settings.SecondsBetweenChecks));
            cb_checkOnStartup.Checked = settings.CheckOnStartup;
            cb_inform.Checked = settings.InformAboutNewLinks;
            foreach (var feed in settings.AllFeeds) lb_feeds.Items.Add(feed);
            if (lb_feeds.Items.Count > 0) lb_feeds.SelectedIndex = 0;
        }

        private void lb_feeds_SelectedIndexChanged(object sender, EventArgs e)
        {
            pg_feed.SelectedObject = lb_feeds.SelectedItem;
            b_remove.Enabled = lb_feeds.SelectedItem != null;
        }

        private void pg_feed_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            lb_feeds.Items[lb_feeds.SelectedIndex] = lb_feeds.SelectedItem;
        }

        private void b_add_Click(object sender, EventArgs e)
        {
            if (!MainController.licenseManagment.HasFullLicense && Result.AllFeeds.Count > 0)
            {
                MessageBox.Show(this, "You need a full license to create more than one feed.", "Missing full license");
                return;
            }
            var dia = new InsertTextDialog("Add feed", "Link of the channel or playlist:", "", 2000);
            if (dia.ShowDialog(this) != DialogResult.OK || String.IsNullOrWhiteSpace(dia.Result)) return;
            Cursor = Cursors.WaitCursor;
            var feed = FeedManager.createFeedFromUri(dia.Result.Trim());
            Cursor = Cursors.Default;
            if (feed == null)
            {
                MessageBox.Show(this, "No feed could be found for this link.", "Add feed");
                return;
            }
            Result.AllFeeds.Add(feed);
            lb_feeds.SelectedIndex = lb_feeds.Items.Add(feed);
        }

        private void b_remove_Click(object sender, EventArgs e)
        {
            var feed = lb_feeds.SelectedItem as Feed;
            if (feed == null) return;
            Result.AllFeeds.Remove(feed);
            lb_feeds.Items.Remove(feed);
        }

        private void b_ok_Click(object sender, EventArgs e)
        {
            Result.CheckPeriodically = cb_checkPeriodically.Checked;
            Result.SecondsBetweenChecks = (int)nud_seconds.Value;
            Result.CheckOnStartup = cb_checkOnStartup.Checked;
            Result.InformAboutNewLinks = cb_inform.Checked;
        }
    }
}
