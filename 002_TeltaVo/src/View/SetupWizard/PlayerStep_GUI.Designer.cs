namespace TeltaVo.View.SetupWizard
{
    partial class PlayerStep_GUI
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
            this.l_heading = new System.Windows.Forms.Label();
            this.sh_MPV = new TeltaVo.View.Components.Settings.SetupHelper();
            this.sh_VLC = new TeltaVo.View.Components.Settings.SetupHelper();
            this.l_VLCError = new System.Windows.Forms.Label();
            this.l_mpvError = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // l_heading
            // 
            this.l_heading.AutoSize = true;
            this.l_heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_heading.Location = new System.Drawing.Point(3, 9);
            this.l_heading.Name = "l_heading";
            this.l_heading.Size = new System.Drawing.Size(52, 20);
            this.l_heading.TabIndex = 4;
            this.l_heading.Text = "Player";
            // 
            // sh_MPV
            // 
            this.sh_MPV.AfterDownload = null;
            this.sh_MPV.AfterPathSet = null;
            this.sh_MPV.CustomSetupMethod = null;
            this.sh_MPV.CustomSetupMethod_Cancel = null;
            this.sh_MPV.Description = "         is a minimalistic player which is compatible with nearly all streams";
            this.sh_MPV.DownloadFileName = "mpv.zip";
            this.sh_MPV.DownloadURL = null;
            this.sh_MPV.ExecutableName = "mpv.exe";
            this.sh_MPV.IsOptional = false;
            this.sh_MPV.LastStep = false;
            this.sh_MPV.Location = new System.Drawing.Point(7, 48);
            this.sh_MPV.Name = "sh_MPV";
            this.sh_MPV.ProgramName = "MPV";
            this.sh_MPV.ProgramURL = "https://mpv.io/";
            this.sh_MPV.ProvideAutoSetup = true;
            this.sh_MPV.Size = new System.Drawing.Size(425, 85);
            this.sh_MPV.TabIndex = 8;
            // 
            // sh_VLC
            // 
            this.sh_VLC.AfterDownload = null;
            this.sh_VLC.AfterPathSet = null;
            this.sh_VLC.CustomSetupMethod = null;
            this.sh_VLC.CustomSetupMethod_Cancel = null;
            this.sh_VLC.Description = "         is a player with great features but lacks compatibility for some streams.";
            this.sh_VLC.DownloadFileName = "vlc_setup.exe";
            this.sh_VLC.DownloadURL = null;
            this.sh_VLC.ExecutableName = "vlc.exe";
            this.sh_VLC.IsOptional = false;
            this.sh_VLC.LastStep = false;
            this.sh_VLC.Location = new System.Drawing.Point(7, 225);
            this.sh_VLC.Name = "sh_VLC";
            this.sh_VLC.ProgramName = "VLC";
            this.sh_VLC.ProgramURL = "https://www.videolan.org/vlc/index.html";
            this.sh_VLC.ProvideAutoSetup = true;
            this.sh_VLC.Size = new System.Drawing.Size(425, 89);
            this.sh_VLC.TabIndex = 9;
            // 
            // l_VLCError
            // 
            this.l_VLCError.AutoSize = true;
            this.l_VLCError.Location = new System.Drawing.Point(18, 317);
            this.l_VLCError.Name = "l_VLCError";
            this.l_VLCError.Size = new System.Drawing.Size(396, 26);
            this.l_VLCError.TabIndex = 10;
            this.l_VLCError.Text = "Error while receiving vlc download link, if you want to download and use it anyway \r\nplease consider downloading it yourself. (Only stable version supported)";
            this.l_VLCError.Visible = false;
            // 
            // l_mpvError
            // 
            this.l_mpvError.AutoSize = true;
            this.l_mpvError.Location = new System.Drawing.Point(18, 136);
            this.l_mpvError.Name = "l_mpvError";
            this.l_mpvError.Size = new System.Drawing.Size(402, 26);
            this.l_mpvError.TabIndex = 11;
            this.l_mpvError.Text = "Error while receiving mpv download link, if you want to download and use it anyway \r\nplease consider downloading it yourself. (check http://mpv.io)";
            this.l_mpvError.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(17, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 16);
            this.label1.TabIndex = 12;
            this.label1.Text = "Necessary";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(17, 206);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 16);
            this.label3.TabIndex = 14;
            this.label3.Text = "Optional";
            // 
            // PlayerStep_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.l_mpvError);
            this.Controls.Add(this.l_VLCError);
            this.Controls.Add(this.sh_VLC);
            this.Controls.Add(this.sh_MPV);
            this.Controls.Add(this.l_heading);
            this.Name = "PlayerStep_GUI";
            this.Size = new System.Drawing.Size(435, 375);
            this.Load += new System.EventHandler(this.PlayerStep_GUI_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_heading;
        private TeltaVo.View.Components.Settings.SetupHelper sh_MPV;
        private TeltaVo.View.Components.Settings.SetupHelper sh_VLC;
        private System.Windows.Forms.Label l_VLCError;
        private System.Windows.Forms.Label l_mpvError;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
    }
}
