namespace TeltaVo.View.Components
{
    partial class DownloadSettings_GUI
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cb_RemoveEntryAfterDownload = new System.Windows.Forms.CheckBox();
            this.l_subtitle = new System.Windows.Forms.Label();
            this.tb_preferredDownloadLan = new System.Windows.Forms.TextBox();
            this.cb_Automerge = new System.Windows.Forms.CheckBox();
            this.p_proxy = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.l_proxy = new System.Windows.Forms.Label();
            this.tb_proxy = new System.Windows.Forms.TextBox();
            this.tb_port = new System.Windows.Forms.TextBox();
            this.l_host = new System.Windows.Forms.Label();
            this.l_Port = new System.Windows.Forms.Label();
            this.cb_useProxy = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.nUD_maxParallelConverts = new System.Windows.Forms.NumericUpDown();
            this.l_maximumParallelDownloads = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.nUD_maxParallelDownloads = new System.Windows.Forms.NumericUpDown();
            this.cb_insertSubttitles = new System.Windows.Forms.CheckBox();
            this.l_subtitleInfo = new System.Windows.Forms.Label();
            this.p_proxy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_maxParallelConverts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_maxParallelDownloads)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 30000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // cb_RemoveEntryAfterDownload
            // 
            this.cb_RemoveEntryAfterDownload.AutoSize = true;
            this.cb_RemoveEntryAfterDownload.Location = new System.Drawing.Point(24, 216);
            this.cb_RemoveEntryAfterDownload.Name = "cb_RemoveEntryAfterDownload";
            this.cb_RemoveEntryAfterDownload.Size = new System.Drawing.Size(226, 17);
            this.cb_RemoveEntryAfterDownload.TabIndex = 58;
            this.cb_RemoveEntryAfterDownload.Text = "Remove playlistentry after batch download";
            this.toolTip1.SetToolTip(this.cb_RemoveEntryAfterDownload, "If checked, all playlistentries of a batch download/convert will be removed after" +
        " being finished.\r\nIf the entry is still used otherwise, like being played it wil" +
        "l be kept.");
            this.cb_RemoveEntryAfterDownload.UseVisualStyleBackColor = true;
            this.cb_RemoveEntryAfterDownload.CheckedChanged += new System.EventHandler(this.cb_alwaysOnTop_CheckedChanged);
            // 
            // l_subtitle
            // 
            this.l_subtitle.AutoSize = true;
            this.l_subtitle.Location = new System.Drawing.Point(21, 371);
            this.l_subtitle.Name = "l_subtitle";
            this.l_subtitle.Size = new System.Drawing.Size(127, 13);
            this.l_subtitle.TabIndex = 78;
            this.l_subtitle.Text = "Preferred language code:";
            this.toolTip1.SetToolTip(this.l_subtitle, "The two digit language code (en for english, \r\nfr for french and so on) of the pr" +
        "eferred\r\nsubtitle language. Leave blank to use default \r\nlanguage (most likely eng" +
        "lish).");
            this.l_subtitle.Visible = false;
            // 
            // tb_preferredDownloadLan
            // 
            this.tb_preferredDownloadLan.Location = new System.Drawing.Point(151, 368);
            this.tb_preferredDownloadLan.Name = "tb_preferredDownloadLan";
            this.tb_preferredDownloadLan.Size = new System.Drawing.Size(189, 20);
            this.tb_preferredDownloadLan.TabIndex = 79;
            this.toolTip1.SetToolTip(this.tb_preferredDownloadLan, "The two digit language code (en for english,  de for german and so on)\r\nIf none" +
        " set the default language, most likley the language of the video\'s\r\naudio will be" +
        " used.\r\n");
            this.tb_preferredDownloadLan.Visible = false;
            this.tb_preferredDownloadLan.TextChanged += new System.EventHandler(this.tb_preferredDownloadLan_TextChanged);
            // 
            // cb_Automerge
            // 
            this.cb_Automerge.AutoSize = true;
            this.cb_Automerge.Location = new System.Drawing.Point(23, 25);
            this.cb_Automerge.Name = "cb_Automerge";
            this.cb_Automerge.Size = new System.Drawing.Size(345, 17);
            this.cb_Automerge.TabIndex = 82;
            this.cb_Automerge.Text = "Automatically merge separated audio and video tracks on donwload";
            this.toolTip1.SetToolTip(this.cb_Automerge, "If this is checked the dialog that asks if you want to save a split stream,\r\nconsi" +
        "sting of spearated audio and video tracks, will not be shown and the\r\ndownload t" +
        "he tracks will always be merged.");
            this.cb_Automerge.UseVisualStyleBackColor = true;
            this.cb_Automerge.CheckedChanged += new System.EventHandler(this.cb_Automerge_CheckedChanged);
            // 
            // p_proxy
            // 
            this.p_proxy.Controls.Add(this.label3);
            this.p_proxy.Controls.Add(this.l_proxy);
            this.p_proxy.Controls.Add(this.tb_proxy);
            this.p_proxy.Controls.Add(this.tb_port);
            this.p_proxy.Controls.Add(this.l_host);
            this.p_proxy.Controls.Add(this.l_Port);
            this.p_proxy.Location = new System.Drawing.Point(23, 86);
            this.p_proxy.Name = "p_proxy";
            this.p_proxy.Size = new System.Drawing.Size(316, 71);
            this.p_proxy.TabIndex = 77;
            this.p_proxy.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 52);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(281, 13);
            this.label3.TabIndex = 76;
            this.label3.Text = "You might need to restart TeltaVo to apply changes.";
            // 
            // l_proxy
            // 
            this.l_proxy.AutoSize = true;
            this.l_proxy.Location = new System.Drawing.Point(3, 0);
            this.l_proxy.Name = "l_proxy";
            this.l_proxy.Size = new System.Drawing.Size(305, 26);
            this.l_proxy.TabIndex = 71;
            this.l_proxy.Text = "Here you can set a proxy for TeltaVo and used programs.\r\nOnly http proxies ar" +
    "e supported.";
            // 
            // tb_proxy
            // 
            this.tb_proxy.Location = new System.Drawing.Point(41, 29);
            this.tb_proxy.Name = "tb_proxy";
            this.tb_proxy.Size = new System.Drawing.Size(145, 20);
            this.tb_proxy.TabIndex = 72;
            this.tb_proxy.TextChanged += new System.EventHandler(this.tb_proxy_TextChanged);
            // 
            // tb_port
            // 
            this.tb_port.Location = new System.Drawing.Point(235, 29);
            this.tb_port.Name = "tb_port";
            this.tb_port.Size = new System.Drawing.Size(53, 20);
            this.tb_port.TabIndex = 75;
            this.tb_port.TextChanged += new System.EventHandler(this.tb_port_TextChanged);
            // 
            // l_host
            // 
            this.l_host.AutoSize = true;
            this.l_host.Location = new System.Drawing.Point(3, 32);
            this.l_host.Name = "l_host";
            this.l_host.Size = new System.Drawing.Size(32, 13);
            this.l_host.TabIndex = 73;
            this.l_host.Text = "Host:";
            // 
            // l_Port
            // 
            this.l_Port.AutoSize = true;
            this.l_Port.Location = new System.Drawing.Point(203, 32);
            this.l_Port.Name = "l_Port";
            this.l_Port.Size = new System.Drawing.Size(29, 13);
            this.l_Port.TabIndex = 74;
            this.l_Port.Text = "Port:";
            // 
            // cb_useProxy
            // 
            this.cb_useProxy.AutoSize = true;
            this.cb_useProxy.Location = new System.Drawing.Point(23, 63);
            this.cb_useProxy.Name = "cb_useProxy";
            this.cb_useProxy.Size = new System.Drawing.Size(183, 17);
            this.cb_useProxy.TabIndex = 76;
            this.cb_useProxy.Text = "Use a proxy server for downloads";
            this.cb_useProxy.UseVisualStyleBackColor = true;
            this.cb_useProxy.CheckedChanged += new System.EventHandler(this.cb_useProxy_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(90, 267);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(177, 13);
            this.label2.TabIndex = 70;
            this.label2.Text = "Maximum parallel batch conversions";
            // 
            // nUD_maxParallelConverts
            // 
            this.nUD_maxParallelConverts.Location = new System.Drawing.Point(24, 265);
            this.nUD_maxParallelConverts.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nUD_maxParallelConverts.Name = "nUD_maxParallelConverts";
            this.nUD_maxParallelConverts.Size = new System.Drawing.Size(60, 20);
            this.nUD_maxParallelConverts.TabIndex = 69;
            this.nUD_maxParallelConverts.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.nUD_maxParallelConverts.ValueChanged += new System.EventHandler(this.nUD_maxParallelConverts_ValueChanged);
            // 
            // l_maximumParallelDownloads
            // 
            this.l_maximumParallelDownloads.AutoSize = true;
            this.l_maximumParallelDownloads.Location = new System.Drawing.Point(90, 241);
            this.l_maximumParallelDownloads.Name = "l_maximumParallelDownloads";
            this.l_maximumParallelDownloads.Size = new System.Drawing.Size(171, 13);
            this.l_maximumParallelDownloads.TabIndex = 68;
            this.l_maximumParallelDownloads.Text = "Maximum parallel batch downloads";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 174);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(324, 39);
            this.label1.TabIndex = 67;
            this.label1.Text = "Batchdownload settings:\r\nA batch download is started by selecting multiple playl" +
    "istentries and \r\ndownloading/converting them together via the context menu.\r\n";
            // 
            // nUD_maxParallelDownloads
            // 
            this.nUD_maxParallelDownloads.Location = new System.Drawing.Point(24, 239);
            this.nUD_maxParallelDownloads.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nUD_maxParallelDownloads.Name = "nUD_maxParallelDownloads";
            this.nUD_maxParallelDownloads.Size = new System.Drawing.Size(60, 20);
            this.nUD_maxParallelDownloads.TabIndex = 66;
            this.nUD_maxParallelDownloads.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.nUD_maxParallelDownloads.ValueChanged += new System.EventHandler(this.nud_PreviewWindowmaxheight_ValueChanged);
            // 
            // cb_insertSubttitles
            // 
            this.cb_insertSubttitles.AutoSize = true;
            this.cb_insertSubttitles.Location = new System.Drawing.Point(24, 305);
            this.cb_insertSubttitles.Name = "cb_insertSubttitles";
            this.cb_insertSubttitles.Size = new System.Drawing.Size(341, 17);
            this.cb_insertSubttitles.TabIndex = 80;
            this.cb_insertSubttitles.Text = "Add subtitles to downloaded and  converter streams (Youtube only)";
            this.cb_insertSubttitles.UseVisualStyleBackColor = true;
            this.cb_insertSubttitles.CheckedChanged += new System.EventHandler(this.cb_insertSubttitles_CheckedChanged);
            // 
            // l_subtitleInfo
            // 
            this.l_subtitleInfo.AutoSize = true;
            this.l_subtitleInfo.Location = new System.Drawing.Point(42, 325);
            this.l_subtitleInfo.Name = "l_subtitleInfo";
            this.l_subtitleInfo.Size = new System.Drawing.Size(318, 39);
            this.l_subtitleInfo.TabIndex = 81;
            this.l_subtitleInfo.Text = "Keep in mind: Subtitles are only included, into the downloaded file,\r\nif a conver" +
    "sation is done (for example when using download and\r\nmerge)";
            this.l_subtitleInfo.Visible = false;
            // 
            // DownloadSettings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cb_Automerge);
            this.Controls.Add(this.l_subtitleInfo);
            this.Controls.Add(this.cb_insertSubttitles);
            this.Controls.Add(this.tb_preferredDownloadLan);
            this.Controls.Add(this.l_subtitle);
            this.Controls.Add(this.p_proxy);
            this.Controls.Add(this.cb_useProxy);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.nUD_maxParallelConverts);
            this.Controls.Add(this.l_maximumParallelDownloads);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.nUD_maxParallelDownloads);
            this.Controls.Add(this.cb_RemoveEntryAfterDownload);
            this.Name = "DownloadSettings_GUI";
            this.Size = new System.Drawing.Size(390, 392);
            this.p_proxy.ResumeLayout(false);
            this.p_proxy.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_maxParallelConverts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_maxParallelDownloads)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cb_RemoveEntryAfterDownload;
        private System.Windows.Forms.NumericUpDown nUD_maxParallelDownloads;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label l_maximumParallelDownloads;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown nUD_maxParallelConverts;
        private System.Windows.Forms.Label l_proxy;
        private System.Windows.Forms.TextBox tb_proxy;
        private System.Windows.Forms.Label l_host;
        private System.Windows.Forms.Label l_Port;
        private System.Windows.Forms.TextBox tb_port;
        private System.Windows.Forms.CheckBox cb_useProxy;
        private System.Windows.Forms.Panel p_proxy;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label l_subtitle;
        private System.Windows.Forms.TextBox tb_preferredDownloadLan;
        private System.Windows.Forms.CheckBox cb_insertSubttitles;
        private System.Windows.Forms.Label l_subtitleInfo;
        private System.Windows.Forms.CheckBox cb_Automerge;
    }
}
