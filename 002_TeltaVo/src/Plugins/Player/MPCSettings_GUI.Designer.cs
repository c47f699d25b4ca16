namespace TeltaVo.Plugins.Player
{
    partial class MPCSettings_GUI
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MPCSettings_GUI));
            this.label1 = new System.Windows.Forms.Label();
            this.tb_executablePath = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tb_advancedSettings = new System.Windows.Forms.TextBox();
            this.b_executablePath = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.cb_AlwaysOnTop = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.nud_Loudness = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.cb_SoundDevice = new System.Windows.Forms.ComboBox();
            this.rectangleSelector1 = new TeltaVo.View.Components.RectangleSelector();
            this.cb_UseCustomWindowPosition = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cb_windowProfile = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cb_windowMode = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cb_closeOnBufferFail = new System.Windows.Forms.CheckBox();
            this.cb_useCustomSettings = new System.Windows.Forms.CheckBox();
            this.cb_customAudioSettings = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Loudness)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(122, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Path to mpc executable:";
            // 
            // tb_executablePath
            // 
            this.tb_executablePath.Location = new System.Drawing.Point(7, 21);
            this.tb_executablePath.Name = "tb_executablePath";
            this.tb_executablePath.Size = new System.Drawing.Size(301, 20);
            this.tb_executablePath.TabIndex = 1;
            this.toolTip1.SetToolTip(this.tb_executablePath, "Path of the mpc executable, leave empty to use default installed mpc");
            this.tb_executablePath.TextChanged += new System.EventHandler(this.tb_executablePath_TextChanged);
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 15000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // tb_advancedSettings
            // 
            this.tb_advancedSettings.Location = new System.Drawing.Point(7, 317);
            this.tb_advancedSettings.Name = "tb_advancedSettings";
            this.tb_advancedSettings.Size = new System.Drawing.Size(340, 20);
            this.tb_advancedSettings.TabIndex = 18;
            this.toolTip1.SetToolTip(this.tb_advancedSettings, "additional start paramters can be added here");
            this.tb_advancedSettings.TextChanged += new System.EventHandler(this.tb_advancedSettings_TextChanged);
            // 
            // b_executablePath
            // 
            this.b_executablePath.Location = new System.Drawing.Point(314, 21);
            this.b_executablePath.Name = "b_executablePath";
            this.b_executablePath.Size = new System.Drawing.Size(33, 20);
            this.b_executablePath.TabIndex = 2;
            this.b_executablePath.Text = "...";
            this.toolTip1.SetToolTip(this.b_executablePath, "Click here to browse for the vlc executable");
            this.b_executablePath.UseVisualStyleBackColor = true;
            this.b_executablePath.Click += new System.EventHandler(this.b_executablePath_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(4, 301);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(134, 13);
            this.label8.TabIndex = 17;
            this.label8.Text = "Additional start parameters:";
            // 
            // cb_AlwaysOnTop
            // 
            this.cb_AlwaysOnTop.AutoSize = true;
            this.cb_AlwaysOnTop.Location = new System.Drawing.Point(249, 13);
            this.cb_AlwaysOnTop.Name = "cb_AlwaysOnTop";
            this.cb_AlwaysOnTop.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cb_AlwaysOnTop.Size = new System.Drawing.Size(91, 17);
            this.cb_AlwaysOnTop.TabIndex = 4;
            this.cb_AlwaysOnTop.Text = "always on top";
            this.toolTip1.SetToolTip(this.cb_AlwaysOnTop, "if checked, the player window will always be on top of every other window,\r\neven i" +
        "f it doesn\'t have focus.");
            this.cb_AlwaysOnTop.UseVisualStyleBackColor = true;
            this.cb_AlwaysOnTop.CheckedChanged += new System.EventHandler(this.cb_AlwaysOnTop_CheckedChanged);
            // 
            // cb_windowMode
            // 
            this.cb_windowMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_windowMode.FormattingEnabled = true;
            this.cb_windowMode.Location = new System.Drawing.Point(202, 65);
            this.cb_windowMode.Name = "cb_windowMode";
            this.cb_windowMode.Size = new System.Drawing.Size(138, 21);
            this.cb_windowMode.TabIndex = 5;
            this.toolTip1.SetToolTip(this.cb_windowMode, "The state in which the player window will start in.\r\nSetting custom window positio" +
                    "n and size will only \r\nhva an effect, if \'normal\' is selected here.");
            this.cb_windowMode.SelectedIndexChanged += new System.EventHandler(this.cb_windowMode_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(124, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "window state:";
            // 
            // nud_Loudness
            // 
            this.nud_Loudness.Location = new System.Drawing.Point(282, 14);
            this.nud_Loudness.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.nud_Loudness.Name = "nud_Loudness";
            this.nud_Loudness.Size = new System.Drawing.Size(58, 20);
            this.nud_Loudness.TabIndex = 11;
            this.toolTip1.SetToolTip(this.nud_Loudness, "The loudness in percentage the player should have on startup");
            this.nud_Loudness.ValueChanged += new System.EventHandler(this.nud_Loudness_ValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(147, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(90, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "loudness on start:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(7, 43);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(109, 13);
            this.label10.TabIndex = 16;
            this.label10.Text = "Sound output device:";
            this.label10.Visible = false;
            // 
            // cb_SoundDevice
            // 
            this.cb_SoundDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_SoundDevice.FormattingEnabled = true;
            this.cb_SoundDevice.Location = new System.Drawing.Point(148, 40);
            this.cb_SoundDevice.Name = "cb_SoundDevice";
            this.cb_SoundDevice.Size = new System.Drawing.Size(192, 21);
            this.cb_SoundDevice.TabIndex = 15;
            this.toolTip1.SetToolTip(this.cb_SoundDevice, resources.GetString("cb_SoundDevice.ToolTip"));
            this.cb_SoundDevice.Visible = false;
            this.cb_SoundDevice.SelectedIndexChanged += new System.EventHandler(this.cb_SoundDevice_SelectedIndexChanged);
            // 
            // rectangleSelector1
            // 
            this.rectangleSelector1.Location = new System.Drawing.Point(6, 115);
            this.rectangleSelector1.Name = "rectangleSelector1";
            this.rectangleSelector1.SelectedRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.rectangleSelector1.Size = new System.Drawing.Size(338, 28);
            this.rectangleSelector1.TabIndex = 20;
            this.toolTip1.SetToolTip(this.rectangleSelector1, "If the player is started in a window, the position and size can be predefined her" +
                    "e. \r\nIf a value is set to -1, the player default position will be used");
            this.rectangleSelector1.Visible = false;
            this.rectangleSelector1.ValueChanged += new System.EventHandler<System.Drawing.Rectangle>(this.rectangleSelector1_ValueChanged);
            // 
            // cb_UseCustomWindowPosition
            // 
            this.cb_UseCustomWindowPosition.AutoSize = true;
            this.cb_UseCustomWindowPosition.Location = new System.Drawing.Point(6, 92);
            this.cb_UseCustomWindowPosition.Name = "cb_UseCustomWindowPosition";
            this.cb_UseCustomWindowPosition.Size = new System.Drawing.Size(231, 17);
            this.cb_UseCustomWindowPosition.TabIndex = 23;
            this.cb_UseCustomWindowPosition.Text = "use custom player window position and size";
            this.toolTip1.SetToolTip(this.cb_UseCustomWindowPosition, "If checked, the position and size of the player window can be set below");
            this.cb_UseCustomWindowPosition.UseVisualStyleBackColor = true;
            this.cb_UseCustomWindowPosition.CheckedChanged += new System.EventHandler(this.cb_UseCustomWindowPosition_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cb_windowProfile);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.rectangleSelector1);
            this.groupBox1.Controls.Add(this.cb_UseCustomWindowPosition);
            this.groupBox1.Controls.Add(this.cb_AlwaysOnTop);
            this.groupBox1.Controls.Add(this.cb_windowMode);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(6, 73);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(347, 149);
            this.groupBox1.TabIndex = 24;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "window settings";
            // 
            // cb_windowProfile
            // 
            this.cb_windowProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_windowProfile.FormattingEnabled = true;
            this.cb_windowProfile.Items.AddRange(new object[] {
            "Normal",
            "Compact",
            "Minimal"});
            this.cb_windowProfile.Location = new System.Drawing.Point(202, 38);
            this.cb_windowProfile.Name = "cb_windowProfile";
            this.cb_windowProfile.Size = new System.Drawing.Size(138, 21);
            this.cb_windowProfile.TabIndex = 24;
            this.toolTip1.SetToolTip(this.cb_windowProfile, "The state in which the player window will start in.\r\nSetting custom window positio" +
                    "n and size will only \r\nhva an effect, if \'normal\' is selected here.");
            this.cb_windowProfile.SelectedIndexChanged += new System.EventHandler(this.cb_windowProfile_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(119, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 13);
            this.label2.TabIndex = 25;
            this.label2.Text = "window profile:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cb_customAudioSettings);
            this.groupBox2.Controls.Add(this.cb_SoundDevice);
            this.groupBox2.Controls.Add(this.nud_Loudness);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Location = new System.Drawing.Point(6, 228);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(347, 67);
            this.groupBox2.TabIndex = 25;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "audio settings";
            // 
            // cb_closeOnBufferFail
            // 
            this.cb_closeOnBufferFail.AutoSize = true;
            this.cb_closeOnBufferFail.Location = new System.Drawing.Point(6, 50);
            this.cb_closeOnBufferFail.Name = "cb_closeOnBufferFail";
            this.cb_closeOnBufferFail.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cb_closeOnBufferFail.Size = new System.Drawing.Size(112, 17);
            this.cb_closeOnBufferFail.TabIndex = 26;
            this.cb_closeOnBufferFail.Text = "close on buffer fail";
            this.toolTip1.SetToolTip(this.cb_closeOnBufferFail, "if checked, the player will be closed if buffering of the played playlistentry en" +
                    "ds. \r\nThis happens either at the end of a livestream or if an error occurs while" +
                    " buffering.");
            this.cb_closeOnBufferFail.UseVisualStyleBackColor = true;
            this.cb_closeOnBufferFail.CheckedChanged += new System.EventHandler(this.cb_closeOnBufferFail_CheckedChanged);
            // 
            // cb_useCustomSettings
            // 
            this.cb_useCustomSettings.AutoSize = true;
            this.cb_useCustomSettings.Location = new System.Drawing.Point(187, 50);
            this.cb_useCustomSettings.Name = "cb_useCustomSettings";
            this.cb_useCustomSettings.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cb_useCustomSettings.Size = new System.Drawing.Size(160, 17);
            this.cb_useCustomSettings.TabIndex = 27;
            this.cb_useCustomSettings.Text = "Use custom window settings";
            this.toolTip1.SetToolTip(this.cb_useCustomSettings, "Activate to let TeltaVo handle\r\nMPC player state and window position.");
            this.cb_useCustomSettings.UseVisualStyleBackColor = true;
            this.cb_useCustomSettings.CheckedChanged += new System.EventHandler(this.cb_useCustomSettings_CheckedChanged);
            // 
            // cb_customAudioSettings
            // 
            this.cb_customAudioSettings.AutoSize = true;
            this.cb_customAudioSettings.Location = new System.Drawing.Point(10, 15);
            this.cb_customAudioSettings.Name = "cb_customAudioSettings";
            this.cb_customAudioSettings.Size = new System.Drawing.Size(128, 17);
            this.cb_customAudioSettings.TabIndex = 26;
            this.cb_customAudioSettings.Text = "custom audio settings";
            this.toolTip1.SetToolTip(this.cb_customAudioSettings, "If checked, the audio settings of MPC\r\nare controlled by TeltaVo");
            this.cb_customAudioSettings.UseVisualStyleBackColor = true;
            this.cb_customAudioSettings.CheckedChanged += new System.EventHandler(this.cb_customAudioSettings_CheckedChanged);
            // 
            // MPCSettings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cb_closeOnBufferFail);
            this.Controls.Add(this.cb_useCustomSettings);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.tb_advancedSettings);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.b_executablePath);
            this.Controls.Add(this.tb_executablePath);
            this.Controls.Add(this.label1);
            this.Name = "MPCSettings_GUI";
            this.Size = new System.Drawing.Size(357, 349);
            ((System.ComponentModel.ISupportInitialize)(this.nud_Loudness)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_executablePath;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button b_executablePath;
        private System.Windows.Forms.CheckBox cb_AlwaysOnTop;
        private System.Windows.Forms.ComboBox cb_windowMode;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown nud_Loudness;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox cb_SoundDevice;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tb_advancedSettings;
        private View.Components.RectangleSelector rectangleSelector1;
        private System.Windows.Forms.CheckBox cb_UseCustomWindowPosition;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox cb_windowProfile;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cb_closeOnBufferFail;
        private System.Windows.Forms.CheckBox cb_useCustomSettings;
        private System.Windows.Forms.CheckBox cb_customAudioSettings;
    }
}
