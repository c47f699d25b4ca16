namespace TeltaVo.Plugins.Player
{
  partial class VLCSettings_GUI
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
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.tb_advancedSettings = new System.Windows.Forms.TextBox();
      this.cb_hideMenus = new System.Windows.Forms.CheckBox();
      this.tb_executablePath = new System.Windows.Forms.TextBox();
      this.rectangleSelector1 = new TeltaVo.View.Components.RectangleSelector();
      this.cb_hideWindowFrame = new System.Windows.Forms.CheckBox();
      this.cb_UseCustomWindowPosition = new System.Windows.Forms.CheckBox();
      this.cb_AlwaysOnTop = new System.Windows.Forms.CheckBox();
      this.cb_SoundDevice = new System.Windows.Forms.ComboBox();
      this.nud_Loudness = new System.Windows.Forms.NumericUpDown();
      this.cb_Screen = new System.Windows.Forms.ComboBox();
      this.cb_windowMode = new System.Windows.Forms.ComboBox();
      this.b_executablePath = new System.Windows.Forms.Button();
      this.label8 = new System.Windows.Forms.Label();
      this.label10 = new System.Windows.Forms.Label();
      this.l_ScreenName = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      ((System.ComponentModel.ISupportInitialize)(this.nud_Loudness)).BeginInit();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();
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
      // cb_hideMenus
      // 
      this.cb_hideMenus.AutoSize = true;
      this.cb_hideMenus.Location = new System.Drawing.Point(6, 19);
      this.cb_hideMenus.Name = "cb_hideMenus";
      this.cb_hideMenus.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
      this.cb_hideMenus.Size = new System.Drawing.Size(80, 17);
      this.cb_hideMenus.TabIndex = 8;
      this.cb_hideMenus.Text = "hide menus";
      this.toolTip1.SetToolTip(this.cb_hideMenus, "if activated hides all menus from the player (can be toggled in the player by pressing strg + h)");
      this.cb_hideMenus.UseVisualStyleBackColor = true;
      this.cb_hideMenus.CheckedChanged += new System.EventHandler(this.cb_hideMenus_CheckedChanged);
      // 
      // tb_executablePath
      // 
      this.tb_executablePath.Location = new System.Drawing.Point(6, 31);
      this.tb_executablePath.Name = "tb_executablePath";
      this.tb_executablePath.Size = new System.Drawing.Size(301, 20);
      this.tb_executablePath.TabIndex = 1;
      this.toolTip1.SetToolTip(this.tb_executablePath, "Path of the vlc executable, leave empty to use default installed vlc");
      this.tb_executablePath.TextChanged += new System.EventHandler(this.tb_executablePath_TextChanged);
      // 
      // rectangleSelector1
      // 
      this.rectangleSelector1.Location = new System.Drawing.Point(6, 132);
      this.rectangleSelector1.Name = "rectangleSelector1";
      this.rectangleSelector1.SelectedRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
      this.rectangleSelector1.Size = new System.Drawing.Size(338, 28);
      this.rectangleSelector1.TabIndex = 20;
      this.toolTip1.SetToolTip(this.rectangleSelector1, "If the player is started in a window, the position and size can be predefined here. \r\nIf a value is set to -1, the player default position will be used");
      this.rectangleSelector1.Visible = false;
      this.rectangleSelector1.ValueChanged += new System.EventHandler<System.Drawing.Rectangle>(this.rectangleSelector1_ValueChanged);
      // 
      // cb_hideWindowFrame
      // 
      this.cb_hideWindowFrame.AutoSize = true;
      this.cb_hideWindowFrame.Location = new System.Drawing.Point(252, 19);
      this.cb_hideWindowFrame.Name = "cb_hideWindowFrame";
      this.cb_hideWindowFrame.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
      this.cb_hideWindowFrame.Size = new System.Drawing.Size(76, 17);
      this.cb_hideWindowFrame.TabIndex = 22;
      this.cb_hideWindowFrame.Tag = "";
      this.cb_hideWindowFrame.Text = "no borders";
      this.toolTip1.SetToolTip(this.cb_hideWindowFrame, "if activated no window borders a re drawn arround the video itself\r\nBEWARE: No menus and no close or minimize boxes are drawn, neither\r\ncan the video position be changed!");
      this.cb_hideWindowFrame.UseVisualStyleBackColor = true;
      this.cb_hideWindowFrame.CheckedChanged += new System.EventHandler(this.cb_hideWindowFrame_CheckedChanged);
      // 
      // cb_UseCustomWindowPosition
      // 
      this.cb_UseCustomWindowPosition.AutoSize = true;
      this.cb_UseCustomWindowPosition.Location = new System.Drawing.Point(6, 109);
      this.cb_UseCustomWindowPosition.Name = "cb_UseCustomWindowPosition";
      this.cb_UseCustomWindowPosition.Size = new System.Drawing.Size(231, 17);
      this.cb_UseCustomWindowPosition.TabIndex = 23;
      this.cb_UseCustomWindowPosition.Text = "use custom player window position and size";
      this.toolTip1.SetToolTip(this.cb_UseCustomWindowPosition, "If checked, the position and size of the player window can be set below");
      this.cb_UseCustomWindowPosition.UseVisualStyleBackColor = true;
      this.cb_UseCustomWindowPosition.CheckedChanged += new System.EventHandler(this.cb_UseCustomWindowPosition_CheckedChanged);
      // 
      // cb_AlwaysOnTop
      // 
      this.cb_AlwaysOnTop.AutoSize = true;
      this.cb_AlwaysOnTop.Location = new System.Drawing.Point(131, 19);
      this.cb_AlwaysOnTop.Name = "cb_AlwaysOnTop";
      this.cb_AlwaysOnTop.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
      this.cb_AlwaysOnTop.Size = new System.Drawing.Size(91, 17);
      this.cb_AlwaysOnTop.TabIndex = 4;
      this.cb_AlwaysOnTop.Text = "always on top";
      this.toolTip1.SetToolTip(this.cb_AlwaysOnTop, "if checked, the player window will always be on top of every other window,\r\neven if it doesn't have focus.");
      this.cb_AlwaysOnTop.UseVisualStyleBackColor = true;
      this.cb_AlwaysOnTop.CheckedChanged += new System.EventHandler(this.cb_AlwaysOnTop_CheckedChanged);
      // 
      // cb_SoundDevice
      // 
      this.cb_SoundDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_SoundDevice.FormattingEnabled = true;
      this.cb_SoundDevice.Location = new System.Drawing.Point(148, 40);
      this.cb_SoundDevice.Name = "cb_SoundDevice";
      this.cb_SoundDevice.Size = new System.Drawing.Size(192, 21);
      this.cb_SoundDevice.TabIndex = 15;
      this.toolTip1.SetToolTip(this.cb_SoundDevice, "The device the sound comes out, when player starts.\r\nWhen set 'default', the default audio device is used.");
      this.cb_SoundDevice.SelectedIndexChanged += new System.EventHandler(this.cb_SoundDevice_SelectedIndexChanged);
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
      // cb_Screen
      // 
      this.cb_Screen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Screen.FormattingEnabled = true;
      this.cb_Screen.Location = new System.Drawing.Point(149, 66);
      this.cb_Screen.Name = "cb_Screen";
      this.cb_Screen.Size = new System.Drawing.Size(192, 21);
      this.cb_Screen.TabIndex = 9;
      this.toolTip1.SetToolTip(this.cb_Screen, "The device on which the player will be shown.\r\nThis setting can be circomvented by setting custom\r\nwindow position and is only really helpful with \r\nfullscreen active");
      this.cb_Screen.SelectedIndexChanged += new System.EventHandler(this.cb_Screen_SelectedIndexChanged);
      // 
      // cb_windowMode
      // 
      this.cb_windowMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_windowMode.FormattingEnabled = true;
      this.cb_windowMode.Location = new System.Drawing.Point(194, 39);
      this.cb_windowMode.Name = "cb_windowMode";
      this.cb_windowMode.Size = new System.Drawing.Size(146, 21);
      this.cb_windowMode.TabIndex = 5;
      this.toolTip1.SetToolTip(this.cb_windowMode, "The state in which the player window will start in.\r\nSetting custom window position and size will only \r\nhva an effect, if 'normal' is selected here.");
      this.cb_windowMode.SelectedIndexChanged += new System.EventHandler(this.cb_windowMode_SelectedIndexChanged);
      // 
      // b_executablePath
      // 
      this.b_executablePath.Location = new System.Drawing.Point(313, 31);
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
      // label10
      // 
      this.label10.AutoSize = true;
      this.label10.Location = new System.Drawing.Point(7, 43);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(109, 13);
      this.label10.TabIndex = 16;
      this.label10.Text = "Sound output device:";
      // 
      // l_ScreenName
      // 
      this.l_ScreenName.AutoSize = true;
      this.l_ScreenName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.l_ScreenName.Location = new System.Drawing.Point(216, 90);
      this.l_ScreenName.Name = "l_ScreenName";
      this.l_ScreenName.Size = new System.Drawing.Size(77, 13);
      this.l_ScreenName.TabIndex = 14;
      this.l_ScreenName.Text = "screenName";
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(51, 90);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(159, 13);
      this.label7.TabIndex = 13;
      this.label7.Text = "this window is shown on screen:";
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(7, 21);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(90, 13);
      this.label6.TabIndex = 12;
      this.label6.Text = "loudness on start:";
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(3, 69);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(125, 13);
      this.label5.TabIndex = 10;
      this.label5.Text = "Screen to start player on:";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(3, 42);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(110, 13);
      this.label3.TabIndex = 6;
      this.label3.Text = "window state on start:";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(3, 15);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(116, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Path to vlc executable:";
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.rectangleSelector1);
      this.groupBox1.Controls.Add(this.cb_UseCustomWindowPosition);
      this.groupBox1.Controls.Add(this.cb_hideWindowFrame);
      this.groupBox1.Controls.Add(this.cb_AlwaysOnTop);
      this.groupBox1.Controls.Add(this.cb_windowMode);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.cb_hideMenus);
      this.groupBox1.Controls.Add(this.cb_Screen);
      this.groupBox1.Controls.Add(this.label5);
      this.groupBox1.Controls.Add(this.label7);
      this.groupBox1.Controls.Add(this.l_ScreenName);
      this.groupBox1.Location = new System.Drawing.Point(6, 57);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(347, 165);
      this.groupBox1.TabIndex = 24;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "window settings";
      // 
      // groupBox2
      // 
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
      // VLCSettings_GUI
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.tb_advancedSettings);
      this.Controls.Add(this.label8);
      this.Controls.Add(this.b_executablePath);
      this.Controls.Add(this.tb_executablePath);
      this.Controls.Add(this.label1);
      this.Name = "VLCSettings_GUI";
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
    private System.Windows.Forms.CheckBox cb_hideMenus;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.ComboBox cb_Screen;
    private System.Windows.Forms.NumericUpDown nud_Loudness;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label l_ScreenName;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.ComboBox cb_SoundDevice;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.TextBox tb_advancedSettings;
    private TeltaVo.View.Components.RectangleSelector rectangleSelector1;
    private System.Windows.Forms.CheckBox cb_hideWindowFrame;
    private System.Windows.Forms.CheckBox cb_UseCustomWindowPosition;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.GroupBox groupBox2;
  }
}
