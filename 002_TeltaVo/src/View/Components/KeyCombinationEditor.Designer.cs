namespace TeltaVo.View.Components
{
    partial class KeyCombinationEditor
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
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
            this.l_Text = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.b_remove_Bosskey = new TeltaVo.View.Controls.FlatButton();
            this.tb_keyCombination = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // l_Text
            // 
            this.l_Text.AutoSize = true;
            this.l_Text.Location = new System.Drawing.Point(3, 0);
            this.l_Text.Name = "l_Text";
            this.l_Text.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.l_Text.Size = new System.Drawing.Size(35, 19);
            this.l_Text.TabIndex = 0;
            this.l_Text.Text = "label1";
            // 
            // b_remove_Bosskey
            // 
            this.b_remove_Bosskey.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.b_remove_Bosskey.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_remove_Bosskey.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_remove_Bosskey.Image = global::TeltaVo.Properties.Resources.Remove;
            this.b_remove_Bosskey.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.b_remove_Bosskey.Location = new System.Drawing.Point(369, 2);
            this.b_remove_Bosskey.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.b_remove_Bosskey.Name = "b_remove_Bosskey";
            this.b_remove_Bosskey.Size = new System.Drawing.Size(23, 23);
            this.b_remove_Bosskey.TabIndex = 8;
            this.toolTip1.SetToolTip(this.b_remove_Bosskey, "Click here to remove the key or key combination.");
            this.b_remove_Bosskey.UseDarkmode = false;
            this.b_remove_Bosskey.UseVisualStyleBackColor = false;
            this.b_remove_Bosskey.Click += new System.EventHandler(this.b_remove_Bosskey_Click);
            // 
            // tb_keyCombination
            // 
            this.tb_keyCombination.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tb_keyCombination.Location = new System.Drawing.Point(133, 3);
            this.tb_keyCombination.Name = "tb_keyCombination";
            this.tb_keyCombination.ReadOnly = true;
            this.tb_keyCombination.Size = new System.Drawing.Size(233, 20);
            this.tb_keyCombination.TabIndex = 1;
            this.toolTip1.SetToolTip(this.tb_keyCombination, "Click here and press a key or a key combination to set it.");
            this.tb_keyCombination.Enter += new System.EventHandler(this.tb_keyCombination_Enter);
            this.tb_keyCombination.Leave += new System.EventHandler(this.tb_keyCombination_Leave);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Controls.Add(this.b_remove_Bosskey, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.l_Text, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tb_keyCombination, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(399, 27);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // KeyCombinationEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "KeyCombinationEditor";
            this.Size = new System.Drawing.Size(399, 27);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Label l_Text;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TextBox tb_keyCombination;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Controls.FlatButton b_remove_Bosskey;
    }
}
