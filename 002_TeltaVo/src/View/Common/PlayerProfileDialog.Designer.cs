namespace TeltaVo.View.Common
{
    partial class PlayerProfileDialog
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
            this.l_name = new System.Windows.Forms.Label();
            this.tb_name = new System.Windows.Forms.TextBox();
            this.l_player = new System.Windows.Forms.Label();
            this.cb_player = new System.Windows.Forms.ComboBox();
            this.p_settings = new System.Windows.Forms.Panel();
            this.b_ok = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.l_name.AutoSize = true;
            this.l_name.Location = new System.Drawing.Point(12, 15);
            this.l_name.Text = "Name:";
            this.tb_name.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_name.Location = new System.Drawing.Point(60, 12);
            this.tb_name.Size = new System.Drawing.Size(420, 20);
            this.tb_name.TabIndex = 0;
            this.l_player.AutoSize = true;
            this.l_player.Location = new System.Drawing.Point(12, 43);
            this.l_player.Text = "Player:";
            this.cb_player.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_player.DisplayMember = "Name";
            this.cb_player.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_player.Location = new System.Drawing.Point(60, 40);
            this.cb_player.Size = new System.Drawing.Size(420, 21);
            this.cb_player.TabIndex = 1;
            this.cb_player.SelectionChangeCommitted += new System.EventHandler(this.cb_player_SelectionChangeCommitted);
            this.p_settings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.p_settings.AutoScroll = true;
            this.p_settings.Location = new System.Drawing.Point(12, 68);
            this.p_settings.Size = new System.Drawing.Size(468, 352);
            this.p_settings.TabIndex = 2;
            this.b_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_ok.Location = new System.Drawing.Point(12, 428);
            this.b_ok.Size = new System.Drawing.Size(75, 23);
            this.b_ok.TabIndex = 3;
            this.b_ok.Text = "ok";
            this.b_ok.Click += new System.EventHandler(this.b_ok_Click);
            this.b_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(405, 428);
            this.b_cancel.Size = new System.Drawing.Size(75, 23);
            this.b_cancel.TabIndex = 4;
            this.b_cancel.Text = "cancel";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_cancel;
            this.ClientSize = new System.Drawing.Size(492, 463);
            this.Controls.Add(this.l_name);
            this.Controls.Add(this.tb_name);
            this.Controls.Add(this.l_player);
            this.Controls.Add(this.cb_player);
            this.Controls.Add(this.p_settings);
            this.Controls.Add(this.b_ok);
            this.Controls.Add(this.b_cancel);
            this.MinimizeBox = false;
            this.Name = "PlayerProfileDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Player profile";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_name;
        private System.Windows.Forms.TextBox tb_name;
        private System.Windows.Forms.Label l_player;
        private System.Windows.Forms.ComboBox cb_player;
        private System.Windows.Forms.Panel p_settings;
        private System.Windows.Forms.Button b_ok;
        private System.Windows.Forms.Button b_cancel;
    }
}
