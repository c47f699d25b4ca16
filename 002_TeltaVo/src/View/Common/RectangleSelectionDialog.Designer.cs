namespace TeltaVo.View.Common {
	partial class RectangleSelectionDialog {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RectangleSelectionDialog));
			this.b_accept = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.b_ColorChange = new System.Windows.Forms.Button();
			this.l_result = new System.Windows.Forms.Label();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.b_upperLeft = new System.Windows.Forms.Button();
			this.b_upperRight = new System.Windows.Forms.Button();
			this.b_lowerLeft = new System.Windows.Forms.Button();
			this.b_lowerRight = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.b_cancel = new System.Windows.Forms.Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// b_accept
			// 
			this.b_accept.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.b_accept.Cursor = System.Windows.Forms.Cursors.Hand;
			this.b_accept.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.b_accept.Location = new System.Drawing.Point(3, 263);
			this.b_accept.Name = "b_accept";
			this.b_accept.Size = new System.Drawing.Size(60, 24);
			this.b_accept.TabIndex = 0;
			this.b_accept.Text = "ok";
			this.b_accept.UseVisualStyleBackColor = false;
			this.b_accept.Click += new System.EventHandler(this.b_accept_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 66F));
			this.tableLayoutPanel1.Controls.Add(this.b_ColorChange, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.l_result, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.label1, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.b_accept, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.b_cancel, 2, 2);
			this.tableLayoutPanel1.Cursor = System.Windows.Forms.Cursors.SizeAll;
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(473, 290);
			this.tableLayoutPanel1.TabIndex = 1;
			this.tableLayoutPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.tableLayoutPanel1_Paint);
			this.tableLayoutPanel1.DoubleClick += new System.EventHandler(this.tableLayoutPanel1_DoubleClick);
			this.tableLayoutPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tableLayoutPanel1_MouseDown);
			this.tableLayoutPanel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tableLayoutPanel1_MouseMove);
			this.tableLayoutPanel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tableLayoutPanel1_MouseUp);
			// 
			// b_ColorChange
			// 
			this.b_ColorChange.Cursor = System.Windows.Forms.Cursors.Hand;
			this.b_ColorChange.Location = new System.Drawing.Point(3, 3);
			this.b_ColorChange.Name = "b_ColorChange";
			this.b_ColorChange.Size = new System.Drawing.Size(114, 23);
			this.b_ColorChange.TabIndex = 3;
			this.b_ColorChange.Text = "toggle color";
			this.b_ColorChange.UseVisualStyleBackColor = true;
			this.b_ColorChange.Click += new System.EventHandler(this.b_ColorChange_Click);
			// 
			// l_result
			// 
			this.l_result.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.l_result.Cursor = System.Windows.Forms.Cursors.Default;
			this.l_result.Location = new System.Drawing.Point(123, 265);
			this.l_result.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
			this.l_result.Name = "l_result";
			this.l_result.Size = new System.Drawing.Size(281, 16);
			this.l_result.TabIndex = 2;
			this.l_result.Text = "label1";
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 4;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.Controls.Add(this.b_upperLeft, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.b_upperRight, 2, 1);
			this.tableLayoutPanel2.Controls.Add(this.b_lowerLeft, 1, 2);
			this.tableLayoutPanel2.Controls.Add(this.b_lowerRight, 2, 2);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(120, 80);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 4;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(287, 180);
			this.tableLayoutPanel2.TabIndex = 5;
			this.tableLayoutPanel2.DoubleClick += new System.EventHandler(this.tableLayoutPanel2_DoubleClick);
			this.tableLayoutPanel2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tableLayoutPanel2_MouseDown);
			this.tableLayoutPanel2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tableLayoutPanel2_MouseMove);
			this.tableLayoutPanel2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tableLayoutPanel2_MouseUp);
			// 
			// b_upperLeft
			// 
			this.b_upperLeft.BackColor = System.Drawing.SystemColors.Menu;
			this.b_upperLeft.Cursor = System.Windows.Forms.Cursors.Hand;
			this.b_upperLeft.Dock = System.Windows.Forms.DockStyle.Fill;
			this.b_upperLeft.Location = new System.Drawing.Point(66, 63);
			this.b_upperLeft.Name = "b_upperLeft";
			this.b_upperLeft.Size = new System.Drawing.Size(74, 24);
			this.b_upperLeft.TabIndex = 0;
			this.b_upperLeft.Text = "upper left";
			this.b_upperLeft.UseVisualStyleBackColor = false;
			this.b_upperLeft.Click += new System.EventHandler(this.b_upperLeft_Click);
			// 
			// b_upperRight
			// 
			this.b_upperRight.BackColor = System.Drawing.SystemColors.Control;
			this.b_upperRight.Cursor = System.Windows.Forms.Cursors.Hand;
			this.b_upperRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.b_upperRight.Location = new System.Drawing.Point(146, 63);
			this.b_upperRight.Name = "b_upperRight";
			this.b_upperRight.Size = new System.Drawing.Size(74, 24);
			this.b_upperRight.TabIndex = 1;
			this.b_upperRight.Text = "upper right";
			this.b_upperRight.UseVisualStyleBackColor = false;
			this.b_upperRight.Click += new System.EventHandler(this.b_upperRight_Click);
			// 
			// b_lowerLeft
			// 
			this.b_lowerLeft.BackColor = System.Drawing.SystemColors.Control;
			this.b_lowerLeft.Cursor = System.Windows.Forms.Cursors.Hand;
			this.b_lowerLeft.Dock = System.Windows.Forms.DockStyle.Fill;
			this.b_lowerLeft.Location = new System.Drawing.Point(66, 93);
			this.b_lowerLeft.Name = "b_lowerLeft";
			this.b_lowerLeft.Size = new System.Drawing.Size(74, 24);
			this.b_lowerLeft.TabIndex = 2;
			this.b_lowerLeft.Text = "lower left";
			this.b_lowerLeft.UseVisualStyleBackColor = false;
			this.b_lowerLeft.Click += new System.EventHandler(this.b_lowerLeft_Click);
			// 
			// b_lowerRight
			// 
			this.b_lowerRight.BackColor = System.Drawing.SystemColors.Control;
			this.b_lowerRight.Cursor = System.Windows.Forms.Cursors.Hand;
			this.b_lowerRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.b_lowerRight.Location = new System.Drawing.Point(146, 93);
			this.b_lowerRight.Name = "b_lowerRight";
			this.b_lowerRight.Size = new System.Drawing.Size(74, 24);
			this.b_lowerRight.TabIndex = 3;
			this.b_lowerRight.Text = "lower right";
			this.b_lowerRight.UseVisualStyleBackColor = false;
			this.b_lowerRight.Click += new System.EventHandler(this.b_lowerRight_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Cursor = System.Windows.Forms.Cursors.Default;
			this.label1.Location = new System.Drawing.Point(123, 7);
			this.label1.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(230, 52);
			this.label1.TabIndex = 6;
			this.label1.Text = "Here you can select a rectangle of the screen.\r\nYou can move the window by drag and drop.  \r\nYou can resize the window at the borders.      \r\nDown below you see the selected area.            ";
			// 
			// b_cancel
			// 
			this.b_cancel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_cancel.Location = new System.Drawing.Point(410, 263);
			this.b_cancel.Name = "b_cancel";
			this.b_cancel.Size = new System.Drawing.Size(60, 23);
			this.b_cancel.TabIndex = 4;
			this.b_cancel.Text = "cancel";
			this.b_cancel.UseVisualStyleBackColor = true;
			// 
			// RectangleSelectionDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.ClientSize = new System.Drawing.Size(473, 290);
			this.Controls.Add(this.tableLayoutPanel1);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(100, 100);
			this.Name = "RectangleSelectionDialog";
			this.Text = "Select desired rectangle of screen";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.RectangleSelectionDialog_Load);
			this.Move += new System.EventHandler(this.RectangleSelectionDialog_Move);
			this.Resize += new System.EventHandler(this.RectangleSelectionDialog_Resize);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.Button b_accept;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label l_result;
		private System.Windows.Forms.Button b_ColorChange;
		private System.Windows.Forms.Button b_cancel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Button b_upperLeft;
		private System.Windows.Forms.Button b_upperRight;
		private System.Windows.Forms.Button b_lowerLeft;
		private System.Windows.Forms.Button b_lowerRight;
		private System.Windows.Forms.Label label1;
	}
}
