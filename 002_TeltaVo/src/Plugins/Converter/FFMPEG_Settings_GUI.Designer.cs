namespace TeltaVo.Plugins.Converter
{
    partial class FFMPEG_Settings_GUI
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
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tb_executablePath = new System.Windows.Forms.TextBox();
            this.b_executablePath = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cb_logOutput = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // tb_executablePath
            // 
            this.tb_executablePath.Location = new System.Drawing.Point(6, 31);
            this.tb_executablePath.Name = "tb_executablePath";
            this.tb_executablePath.Size = new System.Drawing.Size(301, 20);
            this.tb_executablePath.TabIndex = 1;
            this.toolTip1.SetToolTip(this.tb_executablePath, "Path of the ffmpeg executable, leave empty to use default installed ffmpeg");
            this.tb_executablePath.TextChanged += new System.EventHandler(this.tb_executablePath_TextChanged);
            // 
            // b_executablePath
            // 
            this.b_executablePath.Location = new System.Drawing.Point(313, 31);
            this.b_executablePath.Name = "b_executablePath";
            this.b_executablePath.Size = new System.Drawing.Size(33, 20);
            this.b_executablePath.TabIndex = 2;
            this.b_executablePath.Text = "...";
            this.toolTip1.SetToolTip(this.b_executablePath, "Click here to browse for the ffmpeg executable");
            this.b_executablePath.UseVisualStyleBackColor = true;
            this.b_executablePath.Click += new System.EventHandler(this.b_executablePath_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(134, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Path to ffmpeg executable:";
            // 
            // cb_logOutput
            // 
            this.cb_logOutput.AutoSize = true;
            this.cb_logOutput.Location = new System.Drawing.Point(6, 95);
            this.cb_logOutput.Name = "cb_logOutput";
            this.cb_logOutput.Size = new System.Drawing.Size(112, 17);
            this.cb_logOutput.TabIndex = 3;
            this.cb_logOutput.Text = "Log ffmpeg output";
            this.toolTip1.SetToolTip(this.cb_logOutput, "If activated all output of ffmpeg will be written to TeltaVos own log");
            this.cb_logOutput.UseVisualStyleBackColor = true;
            this.cb_logOutput.CheckedChanged += new System.EventHandler(this.cb_logOutput_CheckedChanged);
            // 
            // FFMPEG_Settings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cb_logOutput);
            this.Controls.Add(this.b_executablePath);
            this.Controls.Add(this.tb_executablePath);
            this.Controls.Add(this.label1);
            this.Name = "FFMPEG_Settings_GUI";
            this.Size = new System.Drawing.Size(357, 401);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_executablePath;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button b_executablePath;
        private System.Windows.Forms.CheckBox cb_logOutput;
    }
}
