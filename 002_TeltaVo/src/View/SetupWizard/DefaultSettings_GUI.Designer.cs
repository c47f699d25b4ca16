namespace TeltaVo.View.SetupWizard
{
    partial class DefaultSettings_GUI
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
            this.l_heading = new System.Windows.Forms.Label();
            this.l_info = new System.Windows.Forms.Label();
            this.cb_playDirectly = new System.Windows.Forms.CheckBox();
            this.cb_history = new System.Windows.Forms.CheckBox();
            this.cb_clipboard = new System.Windows.Forms.CheckBox();
            this.cb_darkTheme = new System.Windows.Forms.CheckBox();
            this.cb_alwaysOnTop = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // l_heading
            // 
            this.l_heading.AutoSize = true;
            this.l_heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_heading.Location = new System.Drawing.Point(3, 9);
            this.l_heading.Name = "l_heading";
            this.l_heading.Size = new System.Drawing.Size(130, 20);
            this.l_heading.TabIndex = 0;
            this.l_heading.Text = "Default settings";
            // 
            // l_info
            // 
            this.l_info.AutoSize = true;
            this.l_info.Location = new System.Drawing.Point(4, 38);
            this.l_info.Name = "l_info";
            this.l_info.Size = new System.Drawing.Size(300, 13);
            this.l_info.TabIndex = 1;
            this.l_info.Text = "Choose how TeltaVo behaves. All settings can be changed later.";
            // 
            // cb_playDirectly
            // 
            this.cb_playDirectly.AutoSize = true;
            this.cb_playDirectly.Location = new System.Drawing.Point(7, 70);
            this.cb_playDirectly.Name = "cb_playDirectly";
            this.cb_playDirectly.Size = new System.Drawing.Size(250, 17);
            this.cb_playDirectly.TabIndex = 2;
            this.cb_playDirectly.Text = "Directly play added entries";
            this.cb_playDirectly.UseVisualStyleBackColor = true;
            this.cb_playDirectly.CheckedChanged += new System.EventHandler(this.setValues);
            // 
            // cb_history
            // 
            this.cb_history.AutoSize = true;
            this.cb_history.Location = new System.Drawing.Point(7, 98);
            this.cb_history.Name = "cb_history";
            this.cb_history.Size = new System.Drawing.Size(250, 17);
            this.cb_history.TabIndex = 3;
            this.cb_history.Text = "Add resolved urls to history";
            this.cb_history.UseVisualStyleBackColor = true;
            this.cb_history.CheckedChanged += new System.EventHandler(this.setValues);
            // 
            // cb_clipboard
            // 
            this.cb_clipboard.AutoSize = true;
            this.cb_clipboard.Location = new System.Drawing.Point(7, 126);
            this.cb_clipboard.Name = "cb_clipboard";
            this.cb_clipboard.Size = new System.Drawing.Size(250, 17);
            this.cb_clipboard.TabIndex = 4;
            this.cb_clipboard.Text = "Add links from clipboard";
            this.cb_clipboard.UseVisualStyleBackColor = true;
            this.cb_clipboard.CheckedChanged += new System.EventHandler(this.setValues);
            // 
            // cb_darkTheme
            // 
            this.cb_darkTheme.AutoSize = true;
            this.cb_darkTheme.Location = new System.Drawing.Point(7, 154);
            this.cb_darkTheme.Name = "cb_darkTheme";
            this.cb_darkTheme.Size = new System.Drawing.Size(250, 17);
            this.cb_darkTheme.TabIndex = 5;
            this.cb_darkTheme.Text = "Use dark theme";
            this.cb_darkTheme.UseVisualStyleBackColor = true;
            this.cb_darkTheme.CheckedChanged += new System.EventHandler(this.setValues);
            // 
            // cb_alwaysOnTop
            // 
            this.cb_alwaysOnTop.AutoSize = true;
            this.cb_alwaysOnTop.Location = new System.Drawing.Point(7, 182);
            this.cb_alwaysOnTop.Name = "cb_alwaysOnTop";
            this.cb_alwaysOnTop.Size = new System.Drawing.Size(250, 17);
            this.cb_alwaysOnTop.TabIndex = 6;
            this.cb_alwaysOnTop.Text = "Keep the main window always on top";
            this.cb_alwaysOnTop.UseVisualStyleBackColor = true;
            this.cb_alwaysOnTop.CheckedChanged += new System.EventHandler(this.setValues);
            // 
            // DefaultSettings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cb_playDirectly);
            this.Controls.Add(this.cb_history);
            this.Controls.Add(this.cb_clipboard);
            this.Controls.Add(this.cb_darkTheme);
            this.Controls.Add(this.cb_alwaysOnTop);
            this.Controls.Add(this.l_info);
            this.Controls.Add(this.l_heading);
            this.Name = "DefaultSettings_GUI";
            this.Size = new System.Drawing.Size(440, 370);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label l_heading;
        private System.Windows.Forms.Label l_info;
        private System.Windows.Forms.CheckBox cb_playDirectly;
        private System.Windows.Forms.CheckBox cb_history;
        private System.Windows.Forms.CheckBox cb_clipboard;
        private System.Windows.Forms.CheckBox cb_darkTheme;
        private System.Windows.Forms.CheckBox cb_alwaysOnTop;
    }
}
