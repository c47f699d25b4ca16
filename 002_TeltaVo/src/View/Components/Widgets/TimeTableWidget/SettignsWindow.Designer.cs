namespace TeltaVo.View.Components.Widgets.TimeTableWidget
{
    partial class SettignsWindow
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

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettignsWindow));
            this.b_ok = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_StreamURL = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cb_PlayerProfile = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cb_provider = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.qualityFinder1 = new QualityFinder();
            this.dictionaryEditor1 = new DictionaryEditor();
            this.cb_showPlayicon = new System.Windows.Forms.CheckBox();
            this.timeSpanEditor1 = new LansaRio.GUI.TimeSpanEditor();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // b_ok
            // 
            this.b_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_ok.Location = new System.Drawing.Point(5, 330);
            this.b_ok.Name = "b_ok";
            this.b_ok.Size = new System.Drawing.Size(75, 23);
            this.b_ok.TabIndex = 7;
            this.b_ok.Text = "ok";
            this.b_ok.UseVisualStyleBackColor = true;
            // 
            // b_cancel
            // 
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(315, 330);
            this.b_cancel.Name = "b_cancel";
            this.b_cancel.Size = new System.Drawing.Size(75, 23);
            this.b_cancel.TabIndex = 8;
            this.b_cancel.Text = "cancel";
            this.b_cancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 6);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Stream URL:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 33);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(124, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Time between checking:";
            this.toolTip1.SetToolTip(this.label2, "The minimum time between checking.\r\nTo low values might cost unnecessary\r\nbandwid" +
        "th, high values lead to outdated\r\nresults. Default is three hours.");
            // 
            // tb_StreamURL
            // 
            this.tb_StreamURL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tb_StreamURL.Location = new System.Drawing.Point(83, 3);
            this.tb_StreamURL.Name = "tb_StreamURL";
            this.tb_StreamURL.Size = new System.Drawing.Size(299, 20);
            this.tb_StreamURL.TabIndex = 4;
            this.toolTip1.SetToolTip(this.tb_StreamURL, "URL leading to the stream to check");
            this.tb_StreamURL.TextChanged += new System.EventHandler(this.tb_URL_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 30);
            this.label3.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Player profile:";
            // 
            // cb_PlayerProfile
            // 
            this.cb_PlayerProfile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cb_PlayerProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_PlayerProfile.FormattingEnabled = true;
            this.cb_PlayerProfile.Location = new System.Drawing.Point(83, 27);
            this.cb_PlayerProfile.Name = "cb_PlayerProfile";
            this.cb_PlayerProfile.Size = new System.Drawing.Size(299, 21);
            this.cb_PlayerProfile.TabIndex = 5;
            this.cb_PlayerProfile.SelectedIndexChanged += new System.EventHandler(this.cb_PlayerProfile_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 54);
            this.label4.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(42, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "Quality:";
            // 
            // cb_provider
            // 
            this.cb_provider.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_provider.FormattingEnabled = true;
            this.cb_provider.Location = new System.Drawing.Point(108, 4);
            this.cb_provider.Name = "cb_provider";
            this.cb_provider.Size = new System.Drawing.Size(282, 21);
            this.cb_provider.TabIndex = 1;
            this.cb_provider.SelectedIndexChanged += new System.EventHandler(this.cb_provider_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 7);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(97, 13);
            this.label5.TabIndex = 29;
            this.label5.Text = "Timetable provider:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(5, 57);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(136, 13);
            this.label6.TabIndex = 31;
            this.label6.Text = "Timetable provider settings:";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.qualityFinder1, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tb_StreamURL, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.cb_PlayerProfile, 1, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 248);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(385, 76);
            this.tableLayoutPanel1.TabIndex = 33;
            // 
            // qualityFinder1
            // 
            this.qualityFinder1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.qualityFinder1.Location = new System.Drawing.Point(83, 51);
            this.qualityFinder1.Name = "qualityFinder1";
            this.qualityFinder1.QualityName = null;
            this.qualityFinder1.Size = new System.Drawing.Size(299, 22);
            this.qualityFinder1.TabIndex = 6;
            this.qualityFinder1.URL = null;
            this.qualityFinder1.QualityChanged += new QualityFinder.QualityChangedDelegate(this.qualityFinder1_QualityChanged);
            // 
            // dictionaryEditor1
            // 
            this.dictionaryEditor1.CurrentDictionary = null;
            this.dictionaryEditor1.Location = new System.Drawing.Point(5, 73);
            this.dictionaryEditor1.Name = "dictionaryEditor1";
            this.dictionaryEditor1.Size = new System.Drawing.Size(385, 145);
            this.dictionaryEditor1.TabIndex = 3;
            // 
            // cb_showPlayicon
            // 
            this.cb_showPlayicon.AutoSize = true;
            this.cb_showPlayicon.Location = new System.Drawing.Point(5, 225);
            this.cb_showPlayicon.Name = "cb_showPlayicon";
            this.cb_showPlayicon.Size = new System.Drawing.Size(180, 17);
            this.cb_showPlayicon.TabIndex = 34;
            this.cb_showPlayicon.Text = "Show Play icon above time table";
            this.cb_showPlayicon.UseVisualStyleBackColor = true;
            this.cb_showPlayicon.CheckedChanged += new System.EventHandler(this.cb_showPlayicon_CheckedChanged);
            // 
            // timeSpanEditor1
            // 
            this.timeSpanEditor1.CustomFormat = "HH:mm:ss";
            this.timeSpanEditor1.Location = new System.Drawing.Point(302, 33);
            this.timeSpanEditor1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.timeSpanEditor1.Max = System.TimeSpan.Parse("1.00:00:00");
            this.timeSpanEditor1.Min = System.TimeSpan.Parse("00:05:00");
            this.timeSpanEditor1.Name = "timeSpanEditor1";
            this.timeSpanEditor1.Size = new System.Drawing.Size(88, 20);
            this.timeSpanEditor1.TabIndex = 35;
            this.timeSpanEditor1.Value = System.TimeSpan.Parse("00:00:00");
            this.timeSpanEditor1.ValueChanged += new System.EventHandler<System.TimeSpan>(this.timeSpanEditor1_ValueChanged);
            // 
            // SettignsWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(402, 363);
            this.Controls.Add(this.timeSpanEditor1);
            this.Controls.Add(this.cb_showPlayicon);
            this.Controls.Add(this.dictionaryEditor1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cb_provider);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.b_cancel);
            this.Controls.Add(this.b_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettignsWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Time table Settings";
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button b_ok;
        private System.Windows.Forms.Button b_cancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tb_StreamURL;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cb_PlayerProfile;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cb_provider;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private QualityFinder qualityFinder1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DictionaryEditor dictionaryEditor1;
        private System.Windows.Forms.CheckBox cb_showPlayicon;
        private LansaRio.GUI.TimeSpanEditor timeSpanEditor1;
    }
}
