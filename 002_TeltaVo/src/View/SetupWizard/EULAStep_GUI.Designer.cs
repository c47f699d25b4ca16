namespace TeltaVo.View.SetupWizard
{
    partial class EULAStep_GUI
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
            this.tb_eula = new System.Windows.Forms.TextBox();
            this.cb_accept = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // l_heading
            // 
            this.l_heading.AutoSize = true;
            this.l_heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_heading.Location = new System.Drawing.Point(3, 9);
            this.l_heading.Name = "l_heading";
            this.l_heading.Size = new System.Drawing.Size(210, 20);
            this.l_heading.TabIndex = 0;
            this.l_heading.Text = "End user license agreement";
            // 
            // tb_eula
            // 
            this.tb_eula.Location = new System.Drawing.Point(7, 38);
            this.tb_eula.Multiline = true;
            this.tb_eula.Name = "tb_eula";
            this.tb_eula.ReadOnly = true;
            this.tb_eula.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_eula.Size = new System.Drawing.Size(425, 290);
            this.tb_eula.TabIndex = 1;
            this.tb_eula.Text = "TeltaVo is provided \"as is\", without warranty of any kind. The authors are not liable for any damage arising from its use.\r\n\r\n" +
    "You are responsible for the content you watch, record, convert or share with TeltaVo and for respecting the terms of the sites you use and the rights of others.\r\n\r\n" +
    "The free version may be used without charge. Features of the full version need a valid license, which is bound to one computer and may not be passed on.\r\n\r\n" +
    "External programs set up by this wizard (e.g. youtube-dl, mpv, VLC, ffmpeg) come under their own licenses.";
            // 
            // cb_accept
            // 
            this.cb_accept.AutoSize = true;
            this.cb_accept.Location = new System.Drawing.Point(7, 336);
            this.cb_accept.Name = "cb_accept";
            this.cb_accept.Size = new System.Drawing.Size(190, 17);
            this.cb_accept.TabIndex = 2;
            this.cb_accept.Text = "I accept the license agreement";
            this.cb_accept.UseVisualStyleBackColor = true;
            this.cb_accept.CheckedChanged += new System.EventHandler(this.cb_accept_CheckedChanged);
            // 
            // EULAStep_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cb_accept);
            this.Controls.Add(this.tb_eula);
            this.Controls.Add(this.l_heading);
            this.Name = "EULAStep_GUI";
            this.Size = new System.Drawing.Size(440, 370);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_heading;
        private System.Windows.Forms.TextBox tb_eula;
        private System.Windows.Forms.CheckBox cb_accept;
    }
}
