namespace TeltaVo.Plugins.ExternalApp
{
    partial class ChatPopoutSettings_GUI
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tb_advancedSettings = new System.Windows.Forms.TextBox();
            this.tb_executablePath = new System.Windows.Forms.TextBox();
            this.rectangleSelector1 = new TeltaVo.View.Components.RectangleSelector();
            this.cb_UseCustomWindowPosition = new System.Windows.Forms.CheckBox();
            this.cb_AlwaysOnTop = new System.Windows.Forms.CheckBox();
            this.b_executablePath = new System.Windows.Forms.Button();
            this.cb_MinimalWindow = new System.Windows.Forms.CheckBox();
            this.cb_CustomWindowTitle = new System.Windows.Forms.CheckBox();
            this.cb_newWindow = new System.Windows.Forms.CheckBox();
            this.tb_chattyExe = new System.Windows.Forms.TextBox();
            this.b_browseChattyExe = new System.Windows.Forms.Button();
            this.rs_Chatty = new TeltaVo.View.Components.RectangleSelector();
            this.cb_chattyCustomPosition = new System.Windows.Forms.CheckBox();
            this.cb_ChattyPortable = new System.Windows.Forms.CheckBox();
            this.cb_chattySingleInstance = new System.Windows.Forms.CheckBox();
            this.tb_chattyParameter = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.gb_customBrowser = new System.Windows.Forms.GroupBox();
            this.l_browserWarning = new System.Windows.Forms.Label();
            this.cb_ShowIcon = new System.Windows.Forms.CheckBox();
            this.cb_CustomBrowser = new System.Windows.Forms.CheckBox();
            this.cb_useChatty = new System.Windows.Forms.CheckBox();
            this.gb_Chatty = new System.Windows.Forms.GroupBox();
            this.l_chattyWarning = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.gb_customBrowser.SuspendLayout();
            this.gb_Chatty.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 15000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // tb_advancedSettings
            // 
            this.tb_advancedSettings.Location = new System.Drawing.Point(146, 196);
            this.tb_advancedSettings.Name = "tb_advancedSettings";
            this.tb_advancedSettings.Size = new System.Drawing.Size(195, 20);
            this.tb_advancedSettings.TabIndex = 18;
            this.toolTip1.SetToolTip(this.tb_advancedSettings, "additional start paramters can be added here");
            this.tb_advancedSettings.TextChanged += new System.EventHandler(this.tb_advancedSettings_TextChanged);
            // 
            // tb_executablePath
            // 
            this.tb_executablePath.Location = new System.Drawing.Point(6, 33);
            this.tb_executablePath.Name = "tb_executablePath";
            this.tb_executablePath.ReadOnly = true;
            this.tb_executablePath.Size = new System.Drawing.Size(296, 20);
            this.tb_executablePath.TabIndex = 1;
            this.toolTip1.SetToolTip(this.tb_executablePath, "Path of the browser executable");
            this.tb_executablePath.TextChanged += new System.EventHandler(this.tb_executablePath_TextChanged);
            // 
            // rectangleSelector1
            // 
            this.rectangleSelector1.Location = new System.Drawing.Point(6, 162);
            this.rectangleSelector1.Name = "rectangleSelector1";
            this.rectangleSelector1.SelectedRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.rectangleSelector1.Size = new System.Drawing.Size(338, 28);
            this.rectangleSelector1.TabIndex = 20;
            this.toolTip1.SetToolTip(this.rectangleSelector1, "The position and size of the new browser window can be predefined here. \r\nIf a va" +
        "lue is set to -1, the default position will be used");
            this.rectangleSelector1.Visible = false;
            this.rectangleSelector1.ValueChanged += new System.EventHandler<System.Drawing.Rectangle>(this.rectangleSelector1_ValueChanged);
            // 
            // cb_UseCustomWindowPosition
            // 
            this.cb_UseCustomWindowPosition.AutoSize = true;
            this.cb_UseCustomWindowPosition.Location = new System.Drawing.Point(27, 139);
            this.cb_UseCustomWindowPosition.Name = "cb_UseCustomWindowPosition";
            this.cb_UseCustomWindowPosition.Size = new System.Drawing.Size(231, 17);
            this.cb_UseCustomWindowPosition.TabIndex = 23;
            this.cb_UseCustomWindowPosition.Text = "use custom player window position and size";
            this.toolTip1.SetToolTip(this.cb_UseCustomWindowPosition, "If checked, the position and size of \r\nthe browser window can be set below");
            this.cb_UseCustomWindowPosition.UseVisualStyleBackColor = true;
            this.cb_UseCustomWindowPosition.Visible = false;
            this.cb_UseCustomWindowPosition.CheckedChanged += new System.EventHandler(this.cb_UseCustomWindowPosition_CheckedChanged);
            // 
            // cb_AlwaysOnTop
            // 
            this.cb_AlwaysOnTop.AutoSize = true;
            this.cb_AlwaysOnTop.Location = new System.Drawing.Point(27, 96);
            this.cb_AlwaysOnTop.Name = "cb_AlwaysOnTop";
            this.cb_AlwaysOnTop.Size = new System.Drawing.Size(91, 17);
            this.cb_AlwaysOnTop.TabIndex = 4;
            this.cb_AlwaysOnTop.Text = "always on top";
            this.toolTip1.SetToolTip(this.cb_AlwaysOnTop, "if checked, the browser window will always be on top of every other window,\r\neven" +
        " if it doesn\'t have focus.");
            this.cb_AlwaysOnTop.UseVisualStyleBackColor = true;
            this.cb_AlwaysOnTop.Visible = false;
            this.cb_AlwaysOnTop.CheckedChanged += new System.EventHandler(this.cb_AlwaysOnTop_CheckedChanged);
            // 
            // b_executablePath
            // 
            this.b_executablePath.Location = new System.Drawing.Point(308, 33);
            this.b_executablePath.Name = "b_executablePath";
            this.b_executablePath.Size = new System.Drawing.Size(33, 20);
            this.b_executablePath.TabIndex = 2;
            this.b_executablePath.Text = "...";
            this.toolTip1.SetToolTip(this.b_executablePath, "Click here to browse for the browser executable");
            this.b_executablePath.UseVisualStyleBackColor = true;
            this.b_executablePath.Click += new System.EventHandler(this.b_executablePath_Click);
            // 
            // cb_MinimalWindow
            // 
            this.cb_MinimalWindow.AutoSize = true;
            this.cb_MinimalWindow.Location = new System.Drawing.Point(27, 116);
            this.cb_MinimalWindow.Name = "cb_MinimalWindow";
            this.cb_MinimalWindow.Size = new System.Drawing.Size(279, 17);
            this.cb_MinimalWindow.TabIndex = 24;
            this.cb_MinimalWindow.Text = "Open minmal window (chromium based browsers only)";
            this.toolTip1.SetToolTip(this.cb_MinimalWindow, "if checked, a minimal window will be opened instead of the full browser window.\r\n" +
        "Only works with chromium based browsers like:\r\nChrome\r\nVivaldi\r\nIron");
            this.cb_MinimalWindow.UseVisualStyleBackColor = true;
            this.cb_MinimalWindow.Visible = false;
            this.cb_MinimalWindow.CheckedChanged += new System.EventHandler(this.cb_MinimalWindow_CheckedChanged);
            // 
            // cb_CustomWindowTitle
            // 
            this.cb_CustomWindowTitle.AutoSize = true;
            this.cb_CustomWindowTitle.Location = new System.Drawing.Point(187, 96);
            this.cb_CustomWindowTitle.Name = "cb_CustomWindowTitle";
            this.cb_CustomWindowTitle.Size = new System.Drawing.Size(140, 17);
            this.cb_CustomWindowTitle.TabIndex = 26;
            this.cb_CustomWindowTitle.Text = "Use custom window title";
            this.toolTip1.SetToolTip(this.cb_CustomWindowTitle, "if checked, the browser window will have a custom title including the name of the" +
        " stream");
            this.cb_CustomWindowTitle.UseVisualStyleBackColor = true;
            this.cb_CustomWindowTitle.Visible = false;
            this.cb_CustomWindowTitle.CheckedChanged += new System.EventHandler(this.cb_CustomWindowTitle_CheckedChanged);
            // 
            // cb_newWindow
            // 
            this.cb_newWindow.AutoSize = true;
            this.cb_newWindow.Enabled = false;
            this.cb_newWindow.Location = new System.Drawing.Point(6, 73);
            this.cb_newWindow.Name = "cb_newWindow";
            this.cb_newWindow.Size = new System.Drawing.Size(114, 17);
            this.cb_newWindow.TabIndex = 25;
            this.cb_newWindow.Text = "Open new window";
            this.toolTip1.SetToolTip(this.cb_newWindow, "if the selected browser supports it, the chat can be opened in a new seprate win" +
        "dow\r\ninstead of a new tab.");
            this.cb_newWindow.UseVisualStyleBackColor = true;
            this.cb_newWindow.CheckedChanged += new System.EventHandler(this.cb_newWindow_CheckedChanged);
            // 
            // tb_chattyExe
            // 
            this.tb_chattyExe.Location = new System.Drawing.Point(72, 15);
            this.tb_chattyExe.Name = "tb_chattyExe";
            this.tb_chattyExe.ReadOnly = true;
            this.tb_chattyExe.Size = new System.Drawing.Size(230, 20);
            this.tb_chattyExe.TabIndex = 29;
            this.toolTip1.SetToolTip(this.tb_chattyExe, "Path of the chatty executable (chatty.exe)");
            this.tb_chattyExe.TextChanged += new System.EventHandler(this.tb_chattyExe_TextChanged);
            // 
            // b_browseChattyExe
            // 
            this.b_browseChattyExe.Location = new System.Drawing.Point(308, 14);
            this.b_browseChattyExe.Name = "b_browseChattyExe";
            this.b_browseChattyExe.Size = new System.Drawing.Size(33, 20);
            this.b_browseChattyExe.TabIndex = 30;
            this.b_browseChattyExe.Text = "...";
            this.toolTip1.SetToolTip(this.b_browseChattyExe, "Click here to browse for the chatty executable (chatty.exe)");
            this.b_browseChattyExe.UseVisualStyleBackColor = true;
            this.b_browseChattyExe.Click += new System.EventHandler(this.b_browseChattyExe_Click);
            // 
            // rs_Chatty
            // 
            this.rs_Chatty.Location = new System.Drawing.Point(6, 80);
            this.rs_Chatty.Name = "rs_Chatty";
            this.rs_Chatty.SelectedRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.rs_Chatty.Size = new System.Drawing.Size(338, 28);
            this.rs_Chatty.TabIndex = 28;
            this.toolTip1.SetToolTip(this.rs_Chatty, "The position and size of the chatty window can be predefined here. \r\nIf a value is" +
        " set to -1, the default position will be used");
            this.rs_Chatty.Visible = false;
            this.rs_Chatty.ValueChanged += new System.EventHandler<System.Drawing.Rectangle>(this.rs_Chatty_ValueChanged);
            // 
            // cb_chattyCustomPosition
            // 
            this.cb_chattyCustomPosition.AutoSize = true;
            this.cb_chattyCustomPosition.Location = new System.Drawing.Point(6, 62);
            this.cb_chattyCustomPosition.Name = "cb_chattyCustomPosition";
            this.cb_chattyCustomPosition.Size = new System.Drawing.Size(162, 17);
            this.cb_chattyCustomPosition.TabIndex = 28;
            this.cb_chattyCustomPosition.Text = "Custom window position/size";
            this.toolTip1.SetToolTip(this.cb_chattyCustomPosition, "Check to set a custom window position for chatty");
            this.cb_chattyCustomPosition.UseVisualStyleBackColor = true;
            this.cb_chattyCustomPosition.CheckedChanged += new System.EventHandler(this.cb_chattyCustomPosition_CheckedChanged);
            // 
            // cb_ChattyPortable
            // 
            this.cb_ChattyPortable.AutoSize = true;
            this.cb_ChattyPortable.Location = new System.Drawing.Point(174, 62);
            this.cb_ChattyPortable.Name = "cb_ChattyPortable";
            this.cb_ChattyPortable.Size = new System.Drawing.Size(64, 17);
            this.cb_ChattyPortable.TabIndex = 31;
            this.cb_ChattyPortable.Text = "portable";
            this.toolTip1.SetToolTip(this.cb_ChattyPortable, "If set, the settings for chatty will be placed inside the programs folder");
            this.cb_ChattyPortable.UseVisualStyleBackColor = true;
            this.cb_ChattyPortable.CheckedChanged += new System.EventHandler(this.cb_ChattyPortable_CheckedChanged);
            // 
            // cb_chattySingleInstance
            // 
            this.cb_chattySingleInstance.AutoSize = true;
            this.cb_chattySingleInstance.Location = new System.Drawing.Point(248, 62);
            this.cb_chattySingleInstance.Name = "cb_chattySingleInstance";
            this.cb_chattySingleInstance.Size = new System.Drawing.Size(96, 17);
            this.cb_chattySingleInstance.TabIndex = 32;
            this.cb_chattySingleInstance.Text = "single instance";
            this.toolTip1.SetToolTip(this.cb_chattySingleInstance, "If set, all additional twitch chats will be opened in \r\nthe same chatty instance " +
        "with tabs");
            this.cb_chattySingleInstance.UseVisualStyleBackColor = true;
            this.cb_chattySingleInstance.CheckedChanged += new System.EventHandler(this.cb_chattySingleInstance_CheckedChanged);
            // 
            // tb_chattyParameter
            // 
            this.tb_chattyParameter.Location = new System.Drawing.Point(146, 121);
            this.tb_chattyParameter.Name = "tb_chattyParameter";
            this.tb_chattyParameter.Size = new System.Drawing.Size(195, 20);
            this.tb_chattyParameter.TabIndex = 29;
            this.toolTip1.SetToolTip(this.tb_chattyParameter, "additional start paramters can be added here");
            this.tb_chattyParameter.TextChanged += new System.EventHandler(this.tb_chattyParameter_TextChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(3, 199);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(134, 13);
            this.label8.TabIndex = 17;
            this.label8.Text = "Additional start parameters:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(139, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Path to browser executable:";
            // 
            // gb_customBrowser
            // 
            this.gb_customBrowser.Controls.Add(this.l_browserWarning);
            this.gb_customBrowser.Controls.Add(this.cb_CustomWindowTitle);
            this.gb_customBrowser.Controls.Add(this.cb_newWindow);
            this.gb_customBrowser.Controls.Add(this.cb_MinimalWindow);
            this.gb_customBrowser.Controls.Add(this.rectangleSelector1);
            this.gb_customBrowser.Controls.Add(this.cb_UseCustomWindowPosition);
            this.gb_customBrowser.Controls.Add(this.cb_AlwaysOnTop);
            this.gb_customBrowser.Controls.Add(this.tb_advancedSettings);
            this.gb_customBrowser.Controls.Add(this.label8);
            this.gb_customBrowser.Controls.Add(this.tb_executablePath);
            this.gb_customBrowser.Controls.Add(this.label1);
            this.gb_customBrowser.Controls.Add(this.b_executablePath);
            this.gb_customBrowser.Enabled = false;
            this.gb_customBrowser.Location = new System.Drawing.Point(7, 26);
            this.gb_customBrowser.Name = "gb_customBrowser";
            this.gb_customBrowser.Size = new System.Drawing.Size(347, 221);
            this.gb_customBrowser.TabIndex = 24;
            this.gb_customBrowser.TabStop = false;
            this.gb_customBrowser.Text = "custom browser settings";
            // 
            // l_browserWarning
            // 
            this.l_browserWarning.AutoSize = true;
            this.l_browserWarning.Location = new System.Drawing.Point(3, 56);
            this.l_browserWarning.Name = "l_browserWarning";
            this.l_browserWarning.Size = new System.Drawing.Size(205, 13);
            this.l_browserWarning.TabIndex = 27;
            this.l_browserWarning.Text = "Please set the path of browser executable";
            // 
            // cb_ShowIcon
            // 
            this.cb_ShowIcon.AutoSize = true;
            this.cb_ShowIcon.Location = new System.Drawing.Point(7, 3);
            this.cb_ShowIcon.Name = "cb_ShowIcon";
            this.cb_ShowIcon.Size = new System.Drawing.Size(236, 17);
            this.cb_ShowIcon.TabIndex = 25;
            this.cb_ShowIcon.Text = "Show menu item in playlistentry contextmenu";
            this.cb_ShowIcon.UseVisualStyleBackColor = true;
            this.cb_ShowIcon.CheckedChanged += new System.EventHandler(this.cb_ShowIcon_CheckedChanged);
            // 
            // cb_CustomBrowser
            // 
            this.cb_CustomBrowser.AutoSize = true;
            this.cb_CustomBrowser.Enabled = false;
            this.cb_CustomBrowser.Location = new System.Drawing.Point(12, 23);
            this.cb_CustomBrowser.Name = "cb_CustomBrowser";
            this.cb_CustomBrowser.Size = new System.Drawing.Size(180, 17);
            this.cb_CustomBrowser.TabIndex = 26;
            this.cb_CustomBrowser.Text = "Use customized browser settings";
            this.cb_CustomBrowser.UseVisualStyleBackColor = true;
            this.cb_CustomBrowser.CheckedChanged += new System.EventHandler(this.cb_CustomBrowser_CheckedChanged);
            // 
            // cb_useChatty
            // 
            this.cb_useChatty.AutoSize = true;
            this.cb_useChatty.Location = new System.Drawing.Point(15, 250);
            this.cb_useChatty.Name = "cb_useChatty";
            this.cb_useChatty.Size = new System.Drawing.Size(143, 17);
            this.cb_useChatty.TabIndex = 27;
            this.cb_useChatty.Text = "Use Chatty ( twitch only )";
            this.cb_useChatty.UseVisualStyleBackColor = true;
            this.cb_useChatty.CheckedChanged += new System.EventHandler(this.cb_useChatty_CheckedChanged);
            // 
            // gb_Chatty
            // 
            this.gb_Chatty.Controls.Add(this.l_chattyWarning);
            this.gb_Chatty.Controls.Add(this.tb_chattyParameter);
            this.gb_Chatty.Controls.Add(this.label3);
            this.gb_Chatty.Controls.Add(this.cb_chattySingleInstance);
            this.gb_Chatty.Controls.Add(this.cb_ChattyPortable);
            this.gb_Chatty.Controls.Add(this.cb_chattyCustomPosition);
            this.gb_Chatty.Controls.Add(this.rs_Chatty);
            this.gb_Chatty.Controls.Add(this.tb_chattyExe);
            this.gb_Chatty.Controls.Add(this.label2);
            this.gb_Chatty.Controls.Add(this.b_browseChattyExe);
            this.gb_Chatty.Enabled = false;
            this.gb_Chatty.Location = new System.Drawing.Point(7, 253);
            this.gb_Chatty.Name = "gb_Chatty";
            this.gb_Chatty.Size = new System.Drawing.Size(347, 147);
            this.gb_Chatty.TabIndex = 28;
            this.gb_Chatty.TabStop = false;
            this.gb_Chatty.Text = "Chatty settings";
            // 
            // l_chattyWarning
            // 
            this.l_chattyWarning.AutoSize = true;
            this.l_chattyWarning.Location = new System.Drawing.Point(2, 38);
            this.l_chattyWarning.Name = "l_chattyWarning";
            this.l_chattyWarning.Size = new System.Drawing.Size(255, 13);
            this.l_chattyWarning.TabIndex = 28;
            this.l_chattyWarning.Text = "Please set the path of chatty (chatty.exe) executable";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 124);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(134, 13);
            this.label3.TabIndex = 28;
            this.label3.Text = "Additional start parameters:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 28;
            this.label2.Text = "Executable:";
            // 
            // ChatPopoutSettings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cb_useChatty);
            this.Controls.Add(this.gb_Chatty);
            this.Controls.Add(this.cb_CustomBrowser);
            this.Controls.Add(this.cb_ShowIcon);
            this.Controls.Add(this.gb_customBrowser);
            this.Name = "ChatPopoutSettings_GUI";
            this.Size = new System.Drawing.Size(357, 403);
            this.gb_customBrowser.ResumeLayout(false);
            this.gb_customBrowser.PerformLayout();
            this.gb_Chatty.ResumeLayout(false);
            this.gb_Chatty.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_executablePath;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button b_executablePath;
        private System.Windows.Forms.CheckBox cb_AlwaysOnTop;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tb_advancedSettings;
        private View.Components.RectangleSelector rectangleSelector1;
        private System.Windows.Forms.CheckBox cb_UseCustomWindowPosition;
        private System.Windows.Forms.GroupBox gb_customBrowser;
        private System.Windows.Forms.CheckBox cb_ShowIcon;
        private System.Windows.Forms.CheckBox cb_CustomBrowser;
        private System.Windows.Forms.CheckBox cb_MinimalWindow;
        private System.Windows.Forms.CheckBox cb_newWindow;
        private System.Windows.Forms.CheckBox cb_CustomWindowTitle;
        private System.Windows.Forms.Label l_browserWarning;
        private System.Windows.Forms.CheckBox cb_useChatty;
        private System.Windows.Forms.GroupBox gb_Chatty;
        private System.Windows.Forms.TextBox tb_chattyExe;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button b_browseChattyExe;
        private View.Components.RectangleSelector rs_Chatty;
        private System.Windows.Forms.CheckBox cb_chattySingleInstance;
        private System.Windows.Forms.CheckBox cb_ChattyPortable;
        private System.Windows.Forms.CheckBox cb_chattyCustomPosition;
        private System.Windows.Forms.TextBox tb_chattyParameter;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label l_chattyWarning;
    }
}
