namespace TeltaVo.Plugins.URLResolver
{
    partial class PhantomJS_Settings_Parameter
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
            this.dgv_Parameter = new System.Windows.Forms.DataGridView();
            this.c_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.c_Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.c_Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.b_OK = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Parameter)).BeginInit();
            this.SuspendLayout();
            // 
            // dgv_Parameter
            // 
            this.dgv_Parameter.AllowUserToAddRows = false;
            this.dgv_Parameter.AllowUserToDeleteRows = false;
            this.dgv_Parameter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dgv_Parameter.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv_Parameter.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.c_Name, this.c_Type, this.c_Value });
            this.dgv_Parameter.Location = new System.Drawing.Point(12, 12);
            this.dgv_Parameter.Name = "dgv_Parameter";
            this.dgv_Parameter.RowHeadersVisible = false;
            this.dgv_Parameter.Size = new System.Drawing.Size(360, 200);
            this.dgv_Parameter.TabIndex = 0;
            // 
            // c_Name
            // 
            this.c_Name.HeaderText = "Parameter";
            this.c_Name.Name = "c_Name";
            this.c_Name.ReadOnly = true;
            // 
            // c_Type
            // 
            this.c_Type.HeaderText = "Type";
            this.c_Type.Name = "c_Type";
            this.c_Type.ReadOnly = true;
            // 
            // c_Value
            // 
            this.c_Value.HeaderText = "Value";
            this.c_Value.Name = "c_Value";
            // 
            // b_OK
            // 
            this.b_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_OK.Location = new System.Drawing.Point(216, 222);
            this.b_OK.Name = "b_OK";
            this.b_OK.Size = new System.Drawing.Size(75, 23);
            this.b_OK.TabIndex = 1;
            this.b_OK.Text = "OK";
            this.b_OK.Click += new System.EventHandler(this.b_OK_Click);
            // 
            // b_Cancel
            // 
            this.b_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Location = new System.Drawing.Point(297, 222);
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Size = new System.Drawing.Size(75, 23);
            this.b_Cancel.TabIndex = 2;
            this.b_Cancel.Text = "Cancel";
            // 
            // PhantomJS_Settings_Parameter
            // 
            this.AcceptButton = this.b_OK;
            this.CancelButton = this.b_Cancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 257);
            this.Controls.Add(this.dgv_Parameter);
            this.Controls.Add(this.b_OK);
            this.Controls.Add(this.b_Cancel);
            this.Name = "PhantomJS_Settings_Parameter";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Script parameter";
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Parameter)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dgv_Parameter;
        private System.Windows.Forms.DataGridViewTextBoxColumn c_Name;
        private System.Windows.Forms.DataGridViewTextBoxColumn c_Type;
        private System.Windows.Forms.DataGridViewTextBoxColumn c_Value;
        private System.Windows.Forms.Button b_OK;
        private System.Windows.Forms.Button b_Cancel;
    }
}
