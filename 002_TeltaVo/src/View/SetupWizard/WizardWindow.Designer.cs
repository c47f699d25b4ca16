namespace TeltaVo.View.SetupWizard
{
    partial class WizardWindow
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
            this.lb_steps = new System.Windows.Forms.ListBox();
            this.p_step = new System.Windows.Forms.Panel();
            this.b_back = new System.Windows.Forms.Button();
            this.b_next = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_steps
            // 
            this.lb_steps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lb_steps.FormattingEnabled = true;
            this.lb_steps.IntegralHeight = false;
            this.lb_steps.Location = new System.Drawing.Point(12, 12);
            this.lb_steps.Name = "lb_steps";
            this.lb_steps.Size = new System.Drawing.Size(150, 380);
            this.lb_steps.TabIndex = 0;
            this.lb_steps.SelectedIndexChanged += new System.EventHandler(this.lb_steps_SelectedIndexChanged);
            // 
            // p_step
            // 
            this.p_step.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.p_step.AutoScroll = true;
            this.p_step.Location = new System.Drawing.Point(170, 12);
            this.p_step.Name = "p_step";
            this.p_step.Size = new System.Drawing.Size(450, 380);
            this.p_step.TabIndex = 1;
            // 
            // b_back
            // 
            this.b_back.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_back.Location = new System.Drawing.Point(383, 402);
            this.b_back.Name = "b_back";
            this.b_back.Size = new System.Drawing.Size(75, 23);
            this.b_back.TabIndex = 2;
            this.b_back.Text = "< Back";
            this.b_back.UseVisualStyleBackColor = true;
            this.b_back.Click += new System.EventHandler(this.b_back_Click);
            // 
            // b_next
            // 
            this.b_next.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_next.Location = new System.Drawing.Point(464, 402);
            this.b_next.Name = "b_next";
            this.b_next.Size = new System.Drawing.Size(75, 23);
            this.b_next.TabIndex = 3;
            this.b_next.Text = "Next >";
            this.b_next.UseVisualStyleBackColor = true;
            this.b_next.Click += new System.EventHandler(this.b_next_Click);
            // 
            // b_cancel
            // 
            this.b_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_cancel.Location = new System.Drawing.Point(545, 402);
            this.b_cancel.Name = "b_cancel";
            this.b_cancel.Size = new System.Drawing.Size(75, 23);
            this.b_cancel.TabIndex = 4;
            this.b_cancel.Text = "Cancel";
            this.b_cancel.UseVisualStyleBackColor = true;
            this.b_cancel.Click += new System.EventHandler(this.b_cancel_Click);
            // 
            // WizardWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 437);
            this.Controls.Add(this.b_cancel);
            this.Controls.Add(this.b_next);
            this.Controls.Add(this.b_back);
            this.Controls.Add(this.p_step);
            this.Controls.Add(this.lb_steps);
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "WizardWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TeltaVo - Wizard";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WizardWindow_FormClosed);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListBox lb_steps;
        private System.Windows.Forms.Panel p_step;
        private System.Windows.Forms.Button b_back;
        private System.Windows.Forms.Button b_next;
        private System.Windows.Forms.Button b_cancel;
    }
}
