namespace TeltaVo.Plugins.EventSources
{
    partial class DateTimeChecker_ParamEditView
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
            this.dtp_DateTime = new System.Windows.Forms.DateTimePicker();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Execute at:";
            // 
            // dtp_DateTime
            // 
            this.dtp_DateTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dtp_DateTime.CustomFormat = "yyyy-MM-dd HH:mm";
            this.dtp_DateTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtp_DateTime.Location = new System.Drawing.Point(83, 5);
            this.dtp_DateTime.Name = "dtp_DateTime";
            this.dtp_DateTime.Size = new System.Drawing.Size(200, 20);
            this.dtp_DateTime.TabIndex = 1;
            this.dtp_DateTime.ValueChanged += new System.EventHandler(this.dtp_DateTime_ValueChanged);
            // 
            // DateTimeChecker_ParamEditView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dtp_DateTime);
            this.Controls.Add(this.label1);
            this.Name = "DateTimeChecker_ParamEditView";
            this.Size = new System.Drawing.Size(286, 60);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DateTimePicker dtp_DateTime;
    }
}
