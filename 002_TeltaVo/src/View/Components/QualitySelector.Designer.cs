namespace TeltaVo.View.Components
{
    partial class QualitySelector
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
            this.cb_streamQuality = new TeltaVo.View.Controls.EnhancedCombobox();
            this.label3 = new System.Windows.Forms.Label();
            this.b_settings = new TeltaVo.View.Controls.FlatButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // cb_streamQuality
            // 
            this.cb_streamQuality.DisplayMember = "SimpleName";
            this.cb_streamQuality.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cb_streamQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_streamQuality.Enabled = false;
            this.cb_streamQuality.FormattingEnabled = true;
            this.cb_streamQuality.Location = new System.Drawing.Point(54, 2);
            this.cb_streamQuality.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.cb_streamQuality.Name = "cb_streamQuality";
            this.cb_streamQuality.Size = new System.Drawing.Size(360, 21);
            this.cb_streamQuality.TabIndex = 24;
            this.toolTip1.SetToolTip(this.cb_streamQuality, "The desired quality for the selected playlist entry can be selected here. \r\nTo change the displayed qualities, use the settings button on the right.");
            this.cb_streamQuality.SelectedIndexChanged += new System.EventHandler(this.cb_streamQuality_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 3);
            this.label3.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.label3.Size = new System.Drawing.Size(42, 16);
            this.label3.TabIndex = 23;
            this.label3.Text = "Quality:";
            // 
            // b_settings
            // 
            this.b_settings.BackColor = System.Drawing.Color.White;
            this.b_settings.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.b_settings.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_settings.UseDarkmode = false;
            this.b_settings.Enabled = false;
            this.b_settings.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.b_settings.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.b_settings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_settings.Image = global::TeltaVo.Properties.Resources.Settings;
            this.b_settings.Location = new System.Drawing.Point(0, 0);
            this.b_settings.Margin = new System.Windows.Forms.Padding(0);
            this.b_settings.Name = "b_settings";
            this.b_settings.Size = new System.Drawing.Size(24, 24);
            this.b_settings.TabIndex = 26;
            this.toolTip1.SetToolTip(this.b_settings, "Click here to show settings");
            this.b_settings.UseVisualStyleBackColor = false;
            this.b_settings.Click += new System.EventHandler(this.b_settings_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 51F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel2, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cb_streamQuality, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(442, 25);
            this.tableLayoutPanel1.TabIndex = 27;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.b_settings);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(417, 0);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(25, 25);
            this.flowLayoutPanel2.TabIndex = 20;
            // 
            // QualitySelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "QualitySelector";
            this.Size = new System.Drawing.Size(442, 25);
            this.Load += new System.EventHandler(this.QualitySelector_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private TeltaVo.View.Controls.EnhancedCombobox cb_streamQuality;
        private System.Windows.Forms.Label label3;
        private TeltaVo.View.Controls.FlatButton b_settings;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
