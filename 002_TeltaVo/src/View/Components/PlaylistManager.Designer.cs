namespace TeltaVo.View.Components
{
    partial class PlaylistManager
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
            this.dgv_playlist = new System.Windows.Forms.DataGridView();
            this.col_Status = new System.Windows.Forms.DataGridViewImageColumn();
            this.col_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Time = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.timer_refresh = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_playlist)).BeginInit();
            this.SuspendLayout();
            // 
            // dgv_playlist
            // 
            this.dgv_playlist.AllowUserToAddRows = false;
            this.dgv_playlist.AllowUserToDeleteRows = false;
            this.dgv_playlist.AllowUserToResizeRows = false;
            this.dgv_playlist.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_playlist.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_playlist.ColumnHeadersVisible = false;
            this.dgv_playlist.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_Status,
            this.col_Name,
            this.col_Time});
            this.dgv_playlist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_playlist.Location = new System.Drawing.Point(0, 0);
            this.dgv_playlist.Name = "dgv_playlist";
            this.dgv_playlist.ReadOnly = true;
            this.dgv_playlist.RowHeadersVisible = false;
            this.dgv_playlist.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_playlist.Size = new System.Drawing.Size(364, 245);
            this.dgv_playlist.TabIndex = 0;
            this.dgv_playlist.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_playlist_CellDoubleClick);
            this.dgv_playlist.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_playlist_CellMouseDown);
            this.dgv_playlist.SelectionChanged += new System.EventHandler(this.dgv_playlist_SelectionChanged);
            this.dgv_playlist.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgv_playlist_KeyDown);
            // 
            // col_Status
            // 
            this.col_Status.HeaderText = "Status";
            this.col_Status.Name = "col_Status";
            this.col_Status.ReadOnly = true;
            this.col_Status.Width = 24;
            // 
            // col_Name
            // 
            this.col_Name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Name.HeaderText = "Name";
            this.col_Name.Name = "col_Name";
            this.col_Name.ReadOnly = true;
            // 
            // col_Time
            // 
            this.col_Time.HeaderText = "Time";
            this.col_Time.Name = "col_Time";
            this.col_Time.ReadOnly = true;
            this.col_Time.Width = 60;
            // 
            // timer_refresh
            // 
            this.timer_refresh.Interval = 1000;
            this.timer_refresh.Tick += new System.EventHandler(this.timer_refresh_Tick);
            // 
            // PlaylistManager
            // 
            this.Controls.Add(this.dgv_playlist);
            this.Name = "PlaylistManager";
            this.Size = new System.Drawing.Size(364, 245);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_playlist)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dgv_playlist;
        private System.Windows.Forms.DataGridViewImageColumn col_Status;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Name;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Time;
        private System.Windows.Forms.Timer timer_refresh;
    }
}
