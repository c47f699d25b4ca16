namespace TeltaVo.View.SetupWizard
{
    partial class LicenseStep_GUI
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
            this.tb_licenses = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // l_heading
            // 
            this.l_heading.AutoSize = true;
            this.l_heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_heading.Location = new System.Drawing.Point(3, 9);
            this.l_heading.Name = "l_heading";
            this.l_heading.Size = new System.Drawing.Size(160, 20);
            this.l_heading.TabIndex = 0;
            this.l_heading.Text = "Used components";
            // 
            // tb_licenses
            // 
            this.tb_licenses.Location = new System.Drawing.Point(7, 38);
            this.tb_licenses.Multiline = true;
            this.tb_licenses.Name = "tb_licenses";
            this.tb_licenses.ReadOnly = true;
            this.tb_licenses.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_licenses.Size = new System.Drawing.Size(425, 315);
            this.tb_licenses.TabIndex = 1;
            // 
            // LicenseStep_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tb_licenses);
            this.Controls.Add(this.l_heading);
            this.Name = "LicenseStep_GUI";
            this.Size = new System.Drawing.Size(440, 370);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_heading;
        private System.Windows.Forms.TextBox tb_licenses;
    }
}
