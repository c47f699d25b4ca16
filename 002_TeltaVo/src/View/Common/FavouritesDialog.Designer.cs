namespace TeltaVo.View.Common
{
    partial class FavouritesDialog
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
            this.tv_favourites = new System.Windows.Forms.TreeView();
            this.pg_favourite = new System.Windows.Forms.PropertyGrid();
            this.b_remove = new System.Windows.Forms.Button();
            this.b_up = new System.Windows.Forms.Button();
            this.b_down = new System.Windows.Forms.Button();
            this.b_ok = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.b_newFolder = new System.Windows.Forms.Button();
            this.b_import = new System.Windows.Forms.Button();
            this.b_export = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tv_favourites
            // 
            this.tv_favourites.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.tv_favourites.HideSelection = false;
            this.tv_favourites.LabelEdit = true;
            this.tv_favourites.Location = new System.Drawing.Point(12, 12);
            this.tv_favourites.Name = "tv_favourites";
            this.tv_favourites.Size = new System.Drawing.Size(250, 300);
            this.tv_favourites.TabIndex = 0;
            this.tv_favourites.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tv_favourites_BeforeLabelEdit);
            this.tv_favourites.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tv_favourites_AfterLabelEdit);
            this.tv_favourites.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tv_favourites_AfterSelect);
            this.tv_favourites.AllowDrop = true;
            this.tv_favourites.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tv_favourites_ItemDrag);
            this.tv_favourites.DragOver += new System.Windows.Forms.DragEventHandler(this.tv_favourites_DragOver);
            this.tv_favourites.DragDrop += new System.Windows.Forms.DragEventHandler(this.tv_favourites_DragDrop);
            // 
            // pg_favourite
            // 
            this.pg_favourite.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pg_favourite.HelpVisible = false;
            this.pg_favourite.Location = new System.Drawing.Point(268, 12);
            this.pg_favourite.Name = "pg_favourite";
            this.pg_favourite.Size = new System.Drawing.Size(386, 300);
            this.pg_favourite.TabIndex = 1;
            this.pg_favourite.ToolbarVisible = false;
            this.pg_favourite.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pg_favourite_PropertyValueChanged);
            // 
            // b_remove
            // 
            this.b_remove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_remove.Location = new System.Drawing.Point(12, 318);
            this.b_remove.Name = "b_remove";
            this.b_remove.Size = new System.Drawing.Size(75, 23);
            this.b_remove.TabIndex = 2;
            this.b_remove.Text = "remove";
            this.b_remove.Click += new System.EventHandler(this.b_remove_Click);
            // 
            // b_up
            // 
            this.b_up.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_up.Location = new System.Drawing.Point(93, 318);
            this.b_up.Name = "b_up";
            this.b_up.Size = new System.Drawing.Size(75, 23);
            this.b_up.TabIndex = 3;
            this.b_up.Text = "up";
            this.b_up.Click += new System.EventHandler(this.b_up_Click);
            // 
            // b_down
            // 
            this.b_down.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_down.Location = new System.Drawing.Point(174, 318);
            this.b_down.Name = "b_down";
            this.b_down.Size = new System.Drawing.Size(75, 23);
            this.b_down.TabIndex = 4;
            this.b_down.Text = "down";
            this.b_down.Click += new System.EventHandler(this.b_down_Click);
            // 
            // b_ok
            // 
            this.b_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_ok.Location = new System.Drawing.Point(498, 318);
            this.b_ok.Name = "b_ok";
            this.b_ok.Size = new System.Drawing.Size(75, 23);
            this.b_ok.TabIndex = 5;
            this.b_ok.Text = "ok";
            // 
            // b_cancel
            // 
            this.b_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(579, 318);
            this.b_cancel.Name = "b_cancel";
            this.b_cancel.Size = new System.Drawing.Size(75, 23);
            this.b_cancel.TabIndex = 6;
            this.b_cancel.Text = "cancel";
            // 
            // b_newFolder
            // 
            this.b_newFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_newFolder.Location = new System.Drawing.Point(255, 318);
            this.b_newFolder.Name = "b_newFolder";
            this.b_newFolder.Size = new System.Drawing.Size(75, 23);
            this.b_newFolder.TabIndex = 7;
            this.b_newFolder.Text = "new folder";
            this.b_newFolder.Click += new System.EventHandler(this.b_newFolder_Click);
            // 
            // b_import
            // 
            this.b_import.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_import.Location = new System.Drawing.Point(336, 318);
            this.b_import.Name = "b_import";
            this.b_import.Size = new System.Drawing.Size(75, 23);
            this.b_import.TabIndex = 8;
            this.b_import.Text = "import";
            this.b_import.Click += new System.EventHandler(this.b_import_Click);
            // 
            // b_export
            // 
            this.b_export.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_export.Location = new System.Drawing.Point(417, 318);
            this.b_export.Name = "b_export";
            this.b_export.Size = new System.Drawing.Size(75, 23);
            this.b_export.TabIndex = 9;
            this.b_export.Text = "export";
            this.b_export.Click += new System.EventHandler(this.b_export_Click);
            // 
            // FavouritesDialog
            // 
            this.AcceptButton = this.b_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_cancel;
            this.ClientSize = new System.Drawing.Size(666, 353);
            this.Controls.Add(this.tv_favourites);
            this.Controls.Add(this.pg_favourite);
            this.Controls.Add(this.b_remove);
            this.Controls.Add(this.b_up);
            this.Controls.Add(this.b_down);
            this.Controls.Add(this.b_ok);
            this.Controls.Add(this.b_cancel);
            this.Controls.Add(this.b_newFolder);
            this.Controls.Add(this.b_import);
            this.Controls.Add(this.b_export);
            this.MinimizeBox = false;
            this.Name = "FavouritesDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit favourites";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView tv_favourites;
        private System.Windows.Forms.PropertyGrid pg_favourite;
        private System.Windows.Forms.Button b_remove;
        private System.Windows.Forms.Button b_up;
        private System.Windows.Forms.Button b_down;
        private System.Windows.Forms.Button b_ok;
        private System.Windows.Forms.Button b_cancel;
        private System.Windows.Forms.Button b_newFolder;
        private System.Windows.Forms.Button b_import;
        private System.Windows.Forms.Button b_export;
    }
}
