namespace TeltaVo.View.Components
{
    partial class ResolverSettings_GUI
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResolverSettings_GUI));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.nUD_maxParallelResolvingTasks = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.l_maximumParallelDownloads = new System.Windows.Forms.Label();
            this.cb_handle429Error = new System.Windows.Forms.CheckBox();
            this.tb_handle429Error = new System.Windows.Forms.TextBox();
            this.b_executeCommand = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_maxParallelResolvingTasks)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 30000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // nUD_maxParallelResolvingTasks
            // 
            this.nUD_maxParallelResolvingTasks.Location = new System.Drawing.Point(24, 66);
            this.nUD_maxParallelResolvingTasks.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nUD_maxParallelResolvingTasks.Name = "nUD_maxParallelResolvingTasks";
            this.nUD_maxParallelResolvingTasks.Size = new System.Drawing.Size(60, 20);
            this.nUD_maxParallelResolvingTasks.TabIndex = 66;
            this.toolTip1.SetToolTip(this.nUD_maxParallelResolvingTasks, "The maximum amount of parallel resolving tasks.\r\nPlaylists will be resolved faster with more parallel\r\nresolving tasks, but will need more performance.\r\n");
            this.nUD_maxParallelResolvingTasks.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nUD_maxParallelResolvingTasks.ValueChanged += new System.EventHandler(this.nud_PreviewWindowmaxheight_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(261, 13);
            this.label1.TabIndex = 67;
            this.label1.Text = "The given urls are resolved with the plugins on the left";
            // 
            // l_maximumParallelDownloads
            // 
            this.l_maximumParallelDownloads.AutoSize = true;
            this.l_maximumParallelDownloads.Location = new System.Drawing.Point(90, 68);
            this.l_maximumParallelDownloads.Name = "l_maximumParallelDownloads";
            this.l_maximumParallelDownloads.Size = new System.Drawing.Size(164, 13);
            this.l_maximumParallelDownloads.TabIndex = 68;
            this.l_maximumParallelDownloads.Text = "Maximum parallel resolving Tasks";
            // 
            // cb_handle429Error
            // 
            this.cb_handle429Error.AutoSize = true;
            this.cb_handle429Error.Location = new System.Drawing.Point(24, 175);
            this.cb_handle429Error.Name = "cb_handle429Error";
            this.cb_handle429Error.Size = new System.Drawing.Size(258, 17);
            this.cb_handle429Error.TabIndex = 69;
            this.cb_handle429Error.Text = "Execute system command when 429 error occurs";
            this.toolTip1.SetToolTip(this.cb_handle429Error, resources.GetString("cb_handle429Error.ToolTip"));
            this.cb_handle429Error.UseVisualStyleBackColor = true;
            this.cb_handle429Error.CheckedChanged += new System.EventHandler(this.cb_handle429Error_CheckedChanged);
            // 
            // tb_handle429Error
            // 
            this.tb_handle429Error.Location = new System.Drawing.Point(24, 198);
            this.tb_handle429Error.Name = "tb_handle429Error";
            this.tb_handle429Error.Size = new System.Drawing.Size(258, 20);
            this.tb_handle429Error.TabIndex = 70;
            this.toolTip1.SetToolTip(this.tb_handle429Error, "Enter the command you want to execute here.\r\nIt accpets the same command you can use in\r\nthe command line.\r\n(In windows press windows-key + R, type\r\ncmd in the field and press return to open it.)");
            this.tb_handle429Error.Visible = false;
            this.tb_handle429Error.TextChanged += new System.EventHandler(this.tb_handle429Error_TextChanged);
            // 
            // b_executeCommand
            // 
            this.b_executeCommand.Location = new System.Drawing.Point(288, 196);
            this.b_executeCommand.Name = "b_executeCommand";
            this.b_executeCommand.Size = new System.Drawing.Size(86, 23);
            this.b_executeCommand.TabIndex = 71;
            this.b_executeCommand.Text = "execute now";
            this.toolTip1.SetToolTip(this.b_executeCommand, "Click here to test the given command.\r\nIf nothing happens check the log for\r\npotential errors while executing it.");
            this.b_executeCommand.UseVisualStyleBackColor = true;
            this.b_executeCommand.Visible = false;
            this.b_executeCommand.Click += new System.EventHandler(this.b_executeCommand_Click);
            // 
            // ResolverSettings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.b_executeCommand);
            this.Controls.Add(this.tb_handle429Error);
            this.Controls.Add(this.cb_handle429Error);
            this.Controls.Add(this.l_maximumParallelDownloads);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.nUD_maxParallelResolvingTasks);
            this.Name = "ResolverSettings_GUI";
            this.Size = new System.Drawing.Size(390, 392);
            ((System.ComponentModel.ISupportInitialize)(this.nUD_maxParallelResolvingTasks)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.NumericUpDown nUD_maxParallelResolvingTasks;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label l_maximumParallelDownloads;
        private System.Windows.Forms.CheckBox cb_handle429Error;
        private System.Windows.Forms.TextBox tb_handle429Error;
        private System.Windows.Forms.Button b_executeCommand;
    }
}
