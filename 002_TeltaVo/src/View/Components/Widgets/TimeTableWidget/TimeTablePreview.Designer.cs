namespace TeltaVo.View.Components.Widgets.TimeTableWidget
{
    partial class TimeTablePreview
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
            this.l_title = new System.Windows.Forms.Label();
            this.b_play = new TeltaVo.View.Controls.FlatButton();
            this.b_settings = new TeltaVo.View.Controls.FlatButton();
            this.lv_entries = new System.Windows.Forms.ListView();
            this.col_time = new System.Windows.Forms.ColumnHeader();
            this.col_title = new System.Windows.Forms.ColumnHeader();
            this.il_tags = new System.Windows.Forms.ImageList(this.components);
            this.t_update = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.l_title.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.l_title.AutoEllipsis = true;
            this.l_title.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.l_title.Location = new System.Drawing.Point(3, 7);
            this.l_title.Size = new System.Drawing.Size(122, 16);
            this.b_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.b_play.Image = global::TeltaVo.Properties.Resources.Status_Play;
            this.b_play.Location = new System.Drawing.Point(130, 3);
            this.b_play.Size = new System.Drawing.Size(24, 24);
            this.b_play.TabIndex = 0;
            this.b_play.Click += new System.EventHandler(this.b_play_Click);
            this.b_settings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.b_settings.Image = global::TeltaVo.Properties.Resources.Settings;
            this.b_settings.Location = new System.Drawing.Point(158, 3);
            this.b_settings.Size = new System.Drawing.Size(24, 24);
            this.b_settings.TabIndex = 1;
            this.b_settings.Click += new System.EventHandler(this.b_settings_Click);
            this.lv_entries.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_entries.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lv_entries.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.col_time, this.col_title });
            this.lv_entries.FullRowSelect = true;
            this.lv_entries.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lv_entries.Location = new System.Drawing.Point(3, 30);
            this.lv_entries.MultiSelect = false;
            this.lv_entries.ShowItemToolTips = true;
            this.lv_entries.Size = new System.Drawing.Size(180, 167);
            this.lv_entries.SmallImageList = this.il_tags;
            this.lv_entries.TabIndex = 2;
            this.lv_entries.View = System.Windows.Forms.View.Details;
            this.lv_entries.DoubleClick += new System.EventHandler(this.lv_entries_DoubleClick);
            this.lv_entries.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lv_entries_MouseClick);
            this.col_time.Width = 70;
            this.col_title.Width = 300;
            this.il_tags.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.il_tags.ImageSize = new System.Drawing.Size(16, 16);
            this.t_update.Tick += new System.EventHandler(this.t_update_Tick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.l_title);
            this.Controls.Add(this.b_play);
            this.Controls.Add(this.b_settings);
            this.Controls.Add(this.lv_entries);
            this.Name = "TimeTablePreview";
            this.Size = new System.Drawing.Size(186, 200);
            this.Load += new System.EventHandler(this.TimeTablePreview_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label l_title;
        private TeltaVo.View.Controls.FlatButton b_play;
        private TeltaVo.View.Controls.FlatButton b_settings;
        private System.Windows.Forms.ListView lv_entries;
        private System.Windows.Forms.ColumnHeader col_time;
        private System.Windows.Forms.ColumnHeader col_title;
        private System.Windows.Forms.ImageList il_tags;
        private System.Windows.Forms.Timer t_update;
    }
}
