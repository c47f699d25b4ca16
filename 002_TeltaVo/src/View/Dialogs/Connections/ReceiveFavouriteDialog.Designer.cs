namespace TeltaVo.View.Dialogs.Connections
{
    partial class ReceiveFavouriteDialog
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
            this.tb_info = new System.Windows.Forms.TextBox();
            this.b_add = new System.Windows.Forms.Button();
            this.b_play = new System.Windows.Forms.Button();
            this.b_close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.tb_info.Location = new System.Drawing.Point(12, 12);
            this.tb_info.Multiline = true;
            this.tb_info.ReadOnly = true;
            this.tb_info.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_info.Size = new System.Drawing.Size(330, 120);
            this.tb_info.TabStop = false;
            this.b_add.Location = new System.Drawing.Point(12, 140);
            this.b_add.Size = new System.Drawing.Size(110, 23);
            this.b_add.TabIndex = 0;
            this.b_add.Text = "add to favourites";
            this.b_add.Click += new System.EventHandler(this.b_add_Click);
            this.b_play.Location = new System.Drawing.Point(128, 140);
            this.b_play.Size = new System.Drawing.Size(75, 23);
            this.b_play.TabIndex = 1;
            this.b_play.Text = "play";
            this.b_play.Click += new System.EventHandler(this.b_play_Click);
            this.b_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_close.Click += (s, e) => this.Close();
            this.b_close.Location = new System.Drawing.Point(267, 140);
            this.b_close.Size = new System.Drawing.Size(75, 23);
            this.b_close.TabIndex = 2;
            this.b_close.Text = "close";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_close;
            this.ClientSize = new System.Drawing.Size(354, 175);
            this.Controls.Add(this.tb_info);
            this.Controls.Add(this.b_add);
            this.Controls.Add(this.b_play);
            this.Controls.Add(this.b_close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReceiveFavouriteDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Favourite received";
            this.Load += new System.EventHandler(this.ReceiveFavouriteDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox tb_info;
        private System.Windows.Forms.Button b_add;
        private System.Windows.Forms.Button b_play;
        private System.Windows.Forms.Button b_close;
    }
}
