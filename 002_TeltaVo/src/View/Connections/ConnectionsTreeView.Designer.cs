using LansaRio.GUI;
namespace TeltaVo.View.Connections {
    partial class ConnectionsTreeView {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent() {
            this.tv_Contacts = new FlickerFreeTreeView();
            this.SuspendLayout();
            // 
            // tv_Contacts
            // 
            this.tv_Contacts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tv_Contacts.HideSelection = false;
            this.tv_Contacts.Indent = 9;
            this.tv_Contacts.Location = new System.Drawing.Point(0, 0);
            this.tv_Contacts.Name = "tv_Contacts";
            this.tv_Contacts.ShowNodeToolTips = true;
            this.tv_Contacts.Size = new System.Drawing.Size(150, 150);
            this.tv_Contacts.TabIndex = 0;
            this.tv_Contacts.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tv_Contacts_ItemDrag);
            this.tv_Contacts.NodeMouseHover += new System.Windows.Forms.TreeNodeMouseHoverEventHandler(this.tv_Contacts_NodeMouseHover);
            this.tv_Contacts.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tv_Contacts_NodeMouseClick);
            // 
            // ConnectionsTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tv_Contacts);
            this.Name = "ConnectionsTreeView";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnectionsTreeView_MouseDown);
            this.ResumeLayout(false);

        }

        #endregion

        private FlickerFreeTreeView tv_Contacts;



    }
}
