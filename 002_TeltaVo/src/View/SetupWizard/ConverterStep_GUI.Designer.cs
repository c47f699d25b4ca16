namespace TeltaVo.View.SetupWizard
{
    partial class ConverterStep_GUI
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConverterStep_GUI));
            this.l_heading = new System.Windows.Forms.Label();
            this.l_info = new System.Windows.Forms.Label();
            this.sh_FFMPEG = new TeltaVo.View.Components.Settings.SetupHelper();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // l_heading
            // 
            this.l_heading.AutoSize = true;
            this.l_heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_heading.Location = new System.Drawing.Point(3, 9);
            this.l_heading.Name = "l_heading";
            this.l_heading.Size = new System.Drawing.Size(78, 20);
            this.l_heading.TabIndex = 4;
            this.l_heading.Text = "Converter";
            // 
            // l_info
            // 
            this.l_info.AutoSize = true;
            this.l_info.Location = new System.Drawing.Point(4, 38);
            this.l_info.Name = "l_info";
            this.l_info.Size = new System.Drawing.Size(401, 52);
            this.l_info.TabIndex = 3;
            this.l_info.Text = resources.GetString("l_info.Text");
            // 
            // sh_FFMPEG
            // 
            this.sh_FFMPEG.AfterDownload = null;
            this.sh_FFMPEG.AfterPathSet = null;
            this.sh_FFMPEG.Description = "                 is a free, open source converter for nearly all available formats.";
            this.sh_FFMPEG.DownloadFileName = "ffmpeg.zip";
            this.sh_FFMPEG.DownloadURL = null;
            this.sh_FFMPEG.ExecutableName = "ffmpeg.exe";
            this.sh_FFMPEG.LastStep = false;
            this.sh_FFMPEG.Location = new System.Drawing.Point(7, 136);
            this.sh_FFMPEG.Name = "sh_FFMPEG";
            this.sh_FFMPEG.ProgramName = "FFMPEG";
            this.sh_FFMPEG.ProgramURL = "https://ffmpeg.org/";
            this.sh_FFMPEG.ProvideAutoSetup = true;
            this.sh_FFMPEG.Size = new System.Drawing.Size(425, 112);
            this.sh_FFMPEG.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(13, 117);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 16);
            this.label3.TabIndex = 16;
            this.label3.Text = "Optional";
            // 
            // ConverterStep_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.sh_FFMPEG);
            this.Controls.Add(this.l_heading);
            this.Controls.Add(this.l_info);
            this.Name = "ConverterStep_GUI";
            this.Size = new System.Drawing.Size(435, 375);
            this.Load += new System.EventHandler(this.ConverterStep_GUI_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_heading;
        private System.Windows.Forms.Label l_info;
        private TeltaVo.View.Components.Settings.SetupHelper sh_FFMPEG;
        private System.Windows.Forms.Label label3;
    }
}
