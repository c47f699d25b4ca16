namespace TeltaVo.View.Components
{
    partial class BufferingSettings_Gui
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BufferingSettings_Gui));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cb_IgnoreForFixedLength = new System.Windows.Forms.CheckBox();
            this.nud_maxMegabytes = new System.Windows.Forms.NumericUpDown();
            this.nud_maxMinutes = new LansaRio.GUI.TimeSpanEditor();
            this.cb_ForceWait = new System.Windows.Forms.CheckBox();
            this.nud_maxRetries = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.l_maxMB = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.nud_SecondsBetweenRenewal = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nud_maxMegabytes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_maxRetries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_SecondsBetweenRenewal)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 25000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // cb_IgnoreForFixedLength
            // 
            this.cb_IgnoreForFixedLength.AutoSize = true;
            this.cb_IgnoreForFixedLength.Location = new System.Drawing.Point(91, 196);
            this.cb_IgnoreForFixedLength.Name = "cb_IgnoreForFixedLength";
            this.cb_IgnoreForFixedLength.Size = new System.Drawing.Size(207, 17);
            this.cb_IgnoreForFixedLength.TabIndex = 0;
            this.cb_IgnoreForFixedLength.Text = "Ignore the limits if stream has finite size";
            this.toolTip1.SetToolTip(this.cb_IgnoreForFixedLength, resources.GetString("cb_IgnoreForFixedLength.ToolTip"));
            this.cb_IgnoreForFixedLength.UseVisualStyleBackColor = true;
            this.cb_IgnoreForFixedLength.CheckedChanged += new System.EventHandler(this.cb_IgnoreForFixedLength_CheckedChanged);
            // 
            // nud_maxMegabytes
            // 
            this.nud_maxMegabytes.Location = new System.Drawing.Point(219, 123);
            this.nud_maxMegabytes.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_maxMegabytes.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.nud_maxMegabytes.Name = "nud_maxMegabytes";
            this.nud_maxMegabytes.Size = new System.Drawing.Size(79, 20);
            this.nud_maxMegabytes.TabIndex = 2;
            this.toolTip1.SetToolTip(this.nud_maxMegabytes, "The maximum amount of memory in megabyte a stream should have.\r\nMinimum are 50 mb." +
                    "\r\nSetting maximum size higher then the system ram will have negative effects\r\non th" +
                    "e overall system performance. ");
            this.nud_maxMegabytes.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.nud_maxMegabytes.ValueChanged += new System.EventHandler(this.nud_maxMegabytes_ValueChanged);
            // 
            // nud_maxMinutes
            // 
            this.nud_maxMinutes.CustomFormat = "HH:mm";
            this.nud_maxMinutes.Location = new System.Drawing.Point(219, 159);
            this.nud_maxMinutes.Max = System.TimeSpan.Parse("1.00:00:00");
            this.nud_maxMinutes.Min = System.TimeSpan.Parse("00:05:00");
            this.nud_maxMinutes.Name = "nud_maxMinutes";
            this.nud_maxMinutes.Size = new System.Drawing.Size(79, 21);
            this.nud_maxMinutes.TabIndex = 5;
            this.toolTip1.SetToolTip(this.nud_maxMinutes, "The maximum time a stream should be buffered. Minimum are 5 minutes.");
            this.nud_maxMinutes.Value = System.TimeSpan.Parse("00:00:00");
            this.nud_maxMinutes.ValueChanged += new System.EventHandler<System.TimeSpan>(this.nud_maxMinutes_ValueChanged);
            // 
            // cb_ForceWait
            // 
            this.cb_ForceWait.AutoSize = true;
            this.cb_ForceWait.Location = new System.Drawing.Point(40, 294);
            this.cb_ForceWait.Name = "cb_ForceWait";
            this.cb_ForceWait.Size = new System.Drawing.Size(233, 17);
            this.cb_ForceWait.TabIndex = 8;
            this.cb_ForceWait.Text = "Force waiting after segment download failed";
            this.toolTip1.SetToolTip(this.cb_ForceWait, resources.GetString("cb_ForceWait.ToolTip"));
            this.cb_ForceWait.UseVisualStyleBackColor = true;
            this.cb_ForceWait.CheckedChanged += new System.EventHandler(this.cb_ForceWait_CheckedChanged);
            // 
            // nud_maxRetries
            // 
            this.nud_maxRetries.Location = new System.Drawing.Point(219, 268);
            this.nud_maxRetries.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.nud_maxRetries.Name = "nud_maxRetries";
            this.nud_maxRetries.Size = new System.Drawing.Size(79, 20);
            this.nud_maxRetries.TabIndex = 9;
            this.toolTip1.SetToolTip(this.nud_maxRetries, resources.GetString("nud_maxRetries.ToolTip"));
            this.nud_maxRetries.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.nud_maxRetries.ValueChanged += new System.EventHandler(this.nud_maxRetries_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 125);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(199, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Maximum of megabytes for single stream:";
            // 
            // l_maxMB
            // 
            this.l_maxMB.AutoSize = true;
            this.l_maxMB.Location = new System.Drawing.Point(304, 125);
            this.l_maxMB.Name = "l_maxMB";
            this.l_maxMB.Size = new System.Drawing.Size(0, 13);
            this.l_maxMB.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 159);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(197, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Maximum time to buffer for single stream:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 14);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(354, 78);
            this.label3.TabIndex = 6;
            this.label3.Text = resources.GetString("label3.Text");
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 251);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(361, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Livestream settings (Only change if livestreams keep getting disconnected):";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(37, 270);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(152, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Download retries for segments:";
            // 
            // nud_SecondsBetweenRenewal
            // 
            this.nud_SecondsBetweenRenewal.Location = new System.Drawing.Point(219, 322);
            this.nud_SecondsBetweenRenewal.Maximum = new decimal(new int[] {
            86400,
            0,
            0,
            0});
            this.nud_SecondsBetweenRenewal.Name = "nud_SecondsBetweenRenewal";
            this.nud_SecondsBetweenRenewal.Size = new System.Drawing.Size(79, 20);
            this.nud_SecondsBetweenRenewal.TabIndex = 11;
            this.toolTip1.SetToolTip(this.nud_SecondsBetweenRenewal, resources.GetString("nud_SecondsBetweenRenewal.ToolTip"));
            this.nud_SecondsBetweenRenewal.Value = new decimal(new int[] {
            10800,
            0,
            0,
            0});
            this.nud_SecondsBetweenRenewal.ValueChanged += new System.EventHandler(this.nud_SecondsBetweenRenewel_ValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(14, 324);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(186, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "Seconds between livestream renewal:";
            // 
            // BufferingSettings_Gui
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label6);
            this.Controls.Add(this.nud_SecondsBetweenRenewal);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.nud_maxRetries);
            this.Controls.Add(this.cb_ForceWait);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.nud_maxMinutes);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.l_maxMB);
            this.Controls.Add(this.nud_maxMegabytes);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cb_IgnoreForFixedLength);
            this.Name = "BufferingSettings_Gui";
            this.Size = new System.Drawing.Size(390, 392);
            ((System.ComponentModel.ISupportInitialize)(this.nud_maxMegabytes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_maxRetries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_SecondsBetweenRenewal)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cb_IgnoreForFixedLength;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown nud_maxMegabytes;
        private System.Windows.Forms.Label l_maxMB;
        private System.Windows.Forms.Label label2;
        private LansaRio.GUI.TimeSpanEditor nud_maxMinutes;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox cb_ForceWait;
        private System.Windows.Forms.NumericUpDown nud_maxRetries;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown nud_SecondsBetweenRenewal;
    }
}
