namespace TeltaVo.Plugins.URLResolver
{
    partial class PhantomJS_Settings_Editor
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
            this.tb_Script = new System.Windows.Forms.TextBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.tb_Url = new System.Windows.Forms.TextBox();
            this.b_Test = new System.Windows.Forms.Button();
            this.tb_Result = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tb_Script
            // 
            this.tb_Script.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_Script.Font = new System.Drawing.Font("Courier New", 9F);
            this.tb_Script.Location = new System.Drawing.Point(12, 12);
            this.tb_Script.Multiline = true;
            this.tb_Script.Name = "tb_Script";
            this.tb_Script.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tb_Script.Size = new System.Drawing.Size(560, 280);
            this.tb_Script.TabIndex = 0;
            this.tb_Script.WordWrap = false;
            // 
            // b_Save
            // 
            this.b_Save.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_Save.Location = new System.Drawing.Point(497, 298);
            this.b_Save.Name = "b_Save";
            this.b_Save.Size = new System.Drawing.Size(75, 23);
            this.b_Save.TabIndex = 1;
            this.b_Save.Text = "Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // tb_Url
            // 
            this.tb_Url.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_Url.Location = new System.Drawing.Point(12, 329);
            this.tb_Url.Name = "tb_Url";
            this.tb_Url.Size = new System.Drawing.Size(479, 20);
            this.tb_Url.TabIndex = 2;
            // 
            // b_Test
            // 
            this.b_Test.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_Test.Location = new System.Drawing.Point(497, 327);
            this.b_Test.Name = "b_Test";
            this.b_Test.Size = new System.Drawing.Size(75, 23);
            this.b_Test.TabIndex = 3;
            this.b_Test.Text = "Test url";
            this.b_Test.Click += new System.EventHandler(this.b_Test_Click);
            // 
            // tb_Result
            // 
            this.tb_Result.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_Result.Location = new System.Drawing.Point(12, 356);
            this.tb_Result.Multiline = true;
            this.tb_Result.Name = "tb_Result";
            this.tb_Result.ReadOnly = true;
            this.tb_Result.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tb_Result.Size = new System.Drawing.Size(560, 100);
            this.tb_Result.TabIndex = 4;
            // 
            // PhantomJS_Settings_Editor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 468);
            this.Controls.Add(this.tb_Script);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.tb_Url);
            this.Controls.Add(this.b_Test);
            this.Controls.Add(this.tb_Result);
            this.Name = "PhantomJS_Settings_Editor";
            this.Text = "PhantomJS script";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox tb_Script;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.TextBox tb_Url;
        private System.Windows.Forms.Button b_Test;
        private System.Windows.Forms.TextBox tb_Result;
    }
}
