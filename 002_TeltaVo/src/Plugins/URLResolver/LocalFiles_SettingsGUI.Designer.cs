namespace TeltaVo.Plugins.URLResolver
{
    partial class LocalFiles_SettingsGUI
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
            this.cb_SubDirectories = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_Formats = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // cb_SubDirectories
            // 
            this.cb_SubDirectories.AutoSize = true;
            this.cb_SubDirectories.Location = new System.Drawing.Point(6, 6);
            this.cb_SubDirectories.Name = "cb_SubDirectories";
            this.cb_SubDirectories.TabIndex = 0;
            this.cb_SubDirectories.Text = "Include subdirectories when opening a folder";
            this.cb_SubDirectories.CheckedChanged += new System.EventHandler(this.cb_SubDirectories_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(180, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "File endings recognized as media files:";
            // 
            // tb_Formats
            // 
            this.tb_Formats.Location = new System.Drawing.Point(6, 53);
            this.tb_Formats.Name = "tb_Formats";
            this.tb_Formats.Size = new System.Drawing.Size(340, 20);
            this.tb_Formats.TabIndex = 2;
            this.tb_Formats.TextChanged += new System.EventHandler(this.tb_Formats_TextChanged);
            // 
            // LocalFiles_SettingsGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cb_SubDirectories);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tb_Formats);
            this.Name = "LocalFiles_SettingsGUI";
            this.Size = new System.Drawing.Size(352, 85);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox cb_SubDirectories;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_Formats;
    }
}
