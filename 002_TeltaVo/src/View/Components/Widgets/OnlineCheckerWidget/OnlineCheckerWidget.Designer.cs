namespace TeltaVo.View.Components.Widgets.OnlineCheckerWidget
{
    partial class OnlineCheckerWidget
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
            this.pb_status = new System.Windows.Forms.PictureBox();
            this.l_name = new System.Windows.Forms.Label();
            this.l_status = new System.Windows.Forms.Label();
            this.b_play = new TeltaVo.View.Controls.FlatButton();
            this.b_settings = new TeltaVo.View.Controls.FlatButton();
            this.t_check = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pb_status)).BeginInit();
            this.SuspendLayout();
            this.pb_status.Location = new System.Drawing.Point(3, 5);
            this.pb_status.Size = new System.Drawing.Size(16, 16);
            this.pb_status.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.l_name.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.l_name.AutoEllipsis = true;
            this.l_name.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.l_name.Location = new System.Drawing.Point(22, 5);
            this.l_name.Size = new System.Drawing.Size(104, 16);
            this.l_status.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.l_status.AutoEllipsis = true;
            this.l_status.Location = new System.Drawing.Point(3, 25);
            this.l_status.Size = new System.Drawing.Size(123, 16);
            this.b_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.b_play.Image = global::TeltaVo.Properties.Resources.Status_Play;
            this.b_play.Location = new System.Drawing.Point(130, 5);
            this.b_play.Size = new System.Drawing.Size(24, 24);
            this.b_play.TabIndex = 0;
            this.b_play.Click += new System.EventHandler(this.b_play_Click);
            this.b_settings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.b_settings.Image = global::TeltaVo.Properties.Resources.Settings;
            this.b_settings.Location = new System.Drawing.Point(158, 5);
            this.b_settings.Size = new System.Drawing.Size(24, 24);
            this.b_settings.TabIndex = 1;
            this.b_settings.Click += new System.EventHandler(this.b_settings_Click);
            this.t_check.Tick += new System.EventHandler(this.t_check_Tick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pb_status);
            this.Controls.Add(this.l_name);
            this.Controls.Add(this.l_status);
            this.Controls.Add(this.b_play);
            this.Controls.Add(this.b_settings);
            this.Name = "OnlineCheckerWidget";
            this.Size = new System.Drawing.Size(186, 48);
            this.Load += new System.EventHandler(this.OnlineCheckerWidget_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pb_status)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox pb_status;
        private System.Windows.Forms.Label l_name;
        private System.Windows.Forms.Label l_status;
        private TeltaVo.View.Controls.FlatButton b_play;
        private TeltaVo.View.Controls.FlatButton b_settings;
        private System.Windows.Forms.Timer t_check;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
