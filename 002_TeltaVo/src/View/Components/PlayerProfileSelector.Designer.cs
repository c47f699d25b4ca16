namespace TeltaVo.View.Components
{
	partial class PlayerProfileSelector
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.cb_PlayerProfil = new TeltaVo.View.Controls.EnhancedCombobox();
			this.b_settings = new TeltaVo.View.Controls.FlatButton();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
			this.label2 = new System.Windows.Forms.Label();
			this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
			this.tableLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// cb_PlayerProfil
			// 
			this.cb_PlayerProfil.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cb_PlayerProfil.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_PlayerProfil.FormattingEnabled = true;
			this.cb_PlayerProfil.Location = new System.Drawing.Point(79, 2);
			this.cb_PlayerProfil.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.cb_PlayerProfil.Name = "cb_PlayerProfil";
			this.cb_PlayerProfil.Size = new System.Drawing.Size(426, 21);
			this.cb_PlayerProfil.TabIndex = 19;
			this.toolTip2.SetToolTip(this.cb_PlayerProfil, "The selected player profile determines which player and \r\nhow (window size, position, volume ...) it is started");
			this.cb_PlayerProfil.SelectedIndexChanged += new System.EventHandler(this.cb_PlayerProfil_SelectedIndexChanged);
			// 
			// b_settings
			// 
			this.b_settings.BackColor = System.Drawing.Color.White;
			this.b_settings.Cursor = System.Windows.Forms.Cursors.Hand;
			this.b_settings.UseDarkmode = false;
			this.b_settings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.b_settings.Image = global::TeltaVo.Properties.Resources.Settings;
			this.b_settings.Location = new System.Drawing.Point(0, 0);
			this.b_settings.Margin = new System.Windows.Forms.Padding(0);
			this.b_settings.Name = "b_settings";
			this.b_settings.Size = new System.Drawing.Size(24, 24);
			this.b_settings.TabIndex = 27;
			this.toolTip2.SetToolTip(this.b_settings, "Click here to add, edit or remove a player profile");
			this.b_settings.UseVisualStyleBackColor = false;
			this.b_settings.Click += new System.EventHandler(this.b_settings_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 76F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Controls.Add(this.cb_PlayerProfil, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel2, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(533, 25);
			this.tableLayoutPanel1.TabIndex = 24;
			// 
			// flowLayoutPanel2
			// 
			this.flowLayoutPanel2.Controls.Add(this.b_settings);
			this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel2.Location = new System.Drawing.Point(508, 0);
			this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
			this.flowLayoutPanel2.Name = "flowLayoutPanel2";
			this.flowLayoutPanel2.Size = new System.Drawing.Size(25, 25);
			this.flowLayoutPanel2.TabIndex = 20;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(3, 6);
			this.label2.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(70, 13);
			this.label2.TabIndex = 14;
			this.label2.Text = "Player profile:";
			// 
			// toolTip2
			// 
			this.toolTip2.AutoPopDelay = 5000;
			this.toolTip2.InitialDelay = 1500;
			this.toolTip2.ReshowDelay = 100;
			// 
			// PlayerProfileSelector
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "PlayerProfileSelector";
			this.Size = new System.Drawing.Size(533, 25);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.flowLayoutPanel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private TeltaVo.View.Controls.EnhancedCombobox cb_PlayerProfil;
		private TeltaVo.View.Controls.FlatButton b_settings;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ToolTip toolTip2;
	}
}
