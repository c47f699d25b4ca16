namespace TeltaVo.View.Components.Widgets.PlayerController
{
    partial class PlayerController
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
            this.tlp = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.b_previous = new TeltaVo.View.Controls.FlatButton();
            this.b_play = new TeltaVo.View.Controls.FlatButton();
            this.b_next = new TeltaVo.View.Controls.FlatButton();
            this.tp_playTime = new TeltaVo.View.Components.Widgets.PlayerController.TimePreview();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.b_close = new TeltaVo.View.Controls.FlatButton();
            this.b_settings = new TeltaVo.View.Controls.FlatButton();
            this.l_Player = new System.Windows.Forms.Label();
            this.cb_Players = new TeltaVo.View.Controls.EnhancedCombobox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tlp.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlp
            // 
            this.tlp.ColumnCount = 1;
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlp.Controls.Add(this.panel1, 0, 1);
            this.tlp.Controls.Add(this.panel2, 0, 0);
            this.tlp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlp.Location = new System.Drawing.Point(0, 0);
            this.tlp.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.tlp.Name = "tlp";
            this.tlp.RowCount = 2;
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlp.Size = new System.Drawing.Size(202, 54);
            this.tlp.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tableLayoutPanel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 28);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(202, 26);
            this.panel1.TabIndex = 6;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 65F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutPanel2.Controls.Add(this.panel4, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tp_playTime, 2, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(202, 26);
            this.tableLayoutPanel2.TabIndex = 34;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.b_previous);
            this.panel4.Controls.Add(this.b_play);
            this.panel4.Controls.Add(this.b_next);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Margin = new System.Windows.Forms.Padding(0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(65, 26);
            this.panel4.TabIndex = 35;
            // 
            // b_previous
            // 
            this.b_previous.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_previous.FlatAppearance.BorderSize = 0;
            this.b_previous.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_previous.Image = global::TeltaVo.Properties.Resources.Status_Play_Previous;
            this.b_previous.Location = new System.Drawing.Point(3, 3);
            this.b_previous.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.b_previous.Name = "b_previous";
            this.b_previous.Size = new System.Drawing.Size(17, 17);
            this.b_previous.TabIndex = 33;
            this.toolTip1.SetToolTip(this.b_previous, "play previous entry");
            this.b_previous.UseVisualStyleBackColor = true;
            this.b_previous.Click += new System.EventHandler(this.b_previous_Click);
            // 
            // b_play
            // 
            this.b_play.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_play.FlatAppearance.BorderSize = 0;
            this.b_play.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_play.Image = global::TeltaVo.Properties.Resources.Status_Play;
            this.b_play.Location = new System.Drawing.Point(22, 3);
            this.b_play.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.b_play.Name = "b_play";
            this.b_play.Size = new System.Drawing.Size(17, 17);
            this.b_play.TabIndex = 30;
            this.toolTip1.SetToolTip(this.b_play, "play/pause player");
            this.b_play.UseVisualStyleBackColor = true;
            this.b_play.Click += new System.EventHandler(this.b_play_Click);
            // 
            // b_next
            // 
            this.b_next.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_next.FlatAppearance.BorderSize = 0;
            this.b_next.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_next.Image = global::TeltaVo.Properties.Resources.Status_Play_Next;
            this.b_next.Location = new System.Drawing.Point(42, 3);
            this.b_next.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.b_next.Name = "b_next";
            this.b_next.Size = new System.Drawing.Size(17, 17);
            this.b_next.TabIndex = 32;
            this.toolTip1.SetToolTip(this.b_next, "play next entry");
            this.b_next.UseVisualStyleBackColor = true;
            this.b_next.Click += new System.EventHandler(this.b_next_Click);
            // 
            // tp_playTime
            // 
            this.tp_playTime.CurrentSeconds = 0;
            this.tp_playTime.CurrentTime = System.TimeSpan.Parse("00:00:00");
            this.tp_playTime.HideWhenZero = true;
            this.tp_playTime.Location = new System.Drawing.Point(95, 3);
            this.tp_playTime.Name = "tp_playTime";
            this.tp_playTime.ShowProgressBar = true;
            this.tp_playTime.Size = new System.Drawing.Size(104, 20);
            this.tp_playTime.TabIndex = 31;
            this.tp_playTime.TimeFormat = "HH:mm:ss";
            this.tp_playTime.TotalSeconds = 0;
            this.tp_playTime.TotalTime = System.TimeSpan.Parse("00:00:00");
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tableLayoutPanel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(202, 28);
            this.panel2.TabIndex = 7;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 44F));
            this.tableLayoutPanel1.Controls.Add(this.panel3, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.l_Player, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cb_Players, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(202, 28);
            this.tableLayoutPanel1.TabIndex = 34;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.b_close);
            this.panel3.Controls.Add(this.b_settings);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(158, 0);
            this.panel3.Margin = new System.Windows.Forms.Padding(0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(44, 28);
            this.panel3.TabIndex = 35;
            // 
            // b_close
            // 
            this.b_close.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_close.FlatAppearance.BorderSize = 0;
            this.b_close.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_close.Image = global::TeltaVo.Properties.Resources.Remove;
            this.b_close.Location = new System.Drawing.Point(0, 3);
            this.b_close.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.b_close.Name = "b_close";
            this.b_close.Size = new System.Drawing.Size(17, 17);
            this.b_close.TabIndex = 28;
            this.toolTip1.SetToolTip(this.b_close, "close selected player");
            this.b_close.UseVisualStyleBackColor = true;
            this.b_close.Click += new System.EventHandler(this.b_close_Click);
            // 
            // b_settings
            // 
            this.b_settings.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_settings.FlatAppearance.BorderSize = 0;
            this.b_settings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_settings.Image = global::TeltaVo.Properties.Resources.Settings;
            this.b_settings.Location = new System.Drawing.Point(20, 3);
            this.b_settings.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.b_settings.Name = "b_settings";
            this.b_settings.Size = new System.Drawing.Size(17, 17);
            this.b_settings.TabIndex = 29;
            this.toolTip1.SetToolTip(this.b_settings, "open settings");
            this.b_settings.UseVisualStyleBackColor = true;
            this.b_settings.Visible = false;
            this.b_settings.Click += new System.EventHandler(this.b_settings_Click);
            // 
            // l_Player
            // 
            this.l_Player.AutoSize = true;
            this.l_Player.Location = new System.Drawing.Point(3, 0);
            this.l_Player.Name = "l_Player";
            this.l_Player.Padding = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.l_Player.Size = new System.Drawing.Size(39, 20);
            this.l_Player.TabIndex = 4;
            this.l_Player.Text = "Player:";
            // 
            // cb_Players
            // 
            this.cb_Players.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Players.FormattingEnabled = true;
            this.cb_Players.Location = new System.Drawing.Point(53, 3);
            this.cb_Players.Name = "cb_Players";
            this.cb_Players.Size = new System.Drawing.Size(102, 21);
            this.cb_Players.TabIndex = 5;
            this.cb_Players.SelectedIndexChanged += new System.EventHandler(this.cb_Players_SelectedIndexChanged);
            // 
            // toolTip1
            // 
            this.toolTip1.ShowAlways = true;
            // 
            // PlayerController
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlp);
            this.Name = "PlayerController";
            this.Size = new System.Drawing.Size(202, 54);
            this.Load += new System.EventHandler(this.PlayerController_Load);
            this.SizeChanged += new System.EventHandler(this.PlayerController_SizeChanged);
            this.tlp.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tlp;
        private System.Windows.Forms.Label l_Player;
        private Controls.FlatButton b_close;
        private Controls.FlatButton b_settings;
        private System.Windows.Forms.ToolTip toolTip1;
        private Controls.FlatButton b_play;
        private Controls.EnhancedCombobox cb_Players;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private TimePreview tp_playTime;
        private Controls.FlatButton b_next;
        private Controls.FlatButton b_previous;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Panel panel4;
    }
}
