namespace TeltaVo.Plugins.EventSources
{
    partial class StreamOnlineChecker_ParamEditView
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
            this.tableLayoutPanel1 = new global::System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new global::System.Windows.Forms.TableLayoutPanel();
            this.label2 = new global::System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new global::System.Windows.Forms.TableLayoutPanel();
            this.label1 = new global::System.Windows.Forms.Label();
            this.htmlLabel1 = new global::TheArtOfDev.HtmlRenderer.WinForms.HtmlLabel();
            this.ecb_Trigger = new TeltaVo.View.Controls.EnhancedCombobox();
            this.placeholderTextbox1 = new TeltaVo.View.Components.PlaceholderTextbox();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.htmlLabel1, 0, 0);
            this.tableLayoutPanel1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new global::System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new global::System.Drawing.Size(286, 199);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel3.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.ecb_Trigger, 1, 0);
            this.tableLayoutPanel3.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new global::System.Drawing.Point(0, 130);
            this.tableLayoutPanel3.Margin = new global::System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new global::System.Drawing.Size(286, 30);
            this.tableLayoutPanel3.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new global::System.Drawing.Point(3, 0);
            this.label2.Name = "label2";
            this.label2.Padding = new global::System.Windows.Forms.Padding(0, 6, 0, 0);
            this.label2.Size = new global::System.Drawing.Size(72, 19);
            this.label2.TabIndex = 5;
            this.label2.Text = "Trigger when:";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel2.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.placeholderTextbox1, 1, 0);
            this.tableLayoutPanel2.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new global::System.Drawing.Point(0, 100);
            this.tableLayoutPanel2.Margin = new global::System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new global::System.Drawing.Size(286, 30);
            this.tableLayoutPanel2.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new global::System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new global::System.Windows.Forms.Padding(0, 6, 0, 0);
            this.label1.Size = new global::System.Drawing.Size(68, 19);
            this.label1.TabIndex = 5;
            this.label1.Text = "Stream URL:";
            // 
            // htmlLabel1
            // 
            this.htmlLabel1.BackColor = global::System.Drawing.SystemColors.Window;
            this.htmlLabel1.BaseStylesheet = null;
            this.htmlLabel1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.htmlLabel1.Location = new global::System.Drawing.Point(3, 3);
            this.htmlLabel1.Name = "htmlLabel1";
            this.htmlLabel1.ResourceServer = new global::TheArtOfDev.HtmlRenderer.Core.DefaultResourceServer
            {
                CssData = null,
                Html = "htmlPanel1",
            };
            this.htmlLabel1.Size = new global::System.Drawing.Size(280, 94);
            this.htmlLabel1.TabIndex = 6;
            this.htmlLabel1.Text = "htmlPanel1";
            // 
            // ecb_Trigger
            // 
            this.ecb_Trigger.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.ecb_Trigger.DrawMode = global::System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.ecb_Trigger.FormattingEnabled = true;
            this.ecb_Trigger.Location = new global::System.Drawing.Point(83, 3);
            this.ecb_Trigger.Name = "ecb_Trigger";
            this.ecb_Trigger.Size = new global::System.Drawing.Size(200, 21);
            this.ecb_Trigger.TabIndex = 2;
            this.ecb_Trigger.UseDarkmode = false;
            this.ecb_Trigger.SelectedIndexChanged += new global::System.EventHandler(this.ecb_Trigger_SelectedIndexChanged);
            // 
            // placeholderTextbox1
            // 
            this.placeholderTextbox1.BackColor = global::System.Drawing.SystemColors.Window;
            this.placeholderTextbox1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.placeholderTextbox1.ForeColor = global::System.Drawing.SystemColors.ControlText;
            this.placeholderTextbox1.Hint = "";
            this.placeholderTextbox1.Location = new global::System.Drawing.Point(83, 3);
            this.placeholderTextbox1.Name = "placeholderTextbox1";
            this.placeholderTextbox1.Size = new global::System.Drawing.Size(200, 20);
            this.placeholderTextbox1.TabIndex = 3;
            this.placeholderTextbox1.UseDarkmode = false;
            this.placeholderTextbox1.Validating += new global::System.ComponentModel.CancelEventHandler(this.placeholderTextbox1_Validating);
            // 
            // StreamOnlineChecker_ParamEditView
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "StreamOnlineChecker_ParamEditView";
            this.Size = new global::System.Drawing.Size(286, 199);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private global::System.Windows.Forms.Label label2;
        private global::TeltaVo.View.Controls.EnhancedCombobox ecb_Trigger;
        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private global::System.Windows.Forms.Label label1;
        private global::TeltaVo.View.Components.PlaceholderTextbox placeholderTextbox1;
        private global::TheArtOfDev.HtmlRenderer.WinForms.HtmlLabel htmlLabel1;
    }
}
