namespace TeltaVo.View.Common
{
    partial class ShowLongTextDialog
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
            this.l_explanation = new System.Windows.Forms.Label();
            this.tb_text = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            this.l_explanation.AutoSize = true;
            this.l_explanation.Dock = System.Windows.Forms.DockStyle.Top;
            this.l_explanation.Padding = new System.Windows.Forms.Padding(3);
            this.l_explanation.Text = "label1";
            this.l_explanation.UseMnemonic = false;
            this.tb_text.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tb_text.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F);
            this.tb_text.MaxLength = 0;
            this.tb_text.Multiline = true;
            this.tb_text.ReadOnly = true;
            this.tb_text.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tb_text.WordWrap = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 450);
            this.Controls.Add(this.tb_text);
            this.Controls.Add(this.l_explanation);
            this.Name = "ShowLongTextDialog";
            this.Text = "ShowLongTextDialog";
            this.Shown += new System.EventHandler(this.ShowLongTextDialog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_explanation;
        private System.Windows.Forms.TextBox tb_text;
    }
}
