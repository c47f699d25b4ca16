namespace TeltaVo.View.Dialogs
{
    partial class LicenseDialog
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
            this.tb_license = new System.Windows.Forms.TextBox();
            this.l_key = new System.Windows.Forms.Label();
            this.tb_key = new System.Windows.Forms.TextBox();
            this.b_activate = new System.Windows.Forms.Button();
            this.b_ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.tb_license.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F);
            this.tb_license.Location = new System.Drawing.Point(12, 12);
            this.tb_license.Multiline = true;
            this.tb_license.ReadOnly = true;
            this.tb_license.Size = new System.Drawing.Size(400, 100);
            this.tb_license.TabStop = false;
            this.l_key.AutoSize = true;
            this.l_key.Location = new System.Drawing.Point(12, 123);
            this.l_key.Text = "License key:";
            this.tb_key.Location = new System.Drawing.Point(84, 120);
            this.tb_key.Size = new System.Drawing.Size(247, 20);
            this.tb_key.TabIndex = 0;
            this.b_activate.Location = new System.Drawing.Point(337, 118);
            this.b_activate.Size = new System.Drawing.Size(75, 23);
            this.b_activate.TabIndex = 1;
            this.b_activate.Text = "activate";
            this.b_activate.Click += new System.EventHandler(this.b_activate_Click);
            this.b_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_ok.Location = new System.Drawing.Point(337, 150);
            this.b_ok.Size = new System.Drawing.Size(75, 23);
            this.b_ok.TabIndex = 2;
            this.b_ok.Text = "ok";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_ok;
            this.ClientSize = new System.Drawing.Size(424, 185);
            this.Controls.Add(this.tb_license);
            this.Controls.Add(this.l_key);
            this.Controls.Add(this.tb_key);
            this.Controls.Add(this.b_activate);
            this.Controls.Add(this.b_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Active license";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox tb_license;
        private System.Windows.Forms.Label l_key;
        private System.Windows.Forms.TextBox tb_key;
        private System.Windows.Forms.Button b_activate;
        private System.Windows.Forms.Button b_ok;
    }
}
