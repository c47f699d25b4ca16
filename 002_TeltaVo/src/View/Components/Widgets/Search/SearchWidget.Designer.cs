using System.ComponentModel;

namespace TeltaVo.View.Components.Widgets.Search
{
    public partial class SearchWidget
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.searchPanel1 = new TeltaVo.View.Search.SearchPanel();
            this.SuspendLayout();
            // 
            // searchPanel1
            // 
            this.searchPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchPanel1.Location = new System.Drawing.Point(0, 0);
            this.searchPanel1.Name = "searchPanel1";
            this.searchPanel1.Size = new System.Drawing.Size(202, 26);
            this.searchPanel1.TabIndex = 0;
            // 
            // SearchWidget
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.searchPanel1);
            this.Name = "SearchWidget";
            this.Size = new System.Drawing.Size(202, 26);
            this.Load += new System.EventHandler(this.SearchWidget_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SearchWidget_DragDrop);
            this.ResumeLayout(false);

        }

        #endregion

        private TeltaVo.View.Search.SearchPanel searchPanel1;
    }
}
