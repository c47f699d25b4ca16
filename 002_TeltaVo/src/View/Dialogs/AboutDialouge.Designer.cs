namespace TeltaVo.View.Dialogs
{
    partial class AboutDialouge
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
            this.pb_icon = new System.Windows.Forms.PictureBox();
            this.l_name = new System.Windows.Forms.Label();
            this.l_version = new System.Windows.Forms.Label();
            this.tb_license = new System.Windows.Forms.TextBox();
            this.b_ok = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pb_icon)).BeginInit();
            this.SuspendLayout();
            this.pb_icon.Image = global::TeltaVo.Properties.Resources.Main_Icon_image;
            this.pb_icon.Location = new System.Drawing.Point(12, 12);
            this.pb_icon.Size = new System.Drawing.Size(64, 64);
            this.pb_icon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.l_name.AutoSize = true;
            this.l_name.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
            this.l_name.Location = new System.Drawing.Point(88, 16);
            this.l_name.Text = "TeltaVo";
            this.l_version.AutoSize = true;
            this.l_version.Location = new System.Drawing.Point(90, 50);
            this.tb_license.Location = new System.Drawing.Point(12, 88);
            this.tb_license.Multiline = true;
            this.tb_license.ReadOnly = true;
            this.tb_license.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_license.Size = new System.Drawing.Size(400, 200);
            this.tb_license.TabStop = false;
            this.b_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_ok.Location = new System.Drawing.Point(337, 296);
            this.b_ok.Size = new System.Drawing.Size(75, 23);
            this.b_ok.TabIndex = 0;
            this.b_ok.Text = "ok";
            this.AcceptButton = this.b_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 331);
            this.Controls.Add(this.pb_icon);
            this.Controls.Add(this.l_name);
            this.Controls.Add(this.l_version);
            this.Controls.Add(this.tb_license);
            this.Controls.Add(this.b_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialouge";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About TeltaVo";
            ((System.ComponentModel.ISupportInitialize)(this.pb_icon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox pb_icon;
        private System.Windows.Forms.Label l_name;
        private System.Windows.Forms.Label l_version;
        private System.Windows.Forms.TextBox tb_license;
        private System.Windows.Forms.Button b_ok;
    }
}
