namespace TeltaVo.View.Common
{
    partial class DownloadMergeDialog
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
            this.l_info = new System.Windows.Forms.Label();
            this.b_merge = new System.Windows.Forms.Button();
            this.b_separate = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.l_info.Location = new System.Drawing.Point(12, 9);
            this.l_info.Size = new System.Drawing.Size(360, 45);
            this.l_info.Text = "This stream has separate video and audio streams.\r\nMerge them into one file after downloading (needs ffmpeg), or save video and audio separately?";
            this.b_merge.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.b_merge.Location = new System.Drawing.Point(12, 60);
            this.b_merge.Size = new System.Drawing.Size(110, 23);
            this.b_merge.TabIndex = 0;
            this.b_merge.Text = "merge";
            this.b_merge.Click += new System.EventHandler(this.b_merge_Click);
            this.b_separate.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.b_separate.Location = new System.Drawing.Point(128, 60);
            this.b_separate.Size = new System.Drawing.Size(110, 23);
            this.b_separate.TabIndex = 1;
            this.b_separate.Text = "save separately";
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(297, 60);
            this.b_cancel.Size = new System.Drawing.Size(75, 23);
            this.b_cancel.TabIndex = 2;
            this.b_cancel.Text = "cancel";
            this.AcceptButton = this.b_merge;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_cancel;
            this.ClientSize = new System.Drawing.Size(384, 95);
            this.Controls.Add(this.l_info);
            this.Controls.Add(this.b_merge);
            this.Controls.Add(this.b_separate);
            this.Controls.Add(this.b_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DownloadMergeDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Download";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label l_info;
        private System.Windows.Forms.Button b_merge;
        private System.Windows.Forms.Button b_separate;
        private System.Windows.Forms.Button b_cancel;
    }
}
