namespace TeltaVo.Plugins.UserInterfaces
{
    partial class GlobalHotKeys_Settings_GUI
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlobalHotKeys_Settings_GUI));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cb_activate = new System.Windows.Forms.CheckBox();
            this.kce_playLastEntry = new TeltaVo.View.Components.KeyCombinationEditor();
            this.label2 = new System.Windows.Forms.Label();
            this.kce_MutePlayers = new TeltaVo.View.Components.KeyCombinationEditor();
            this.kce_toggle_hide_allplayer = new TeltaVo.View.Components.KeyCombinationEditor();
            this.kce_ShowHideEverything = new TeltaVo.View.Components.KeyCombinationEditor();
            this.kce_close = new TeltaVo.View.Components.KeyCombinationEditor();
            this.kce_Toggle_PreviewWindow = new TeltaVo.View.Components.KeyCombinationEditor();
            this.kce_toggleMainWindow = new TeltaVo.View.Components.KeyCombinationEditor();
            this.tb_Hotkeys = new System.Windows.Forms.TabControl();
            this.tp_General = new System.Windows.Forms.TabPage();
            this.kce_Quicksearch = new TeltaVo.View.Components.KeyCombinationEditor();
            this.tp_Player = new System.Windows.Forms.TabPage();
            this.kce_ClosePlayers = new TeltaVo.View.Components.KeyCombinationEditor();
            this.tp_Custom = new System.Windows.Forms.TabPage();
            this.l_FreeNotice = new System.Windows.Forms.Label();
            this.b_addnewCustomCommand = new System.Windows.Forms.Button();
            this.tb_Hotkeys.SuspendLayout();
            this.tp_General.SuspendLayout();
            this.tp_Player.SuspendLayout();
            this.tp_Custom.SuspendLayout();
            this.SuspendLayout();
            // 
            // cb_activate
            // 
            this.cb_activate.AutoSize = true;
            this.cb_activate.Location = new System.Drawing.Point(19, 105);
            this.cb_activate.Name = "cb_activate";
            this.cb_activate.Size = new System.Drawing.Size(136, 17);
            this.cb_activate.TabIndex = 0;
            this.cb_activate.Text = "Activate global hotkeys";
            this.toolTip1.SetToolTip(this.cb_activate, "Check to activate gobal hot keys");
            this.cb_activate.UseVisualStyleBackColor = true;
            this.cb_activate.CheckedChanged += new System.EventHandler(this.cb_activate_CheckedChanged);
            // 
            // kce_playLastEntry
            // 
            this.kce_playLastEntry.InfoText = "Hotkey to play the last playlist entry";
            this.kce_playLastEntry.Label_Text = "Play last entry:";
            this.kce_playLastEntry.Location = new System.Drawing.Point(5, 3);
            this.kce_playLastEntry.Margin = new System.Windows.Forms.Padding(0);
            this.kce_playLastEntry.Name = "kce_playLastEntry";
            this.kce_playLastEntry.SelectedCombination = null;
            this.kce_playLastEntry.Size = new System.Drawing.Size(307, 27);
            this.kce_playLastEntry.TabIndex = 11;
            this.toolTip1.SetToolTip(this.kce_playLastEntry, "Pressing the hotkey will start playing the last entry in either the first running\r" +
        "\nor if none running yet a new player.");
            this.kce_playLastEntry.KeyCombination_Changed += new System.EventHandler<LansaRio.MouseKeyHook.KeyCombination>(this.kce_playLastEntry_KeyCombination_Changed);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(319, 78);
            this.label2.TabIndex = 2;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // kce_MutePlayers
            // 
            this.kce_MutePlayers.InfoText = "Hotkey to toggle mute of all players";
            this.kce_MutePlayers.Label_Text = "Toggle mute of all players:";
            this.kce_MutePlayers.Location = new System.Drawing.Point(5, 57);
            this.kce_MutePlayers.Margin = new System.Windows.Forms.Padding(0);
            this.kce_MutePlayers.Name = "kce_MutePlayers";
            this.kce_MutePlayers.SelectedCombination = null;
            this.kce_MutePlayers.Size = new System.Drawing.Size(307, 27);
            this.kce_MutePlayers.TabIndex = 12;
            this.kce_MutePlayers.KeyCombination_Changed += new System.EventHandler<LansaRio.MouseKeyHook.KeyCombination>(this.kce_MutePlayers_KeyCombination_Changed);
            // 
            // kce_toggle_hide_allplayer
            // 
            this.kce_toggle_hide_allplayer.InfoText = null;
            this.kce_toggle_hide_allplayer.Label_Text = "Show/Hide all running player: ";
            this.kce_toggle_hide_allplayer.Location = new System.Drawing.Point(5, 30);
            this.kce_toggle_hide_allplayer.Margin = new System.Windows.Forms.Padding(0);
            this.kce_toggle_hide_allplayer.Name = "kce_toggle_hide_allplayer";
            this.kce_toggle_hide_allplayer.SelectedCombination = null;
            this.kce_toggle_hide_allplayer.Size = new System.Drawing.Size(307, 27);
            this.kce_toggle_hide_allplayer.TabIndex = 9;
            this.kce_toggle_hide_allplayer.KeyCombination_Changed += new System.EventHandler<LansaRio.MouseKeyHook.KeyCombination>(this.kce_toggle_allplayer_KeyCombination_Changed);
            // 
            // kce_ShowHideEverything
            // 
            this.kce_ShowHideEverything.InfoText = "The so called  \'BossKey\': completly hides/shows all players and windows";
            this.kce_ShowHideEverything.Label_Text = "Show/Hide everything:";
            this.kce_ShowHideEverything.Location = new System.Drawing.Point(5, 57);
            this.kce_ShowHideEverything.Margin = new System.Windows.Forms.Padding(0);
            this.kce_ShowHideEverything.Name = "kce_ShowHideEverything";
            this.kce_ShowHideEverything.SelectedCombination = null;
            this.kce_ShowHideEverything.Size = new System.Drawing.Size(307, 27);
            this.kce_ShowHideEverything.TabIndex = 11;
            this.kce_ShowHideEverything.KeyCombination_Changed += new System.EventHandler<LansaRio.MouseKeyHook.KeyCombination>(this.kce_ShowHideEverything_KeyCombination_Changed);
            // 
            // kce_close
            // 
            this.kce_close.InfoText = "Hotkey to close TeltaVo";
            this.kce_close.Label_Text = "Close TeltaVo:";
            this.kce_close.Location = new System.Drawing.Point(5, 111);
            this.kce_close.Margin = new System.Windows.Forms.Padding(0);
            this.kce_close.Name = "kce_close";
            this.kce_close.SelectedCombination = null;
            this.kce_close.Size = new System.Drawing.Size(307, 27);
            this.kce_close.TabIndex = 10;
            this.kce_close.KeyCombination_Changed += new System.EventHandler<LansaRio.MouseKeyHook.KeyCombination>(this.kce_close_KeyCombination_Changed);
            // 
            // kce_Toggle_PreviewWindow
            // 
            this.kce_Toggle_PreviewWindow.InfoText = "Hotkey to minimize/restore the preview window";
            this.kce_Toggle_PreviewWindow.Label_Text = "Show/Hide preview window:";
            this.kce_Toggle_PreviewWindow.Location = new System.Drawing.Point(5, 30);
            this.kce_Toggle_PreviewWindow.Margin = new System.Windows.Forms.Padding(0);
            this.kce_Toggle_PreviewWindow.Name = "kce_Toggle_PreviewWindow";
            this.kce_Toggle_PreviewWindow.SelectedCombination = null;
            this.kce_Toggle_PreviewWindow.Size = new System.Drawing.Size(307, 27);
            this.kce_Toggle_PreviewWindow.TabIndex = 9;
            this.kce_Toggle_PreviewWindow.KeyCombination_Changed += new System.EventHandler<LansaRio.MouseKeyHook.KeyCombination>(this.kce_Toggle_PreviewWindow_KeyCombination_Changed);
            // 
            // kce_toggleMainWindow
            // 
            this.kce_toggleMainWindow.InfoText = "Hotkey to minimize/restore the main window";
            this.kce_toggleMainWindow.Label_Text = "Show/Hide main window:";
            this.kce_toggleMainWindow.Location = new System.Drawing.Point(5, 3);
            this.kce_toggleMainWindow.Margin = new System.Windows.Forms.Padding(0);
            this.kce_toggleMainWindow.Name = "kce_toggleMainWindow";
            this.kce_toggleMainWindow.SelectedCombination = null;
            this.kce_toggleMainWindow.Size = new System.Drawing.Size(307, 27);
            this.kce_toggleMainWindow.TabIndex = 8;
            this.kce_toggleMainWindow.KeyCombination_Changed += new System.EventHandler<LansaRio.MouseKeyHook.KeyCombination>(this.kce_toggleMainWindow_KeyCombination_Changed);
            // 
            // tb_Hotkeys
            // 
            this.tb_Hotkeys.Controls.Add(this.tp_General);
            this.tb_Hotkeys.Controls.Add(this.tp_Player);
            this.tb_Hotkeys.Controls.Add(this.tp_Custom);
            this.tb_Hotkeys.Enabled = false;
            this.tb_Hotkeys.Location = new System.Drawing.Point(19, 130);
            this.tb_Hotkeys.Name = "tb_Hotkeys";
            this.tb_Hotkeys.SelectedIndex = 0;
            this.tb_Hotkeys.Size = new System.Drawing.Size(323, 268);
            this.tb_Hotkeys.TabIndex = 7;
            this.tb_Hotkeys.SelectedIndexChanged += new System.EventHandler(this.tb_Hotkeys_SelectedIndexChanged);
            // 
            // tp_General
            // 
            this.tp_General.AutoScroll = true;
            this.tp_General.Controls.Add(this.kce_Quicksearch);
            this.tp_General.Controls.Add(this.kce_ShowHideEverything);
            this.tp_General.Controls.Add(this.kce_toggleMainWindow);
            this.tp_General.Controls.Add(this.kce_close);
            this.tp_General.Controls.Add(this.kce_Toggle_PreviewWindow);
            this.tp_General.Location = new System.Drawing.Point(4, 22);
            this.tp_General.Name = "tp_General";
            this.tp_General.Padding = new System.Windows.Forms.Padding(3);
            this.tp_General.Size = new System.Drawing.Size(315, 242);
            this.tp_General.TabIndex = 0;
            this.tp_General.Text = "General";
            this.tp_General.UseVisualStyleBackColor = true;
            // 
            // kce_Quicksearch
            // 
            this.kce_Quicksearch.InfoText = "Hotkey to show the quicksearch dialog";
            this.kce_Quicksearch.Label_Text = "Show Quicksearch:";
            this.kce_Quicksearch.Location = new System.Drawing.Point(5, 84);
            this.kce_Quicksearch.Margin = new System.Windows.Forms.Padding(0);
            this.kce_Quicksearch.Name = "kce_Quicksearch";
            this.kce_Quicksearch.SelectedCombination = null;
            this.kce_Quicksearch.Size = new System.Drawing.Size(307, 27);
            this.kce_Quicksearch.TabIndex = 12;
            this.kce_Quicksearch.KeyCombination_Changed += new System.EventHandler<LansaRio.MouseKeyHook.KeyCombination>(this.kce_Quicksearch_KeyCombination_Changed);
            // 
            // tp_Player
            // 
            this.tp_Player.Controls.Add(this.kce_ClosePlayers);
            this.tp_Player.Controls.Add(this.kce_playLastEntry);
            this.tp_Player.Controls.Add(this.kce_toggle_hide_allplayer);
            this.tp_Player.Controls.Add(this.kce_MutePlayers);
            this.tp_Player.Location = new System.Drawing.Point(4, 22);
            this.tp_Player.Name = "tp_Player";
            this.tp_Player.Padding = new System.Windows.Forms.Padding(3);
            this.tp_Player.Size = new System.Drawing.Size(315, 242);
            this.tp_Player.TabIndex = 1;
            this.tp_Player.Text = "Player";
            this.tp_Player.UseVisualStyleBackColor = true;
            // 
            // kce_ClosePlayers
            // 
            this.kce_ClosePlayers.InfoText = "Hotkey to close all players";
            this.kce_ClosePlayers.Label_Text = "Close all players";
            this.kce_ClosePlayers.Location = new System.Drawing.Point(5, 84);
            this.kce_ClosePlayers.Margin = new System.Windows.Forms.Padding(0);
            this.kce_ClosePlayers.Name = "kce_ClosePlayers";
            this.kce_ClosePlayers.SelectedCombination = null;
            this.kce_ClosePlayers.Size = new System.Drawing.Size(307, 27);
            this.kce_ClosePlayers.TabIndex = 13;
            this.kce_ClosePlayers.KeyCombination_Changed += new System.EventHandler<LansaRio.MouseKeyHook.KeyCombination>(this.kce_ClosePlayers_KeyCombination_Changed);
            // 
            // tp_Custom
            // 
            this.tp_Custom.AutoScroll = true;
            this.tp_Custom.Controls.Add(this.l_FreeNotice);
            this.tp_Custom.Controls.Add(this.b_addnewCustomCommand);
            this.tp_Custom.Location = new System.Drawing.Point(4, 22);
            this.tp_Custom.Margin = new System.Windows.Forms.Padding(0);
            this.tp_Custom.Name = "tp_Custom";
            this.tp_Custom.Size = new System.Drawing.Size(315, 242);
            this.tp_Custom.TabIndex = 2;
            this.tp_Custom.Text = "Custom command";
            this.tp_Custom.UseVisualStyleBackColor = true;
            // 
            // l_FreeNotice
            // 
            this.l_FreeNotice.AutoSize = true;
            this.l_FreeNotice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_FreeNotice.Location = new System.Drawing.Point(38, 112);
            this.l_FreeNotice.Name = "l_FreeNotice";
            this.l_FreeNotice.Size = new System.Drawing.Size(233, 39);
            this.l_FreeNotice.TabIndex = 17;
            this.l_FreeNotice.Text = "You can only add one custom command\r\nin the free version. Get a full license to " +
    "\r\nadd more custom commands.";
            this.l_FreeNotice.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.l_FreeNotice.Visible = false;
            // 
            // b_addnewCustomCommand
            // 
            this.b_addnewCustomCommand.Image = global::TeltaVo.Properties.Resources.add;
            this.b_addnewCustomCommand.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.b_addnewCustomCommand.Location = new System.Drawing.Point(102, 19);
            this.b_addnewCustomCommand.Name = "b_addnewCustomCommand";
            this.b_addnewCustomCommand.Size = new System.Drawing.Size(104, 23);
            this.b_addnewCustomCommand.TabIndex = 16;
            this.b_addnewCustomCommand.Text = "add command";
            this.b_addnewCustomCommand.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.b_addnewCustomCommand.UseVisualStyleBackColor = true;
            this.b_addnewCustomCommand.Click += new System.EventHandler(this.b_addnewCustomCommand_Click);
            // 
            // GlobalHotKeys_Settings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tb_Hotkeys);
            this.Controls.Add(this.cb_activate);
            this.Controls.Add(this.label2);
            this.Name = "GlobalHotKeys_Settings_GUI";
            this.Size = new System.Drawing.Size(357, 401);
            this.Load += new System.EventHandler(this.GlobalHotKeys_Settings_GUI_Load);
            this.tb_Hotkeys.ResumeLayout(false);
            this.tp_General.ResumeLayout(false);
            this.tp_Player.ResumeLayout(false);
            this.tp_Custom.ResumeLayout(false);
            this.tp_Custom.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cb_activate;
        private System.Windows.Forms.Label label2;
        private View.Components.KeyCombinationEditor kce_toggleMainWindow;
        private View.Components.KeyCombinationEditor kce_toggle_hide_allplayer;
        private View.Components.KeyCombinationEditor kce_close;
        private View.Components.KeyCombinationEditor kce_Toggle_PreviewWindow;
        private View.Components.KeyCombinationEditor kce_MutePlayers;
        private View.Components.KeyCombinationEditor kce_playLastEntry;
        private View.Components.KeyCombinationEditor kce_ShowHideEverything;
        private System.Windows.Forms.TabControl tb_Hotkeys;
        private System.Windows.Forms.TabPage tp_General;
        private System.Windows.Forms.TabPage tp_Player;
        private View.Components.KeyCombinationEditor kce_ClosePlayers;
        private View.Components.KeyCombinationEditor kce_Quicksearch;
        private System.Windows.Forms.TabPage tp_Custom;
        private System.Windows.Forms.Button b_addnewCustomCommand;
        private System.Windows.Forms.Label l_FreeNotice;

    }
}
