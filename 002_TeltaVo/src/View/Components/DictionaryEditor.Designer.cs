namespace TeltaVo.View.Components
{
    partial class DictionaryEditor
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
            this.dgv_values = new System.Windows.Forms.DataGridView();
            this.col_key = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_values)).BeginInit();
            this.SuspendLayout();
            this.dgv_values.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv_values.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.col_key, this.col_value });
            this.dgv_values.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_values.RowHeadersVisible = false;
            this.dgv_values.TabIndex = 0;
            this.dgv_values.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_values_Changed);
            this.dgv_values.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgv_values_Changed);
            this.col_key.HeaderText = "Setting";
            this.col_key.FillWeight = 40F;
            this.col_value.HeaderText = "Value";
            this.col_value.FillWeight = 60F;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgv_values);
            this.Name = "DictionaryEditor";
            this.Size = new System.Drawing.Size(385, 145);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_values)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dgv_values;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_key;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_value;
    }
}
