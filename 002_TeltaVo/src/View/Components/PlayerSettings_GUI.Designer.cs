namespace TeltaVo.View.Components
{
    partial class PlayerSettings_GUI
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
            this.cb_rememberPositions = new System.Windows.Forms.CheckBox();
            this.b_removePlaybakPositions = new System.Windows.Forms.Button();
            this.cb_subtitle = new System.Windows.Forms.CheckBox();
            this.tb_subtitle = new System.Windows.Forms.TextBox();
            this.cb_ClosePlayerWhenWindowClosed = new System.Windows.Forms.CheckBox();
            this.cb_StopBeforeNextStream = new System.Windows.Forms.CheckBox();
            this.cb_closePlayersWhenEntryIsRemoved = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.nud_playbackpositionamount = new System.Windows.Forms.NumericUpDown();
            this.l_RemeberPositionAmounts = new System.Windows.Forms.Label();
            this.l_preferred_subtitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nud_playbackpositionamount)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 25000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // cb_rememberPositions
            // 
            this.cb_rememberPositions.AutoSize = true;
            this.cb_rememberPositions.Location = new System.Drawing.Point(13, 158);
            this.cb_rememberPositions.Name = "cb_rememberPositions";
            this.cb_rememberPositions.Size = new System.Drawing.Size(167, 17);
            this.cb_rememberPositions.TabIndex = 56;
            this.cb_rememberPositions.Text = "Remember playback positions";
            this.toolTip1.SetToolTip(this.cb_rememberPositions, "If checked TeltaVo will show a notification\r\nwhen you play again a stream an" +
                    "d ask you if you\r\nwant to jump to the last playback position.");
            this.cb_rememberPositions.UseVisualStyleBackColor = true;
            this.cb_rememberPositions.CheckedChanged += new System.EventHandler(this.cb_rememberPositions_CheckedChanged);
            // 
            // b_removePlaybakPositions
            // 
            this.b_removePlaybakPositions.Location = new System.Drawing.Point(247, 154);
            this.b_removePlaybakPositions.Name = "b_removePlaybakPositions";
            this.b_removePlaybakPositions.Size = new System.Drawing.Size(129, 23);
            this.b_removePlaybakPositions.TabIndex = 57;
            this.b_removePlaybakPositions.Text = "remove stored positions";
            this.toolTip1.SetToolTip(this.b_removePlaybakPositions, "Click to remove the stored playback positions");
            this.b_removePlaybakPositions.UseVisualStyleBackColor = true;
            this.b_removePlaybakPositions.Click += new System.EventHandler(this.b_removePlaybackPositions_Click);
            // 
            // cb_subtitle
            // 
            this.cb_subtitle.AutoSize = true;
            this.cb_subtitle.Location = new System.Drawing.Point(13, 233);
            this.cb_subtitle.Name = "cb_subtitle";
            this.cb_subtitle.Size = new System.Drawing.Size(272, 17);
            this.cb_subtitle.TabIndex = 60;
            this.cb_subtitle.Text = "Automatically show subtitles on playback (MPV only)";
            this.toolTip1.SetToolTip(this.cb_subtitle, "If checked TeltaVo will show subtitles\r\nfor a played stream in the player. O" +
                    "nly works \r\nwith MPV player.");
            this.cb_subtitle.UseVisualStyleBackColor = true;
            this.cb_subtitle.CheckedChanged += new System.EventHandler(this.cb_subtitle_CheckedChanged);
            // 
            // tb_subtitle
            // 
            this.tb_subtitle.Location = new System.Drawing.Point(188, 250);
            this.tb_subtitle.Name = "tb_subtitle";
            this.tb_subtitle.Size = new System.Drawing.Size(134, 20);
            this.tb_subtitle.TabIndex = 62;
            this.toolTip1.SetToolTip(this.tb_subtitle, "You can enter a preferred subtitle language via 2-digit code \r\n(en for english.\r\n" +
                    "fr for french, \r\nde for german \r\nand so on)\r\nIf none set the default language" +
                    " of the video will be used.");
            this.tb_subtitle.Visible = false;
            this.tb_subtitle.TextChanged += new System.EventHandler(this.tb_subtitle_TextChanged);
            // 
            // cb_ClosePlayerWhenWindowClosed
            // 
            this.cb_ClosePlayerWhenWindowClosed.AutoSize = true;
            this.cb_ClosePlayerWhenWindowClosed.Location = new System.Drawing.Point(13, 73);
            this.cb_ClosePlayerWhenWindowClosed.Name = "cb_ClosePlayerWhenWindowClosed";
            this.cb_ClosePlayerWhenWindowClosed.Size = new System.Drawing.Size(237, 17);
            this.cb_ClosePlayerWhenWindowClosed.TabIndex = 49;
            this.cb_ClosePlayerWhenWindowClosed.Text = "close open players, when programe is closed";
            this.cb_ClosePlayerWhenWindowClosed.UseVisualStyleBackColor = true;
            this.cb_ClosePlayerWhenWindowClosed.CheckedChanged += new System.EventHandler(this.cb_QuitPlayerWhenWindowClosed_CheckedChanged);
            // 
            // cb_StopBeforeNextStream
            // 
            this.cb_StopBeforeNextStream.AutoSize = true;
            this.cb_StopBeforeNextStream.Location = new System.Drawing.Point(13, 50);
            this.cb_StopBeforeNextStream.Name = "cb_StopBeforeNextStream";
            this.cb_StopBeforeNextStream.Size = new System.Drawing.Size(203, 17);
            this.cb_StopBeforeNextStream.TabIndex = 53;
            this.cb_StopBeforeNextStream.Text = "stop player, when loading new stream";
            this.cb_StopBeforeNextStream.UseVisualStyleBackColor = true;
            this.cb_StopBeforeNextStream.CheckedChanged += new System.EventHandler(this.cb_StopBeforeNextStream_CheckedChanged);
            // 
            // cb_closePlayersWhenEntryIsRemoved
            // 
            this.cb_closePlayersWhenEntryIsRemoved.AutoSize = true;
            this.cb_closePlayersWhenEntryIsRemoved.Location = new System.Drawing.Point(13, 96);
            this.cb_closePlayersWhenEntryIsRemoved.Name = "cb_closePlayersWhenEntryIsRemoved";
            this.cb_closePlayersWhenEntryIsRemoved.Size = new System.Drawing.Size(262, 17);
            this.cb_closePlayersWhenEntryIsRemoved.TabIndex = 54;
            this.cb_closePlayersWhenEntryIsRemoved.Text = "close open players, when current entry is removed";
            this.cb_closePlayersWhenEntryIsRemoved.UseVisualStyleBackColor = true;
            this.cb_closePlayersWhenEntryIsRemoved.CheckedChanged += new System.EventHandler(this.cb_closePlayersWhenEntryIsRemoved_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(316, 26);
            this.label1.TabIndex = 55;
            this.label1.Text = "These are general player settings, applied to every running player.\r\nFor player s" +
                "pecific settings, select the one on the left.";
            // 
            // nud_playbackpositionamount
            // 
            this.nud_playbackpositionamount.Location = new System.Drawing.Point(320, 187);
            this.nud_playbackpositionamount.Maximum = new decimal(new int[] {
            250,
            0,
            0,
            0});
            this.nud_playbackpositionamount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nud_playbackpositionamount.Name = "nud_playbackpositionamount";
            this.nud_playbackpositionamount.Size = new System.Drawing.Size(56, 20);
            this.nud_playbackpositionamount.TabIndex = 58;
            this.nud_playbackpositionamount.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.nud_playbackpositionamount.ValueChanged += new System.EventHandler(this.nud_playbackpositionamount_ValueChanged);
            // 
            // l_RemeberPositionAmounts
            // 
            this.l_RemeberPositionAmounts.AutoSize = true;
            this.l_RemeberPositionAmounts.Location = new System.Drawing.Point(29, 187);
            this.l_RemeberPositionAmounts.Name = "l_RemeberPositionAmounts";
            this.l_RemeberPositionAmounts.Size = new System.Drawing.Size(163, 13);
            this.l_RemeberPositionAmounts.TabIndex = 59;
            this.l_RemeberPositionAmounts.Text = "Amount of remembered positions:";
            // 
            // l_preferred_subtitle
            // 
            this.l_preferred_subtitle.AutoSize = true;
            this.l_preferred_subtitle.Location = new System.Drawing.Point(29, 253);
            this.l_preferred_subtitle.Name = "l_preferred_subtitle";
            this.l_preferred_subtitle.Size = new System.Drawing.Size(153, 13);
            this.l_preferred_subtitle.TabIndex = 61;
            this.l_preferred_subtitle.Text = "Preferred subtitle code (2-digit):";
            this.l_preferred_subtitle.Visible = false;
            // 
            // PlayerSettings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tb_subtitle);
            this.Controls.Add(this.l_preferred_subtitle);
            this.Controls.Add(this.cb_subtitle);
            this.Controls.Add(this.l_RemeberPositionAmounts);
            this.Controls.Add(this.nud_playbackpositionamount);
            this.Controls.Add(this.b_removePlaybakPositions);
            this.Controls.Add(this.cb_rememberPositions);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cb_closePlayersWhenEntryIsRemoved);
            this.Controls.Add(this.cb_StopBeforeNextStream);
            this.Controls.Add(this.cb_ClosePlayerWhenWindowClosed);
            this.Name = "PlayerSettings_GUI";
            this.Size = new System.Drawing.Size(390, 392);
            ((System.ComponentModel.ISupportInitialize)(this.nud_playbackpositionamount)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cb_ClosePlayerWhenWindowClosed;
        private System.Windows.Forms.CheckBox cb_StopBeforeNextStream;
        private System.Windows.Forms.CheckBox cb_closePlayersWhenEntryIsRemoved;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cb_rememberPositions;
        private System.Windows.Forms.Button b_removePlaybakPositions;
        private System.Windows.Forms.NumericUpDown nud_playbackpositionamount;
        private System.Windows.Forms.Label l_RemeberPositionAmounts;
        private System.Windows.Forms.CheckBox cb_subtitle;
        private System.Windows.Forms.Label l_preferred_subtitle;
        private System.Windows.Forms.TextBox tb_subtitle;
    }
}
