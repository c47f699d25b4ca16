namespace TeltaVo.View.Dialogs
{
    partial class InternetSpeedTestDialog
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
            this.b_start = new System.Windows.Forms.Button();
            this.b_ok = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.l_status.AutoSize = true;
            this.l_status.Location = new System.Drawing.Point(12, 9);
            this.l_status.Text = "Measures how fast videos can be downloaded.";
            this.pb_progress.Location = new System.Drawing.Point(12, 30);
            this.pb_progress.Size = new System.Drawing.Size(320, 20);
            this.b_start.Location = new System.Drawing.Point(12, 60);
            this.b_start.Size = new System.Drawing.Size(75, 23);
            this.b_start.TabIndex = 0;
            this.b_start.Text = "start";
            this.b_start.Click += new System.EventHandler(this.b_start_Click);
            this.b_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_ok.Enabled = false;
            this.b_ok.Location = new System.Drawing.Point(176, 60);
            this.b_ok.Size = new System.Drawing.Size(75, 23);
            this.b_ok.TabIndex = 1;
            this.b_ok.Text = "ok";
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(257, 60);
            this.b_cancel.Size = new System.Drawing.Size(75, 23);
            this.b_cancel.TabIndex = 2;
            this.b_cancel.Text = "cancel";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_cancel;
            this.ClientSize = new System.Drawing.Size(344, 95);
            this.Controls.Add(this.l_status);
            this.Controls.Add(this.pb_progress);
            this.Controls.Add(this.b_start);
            this.Controls.Add(this.b_ok);
            this.Controls.Add(this.b_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InternetSpeedTestDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Internet speed test";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InternetSpeedTestDialog_FormClosing);
            this.Shown += new System.EventHandler(this.InternetSpeedTestDialog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_status;
        private System.Windows.Forms.ProgressBar pb_progress;
        private System.Windows.Forms.Button b_start;
        private System.Windows.Forms.Button b_ok;
        private System.Windows.Forms.Button b_cancel;
    }
}
