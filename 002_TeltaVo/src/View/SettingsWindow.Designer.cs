namespace TeltaVo.View
{
    partial class SettingsWindow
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
            this.lb_pages = new System.Windows.Forms.ListBox();
            this.p_page = new System.Windows.Forms.Panel();
            this.l_heading = new System.Windows.Forms.Label();
            this.b_close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_pages
            // 
            this.lb_pages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lb_pages.FormattingEnabled = true;
            this.lb_pages.IntegralHeight = false;
            this.lb_pages.Location = new System.Drawing.Point(12, 12);
            this.lb_pages.Name = "lb_pages";
            this.lb_pages.Size = new System.Drawing.Size(160, 468);
            this.lb_pages.TabIndex = 0;
            this.lb_pages.SelectedIndexChanged += new System.EventHandler(this.lb_pages_SelectedIndexChanged);
            // 
            // l_heading
            // 
            this.l_heading.AutoSize = true;
            this.l_heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.l_heading.Location = new System.Drawing.Point(180, 12);
            this.l_heading.Name = "l_heading";
            this.l_heading.Size = new System.Drawing.Size(0, 17);
            this.l_heading.TabIndex = 1;
            // 
            // p_page
            // 
            this.p_page.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.p_page.AutoScroll = true;
            this.p_page.Location = new System.Drawing.Point(180, 36);
            this.p_page.Name = "p_page";
            this.p_page.Size = new System.Drawing.Size(492, 444);
            this.p_page.TabIndex = 2;
            // 
            // b_close
            // 
            this.b_close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_close.Location = new System.Drawing.Point(597, 488);
            this.b_close.Name = "b_close";
            this.b_close.Size = new System.Drawing.Size(75, 23);
            this.b_close.TabIndex = 3;
            this.b_close.Text = "Close";
            this.b_close.UseVisualStyleBackColor = true;
            this.b_close.Click += new System.EventHandler(this.b_close_Click);
            // 
            // SettingsWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_close;
            this.ClientSize = new System.Drawing.Size(684, 521);
            this.Controls.Add(this.b_close);
            this.Controls.Add(this.p_page);
            this.Controls.Add(this.l_heading);
            this.Controls.Add(this.lb_pages);
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "SettingsWindow";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SettingsWindow_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox lb_pages;
        private System.Windows.Forms.Panel p_page;
        private System.Windows.Forms.Label l_heading;
        private System.Windows.Forms.Button b_close;
    }
}
