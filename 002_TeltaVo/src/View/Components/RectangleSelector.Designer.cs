namespace TeltaVo.View.Components
{
    partial class RectangleSelector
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
            this.components = new System.ComponentModel.Container();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_X = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_Y = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_width = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tb_height = new System.Windows.Forms.TextBox();
            this.b_RectangleSelector = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.tb_X);
            this.flowLayoutPanel1.Controls.Add(this.label2);
            this.flowLayoutPanel1.Controls.Add(this.tb_Y);
            this.flowLayoutPanel1.Controls.Add(this.label3);
            this.flowLayoutPanel1.Controls.Add(this.tb_width);
            this.flowLayoutPanel1.Controls.Add(this.label4);
            this.flowLayoutPanel1.Controls.Add(this.tb_height);
            this.flowLayoutPanel1.Controls.Add(this.b_RectangleSelector);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(370, 37);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.label1.Size = new System.Drawing.Size(17, 19);
            this.label1.TabIndex = 0;
            this.label1.Text = "X:";
            // 
            // tb_X
            // 
            this.tb_X.Location = new System.Drawing.Point(23, 3);
            this.tb_X.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tb_X.MaxLength = 5;
            this.tb_X.Name = "tb_X";
            this.tb_X.Size = new System.Drawing.Size(40, 20);
            this.tb_X.TabIndex = 1;
            this.toolTip1.SetToolTip(this.tb_X, "The horizontal position of the windows upper left corner");
            this.tb_X.TextChanged += new System.EventHandler(this.tb_X_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(66, 0);
            this.label2.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(5, 6, 0, 0);
            this.label2.Size = new System.Drawing.Size(22, 19);
            this.label2.TabIndex = 2;
            this.label2.Text = "Y:";
            // 
            // tb_Y
            // 
            this.tb_Y.Location = new System.Drawing.Point(91, 3);
            this.tb_Y.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tb_Y.MaxLength = 5;
            this.tb_Y.Name = "tb_Y";
            this.tb_Y.Size = new System.Drawing.Size(40, 20);
            this.tb_Y.TabIndex = 3;
            this.toolTip1.SetToolTip(this.tb_Y, "The vertical position of the windows upper left corner");
            this.tb_Y.TextChanged += new System.EventHandler(this.tb_Y_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(134, 0);
            this.label3.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(5, 6, 0, 0);
            this.label3.Size = new System.Drawing.Size(40, 19);
            this.label3.TabIndex = 4;
            this.label3.Text = "width:";
            // 
            // tb_width
            // 
            this.tb_width.Location = new System.Drawing.Point(177, 3);
            this.tb_width.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tb_width.MaxLength = 5;
            this.tb_width.Name = "tb_width";
            this.tb_width.Size = new System.Drawing.Size(40, 20);
            this.tb_width.TabIndex = 5;
            this.toolTip1.SetToolTip(this.tb_width, "The width of the window");
            this.tb_width.TextChanged += new System.EventHandler(this.tb_width_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(220, 0);
            this.label4.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label4.Name = "label4";
            this.label4.Padding = new System.Windows.Forms.Padding(5, 6, 0, 0);
            this.label4.Size = new System.Drawing.Size(44, 19);
            this.label4.TabIndex = 6;
            this.label4.Text = "height:";
            // 
            // tb_height
            // 
            this.tb_height.Location = new System.Drawing.Point(267, 3);
            this.tb_height.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.tb_height.MaxLength = 5;
            this.tb_height.Name = "tb_height";
            this.tb_height.Size = new System.Drawing.Size(40, 20);
            this.tb_height.TabIndex = 7;
            this.toolTip1.SetToolTip(this.tb_height, "The height of the window");
            this.tb_height.TextChanged += new System.EventHandler(this.tb_height_TextChanged);
            // 
            // b_RectangleSelector
            // 
            this.b_RectangleSelector.BackColor = System.Drawing.Color.White;
            this.b_RectangleSelector.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_RectangleSelector.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_RectangleSelector.Image = global::TeltaVo.Properties.Resources.Rectangle;
            this.b_RectangleSelector.Location = new System.Drawing.Point(310, 0);
            this.b_RectangleSelector.Margin = new System.Windows.Forms.Padding(0);
            this.b_RectangleSelector.Name = "b_RectangleSelector";
            this.b_RectangleSelector.Size = new System.Drawing.Size(24, 24);
            this.b_RectangleSelector.TabIndex = 28;
            this.toolTip1.SetToolTip(this.b_RectangleSelector, "click here to select the window position and size with a dialog");
            this.b_RectangleSelector.UseVisualStyleBackColor = false;
            this.b_RectangleSelector.Click += new System.EventHandler(this.b_RectangleSelector_Click);
            // 
            // RectangleSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "RectangleSelector";
            this.Size = new System.Drawing.Size(370, 37);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_X;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tb_Y;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tb_width;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tb_height;
        private System.Windows.Forms.Button b_RectangleSelector;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
