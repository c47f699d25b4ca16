namespace TeltaVo.View.Dialogs
{
    partial class FeedSettingsDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cb_checkPeriodically = new System.Windows.Forms.CheckBox();
            this.nud_seconds = new System.Windows.Forms.NumericUpDown();
            this.l_seconds = new System.Windows.Forms.Label();
            this.cb_checkOnStartup = new System.Windows.Forms.CheckBox();
            this.cb_inform = new System.Windows.Forms.CheckBox();
            this.lb_feeds = new System.Windows.Forms.ListBox();
            this.pg_feed = new System.Windows.Forms.PropertyGrid();
            this.b_add = new System.Windows.Forms.Button();
            this.b_remove = new System.Windows.Forms.Button();
            this.b_ok = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nud_seconds)).BeginInit();
            this.SuspendLayout();
            this.cb_checkPeriodically.AutoSize = true;
            this.cb_checkPeriodically.Location = new System.Drawing.Point(12, 12);
            this.cb_checkPeriodically.Text = "Check feeds periodically";
            this.l_seconds.AutoSize = true;
            this.l_seconds.Location = new System.Drawing.Point(200, 13);
            this.l_seconds.Text = "Seconds between checks:";
            this.nud_seconds.Location = new System.Drawing.Point(340, 11);
            this.nud_seconds.Maximum = new decimal(new int[] { 604800, 0, 0, 0 });
            this.nud_seconds.Minimum = new decimal(new int[] { 60, 0, 0, 0 });
            this.nud_seconds.Size = new System.Drawing.Size(80, 20);
            this.nud_seconds.Value = new decimal(new int[] { 10800, 0, 0, 0 });
            this.cb_checkOnStartup.AutoSize = true;
            this.cb_checkOnStartup.Location = new System.Drawing.Point(12, 35);
            this.cb_checkOnStartup.Text = "Check feeds on startup";
            this.cb_inform.AutoSize = true;
            this.cb_inform.Location = new System.Drawing.Point(200, 35);
            this.cb_inform.Text = "Inform about new entries";
            this.lb_feeds.DisplayMember = "Name";
            this.lb_feeds.IntegralHeight = false;
            this.lb_feeds.Location = new System.Drawing.Point(12, 62);
            this.lb_feeds.Size = new System.Drawing.Size(180, 260);
            this.lb_feeds.SelectedIndexChanged += new System.EventHandler(this.lb_feeds_SelectedIndexChanged);
            this.pg_feed.HelpVisible = false;
            this.pg_feed.Location = new System.Drawing.Point(198, 62);
            this.pg_feed.Size = new System.Drawing.Size(330, 260);
            this.pg_feed.ToolbarVisible = false;
            this.pg_feed.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pg_feed_PropertyValueChanged);
            this.b_add.Location = new System.Drawing.Point(12, 328);
            this.b_add.Size = new System.Drawing.Size(75, 23);
            this.b_add.Text = "add";
            this.b_add.Click += new System.EventHandler(this.b_add_Click);
            this.b_remove.Enabled = false;
            this.b_remove.Location = new System.Drawing.Point(93, 328);
            this.b_remove.Size = new System.Drawing.Size(75, 23);
            this.b_remove.Text = "remove";
            this.b_remove.Click += new System.EventHandler(this.b_remove_Click);
            this.b_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_ok.Location = new System.Drawing.Point(372, 328);
            this.b_ok.Size = new System.Drawing.Size(75, 23);
            this.b_ok.Text = "ok";
            this.b_ok.Click += new System.EventHandler(this.b_ok_Click);
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(453, 328);
            this.b_cancel.Size = new System.Drawing.Size(75, 23);
            this.b_cancel.Text = "cancel";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_cancel;
            this.ClientSize = new System.Drawing.Size(540, 363);
            this.Controls.Add(this.cb_checkPeriodically);
            this.Controls.Add(this.l_seconds);
            this.Controls.Add(this.nud_seconds);
            this.Controls.Add(this.cb_checkOnStartup);
            this.Controls.Add(this.cb_inform);
            this.Controls.Add(this.lb_feeds);
            this.Controls.Add(this.pg_feed);
            this.Controls.Add(this.b_add);
            this.Controls.Add(this.b_remove);
            this.Controls.Add(this.b_ok);
            this.Controls.Add(this.b_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FeedSettingsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Feed settings";
            ((System.ComponentModel.ISupportInitialize)(this.nud_seconds)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox cb_checkPeriodically;
        private System.Windows.Forms.NumericUpDown nud_seconds;
        private System.Windows.Forms.Label l_seconds;
        private System.Windows.Forms.CheckBox cb_checkOnStartup;
        private System.Windows.Forms.CheckBox cb_inform;
        private System.Windows.Forms.ListBox lb_feeds;
        private System.Windows.Forms.PropertyGrid pg_feed;
        private System.Windows.Forms.Button b_add;
        private System.Windows.Forms.Button b_remove;
        private System.Windows.Forms.Button b_ok;
        private System.Windows.Forms.Button b_cancel;
    }
}
