namespace TeltaVo.View.Common
{
    partial class HTMLWindow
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
            this.htmlPanel = new TheArtOfDev.HtmlRenderer.WinForms.HtmlPanel();
            this.timer_animation = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // htmlPanel
            // 
            this.htmlPanel.AutoScroll = true;
            this.htmlPanel.BackColor = System.Drawing.SystemColors.Info;
            this.htmlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlPanel.IsContextMenuEnabled = false;
            this.htmlPanel.IsSelectionEnabled = false;
            this.htmlPanel.Location = new System.Drawing.Point(0, 0);
            this.htmlPanel.Name = "htmlPanel";
            this.htmlPanel.Padding = new System.Windows.Forms.Padding(4);
            this.htmlPanel.Size = new System.Drawing.Size(300, 100);
            this.htmlPanel.TabIndex = 0;
            this.htmlPanel.LinkClicked += new System.EventHandler<TheArtOfDev.HtmlRenderer.Core.Entities.HtmlLinkClickedEventArgs>(this.htmlPanel_LinkClicked);
            this.htmlPanel.LinkHovered += new System.EventHandler<HTMLRendererCore.HTML_Element>(this.htmlPanel_LinkHovered);
            this.htmlPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.htmlPanel_MouseDown);
            this.htmlPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.htmlPanel_MouseUp);
            // 
            // timer_animation
            // 
            this.timer_animation.Interval = 15;
            this.timer_animation.Tick += new System.EventHandler(this.timer_animation_Tick);
            // 
            // HTMLWindow
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(300, 100);
            this.Controls.Add(this.htmlPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "HTMLWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        private TheArtOfDev.HtmlRenderer.WinForms.HtmlPanel htmlPanel;
        private System.Windows.Forms.Timer timer_animation;
    }
}
