namespace TeltaVo.View.SetupWizard
{
    partial class ResolverStep_GUI
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.l_heading = new System.Windows.Forms.Label();
            this.l_info = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.sh_PhantomJS = new TeltaVo.View.Components.Settings.SetupHelper();
            this.sh_YoutubeDL = new TeltaVo.View.Components.Settings.SetupHelper();
            this.sh_scchrom = new TeltaVo.View.Components.Settings.SetupHelper();
            this.SuspendLayout();
            // 
            // l_heading
            // 
            this.l_heading.AutoSize = true;
            this.l_heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_heading.Location = new System.Drawing.Point(3, 9);
            this.l_heading.Name = "l_heading";
            this.l_heading.Size = new System.Drawing.Size(101, 20);
            this.l_heading.TabIndex = 4;
            this.l_heading.Text = "URL resolver";
            // 
            // l_info
            // 
            this.l_info.AutoSize = true;
            this.l_info.Location = new System.Drawing.Point(4, 38);
            this.l_info.Name = "l_info";
            this.l_info.Size = new System.Drawing.Size(351, 26);
            this.l_info.TabIndex = 3;
            this.l_info.Text = "URL resolver provide the direct media url or urls from a website url. \r\nThey are n" +
                "ecessary to support a wide range of stream providing services.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(14, 178);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 16);
            this.label3.TabIndex = 15;
            this.label3.Text = "Optional";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(14, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 16);
            this.label1.TabIndex = 16;
            this.label1.Text = "Necessary";
            // 
            // sh_PhantomJS
            // 
            this.sh_PhantomJS.AfterDownload = null;
            this.sh_PhantomJS.AfterPathSet = null;
            this.sh_PhantomJS.CustomSetupMethod = null;
            this.sh_PhantomJS.Description = "                    lets you add and create your own resolver written in Jav" +
    "aScript.";
            this.sh_PhantomJS.DownloadFileName = "phantomjs.zip";
            this.sh_PhantomJS.DownloadURL = null;
            this.sh_PhantomJS.ExecutableName = "phantomjs.exe";
            this.sh_PhantomJS.IsOptional = true;
            this.sh_PhantomJS.LastStep = false;
            this.sh_PhantomJS.Location = new System.Drawing.Point(7, 197);
            this.sh_PhantomJS.Name = "sh_PhantomJS";
            this.sh_PhantomJS.ProgramName = "PhantomJS";
            this.sh_PhantomJS.ProgramURL = "http://phantomjs.org/";
            this.sh_PhantomJS.ProvideAutoSetup = true;
            this.sh_PhantomJS.Size = new System.Drawing.Size(425, 82);
            this.sh_PhantomJS.TabIndex = 7;
            // 
            // sh_YoutubeDL
            // 
            this.sh_YoutubeDL.AfterDownload = null;
            this.sh_YoutubeDL.AfterPathSet = null;
            this.sh_YoutubeDL.CustomSetupMethod = null;
            this.sh_YoutubeDL.Description = "                   is necessary to resolve URLs from most common streaming si" +
    "tes.";
            this.sh_YoutubeDL.DownloadFileName = "youtube-dl.exe";
            this.sh_YoutubeDL.DownloadURL = null;
            this.sh_YoutubeDL.ExecutableName = "youtube-dl.exe";
            this.sh_YoutubeDL.IsOptional = false;
            this.sh_YoutubeDL.LastStep = false;
            this.sh_YoutubeDL.Location = new System.Drawing.Point(7, 86);
            this.sh_YoutubeDL.Name = "sh_YoutubeDL";
            this.sh_YoutubeDL.ProgramName = "Youtube-dl";
            this.sh_YoutubeDL.ProgramURL = "http://youtube-dl.org/";
            this.sh_YoutubeDL.ProvideAutoSetup = true;
            this.sh_YoutubeDL.Size = new System.Drawing.Size(425, 85);
            this.sh_YoutubeDL.TabIndex = 6;
            // 
            // sh_scchrom
            // 
            this.sh_scchrom.AfterDownload = null;
            this.sh_scchrom.AfterPathSet = null;
            this.sh_scchrom.CustomSetupMethod = null;
            this.sh_scchrom.Description = "                lets you create your resolvers based on a very basic scriptabl" +
    "e browser .";
            this.sh_scchrom.DownloadFileName = "scchrom.exe";
            this.sh_scchrom.DownloadURL = null;
            this.sh_scchrom.ExecutableName = "scchrom.exe";
            this.sh_scchrom.IsOptional = true;
            this.sh_scchrom.LastStep = false;
            this.sh_scchrom.Location = new System.Drawing.Point(7, 281);
            this.sh_scchrom.Name = "sh_scchrom";
            this.sh_scchrom.ProgramName = "ScChrom";
            this.sh_scchrom.ProgramURL = "https://github.com/Velnotix/ScChrom";
            this.sh_scchrom.ProvideAutoSetup = true;
            this.sh_scchrom.Size = new System.Drawing.Size(425, 82);
            this.sh_scchrom.TabIndex = 17;
            // 
            // ResolverStep_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sh_scchrom);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.sh_PhantomJS);
            this.Controls.Add(this.sh_YoutubeDL);
            this.Controls.Add(this.l_heading);
            this.Controls.Add(this.l_info);
            this.Name = "ResolverStep_GUI";
            this.Size = new System.Drawing.Size(435, 375);
            this.Load += new System.EventHandler(this.ResolverStep_GUI_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label l_heading;
        private System.Windows.Forms.Label l_info;
        private Components.Settings.SetupHelper sh_YoutubeDL;
        private Components.Settings.SetupHelper sh_PhantomJS;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private Components.Settings.SetupHelper sh_scchrom;


    }
}
