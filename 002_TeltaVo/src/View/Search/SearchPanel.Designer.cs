namespace TeltaVo.View.Search {
    partial class SearchPanel {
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

        #region Component Designer generated code

        private void InitializeComponent() {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.placeholderTextbox1 = new TeltaVo.View.Components.PlaceholderTextbox();
            this.b_search = new TeltaVo.View.Controls.FlatButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.placeholderTextbox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.b_search, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(278, 24);
            this.tableLayoutPanel1.TabIndex = 31;
            // 
            // placeholderTextbox1
            // 
            this.placeholderTextbox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.placeholderTextbox1.Hint = "Search...";
            this.placeholderTextbox1.Location = new System.Drawing.Point(3, 3);
            this.placeholderTextbox1.Name = "placeholderTextbox1";
            this.placeholderTextbox1.Size = new System.Drawing.Size(252, 20);
            this.placeholderTextbox1.TabIndex = 0;
            this.placeholderTextbox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.placeholderTextbox1_KeyDown);
            // 
            // b_search
            // 
            this.b_search.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_search.UseDarkmode = false;
            this.b_search.Dock = System.Windows.Forms.DockStyle.Fill;
            this.b_search.FlatAppearance.BorderSize = 0;
            this.b_search.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_search.Image = global::TeltaVo.Properties.Resources.search;
            this.b_search.Location = new System.Drawing.Point(258, 0);
            this.b_search.Margin = new System.Windows.Forms.Padding(0);
            this.b_search.Name = "b_search";
            this.b_search.Size = new System.Drawing.Size(20, 24);
            this.b_search.TabIndex = 29;
            this.b_search.UseVisualStyleBackColor = true;
            this.b_search.Click += new System.EventHandler(this.b_search_Click);
            // 
            // SearchPanel
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SearchPanel";
            this.Size = new System.Drawing.Size(278, 24);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SearchPanel_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.SearchPanel_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SearchPanel_KeyDown);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private TeltaVo.View.Components.PlaceholderTextbox placeholderTextbox1;
        private TeltaVo.View.Controls.FlatButton b_search;
    }
}
