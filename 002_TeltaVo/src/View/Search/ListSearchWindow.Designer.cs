namespace TeltaVo.View.Search {
    partial class ListSearchWindow {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListSearchWindow));
            this.label1 = new System.Windows.Forms.Label();
            this.cb_SearchPlugin = new System.Windows.Forms.ComboBox();
            this.dgv_SearchResults = new System.Windows.Forms.DataGridView();
            this.IndexCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SearchQuery = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Result_URL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.b_ok = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.b_search = new System.Windows.Forms.Button();
            this.l_licenseNote = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_SearchResults)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 320);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Search with:";
            // 
            // cb_SearchPlugin
            // 
            this.cb_SearchPlugin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_SearchPlugin.FormattingEnabled = true;
            this.cb_SearchPlugin.Location = new System.Drawing.Point(80, 317);
            this.cb_SearchPlugin.Name = "cb_SearchPlugin";
            this.cb_SearchPlugin.Size = new System.Drawing.Size(293, 21);
            this.cb_SearchPlugin.TabIndex = 1;
            this.cb_SearchPlugin.SelectedIndexChanged += new System.EventHandler(this.cb_SearchPlugin_SelectedIndexChanged);
            // 
            // dgv_SearchResults
            // 
            this.dgv_SearchResults.AllowDrop = true;
            this.dgv_SearchResults.AllowUserToAddRows = false;
            this.dgv_SearchResults.AllowUserToDeleteRows = false;
            this.dgv_SearchResults.AllowUserToResizeColumns = false;
            this.dgv_SearchResults.AllowUserToResizeRows = false;
            this.dgv_SearchResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_SearchResults.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IndexCol,
            this.SearchQuery,
            this.Result_URL});
            this.dgv_SearchResults.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgv_SearchResults.Location = new System.Drawing.Point(10, 7);
            this.dgv_SearchResults.MultiSelect = false;
            this.dgv_SearchResults.Name = "dgv_SearchResults";
            this.dgv_SearchResults.ReadOnly = true;
            this.dgv_SearchResults.RowHeadersVisible = false;
            this.dgv_SearchResults.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgv_SearchResults.ShowCellToolTips = false;
            this.dgv_SearchResults.Size = new System.Drawing.Size(395, 267);
            this.dgv_SearchResults.TabIndex = 2;
            this.dgv_SearchResults.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_SearchResults_CellMouseEnter);
            this.dgv_SearchResults.SelectionChanged += new System.EventHandler(this.dgv_SearchResults_SelectionChanged);
            // 
            // IndexCol
            // 
            this.IndexCol.Frozen = true;
            this.IndexCol.HeaderText = "";
            this.IndexCol.Name = "IndexCol";
            this.IndexCol.ReadOnly = true;
            this.IndexCol.Width = 25;
            // 
            // SearchQuery
            // 
            this.SearchQuery.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.SearchQuery.FillWeight = 50F;
            this.SearchQuery.HeaderText = "Seach query";
            this.SearchQuery.MinimumWidth = 100;
            this.SearchQuery.Name = "SearchQuery";
            this.SearchQuery.ReadOnly = true;
            this.SearchQuery.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // Result_URL
            // 
            this.Result_URL.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Result_URL.FillWeight = 50F;
            this.Result_URL.HeaderText = "Found URL";
            this.Result_URL.Name = "Result_URL";
            this.Result_URL.ReadOnly = true;
            // 
            // b_ok
            // 
            this.b_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_ok.Enabled = false;
            this.b_ok.Location = new System.Drawing.Point(10, 346);
            this.b_ok.Name = "b_ok";
            this.b_ok.Size = new System.Drawing.Size(130, 23);
            this.b_ok.TabIndex = 3;
            this.b_ok.Text = "Add results to playlist";
            this.b_ok.UseVisualStyleBackColor = true;
            this.b_ok.Click += new System.EventHandler(this.b_ok_Click);
            // 
            // b_cancel
            // 
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(275, 344);
            this.b_cancel.Name = "b_cancel";
            this.b_cancel.Size = new System.Drawing.Size(130, 23);
            this.b_cancel.TabIndex = 4;
            this.b_cancel.Text = "Cancel";
            this.b_cancel.UseVisualStyleBackColor = true;
            this.b_cancel.Click += new System.EventHandler(this.b_cancel_Click);
            // 
            // b_search
            // 
            this.b_search.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.b_search.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_search.Enabled = false;
            this.b_search.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_search.Image = global::TeltaVo.Properties.Resources.search;
            this.b_search.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.b_search.Location = new System.Drawing.Point(381, 314);
            this.b_search.Margin = new System.Windows.Forms.Padding(0);
            this.b_search.Name = "b_search";
            this.b_search.Size = new System.Drawing.Size(24, 24);
            this.b_search.TabIndex = 20;
            this.b_search.UseVisualStyleBackColor = false;
            this.b_search.Click += new System.EventHandler(this.b_search_Click);
            // 
            // l_licenseNote
            // 
            this.l_licenseNote.AutoSize = true;
            this.l_licenseNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_licenseNote.ForeColor = System.Drawing.Color.Black;
            this.l_licenseNote.Location = new System.Drawing.Point(8, 287);
            this.l_licenseNote.Name = "l_licenseNote";
            this.l_licenseNote.Size = new System.Drawing.Size(141, 16);
            this.l_licenseNote.TabIndex = 21;
            this.l_licenseNote.Text = "Please wait. Loading...";
            // 
            // ListSearchWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(412, 379);
            this.Controls.Add(this.l_licenseNote);
            this.Controls.Add(this.b_search);
            this.Controls.Add(this.b_cancel);
            this.Controls.Add(this.b_ok);
            this.Controls.Add(this.dgv_SearchResults);
            this.Controls.Add(this.cb_SearchPlugin);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ListSearchWindow";
            this.Text = "Search list";
            this.Shown += new System.EventHandler(this.ListSearchWindow_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_SearchResults)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cb_SearchPlugin;
        private System.Windows.Forms.DataGridView dgv_SearchResults;
        private System.Windows.Forms.Button b_ok;
        private System.Windows.Forms.Button b_cancel;
        private System.Windows.Forms.Button b_search;
        private System.Windows.Forms.DataGridViewTextBoxColumn IndexCol;
        private System.Windows.Forms.DataGridViewTextBoxColumn SearchQuery;
        private System.Windows.Forms.DataGridViewTextBoxColumn Result_URL;
        private System.Windows.Forms.Label l_licenseNote;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
