namespace TeltaVo.View.Components
{
    partial class ConnectionSettings_GUI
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionSettings_GUI));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.b_edit = new System.Windows.Forms.Button();
            this.b_remove = new System.Windows.Forms.Button();
            this.cb_loadConnectionsOnStartup = new System.Windows.Forms.CheckBox();
            this.dgv_Connections = new System.Windows.Forms.DataGridView();
            this.Connection_Active = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Connection_TypeIcon = new System.Windows.Forms.DataGridViewImageColumn();
            this.Connection_Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Connection_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Connections)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 25000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // b_edit
            // 
            this.b_edit.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.b_edit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_edit.Enabled = false;
            this.b_edit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_edit.Image = global::TeltaVo.Properties.Resources.Settings;
            this.b_edit.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.b_edit.Location = new System.Drawing.Point(355, 147);
            this.b_edit.Margin = new System.Windows.Forms.Padding(0);
            this.b_edit.Name = "b_edit";
            this.b_edit.Size = new System.Drawing.Size(24, 24);
            this.b_edit.TabIndex = 57;
            this.toolTip1.SetToolTip(this.b_edit, "Edit selected connection");
            this.b_edit.UseVisualStyleBackColor = false;
            this.b_edit.Click += new System.EventHandler(this.b_edit_Click);
            // 
            // b_remove
            // 
            this.b_remove.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.b_remove.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_remove.Enabled = false;
            this.b_remove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_remove.Image = global::TeltaVo.Properties.Resources.Remove;
            this.b_remove.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.b_remove.Location = new System.Drawing.Point(355, 181);
            this.b_remove.Margin = new System.Windows.Forms.Padding(0);
            this.b_remove.Name = "b_remove";
            this.b_remove.Size = new System.Drawing.Size(24, 24);
            this.b_remove.TabIndex = 58;
            this.toolTip1.SetToolTip(this.b_remove, "Remove selected connection");
            this.b_remove.UseVisualStyleBackColor = false;
            this.b_remove.Click += new System.EventHandler(this.b_remove_Click);
            // 
            // cb_loadConnectionsOnStartup
            // 
            this.cb_loadConnectionsOnStartup.AutoSize = true;
            this.cb_loadConnectionsOnStartup.Location = new System.Drawing.Point(14, 322);
            this.cb_loadConnectionsOnStartup.Name = "cb_loadConnectionsOnStartup";
            this.cb_loadConnectionsOnStartup.Size = new System.Drawing.Size(248, 17);
            this.cb_loadConnectionsOnStartup.TabIndex = 54;
            this.cb_loadConnectionsOnStartup.Text = "Reconnect all checked connections on startup";
            this.cb_loadConnectionsOnStartup.UseVisualStyleBackColor = true;
            this.cb_loadConnectionsOnStartup.CheckedChanged += new System.EventHandler(this.cb_loadConnectionsOnStartup_CheckedChanged);
            // 
            // dgv_Connections
            // 
            this.dgv_Connections.AllowUserToAddRows = false;
            this.dgv_Connections.AllowUserToDeleteRows = false;
            this.dgv_Connections.AllowUserToResizeRows = false;
            this.dgv_Connections.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_Connections.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Connection_Active,
            this.Connection_TypeIcon,
            this.Connection_Type,
            this.Connection_Name});
            this.dgv_Connections.Location = new System.Drawing.Point(14, 147);
            this.dgv_Connections.MultiSelect = false;
            this.dgv_Connections.Name = "dgv_Connections";
            this.dgv_Connections.RowHeadersVisible = false;
            this.dgv_Connections.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_Connections.Size = new System.Drawing.Size(338, 150);
            this.dgv_Connections.TabIndex = 55;
            this.dgv_Connections.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_Connections_CellContentDoubleClick);
            this.dgv_Connections.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_Connections_CellValueChanged);
            this.dgv_Connections.SelectionChanged += new System.EventHandler(this.dgv_Connections_SelectionChanged);
            // 
            // Connection_Active
            // 
            this.Connection_Active.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.Connection_Active.HeaderText = "✓";
            this.Connection_Active.Name = "Connection_Active";
            this.Connection_Active.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Connection_Active.ToolTipText = "activated";
            this.Connection_Active.Width = 25;
            // 
            // Connection_TypeIcon
            // 
            this.Connection_TypeIcon.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Connection_TypeIcon.HeaderText = "";
            this.Connection_TypeIcon.MinimumWidth = 18;
            this.Connection_TypeIcon.Name = "Connection_TypeIcon";
            this.Connection_TypeIcon.ReadOnly = true;
            this.Connection_TypeIcon.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Connection_TypeIcon.Width = 18;
            // 
            // Connection_Type
            // 
            this.Connection_Type.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Connection_Type.HeaderText = "Type";
            this.Connection_Type.MinimumWidth = 100;
            this.Connection_Type.Name = "Connection_Type";
            this.Connection_Type.ReadOnly = true;
            // 
            // Connection_Name
            // 
            this.Connection_Name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Connection_Name.HeaderText = "Connection name";
            this.Connection_Name.Name = "Connection_Name";
            this.Connection_Name.ReadOnly = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(364, 65);
            this.label1.TabIndex = 59;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 131);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 13);
            this.label2.TabIndex = 60;
            this.label2.Text = "Connections:";
            // 
            // ConnectionSettings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_remove);
            this.Controls.Add(this.b_edit);
            this.Controls.Add(this.dgv_Connections);
            this.Controls.Add(this.cb_loadConnectionsOnStartup);
            this.Name = "ConnectionSettings_GUI";
            this.Size = new System.Drawing.Size(390, 392);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Connections)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cb_loadConnectionsOnStartup;
        private System.Windows.Forms.DataGridView dgv_Connections;
        private System.Windows.Forms.Button b_edit;
        private System.Windows.Forms.Button b_remove;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Connection_Active;
        private System.Windows.Forms.DataGridViewImageColumn Connection_TypeIcon;
        private System.Windows.Forms.DataGridViewTextBoxColumn Connection_Type;
        private System.Windows.Forms.DataGridViewTextBoxColumn Connection_Name;
    }
}
