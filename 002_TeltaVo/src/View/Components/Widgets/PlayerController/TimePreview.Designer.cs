namespace TeltaVo.View.Components.Widgets.PlayerController
{
    partial class TimePreview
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
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TimePreview";
            this.Size = new System.Drawing.Size(104, 20);
            this.ResumeLayout(false);
        }
    }
}
