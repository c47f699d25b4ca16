namespace TeltaVo.Plugins.URLResolver
{
    partial class YoutubeDL_SettingsGUI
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YoutubeDL_SettingsGUI));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tb_executablePath = new System.Windows.Forms.TextBox();
            this.cb_AddDTToStreamnames = new System.Windows.Forms.CheckBox();
            this.cb_appendDescriptionToTitle = new System.Windows.Forms.CheckBox();
            this.cb_add_live_dash = new System.Windows.Forms.CheckBox();
            this.cb_defaultQuality = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.b_findFittingQuality = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.b_executablePath = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.cb_keepUpdated = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cb_prependDTToStreamTitles = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // tb_executablePath
            // 
            this.tb_executablePath.Location = new System.Drawing.Point(18, 40);
            this.tb_executablePath.Name = "tb_executablePath";
            this.tb_executablePath.Size = new System.Drawing.Size(307, 20);
            this.tb_executablePath.TabIndex = 41;
            this.toolTip1.SetToolTip(this.tb_executablePath, "Path of the vlc executable, leave empty to use default installed vlc");
            this.tb_executablePath.TextChanged += new System.EventHandler(this.tb_executablePath_TextChanged);
            // 
            // cb_AddDTToStreamnames
            // 
            this.cb_AddDTToStreamnames.AutoSize = true;
            this.cb_AddDTToStreamnames.Location = new System.Drawing.Point(18, 270);
            this.cb_AddDTToStreamnames.Name = "cb_AddDTToStreamnames";
            this.cb_AddDTToStreamnames.Size = new System.Drawing.Size(267, 17);
            this.cb_AddDTToStreamnames.TabIndex = 44;
            this.cb_AddDTToStreamnames.Text = "Append date and time at the end of livestream titles";
            this.toolTip1.SetToolTip(this.cb_AddDTToStreamnames, "If activated the date and time at  which the livestream was resolved \r\nwill be a" +
        "dded at the end of the streams name.\r\n\r\n");
            this.cb_AddDTToStreamnames.UseVisualStyleBackColor = true;
            this.cb_AddDTToStreamnames.CheckedChanged += new System.EventHandler(this.cb_AddDTToStreamnames_CheckedChanged);
            // 
            // cb_appendDescriptionToTitle
            // 
            this.cb_appendDescriptionToTitle.AutoSize = true;
            this.cb_appendDescriptionToTitle.Location = new System.Drawing.Point(18, 293);
            this.cb_appendDescriptionToTitle.Name = "cb_appendDescriptionToTitle";
            this.cb_appendDescriptionToTitle.Size = new System.Drawing.Size(313, 17);
            this.cb_appendDescriptionToTitle.TabIndex = 45;
            this.cb_appendDescriptionToTitle.Text = "Add stream description to stream title ( twitch livestream only )";
            this.toolTip1.SetToolTip(this.cb_appendDescriptionToTitle, "If activated the description of a twitch live stream is added\r\nto the streams titl" +
        "e.");
            this.cb_appendDescriptionToTitle.UseVisualStyleBackColor = true;
            this.cb_appendDescriptionToTitle.CheckedChanged += new System.EventHandler(this.cb_appendDescriptionToTitle_CheckedChanged);
            // 
            // cb_add_live_dash
            // 
            this.cb_add_live_dash.AutoSize = true;
            this.cb_add_live_dash.Location = new System.Drawing.Point(18, 359);
            this.cb_add_live_dash.Name = "cb_add_live_dash";
            this.cb_add_live_dash.Size = new System.Drawing.Size(371, 17);
            this.cb_add_live_dash.TabIndex = 46;
            this.cb_add_live_dash.Text = "Show DASH qualities for youtube livestreams (for livestreams over 1080p)";
            this.toolTip1.SetToolTip(this.cb_add_live_dash, resources.GetString("cb_add_live_dash.ToolTip"));
            this.cb_add_live_dash.UseVisualStyleBackColor = true;
            this.cb_add_live_dash.CheckedChanged += new System.EventHandler(this.cb_add_live_dash_CheckedChanged);
            // 
            // cb_defaultQuality
            // 
            this.cb_defaultQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_defaultQuality.FormattingEnabled = true;
            this.cb_defaultQuality.Items.AddRange(new object[] {
            "worst",
            "144",
            "240",
            "360",
            "480",
            "720",
            "1080",
            "1440",
            "best"});
            this.cb_defaultQuality.Location = new System.Drawing.Point(221, 94);
            this.cb_defaultQuality.Name = "cb_defaultQuality";
            this.cb_defaultQuality.Size = new System.Drawing.Size(143, 21);
            this.cb_defaultQuality.TabIndex = 35;
            this.cb_defaultQuality.SelectedIndexChanged += new System.EventHandler(this.cb_defaultQuality_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 118);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(353, 52);
            this.label2.TabIndex = 36;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // b_findFittingQuality
            // 
            this.b_findFittingQuality.Location = new System.Drawing.Point(199, 223);
            this.b_findFittingQuality.Name = "b_findFittingQuality";
            this.b_findFittingQuality.Size = new System.Drawing.Size(169, 23);
            this.b_findFittingQuality.TabIndex = 37;
            this.b_findFittingQuality.Text = "automatically set default quality";
            this.b_findFittingQuality.UseVisualStyleBackColor = true;
            this.b_findFittingQuality.Click += new System.EventHandler(this.b_findFittingQuality_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 194);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(349, 26);
            this.label1.TabIndex = 38;
            this.label1.Text = "If you are unsure, which video quality can be streamed properly with your\r\ninterne" +
    "t connection, click the button below to find the best fitting default.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 97);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(77, 13);
            this.label3.TabIndex = 39;
            this.label3.Text = "Default quality:";
            // 
            // b_executablePath
            // 
            this.b_executablePath.Location = new System.Drawing.Point(331, 39);
            this.b_executablePath.Name = "b_executablePath";
            this.b_executablePath.Size = new System.Drawing.Size(33, 20);
            this.b_executablePath.TabIndex = 42;
            this.b_executablePath.Text = "...";
            this.b_executablePath.UseVisualStyleBackColor = true;
            this.b_executablePath.Click += new System.EventHandler(this.b_executablePath_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(151, 13);
            this.label4.TabIndex = 40;
            this.label4.Text = "Path to youtube-dl executable:";
            // 
            // cb_keepUpdated
            // 
            this.cb_keepUpdated.AutoSize = true;
            this.cb_keepUpdated.Location = new System.Drawing.Point(18, 67);
            this.cb_keepUpdated.Name = "cb_keepUpdated";
            this.cb_keepUpdated.Size = new System.Drawing.Size(174, 17);
            this.cb_keepUpdated.TabIndex = 43;
            this.cb_keepUpdated.Text = "keep the executable up to date";
            this.cb_keepUpdated.UseVisualStyleBackColor = true;
            this.cb_keepUpdated.CheckedChanged += new System.EventHandler(this.cb_keepUpdated_CheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 343);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(341, 13);
            this.label5.TabIndex = 47;
            this.label5.Text = "Experimental (see note by hovering over the setting, needs full license):";
            // 
            // cb_prependDTToStreamTitles
            // 
            this.cb_prependDTToStreamTitles.AutoSize = true;
            this.cb_prependDTToStreamTitles.Location = new System.Drawing.Point(18, 247);
            this.cb_prependDTToStreamTitles.Name = "cb_prependDTToStreamTitles";
            this.cb_prependDTToStreamTitles.Size = new System.Drawing.Size(272, 17);
            this.cb_prependDTToStreamTitles.TabIndex = 48;
            this.cb_prependDTToStreamTitles.Text = "Prepend date and time to the start of livestream titles";
            this.toolTip1.SetToolTip(this.cb_prependDTToStreamTitles, "If activated the date and time at  which the livestream was resolved \r\nwill be a" +
        "dded at the start of the streams name.\r\n\r\n");
            this.cb_prependDTToStreamTitles.UseVisualStyleBackColor = true;
            this.cb_prependDTToStreamTitles.CheckedChanged += new System.EventHandler(this.cb_prependDTToStreamTitles_CheckedChanged);
            // 
            // YoutubeDL_SettingsGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cb_prependDTToStreamTitles);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cb_add_live_dash);
            this.Controls.Add(this.cb_appendDescriptionToTitle);
            this.Controls.Add(this.cb_AddDTToStreamnames);
            this.Controls.Add(this.cb_keepUpdated);
            this.Controls.Add(this.b_executablePath);
            this.Controls.Add(this.tb_executablePath);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_findFittingQuality);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cb_defaultQuality);
            this.Name = "YoutubeDL_SettingsGUI";
            this.Size = new System.Drawing.Size(390, 392);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ComboBox cb_defaultQuality;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button b_findFittingQuality;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button b_executablePath;
        private System.Windows.Forms.TextBox tb_executablePath;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox cb_keepUpdated;
        private System.Windows.Forms.CheckBox cb_AddDTToStreamnames;
        private System.Windows.Forms.CheckBox cb_appendDescriptionToTitle;
        private System.Windows.Forms.CheckBox cb_add_live_dash;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox cb_prependDTToStreamTitles;
    }
}
