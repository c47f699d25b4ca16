namespace TeltaVo.View.Components
{
    partial class ResolverView
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.b_resolve = new TeltaVo.View.Controls.FlatButton();
            this.b_resolveTofavourite = new TeltaVo.View.Controls.FlatButton();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.b_search = new TeltaVo.View.Controls.FlatButton();
            this.dgv_URL = new System.Windows.Forms.DataGridView();
            this.URL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DropDownButton = new System.Windows.Forms.DataGridViewImageColumn();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_URL)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.b_resolve, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.b_resolveTofavourite, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.dgv_URL, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(400, 25);
            this.tableLayoutPanel1.TabIndex = 17;
            // 
            // b_resolve
            // 
            this.b_resolve.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.b_resolve.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_resolve.Enabled = false;
            this.b_resolve.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_resolve.Image = global::TeltaVo.Properties.Resources.add;
            this.b_resolve.Location = new System.Drawing.Point(326, 0);
            this.b_resolve.Margin = new System.Windows.Forms.Padding(0);
            this.b_resolve.Name = "b_resolve";
            this.b_resolve.Padding = new System.Windows.Forms.Padding(0, 0, 1, 1);
            this.b_resolve.Size = new System.Drawing.Size(24, 24);
            this.b_resolve.TabIndex = 18;
            this.toolTip1.SetToolTip(this.b_resolve, "Resolve url and add the one or more streams to the playlist");
            this.b_resolve.UseVisualStyleBackColor = false;
            this.b_resolve.Click += new System.EventHandler(this.b_resolve_Click);
            // 
            // b_resolveTofavourite
            // 
            this.b_resolveTofavourite.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.b_resolveTofavourite.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_resolveTofavourite.Enabled = false;
            this.b_resolveTofavourite.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_resolveTofavourite.Image = global::TeltaVo.Properties.Resources.bookmark;
            this.b_resolveTofavourite.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.b_resolveTofavourite.Location = new System.Drawing.Point(376, 0);
            this.b_resolveTofavourite.Margin = new System.Windows.Forms.Padding(0);
            this.b_resolveTofavourite.Name = "b_resolveTofavourite";
            this.b_resolveTofavourite.Size = new System.Drawing.Size(24, 24);
            this.b_resolveTofavourite.TabIndex = 21;
            this.toolTip1.SetToolTip(this.b_resolveTofavourite, "Resolve the url and directly add to your favourites");
            this.b_resolveTofavourite.UseVisualStyleBackColor = false;
            this.b_resolveTofavourite.Click += new System.EventHandler(this.b_resolveTofavourite_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.b_search);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(351, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(25, 25);
            this.flowLayoutPanel1.TabIndex = 20;
            // 
            // b_search
            // 
            this.b_search.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.b_search.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_search.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_search.Image = global::TeltaVo.Properties.Resources.search;
            this.b_search.Location = new System.Drawing.Point(0, 0);
            this.b_search.Margin = new System.Windows.Forms.Padding(0);
            this.b_search.Name = "b_search";
            this.b_search.Padding = new System.Windows.Forms.Padding(0, 0, 1, 2);
            this.b_search.Size = new System.Drawing.Size(24, 24);
            this.b_search.TabIndex = 19;
            this.toolTip1.SetToolTip(this.b_search, "Search for streams\r\n");
            this.b_search.UseVisualStyleBackColor = false;
            this.b_search.Click += new System.EventHandler(this.b_search_Click);
            // 
            // dgv_URL
            // 
            this.dgv_URL.AllowUserToAddRows = false;
            this.dgv_URL.AllowUserToDeleteRows = false;
            this.dgv_URL.AllowUserToResizeColumns = false;
            this.dgv_URL.AllowUserToResizeRows = false;
            this.dgv_URL.BackgroundColor = System.Drawing.Color.White;
            this.dgv_URL.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dgv_URL.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.dgv_URL.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgv_URL.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgv_URL.ColumnHeadersVisible = false;
            this.dgv_URL.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.URL,
            this.DropDownButton});
            this.dgv_URL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_URL.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgv_URL.Location = new System.Drawing.Point(3, 0);
            this.dgv_URL.Margin = new System.Windows.Forms.Padding(3, 0, 3, 2);
            this.dgv_URL.MultiSelect = false;
            this.dgv_URL.Name = "dgv_URL";
            this.dgv_URL.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgv_URL.RowHeadersVisible = false;
            this.dgv_URL.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgv_URL.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.White;
            this.dgv_URL.RowTemplate.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.Black;
            this.dgv_URL.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dgv_URL.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dgv_URL.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgv_URL.ShowCellErrors = false;
            this.dgv_URL.ShowCellToolTips = false;
            this.dgv_URL.ShowEditingIcon = false;
            this.dgv_URL.ShowRowErrors = false;
            this.dgv_URL.Size = new System.Drawing.Size(320, 23);
            this.dgv_URL.TabIndex = 22;
            this.dgv_URL.TabStop = false;
            this.toolTip1.SetToolTip(this.dgv_URL, "Press return to resolve an URL or shift + return to search");
            this.dgv_URL.VirtualMode = true;
            this.dgv_URL.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_URL_CellClick);
            this.dgv_URL.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_URL_CellMouseEnter);
            this.dgv_URL.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_URL_CellMouseMove);
            this.dgv_URL.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dgv_URL_CellPainting);
            this.dgv_URL.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.dgv_URL_CellValueNeeded);
            this.dgv_URL.CellValuePushed += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.dgv_URL_CellValuePushed);
            this.dgv_URL.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgv_URL_EditingControlShowing);
            this.dgv_URL.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dgv_URL_MouseClick);
            this.dgv_URL.MouseLeave += new System.EventHandler(this.dgv_URL_MouseLeave);
            // 
            // URL
            // 
            this.URL.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            this.URL.DefaultCellStyle = dataGridViewCellStyle1;
            this.URL.HeaderText = "URL";
            this.URL.Name = "URL";
            this.URL.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // DropDownButton
            // 
            this.DropDownButton.HeaderText = "DropDownButton";
            this.DropDownButton.MinimumWidth = 22;
            this.DropDownButton.Name = "DropDownButton";
            this.DropDownButton.ReadOnly = true;
            this.DropDownButton.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.DropDownButton.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.DropDownButton.Width = 22;
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 15000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // ResolverView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ResolverView";
            this.Size = new System.Drawing.Size(400, 25);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_URL)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Controls.FlatButton b_resolve;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private Controls.FlatButton b_resolveTofavourite;
        private System.Windows.Forms.ToolTip toolTip1;
        private Controls.FlatButton b_search;
        private System.Windows.Forms.DataGridView dgv_URL;
        private System.Windows.Forms.DataGridViewTextBoxColumn URL;
        private System.Windows.Forms.DataGridViewImageColumn DropDownButton;


    }
}
