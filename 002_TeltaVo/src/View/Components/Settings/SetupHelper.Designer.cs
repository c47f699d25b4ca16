namespace TeltaVo.View.Components.Settings
{
    partial class SetupHelper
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pb_DownloadProgress = new System.Windows.Forms.ProgressBar();
            this.l_Success = new System.Windows.Forms.Label();
            this.pb_Success = new System.Windows.Forms.PictureBox();
            this.ll_Program = new System.Windows.Forms.LinkLabel();
            this.l_or = new System.Windows.Forms.Label();
            this.b_setup = new System.Windows.Forms.Button();
            this.b_setPath = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.l_Description = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Success)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pb_DownloadProgress);
            this.groupBox1.Controls.Add(this.l_Success);
            this.groupBox1.Controls.Add(this.pb_Success);
            this.groupBox1.Controls.Add(this.ll_Program);
            this.groupBox1.Controls.Add(this.l_or);
            this.groupBox1.Controls.Add(this.b_setup);
            this.groupBox1.Controls.Add(this.b_setPath);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.l_Description);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(0);
            this.groupBox1.Size = new System.Drawing.Size(425, 85);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "groupBox1";
            // 
            // pb_DownloadProgress
            // 
            this.pb_DownloadProgress.Location = new System.Drawing.Point(126, 55);
            this.pb_DownloadProgress.Name = "pb_DownloadProgress";
            this.pb_DownloadProgress.Size = new System.Drawing.Size(180, 23);
            this.pb_DownloadProgress.TabIndex = 15;
            this.pb_DownloadProgress.Visible = false;
            // 
            // l_Success
            // 
            this.l_Success.AutoSize = true;
            this.l_Success.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_Success.Location = new System.Drawing.Point(30, 60);
            this.l_Success.Name = "l_Success";
            this.l_Success.Size = new System.Drawing.Size(317, 16);
            this.l_Success.TabIndex = 20;
            this.l_Success.Text = "Setup correctly, proceed by clicking on 'next'";
            this.l_Success.Visible = false;
            // 
            // pb_Success
            // 
            this.pb_Success.Image = global::TeltaVo.Properties.Resources.okSign;
            this.pb_Success.Location = new System.Drawing.Point(5, 56);
            this.pb_Success.Margin = new System.Windows.Forms.Padding(0);
            this.pb_Success.Name = "pb_Success";
            this.pb_Success.Size = new System.Drawing.Size(22, 22);
            this.pb_Success.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pb_Success.TabIndex = 19;
            this.pb_Success.TabStop = false;
            this.pb_Success.Visible = false;
            // 
            // ll_Program
            // 
            this.ll_Program.AutoSize = true;
            this.ll_Program.Location = new System.Drawing.Point(8, 13);
            this.ll_Program.Name = "ll_Program";
            this.ll_Program.Size = new System.Drawing.Size(62, 13);
            this.ll_Program.TabIndex = 17;
            this.ll_Program.TabStop = true;
            this.ll_Program.Tag = "";
            this.ll_Program.Text = "Programlink";
            this.ll_Program.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ll_Program_LinkClicked);
            // 
            // l_or
            // 
            this.l_or.AutoSize = true;
            this.l_or.Location = new System.Drawing.Point(210, 60);
            this.l_or.Name = "l_or";
            this.l_or.Size = new System.Drawing.Size(16, 13);
            this.l_or.TabIndex = 18;
            this.l_or.Text = "or";
            // 
            // b_setup
            // 
            this.b_setup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.b_setup.Location = new System.Drawing.Point(312, 55);
            this.b_setup.Name = "b_setup";
            this.b_setup.Size = new System.Drawing.Size(109, 23);
            this.b_setup.TabIndex = 16;
            this.b_setup.Text = "setup for me";
            this.b_setup.UseVisualStyleBackColor = true;
            this.b_setup.Click += new System.EventHandler(this.b_setupAutomatically_Click);
            // 
            // b_setPath
            // 
            this.b_setPath.Location = new System.Drawing.Point(11, 55);
            this.b_setPath.Name = "b_setPath";
            this.b_setPath.Size = new System.Drawing.Size(109, 23);
            this.b_setPath.TabIndex = 14;
            this.b_setPath.Text = "set path";
            this.b_setPath.UseVisualStyleBackColor = true;
            this.b_setPath.Click += new System.EventHandler(this.b_setPath_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(339, 26);
            this.label2.TabIndex = 13;
            this.label2.Text = "If it should be downloaded and setup for you, click on 'setup for me'.\r\nIf you have it already on your pc and want to use it, click on 'set path'. ";
            // 
            // l_Description
            // 
            this.l_Description.AutoSize = true;
            this.l_Description.Location = new System.Drawing.Point(8, 13);
            this.l_Description.Name = "l_Description";
            this.l_Description.Size = new System.Drawing.Size(150, 13);
            this.l_Description.TabIndex = 21;
            this.l_Description.Text = "                    is described here.";
            // 
            // SetupHelper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "SetupHelper";
            this.Size = new System.Drawing.Size(425, 85);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Success)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ProgressBar pb_DownloadProgress;
        private System.Windows.Forms.Label l_Success;
        private System.Windows.Forms.PictureBox pb_Success;
        private System.Windows.Forms.LinkLabel ll_Program;
        private System.Windows.Forms.Label l_or;
        private System.Windows.Forms.Button b_setup;
        private System.Windows.Forms.Button b_setPath;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label l_Description;
    }
}
