namespace TeltaVo.View.Dialogs.Connections
{
    partial class ReceiveFeedDialog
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
            this.tb_info = new System.Windows.Forms.TextBox();
            this.clb_feeds = new System.Windows.Forms.CheckedListBox();
            this.b_add = new System.Windows.Forms.Button();
            this.b_close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.tb_info.Location = new System.Drawing.Point(12, 12);
            this.tb_info.Multiline = true;
            this.tb_info.ReadOnly = true;
            this.tb_info.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_info.Size = new System.Drawing.Size(330, 70);
            this.tb_info.TabStop = false;
            this.clb_feeds.CheckOnClick = true;
            this.clb_feeds.DisplayMember = "Name";
            this.clb_feeds.Location = new System.Drawing.Point(12, 88);
            this.clb_feeds.Size = new System.Drawing.Size(330, 94);
            this.clb_feeds.TabIndex = 0;
            this.b_add.Location = new System.Drawing.Point(12, 190);
            this.b_add.Size = new System.Drawing.Size(110, 23);
            this.b_add.TabIndex = 1;
            this.b_add.Text = "add feeds";
            this.b_add.Click += new System.EventHandler(this.b_add_Click);
            this.b_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_close.Click += (s, e) => this.Close();
            this.b_close.Location = new System.Drawing.Point(267, 190);
            this.b_close.Size = new System.Drawing.Size(75, 23);
            this.b_close.TabIndex = 2;
            this.b_close.Text = "close";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_close;
            this.ClientSize = new System.Drawing.Size(354, 225);
            this.Controls.Add(this.tb_info);
            this.Controls.Add(this.clb_feeds);
            this.Controls.Add(this.b_add);
            this.Controls.Add(this.b_close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReceiveFeedDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Feeds received";
            this.Load += new System.EventHandler(this.ReceiveFeedDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox tb_info;
        private System.Windows.Forms.CheckedListBox clb_feeds;
        private System.Windows.Forms.Button b_add;
        private System.Windows.Forms.Button b_close;
    }
}
