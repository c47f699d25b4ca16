namespace TeltaVo.View.Components
{
    partial class QualityFinder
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
            this.cb_quality = new System.Windows.Forms.ComboBox();
            this.b_find = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cb_quality
            // 
            this.cb_quality.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cb_quality.FormattingEnabled = true;
            this.cb_quality.Items.AddRange(new object[] { "best", "worst" });
            this.cb_quality.Location = new System.Drawing.Point(0, 0);
            this.cb_quality.Name = "cb_quality";
            this.cb_quality.Size = new System.Drawing.Size(150, 21);
            this.cb_quality.TabIndex = 0;
            this.cb_quality.TextChanged += new System.EventHandler(this.cb_quality_TextChanged);
            // 
            // b_find
            // 
            this.b_find.Dock = System.Windows.Forms.DockStyle.Right;
            this.b_find.Enabled = false;
            this.b_find.Location = new System.Drawing.Point(150, 0);
            this.b_find.Name = "b_find";
            this.b_find.Size = new System.Drawing.Size(40, 21);
            this.b_find.TabIndex = 1;
            this.b_find.Text = "find";
            this.b_find.UseVisualStyleBackColor = true;
            this.b_find.Click += new System.EventHandler(this.b_find_Click);
            // 
            // QualityFinder
            // 
            this.Controls.Add(this.cb_quality);
            this.Controls.Add(this.b_find);
            this.Name = "QualityFinder";
            this.Size = new System.Drawing.Size(190, 21);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ComboBox cb_quality;
        private System.Windows.Forms.Button b_find;
    }
}
