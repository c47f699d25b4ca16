namespace TeltaVo.Plugins.EventSources
{
    partial class ContactChecker_ParamEditView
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cb_Connection = new System.Windows.Forms.ComboBox();
            this.cb_Contact = new System.Windows.Forms.ComboBox();
            this.cb_Type = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Connection:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Contact:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Trigger when:";
            // 
            // cb_Connection
            // 
            this.cb_Connection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_Connection.Location = new System.Drawing.Point(83, 5);
            this.cb_Connection.Name = "cb_Connection";
            this.cb_Connection.Size = new System.Drawing.Size(200, 21);
            this.cb_Connection.TabIndex = 1;
            this.cb_Connection.TextChanged += new System.EventHandler(this.cb_Connection_TextChanged);
            // 
            // cb_Contact
            // 
            this.cb_Contact.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_Contact.Location = new System.Drawing.Point(83, 35);
            this.cb_Contact.Name = "cb_Contact";
            this.cb_Contact.Size = new System.Drawing.Size(200, 21);
            this.cb_Contact.TabIndex = 3;
            this.cb_Contact.TextChanged += new System.EventHandler(this.cb_Contact_TextChanged);
            // 
            // cb_Type
            // 
            this.cb_Type.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Type.Location = new System.Drawing.Point(83, 65);
            this.cb_Type.Name = "cb_Type";
            this.cb_Type.Size = new System.Drawing.Size(200, 21);
            this.cb_Type.TabIndex = 5;
            this.cb_Type.SelectedIndexChanged += new System.EventHandler(this.cb_Type_SelectedIndexChanged);
            // 
            // ContactChecker_ParamEditView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cb_Type);
            this.Controls.Add(this.cb_Contact);
            this.Controls.Add(this.cb_Connection);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "ContactChecker_ParamEditView";
            this.Size = new System.Drawing.Size(286, 95);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cb_Connection;
        private System.Windows.Forms.ComboBox cb_Contact;
        private System.Windows.Forms.ComboBox cb_Type;
    }
}
