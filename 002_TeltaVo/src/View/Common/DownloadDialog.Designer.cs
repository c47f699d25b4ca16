namespace TeltaVo.View.Common
{
    partial class DownloadDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadDialog));
            this.l_userMessage = new System.Windows.Forms.Label();
            this.b_downloadNow = new System.Windows.Forms.Button();
            this.b_setPath = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // l_userMessage
            // 
            this.l_userMessage.AutoSize = true;
            this.l_userMessage.Location = new System.Drawing.Point(12, 9);
            this.l_userMessage.Name = "l_userMessage";
            this.l_userMessage.Size = new System.Drawing.Size(109, 13);
            this.l_userMessage.TabIndex = 0;
            this.l_userMessage.Text = "Message for the user.";
            // 
            // b_downloadNow
            // 
            this.b_downloadNow.Location = new System.Drawing.Point(3, 32);
            this.b_downloadNow.Name = "b_downloadNow";
            this.b_downloadNow.Size = new System.Drawing.Size(122, 23);
            this.b_downloadNow.TabIndex = 1;
            this.b_downloadNow.Text = "download now";
            this.b_downloadNow.UseVisualStyleBackColor = true;
            this.b_downloadNow.Click += new System.EventHandler(this.b_downloadNow_Click);
            // 
            // b_setPath
            // 
            this.b_setPath.Location = new System.Drawing.Point(131, 32);
            this.b_setPath.Name = "b_setPath";
            this.b_setPath.Size = new System.Drawing.Size(122, 23);
            this.b_setPath.TabIndex = 2;
            this.b_setPath.Text = "set path";
            this.b_setPath.UseVisualStyleBackColor = true;
            this.b_setPath.Click += new System.EventHandler(this.b_setPath_Click);
            // 
            // b_cancel
            // 
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(259, 31);
            this.b_cancel.Name = "b_cancel";
            this.b_cancel.Size = new System.Drawing.Size(122, 23);
            this.b_cancel.TabIndex = 3;
            this.b_cancel.Text = "cancel";
            this.b_cancel.UseVisualStyleBackColor = true;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(114, 4);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(267, 13);
            this.progressBar1.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Download progress:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.b_downloadNow);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.b_setPath);
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Controls.Add(this.b_cancel);
            this.panel1.Location = new System.Drawing.Point(12, 99);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(400, 64);
            this.panel1.TabIndex = 6;
            // 
            // DownloadDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(415, 166);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.l_userMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadDialog";
            this.Text = "DownloadDialog";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_userMessage;
        private System.Windows.Forms.Button b_downloadNow;
        private System.Windows.Forms.Button b_setPath;
        private System.Windows.Forms.Button b_cancel;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
    }
}
