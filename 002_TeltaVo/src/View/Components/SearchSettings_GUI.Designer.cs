namespace TeltaVo.View.Components
{
    partial class SearchSettings_GUI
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
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.dgv_SearchPlugins = new System.Windows.Forms.DataGridView();
            this.SearchActive = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.SearchPluginName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_SearchPlugins)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 25000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // dgv_SearchPlugins
            // 
            this.dgv_SearchPlugins.AllowDrop = true;
            this.dgv_SearchPlugins.AllowUserToAddRows = false;
            this.dgv_SearchPlugins.AllowUserToDeleteRows = false;
            this.dgv_SearchPlugins.AllowUserToResizeColumns = false;
            this.dgv_SearchPlugins.AllowUserToResizeRows = false;
            this.dgv_SearchPlugins.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_SearchPlugins.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SearchActive,
            this.SearchPluginName});
            this.dgv_SearchPlugins.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgv_SearchPlugins.Location = new System.Drawing.Point(19, 127);
            this.dgv_SearchPlugins.MultiSelect = false;
            this.dgv_SearchPlugins.Name = "dgv_SearchPlugins";
            this.dgv_SearchPlugins.ReadOnly = true;
            this.dgv_SearchPlugins.RowHeadersVisible = false;
            this.dgv_SearchPlugins.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_SearchPlugins.Size = new System.Drawing.Size(346, 163);
            this.dgv_SearchPlugins.TabIndex = 1;
            this.dgv_SearchPlugins.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_SearchPlugins_CellContentClick);
            this.dgv_SearchPlugins.DragDrop += new System.Windows.Forms.DragEventHandler(this.dgv_SearchPlugins_DragDrop);
            this.dgv_SearchPlugins.DragOver += new System.Windows.Forms.DragEventHandler(this.dgv_SearchPlugins_DragOver);
            this.dgv_SearchPlugins.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgv_SearchPlugins_MouseDown);
            this.dgv_SearchPlugins.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dgv_SearchPlugins_MouseMove);
            // 
            // SearchActive
            // 
            this.SearchActive.Frozen = true;
            this.SearchActive.HeaderText = "";
            this.SearchActive.MinimumWidth = 20;
            this.SearchActive.Name = "SearchActive";
            this.SearchActive.ReadOnly = true;
            this.SearchActive.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.SearchActive.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.SearchActive.Width = 20;
            // 
            // SearchPluginName
            // 
            this.SearchPluginName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.SearchPluginName.HeaderText = "Name";
            this.SearchPluginName.MinimumWidth = 100;
            this.SearchPluginName.Name = "SearchPluginName";
            this.SearchPluginName.ReadOnly = true;
            this.SearchPluginName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 98);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(335, 26);
            this.label2.TabIndex = 3;
            this.label2.Text = "Only checked plugins are used for searches, the order is the same as \r\nshown in the search result window.";
            // 
            // SearchSettings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dgv_SearchPlugins);
            this.Name = "SearchSettings_GUI";
            this.Size = new System.Drawing.Size(390, 392);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_SearchPlugins)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.DataGridView dgv_SearchPlugins;
        private System.Windows.Forms.DataGridViewCheckBoxColumn SearchActive;
        private System.Windows.Forms.DataGridViewTextBoxColumn SearchPluginName;
        private System.Windows.Forms.Label label2;
    }
}
