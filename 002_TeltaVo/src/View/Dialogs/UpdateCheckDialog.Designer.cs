namespace TeltaVo.View.Dialogs
{
    partial class UpdateCheckDialog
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
            this.l_status = new System.Windows.Forms.Label();
            this.pb_progress = new System.Windows.Forms.ProgressBar();
            this.b_skip = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // l_status
            // 
            this.l_status.AutoSize = true;
            this.l_status.Location = new System.Drawing.Point(12, 15);
            this.l_status.Name = "l_status";
            this.l_status.Size = new System.Drawing.Size(135, 13);
            this.l_status.TabIndex = 0;
            this.l_status.Text = "Checking for updates ...";
            // 
            // pb_progress
            // 
            this.pb_progress.Location = new System.Drawing.Point(15, 40);
            this.pb_progress.MarqueeAnimationSpeed = 30;
            this.pb_progress.Name = "pb_progress";
            this.pb_progress.Size = new System.Drawing.Size(290, 20);
            this.pb_progress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pb_progress.TabIndex = 1;
            // 
            // b_skip
            // 
            this.b_skip.Location = new System.Drawing.Point(230, 70);
            this.b_skip.Name = "b_skip";
            this.b_skip.Size = new System.Drawing.Size(75, 23);
            this.b_skip.TabIndex = 2;
            this.b_skip.Text = "Skip";
            this.b_skip.UseVisualStyleBackColor = true;
            this.b_skip.Click += new System.EventHandler(this.b_skip_Click);
            // 
            // UpdateCheckDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_skip;
            this.ClientSize = new System.Drawing.Size(320, 105);
            this.Controls.Add(this.b_skip);
            this.Controls.Add(this.pb_progress);
            this.Controls.Add(this.l_status);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateCheckDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TeltaVo - Update check";
            this.Shown += new System.EventHandler(this.UpdateCheckDialog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_status;
        private System.Windows.Forms.ProgressBar pb_progress;
        private System.Windows.Forms.Button b_skip;
    }
}
