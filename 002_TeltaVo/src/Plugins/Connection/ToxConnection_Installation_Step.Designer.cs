namespace TeltaVo.Plugins.Connection
{
    partial class ToxConnection_Installation_Step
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
            this.l_info = new System.Windows.Forms.Label();
            this.sh_Tox = new TeltaVo.View.Components.Settings.SetupHelper();
            this.SuspendLayout();
            // 
            // l_heading
            // 
            this.l_heading.AutoSize = true;
            this.l_heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_heading.Location = new System.Drawing.Point(3, 9);
            this.l_heading.Name = "l_heading";
            this.l_heading.Size = new System.Drawing.Size(110, 20);
            this.l_heading.TabIndex = 0;
            this.l_heading.Text = "Tox connection";
            // 
            // l_info
            // 
            this.l_info.Location = new System.Drawing.Point(4, 38);
            this.l_info.Name = "l_info";
            this.l_info.Size = new System.Drawing.Size(425, 52);
            this.l_info.TabIndex = 1;
            this.l_info.Text = "Tox connections need the native tox library (libtox.dll) next to the program.\r\nDownload it automatically or select an existing libtox.dll.";
            // 
            // sh_Tox
            // 
            this.sh_Tox.Description = "                 is a free, encrypted peer-to-peer network.";
            this.sh_Tox.DownloadFileName = "libtox.zip";
            this.sh_Tox.ExecutableName = "libtox.dll";
            this.sh_Tox.IsOptional = false;
            this.sh_Tox.Location = new System.Drawing.Point(7, 100);
            this.sh_Tox.Name = "sh_Tox";
            this.sh_Tox.ProgramName = "Tox";
            this.sh_Tox.ProgramURL = "https://tox.chat/";
            this.sh_Tox.ProvideAutoSetup = true;
            this.sh_Tox.Size = new System.Drawing.Size(425, 112);
            this.sh_Tox.TabIndex = 2;
            // 
            // ToxConnection_Installation_Step
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sh_Tox);
            this.Controls.Add(this.l_info);
            this.Controls.Add(this.l_heading);
            this.Name = "ToxConnection_Installation_Step";
            this.Size = new System.Drawing.Size(435, 375);
            this.Load += new System.EventHandler(this.ToxConnection_Installation_Step_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_heading;
        private System.Windows.Forms.Label l_info;
        private TeltaVo.View.Components.Settings.SetupHelper sh_Tox;
    }
}
