namespace TeltaVo.Plugins.Connection
{
    partial class ToxConnection_Settings_GUI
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_Username = new System.Windows.Forms.TextBox();
            this.tb_ToxId = new System.Windows.Forms.TextBox();
            this.b_CopyId = new System.Windows.Forms.Button();
            this.cb_HideOffline = new System.Windows.Forms.CheckBox();
            this.cb_UDP = new System.Windows.Forms.CheckBox();
            this.cb_IPv6 = new System.Windows.Forms.CheckBox();
            this.cb_Reconnect = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Username:";
            // 
            // tb_Username
            // 
            this.tb_Username.Location = new System.Drawing.Point(70, 6);
            this.tb_Username.Name = "tb_Username";
            this.tb_Username.Size = new System.Drawing.Size(276, 20);
            this.tb_Username.TabIndex = 1;
            this.tb_Username.TextChanged += new System.EventHandler(this.setSettings);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 35);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Tox ID:";
            // 
            // tb_ToxId
            // 
            this.tb_ToxId.Location = new System.Drawing.Point(70, 32);
            this.tb_ToxId.Name = "tb_ToxId";
            this.tb_ToxId.ReadOnly = true;
            this.tb_ToxId.Size = new System.Drawing.Size(226, 20);
            this.tb_ToxId.TabIndex = 3;
            // 
            // b_CopyId
            // 
            this.b_CopyId.Location = new System.Drawing.Point(302, 31);
            this.b_CopyId.Name = "b_CopyId";
            this.b_CopyId.Size = new System.Drawing.Size(44, 22);
            this.b_CopyId.TabIndex = 4;
            this.b_CopyId.Text = "copy";
            this.b_CopyId.Click += new System.EventHandler(this.b_CopyId_Click);
            // 
            // cb_HideOffline
            // 
            this.cb_HideOffline.AutoSize = true;
            this.cb_HideOffline.Location = new System.Drawing.Point(6, 62);
            this.cb_HideOffline.Name = "cb_HideOffline";
            this.cb_HideOffline.TabIndex = 5;
            this.cb_HideOffline.Text = "Hide offline friends";
            this.cb_HideOffline.CheckedChanged += new System.EventHandler(this.setSettings);
            // 
            // cb_UDP
            // 
            this.cb_UDP.AutoSize = true;
            this.cb_UDP.Location = new System.Drawing.Point(6, 85);
            this.cb_UDP.Name = "cb_UDP";
            this.cb_UDP.TabIndex = 6;
            this.cb_UDP.Text = "Use UDP";
            this.cb_UDP.CheckedChanged += new System.EventHandler(this.setSettings);
            // 
            // cb_IPv6
            // 
            this.cb_IPv6.AutoSize = true;
            this.cb_IPv6.Location = new System.Drawing.Point(6, 108);
            this.cb_IPv6.Name = "cb_IPv6";
            this.cb_IPv6.TabIndex = 7;
            this.cb_IPv6.Text = "Enable IPv6";
            this.cb_IPv6.CheckedChanged += new System.EventHandler(this.setSettings);
            // 
            // cb_Reconnect
            // 
            this.cb_Reconnect.AutoSize = true;
            this.cb_Reconnect.Location = new System.Drawing.Point(6, 131);
            this.cb_Reconnect.Name = "cb_Reconnect";
            this.cb_Reconnect.TabIndex = 8;
            this.cb_Reconnect.Text = "Try to reconnect";
            this.cb_Reconnect.CheckedChanged += new System.EventHandler(this.setSettings);
            // 
            // ToxConnection_Settings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tb_Username);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tb_ToxId);
            this.Controls.Add(this.b_CopyId);
            this.Controls.Add(this.cb_HideOffline);
            this.Controls.Add(this.cb_UDP);
            this.Controls.Add(this.cb_IPv6);
            this.Controls.Add(this.cb_Reconnect);
            this.Name = "ToxConnection_Settings_GUI";
            this.Size = new System.Drawing.Size(352, 160);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tb_Username;
        private System.Windows.Forms.TextBox tb_ToxId;
        private System.Windows.Forms.Button b_CopyId;
        private System.Windows.Forms.CheckBox cb_HideOffline;
        private System.Windows.Forms.CheckBox cb_UDP;
        private System.Windows.Forms.CheckBox cb_IPv6;
        private System.Windows.Forms.CheckBox cb_Reconnect;
    }
}
