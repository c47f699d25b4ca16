namespace TeltaVo.View.Search
{
    partial class QuickSearchDialog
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
            this.searchPanel1 = new TeltaVo.View.Search.SearchPanel();
            this.SuspendLayout();
            this.searchPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchPanel1.Name = "searchPanel1";
            this.searchPanel1.TabIndex = 0;
            this.searchPanel1.SearchIssued += new System.EventHandler<string>(this.searchPanel1_SearchIssued);
            this.searchPanel1.SearchCanceled += new System.EventHandler(this.QuickSearchDialog_Deactivate);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 26);
            this.Controls.Add(this.searchPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "QuickSearchDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Quick search";
            this.TopMost = true;
            this.Deactivate += new System.EventHandler(this.QuickSearchDialog_Deactivate);
            this.Shown += new System.EventHandler(this.QuickSearchDialog_Shown);
            this.ResumeLayout(false);
        }

        private SearchPanel searchPanel1;
    }
}
