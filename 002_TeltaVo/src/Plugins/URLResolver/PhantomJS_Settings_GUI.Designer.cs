namespace TeltaVo.Plugins.URLResolver
{
    partial class PhantomJS_Settings_GUI
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen;
        /// andernfalls False.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PhantomJS_Settings_GUI));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tb_executablePath = new System.Windows.Forms.TextBox();
            this.b_executablePath = new System.Windows.Forms.Button();
            this.lb_Scripts = new System.Windows.Forms.ListBox();
            this.b_refresh = new System.Windows.Forms.Button();
            this.b_OpenFolder = new System.Windows.Forms.Button();
            this.b_Parameter = new System.Windows.Forms.Button();
            this.b_testScript = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.l_Description = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tb_executablePath
            // 
            this.tb_executablePath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tb_executablePath.Location = new System.Drawing.Point(3, 3);
            this.tb_executablePath.Name = "tb_executablePath";
            this.tb_executablePath.Size = new System.Drawing.Size(316, 20);
            this.tb_executablePath.TabIndex = 1;
            this.toolTip1.SetToolTip(this.tb_executablePath, "Path of the PhantomJS executable, leave empty to use default installed ffmpeg");
            this.tb_executablePath.TextChanged += new System.EventHandler(this.tb_executablePath_TextChanged);
            // 
            // b_executablePath
            // 
            this.b_executablePath.Location = new System.Drawing.Point(325, 3);
            this.b_executablePath.Name = "b_executablePath";
            this.b_executablePath.Size = new System.Drawing.Size(29, 20);
            this.b_executablePath.TabIndex = 2;
            this.b_executablePath.Text = "...";
            this.toolTip1.SetToolTip(this.b_executablePath, "Click here to browse for the PhantomJS executable");
            this.b_executablePath.UseVisualStyleBackColor = true;
            this.b_executablePath.Click += new System.EventHandler(this.b_executablePath_Click);
            // 
            // lb_Scripts
            // 
            this.lb_Scripts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_Scripts.FormattingEnabled = true;
            this.lb_Scripts.Location = new System.Drawing.Point(3, 3);
            this.lb_Scripts.Name = "lb_Scripts";
            this.lb_Scripts.Size = new System.Drawing.Size(326, 245);
            this.lb_Scripts.TabIndex = 5;
            this.toolTip1.SetToolTip(this.lb_Scripts, "All scripts found in the scripts folder are listed here.");
            this.lb_Scripts.SelectedIndexChanged += new System.EventHandler(this.lb_Scripts_SelectedIndexChanged);
            // 
            // b_refresh
            // 
            this.b_refresh.BackColor = System.Drawing.Color.White;
            this.b_refresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.b_refresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_refresh.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.b_refresh.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.b_refresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_refresh.Image = global::TeltaVo.Properties.Resources.Reload;
            this.b_refresh.Location = new System.Drawing.Point(0, 3);
            this.b_refresh.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.b_refresh.Name = "b_refresh";
            this.b_refresh.Size = new System.Drawing.Size(24, 21);
            this.b_refresh.TabIndex = 8;
            this.toolTip1.SetToolTip(this.b_refresh, "refresh the list of available scripts");
            this.b_refresh.UseVisualStyleBackColor = false;
            this.b_refresh.Click += new System.EventHandler(this.b_refresh_Click);
            // 
            // b_OpenFolder
            // 
            this.b_OpenFolder.BackColor = System.Drawing.Color.White;
            this.b_OpenFolder.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.b_OpenFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_OpenFolder.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.b_OpenFolder.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.b_OpenFolder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_OpenFolder.Image = global::TeltaVo.Properties.Resources.FavouriteFolder;
            this.b_OpenFolder.Location = new System.Drawing.Point(0, 27);
            this.b_OpenFolder.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.b_OpenFolder.Name = "b_OpenFolder";
            this.b_OpenFolder.Size = new System.Drawing.Size(24, 21);
            this.b_OpenFolder.TabIndex = 9;
            this.toolTip1.SetToolTip(this.b_OpenFolder, "open folder containing the scripts");
            this.b_OpenFolder.UseVisualStyleBackColor = false;
            this.b_OpenFolder.Click += new System.EventHandler(this.button1_Click);
            // 
            // b_Parameter
            // 
            this.b_Parameter.BackColor = System.Drawing.Color.White;
            this.b_Parameter.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.b_Parameter.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_Parameter.Enabled = false;
            this.b_Parameter.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.b_Parameter.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.b_Parameter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_Parameter.Image = global::TeltaVo.Properties.Resources.Settings;
            this.b_Parameter.Location = new System.Drawing.Point(0, 51);
            this.b_Parameter.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.b_Parameter.Name = "b_Parameter";
            this.b_Parameter.Size = new System.Drawing.Size(24, 21);
            this.b_Parameter.TabIndex = 10;
            this.toolTip1.SetToolTip(this.b_Parameter, "set the parameter for the script");
            this.b_Parameter.UseVisualStyleBackColor = false;
            this.b_Parameter.Click += new System.EventHandler(this.b_Parameter_Click);
            // 
            // b_testScript
            // 
            this.b_testScript.BackColor = System.Drawing.Color.White;
            this.b_testScript.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.b_testScript.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_testScript.Enabled = false;
            this.b_testScript.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.b_testScript.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.b_testScript.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_testScript.Image = global::TeltaVo.Properties.Resources.Status_Play;
            this.b_testScript.Location = new System.Drawing.Point(0, 75);
            this.b_testScript.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.b_testScript.Name = "b_testScript";
            this.b_testScript.Size = new System.Drawing.Size(24, 21);
            this.b_testScript.TabIndex = 11;
            this.toolTip1.SetToolTip(this.b_testScript, "test this script");
            this.b_testScript.UseVisualStyleBackColor = false;
            this.b_testScript.Click += new System.EventHandler(this.b_testScript_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 74);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(156, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Path to PhantomJS executable:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(326, 65);
            this.label2.TabIndex = 4;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 117);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(86, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Available scripts:";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.l_Description, 0, 5);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 74F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 18F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(357, 401);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel3.Controls.Add(this.lb_Scripts, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.flowLayoutPanel1, 1, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 132);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(357, 251);
            this.tableLayoutPanel3.TabIndex = 12;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.b_refresh);
            this.flowLayoutPanel1.Controls.Add(this.b_OpenFolder);
            this.flowLayoutPanel1.Controls.Add(this.b_Parameter);
            this.flowLayoutPanel1.Controls.Add(this.b_testScript);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(332, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(25, 251);
            this.flowLayoutPanel1.TabIndex = 6;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel2.Controls.Add(this.tb_executablePath, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.b_executablePath, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 90);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(357, 27);
            this.tableLayoutPanel2.TabIndex = 11;
            // 
            // l_Description
            // 
            this.l_Description.AutoSize = true;
            this.l_Description.Location = new System.Drawing.Point(3, 383);
            this.l_Description.Name = "l_Description";
            this.l_Description.Size = new System.Drawing.Size(205, 13);
            this.l_Description.TabIndex = 12;
            this.l_Description.Text = "Select a script to show its description here";
            // 
            // PhantomJS_Settings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PhantomJS_Settings_GUI";
            this.Size = new System.Drawing.Size(357, 401);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_executablePath;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button b_executablePath;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox lb_Scripts;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button b_refresh;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label l_Description;
        private System.Windows.Forms.Button b_OpenFolder;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button b_Parameter;
        private System.Windows.Forms.Button b_testScript;
    }
}
