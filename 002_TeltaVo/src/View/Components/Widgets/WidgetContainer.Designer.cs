namespace TeltaVo.View.Components.Widgets
{
    partial class WidgetContainer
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
            this.pb_remove = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pb_remove)).BeginInit();
            this.SuspendLayout();
            this.pb_remove.BackColor = System.Drawing.Color.White;
            this.pb_remove.Image = global::TeltaVo.Properties.Resources.Remove;
            this.pb_remove.Size = new System.Drawing.Size(20, 20);
            this.pb_remove.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_remove.Visible = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pb_remove);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "WidgetContainer";
            this.Padding = new System.Windows.Forms.Padding(3);
            ((System.ComponentModel.ISupportInitialize)(this.pb_remove)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox pb_remove;
    }
}
