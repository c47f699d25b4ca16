namespace TeltaVo.View.SetupWizard
{
    partial class InformationStep_GUI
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
            this.SuspendLayout();
            // 
            // l_heading
            // 
            this.l_heading.AutoSize = true;
            this.l_heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_heading.Location = new System.Drawing.Point(3, 9);
            this.l_heading.Name = "l_heading";
            this.l_heading.Size = new System.Drawing.Size(66, 20);
            this.l_heading.TabIndex = 4;
            this.l_heading.Text = "heading";
            // 
            // l_info
            // 
            this.l_info.AutoSize = true;
            this.l_info.Location = new System.Drawing.Point(4, 38);
            this.l_info.Name = "l_info";
            this.l_info.Size = new System.Drawing.Size(24, 13);
            this.l_info.TabIndex = 3;
            this.l_info.Text = "info";
            // 
            // InformationStep_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.l_heading);
            this.Controls.Add(this.l_info);
            this.Name = "InformationStep_GUI";
            this.Size = new System.Drawing.Size(435, 375);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label l_heading;
        private System.Windows.Forms.Label l_info;
    }
}
