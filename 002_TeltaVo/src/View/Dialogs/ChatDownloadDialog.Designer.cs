using System.Drawing;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Download;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Model;
using TeltaVo.View.Controls;

namespace TeltaVo.View.Dialogs
{
    public class ChatDownloadDialog : Form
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
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Programm defined Functions

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChatDownloadDialog));
            this.l_Url = new System.Windows.Forms.Label();
            this.l_Formats = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.ecb_IncludeActions = new EnhancedCheckbox();
            this.ecb_format_custom = new EnhancedCheckbox();
            this.ecb_format_json = new EnhancedCheckbox();
            this.ecb_format_text = new EnhancedCheckbox();
            this.l_CustomFormat = new System.Windows.Forms.Label();
            this.l_destination = new System.Windows.Forms.Label();
            this.ll_wildcardInfopage = new System.Windows.Forms.LinkLabel();
            this.l_status = new System.Windows.Forms.Label();
            this.fb_Start = new FlatButton();
            this.fb_browser = new FlatButton();
            this.ptb_destination = new Components.PlaceholderTextbox();
            this.ptb_customFormat = new Components.PlaceholderTextbox();
            this.ptb_url = new Components.PlaceholderTextbox();
            this.l_noLicense = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // l_Url
            // 
            this.l_Url.AutoSize = true;
            this.l_Url.Location = new System.Drawing.Point(11, 15);
            this.l_Url.Name = "l_Url";
            this.l_Url.Size = new System.Drawing.Size(23, 13);
            this.l_Url.TabIndex = 1;
            this.l_Url.Text = "Url:";
            // 
            // l_Formats
            // 
            this.l_Formats.AutoSize = true;
            this.l_Formats.Location = new System.Drawing.Point(12, 44);
            this.l_Formats.Name = "l_Formats";
            this.l_Formats.Size = new System.Drawing.Size(47, 13);
            this.l_Formats.TabIndex = 4;
            this.l_Formats.Text = "Formats:";
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 30000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // ecb_IncludeActions
            // 
            this.ecb_IncludeActions.AutoSize = true;
            this.ecb_IncludeActions.BackColor = System.Drawing.SystemColors.Control;
            this.ecb_IncludeActions.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ecb_IncludeActions.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ecb_IncludeActions.Location = new System.Drawing.Point(12, 193);
            this.ecb_IncludeActions.Name = "ecb_IncludeActions";
            this.ecb_IncludeActions.Padding = new System.Windows.Forms.Padding(0, 3,0, 0);
            this.ecb_IncludeActions.Size = new System.Drawing.Size(98, 20);
            this.ecb_IncludeActions.TabIndex = 8;
            this.ecb_IncludeActions.Text = "Include actions";
            this.toolTip1.SetToolTip(this.ecb_IncludeActions, "If set service messages like subs and raids are included in the logs.");
            this.ecb_IncludeActions.UseDarkmode = false;
            this.ecb_IncludeActions.UseVisualStyleBackColor = true;
            // 
            // ecb_format_custom
            // 
            this.ecb_format_custom.AutoSize = true;
            this.ecb_format_custom.BackColor = System.Drawing.SystemColors.Control;
            this.ecb_format_custom.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ecb_format_custom.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ecb_format_custom.Location = new System.Drawing.Point(79, 92);
            this.ecb_format_custom.Name = "ecb_format_custom";
            this.ecb_format_custom.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.ecb_format_custom.Size = new System.Drawing.Size(138, 20);
            this.ecb_format_custom.TabIndex = 6;
            this.ecb_format_custom.Text = "Custom message format";
            this.toolTip1.SetToolTip(this.ecb_format_custom, "If set you can create your own custom format for messages via wildcards");
            this.ecb_format_custom.UseDarkmode = false;
            this.ecb_format_custom.UseVisualStyleBackColor = true;
            this.ecb_format_custom.CheckedChanged += new System.EventHandler(this.ecb_format_custom_CheckedChanged);
            // 
            // ecb_format_json
            // 
            this.ecb_format_json.AutoSize = true;
            this.ecb_format_json.BackColor = System.Drawing.SystemColors.Control;
            this.ecb_format_json.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ecb_format_json.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ecb_format_json.Location = new System.Drawing.Point(79, 67);
            this.ecb_format_json.Name = "ecb_format_json";
            this.ecb_format_json.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.ecb_format_json.Size = new System.Drawing.Size(48, 20);
            this.ecb_format_json.TabIndex = 5;
            this.ecb_format_json.Text = "Json";
            this.toolTip1.SetToolTip(this.ecb_format_json, "A .json file with a jaon encoded array of messages including all available infos ");
            this.ecb_format_json.UseDarkmode = false;
            this.ecb_format_json.UseVisualStyleBackColor = true;
            this.ecb_format_json.CheckedChanged += new System.EventHandler(this.ecb_format_json_CheckedChanged);
            // 
            // ecb_format_text
            // 
            this.ecb_format_text.AutoSize = true;
            this.ecb_format_text.BackColor = System.Drawing.SystemColors.Control;
            this.ecb_format_text.Checked = true;
            this.ecb_format_text.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ecb_format_text.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ecb_format_text.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ecb_format_text.Location = new System.Drawing.Point(79, 41);
            this.ecb_format_text.Name = "ecb_format_text";
            this.ecb_format_text.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.ecb_format_text.Size = new System.Drawing.Size(47, 20);
            this.ecb_format_text.TabIndex = 3;
            this.ecb_format_text.Text = "Text";
            this.toolTip1.SetToolTip(this.ecb_format_text, "Raw .txt file with one message per line");
            this.ecb_format_text.UseDarkmode = false;
            this.ecb_format_text.UseVisualStyleBackColor = true;
            this.ecb_format_text.CheckedChanged += new System.EventHandler(this.ecb_format_text_CheckedChanged);
            // 
            // l_CustomFormat
            // 
            this.l_CustomFormat.AutoSize = true;
            this.l_CustomFormat.Location = new System.Drawing.Point(92, 115);
            this.l_CustomFormat.Name = "l_CustomFormat";
            this.l_CustomFormat.Size = new System.Drawing.Size(332, 65);
            this.l_CustomFormat.TabIndex = 9;
            this.l_CustomFormat.Text = resources.GetString("l_CustomFormat.Text");
            this.l_CustomFormat.Visible = false;
            // 
            // l_destination
            // 
            this.l_destination.AutoSize = true;
            this.l_destination.Location = new System.Drawing.Point(11, 222);
            this.l_destination.Name = "l_destination";
            this.l_destination.Size = new System.Drawing.Size(69, 13);
            this.l_destination.TabIndex = 10;
            this.l_destination.Text = "Destionation:";
            // 
            // ll_wildcardInfopage
            // 
            this.ll_wildcardInfopage.AutoSize = true;
            this.ll_wildcardInfopage.Location = new System.Drawing.Point(198, 167);
            this.ll_wildcardInfopage.Name = "ll_wildcardInfopage";
            this.ll_wildcardInfopage.Size = new System.Drawing.Size(69, 13);
            this.ll_wildcardInfopage.TabIndex = 11;
            this.ll_wildcardInfopage.TabStop = true;
            this.ll_wildcardInfopage.Tag = "https://chatlogs.example/support/#wildcards";
            this.ll_wildcardInfopage.Text = "Wildcard info";
            this.ll_wildcardInfopage.Visible = false;
            this.ll_wildcardInfopage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ll_wildcardInfopage_LinkClicked);
            // 
            // l_status
            // 
            this.l_status.AutoSize = true;
            this.l_status.Location = new System.Drawing.Point(11, 258);
            this.l_status.Name = "l_status";
            this.l_status.Size = new System.Drawing.Size(214, 26);
            this.l_status.TabIndex = 15;
            this.l_status.Text = "You can now close this dialog.\r\nChat will be downloaded in the background.";
            this.l_status.Visible = false;
            // 
            // fb_Start
            // 
            this.fb_Start.Cursor = System.Windows.Forms.Cursors.Hand;
            this.fb_Start.Enabled = false;
            this.fb_Start.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.fb_Start.Image = null;
            this.fb_Start.Location = new System.Drawing.Point(305, 258);
            this.fb_Start.Name = "fb_Start";
            this.fb_Start.Size = new System.Drawing.Size(117, 25);
            this.fb_Start.TabIndex = 16;
            this.fb_Start.Text = "Start download";
            this.fb_Start.UseDarkmode = false;
            this.fb_Start.UseVisualStyleBackColor = true;
            this.fb_Start.Click += new System.EventHandler(this.fb_Start_Click);
            // 
            // fb_browser
            // 
            this.fb_browser.Cursor = System.Windows.Forms.Cursors.Hand;
            this.fb_browser.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.fb_browser.Image = null;
            this.fb_browser.Location = new System.Drawing.Point(396, 217);
            this.fb_browser.Name = "fb_browser";
            this.fb_browser.Size = new System.Drawing.Size(28, 23);
            this.fb_browser.TabIndex = 13;
            this.fb_browser.Text = "...";
            this.fb_browser.UseDarkmode = false;
            this.fb_browser.UseVisualStyleBackColor = true;
            this.fb_browser.Click += new System.EventHandler(this.fb_browser_Click);
            // 
            // ptb_destination
            // 
            this.ptb_destination.BackColor = System.Drawing.SystemColors.Window;
            this.ptb_destination.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ptb_destination.Hint = "Destination can be folder or filename";
            this.ptb_destination.Location = new System.Drawing.Point(79, 219);
            this.ptb_destination.Name = "ptb_destination";
            this.ptb_destination.Size = new System.Drawing.Size(311, 20);
            this.ptb_destination.TabIndex = 12;
            this.ptb_destination.UseDarkmode = false;
            this.ptb_destination.TextChanged += new System.EventHandler(this.ptb_destination_TextChanged);
            // 
            // ptb_customFormat
            // 
            this.ptb_customFormat.BackColor = System.Drawing.SystemColors.Window;
            this.ptb_customFormat.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ptb_customFormat.Hint = "Custom format";
            this.ptb_customFormat.Location = new System.Drawing.Point(222, 92);
            this.ptb_customFormat.Name = "ptb_customFormat";
            this.ptb_customFormat.Size = new System.Drawing.Size(202, 20);
            this.ptb_customFormat.TabIndex = 7;
            this.ptb_customFormat.UseDarkmode = false;
            this.ptb_customFormat.Visible = false;
            // 
            // ptb_url
            // 
            this.ptb_url.BackColor = System.Drawing.SystemColors.Window;
            this.ptb_url.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ptb_url.Hint = "Either video or channel Url";
            this.ptb_url.Location = new System.Drawing.Point(40, 12);
            this.ptb_url.Name = "ptb_url";
            this.ptb_url.Size = new System.Drawing.Size(384, 20);
            this.ptb_url.TabIndex = 2;
            this.ptb_url.UseDarkmode = false;
            this.ptb_url.TextChanged += new System.EventHandler(this.ptb_destination_TextChanged);
            // 
            // l_noLicense
            // 
            this.l_noLicense.AutoSize = true;
            this.l_noLicense.Location = new System.Drawing.Point(167, 44);
            this.l_noLicense.Name = "l_noLicense";
            this.l_noLicense.Size = new System.Drawing.Size(255, 26);
            this.l_noLicense.TabIndex = 17;
            this.l_noLicense.Text = "You need a full license to download json and custom\r\nformatted chat logs!";
            this.l_noLicense.Visible = false;
            // 
            // ChatDownloadDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 306);
            this.Controls.Add(this.l_noLicense);
            this.Controls.Add(this.fb_Start);
            this.Controls.Add(this.l_status);
            this.Controls.Add(this.fb_browser);
            this.Controls.Add(this.ptb_destination);
            this.Controls.Add(this.ll_wildcardInfopage);
            this.Controls.Add(this.l_destination);
            this.Controls.Add(this.l_CustomFormat);
            this.Controls.Add(this.ecb_IncludeActions);
            this.Controls.Add(this.ptb_customFormat);
            this.Controls.Add(this.ecb_format_custom);
            this.Controls.Add(this.ecb_format_json);
            this.Controls.Add(this.l_Formats);
            this.Controls.Add(this.ecb_format_text);
            this.Controls.Add(this.ptb_url);
            this.Controls.Add(this.l_Url);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChatDownloadDialog";
            this.Text = "Download Chat";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label l_Url;
        private Components.PlaceholderTextbox ptb_url;
        private EnhancedCheckbox ecb_format_text;
        private Label l_Formats;
        private EnhancedCheckbox ecb_format_json;
        private EnhancedCheckbox ecb_format_custom;
        private Components.PlaceholderTextbox ptb_customFormat;
        private System.Windows.Forms.ToolTip toolTip1;
        private EnhancedCheckbox ecb_IncludeActions;
        private Label l_CustomFormat;
        private Label l_destination;
        private System.Windows.Forms.LinkLabel ll_wildcardInfopage;
        private Components.PlaceholderTextbox ptb_destination;
        private FlatButton fb_browser;
        private Label l_status;
        private FlatButton fb_Start;
        private Label l_noLicense;

        public bool UseDarkmode
        {
            get
            {
                return _useDarkmode;
            }
            set
            {
                _useDarkmode = value;
                ptb_customFormat.UseDarkmode = value;
                ptb_destination.UseDarkmode = value;
                ptb_url.UseDarkmode = value;
                ecb_format_custom.UseDarkmode = value;
                ecb_format_json.UseDarkmode = value;
                ecb_format_text.UseDarkmode = value;
                ecb_IncludeActions.UseDarkmode = value;
                if (value)
                {
                    BackColor = WindowSettings.BackgroundColor_Dark;
                    ForeColor = WindowSettings.ForegroundColor_Dark;
                }
                else
                {
                    BackColor = SystemColors.Control;
                    ForeColor = SystemColors.ControlText;
                    fb_browser.FlatStyle = System.Windows.Forms.FlatStyle.System;
                    fb_Start.FlatStyle = System.Windows.Forms.FlatStyle.System;
                }
            }
        }

        private bool _useDarkmode;
        
        public ChatDownloadDialog(string url = null, string destination = null)
        {
            this.InitializeComponent();
            if(url != null)
            {
                ptb_url.Text = url;
            }
            if(destination != null)
            {
                ptb_destination.Text = destination;
            }
            if(!DesignMode && !TeltaVo.Controller.MainController.licenseManagment.HasFullLicense)
            {
                l_noLicense.Visible = true;
                ecb_format_json.Enabled = false;
                ecb_format_custom.Enabled =false;
            }
        }

        private void checkIfReadyToStart()
        {
            bool startEnabled = false;
            startEnabled = ecb_format_custom.Checked || ecb_format_json.Checked || ecb_format_text.Checked;
            startEnabled &= !string.IsNullOrWhiteSpace(ptb_destination.Text);
            startEnabled &= !string.IsNullOrWhiteSpace(ptb_url.Text);
            fb_Start.Enabled = startEnabled;
        }

        private void ll_wildcardInfopage_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            string targeturl = ll_wildcardInfopage.Tag.ToString(); 
            TeltaVo.Controller.MainController.getInstance().commandQueue.enqueueCommand(new OpenLink(targeturl));
        }

        private void fb_Start_Click(object sender, System.EventArgs e)
        {
            DownloadChat cmd = new DownloadChat();
            string destinationPath = ptb_destination.Text;
            try
            {
                if(System.IO.Directory.Exists(ptb_destination.Text))
                {
                    if(!(ptb_destination.Text.EndsWith("/") || ptb_destination.Text.EndsWith("\\")))
                    {
                        char slashToUse = LansaRio.Common.RunningOnLinux ? '/' : '\\';
                        destinationPath +=  slashToUse;
                    }
                }
            }
            catch(System.Exception)
            {
            }
            cmd.DestinationPath = destinationPath;
            cmd.Url = ptb_url.Text;
            cmd.InformUser = true;
            cmd.IncludeActions = ecb_IncludeActions.Checked;
            if(ecb_format_custom.Checked)
            {
                cmd.CustomFormat = ptb_customFormat.Text;
            }
            cmd.Formats = "";
            if(ecb_format_custom.Checked)
            {
                cmd.Formats = "custom,";
            }
            if(ecb_format_text.Checked)
            {
                cmd.Formats += "text,";
            }
            if(ecb_format_json.Checked)
            {
                cmd.Formats += "json";
            }
            cmd.ParametersAreOk += () =>
            {
                this.BeginInvoke(new System.Action(()=>
                {
                    fb_Start.Enabled = false;
                    fb_browser.Enabled = false;
                    l_status.Visible = true;
                }));
            };
            MainController.getInstance().commandQueue.enqueueCommand(cmd);
        }

        private void fb_browser_Click(object sender, System.EventArgs e)
        {
            FolderBrowserDialog dia = new FolderBrowserDialog();
            if(dia.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ptb_destination.Text = dia.SelectedPath;
            }
        }

        private void ecb_format_custom_CheckedChanged(object sender, System.EventArgs e)
        {
            ptb_customFormat.Visible = ecb_format_custom.Checked;
            l_CustomFormat.Visible = ecb_format_custom.Checked;
            ll_wildcardInfopage.Visible = ecb_format_custom.Checked;
            checkIfReadyToStart();
        }

        private void ecb_format_text_CheckedChanged(object sender, System.EventArgs e)
        {
            checkIfReadyToStart();
        }

        private void ecb_format_json_CheckedChanged(object sender, System.EventArgs e)
        {
            checkIfReadyToStart();
        }

        private void fb_Start_Click_1(object sender, System.EventArgs e)
        {

        }

        private void ptb_destination_TextChanged(object sender, System.EventArgs e)
        {
            checkIfReadyToStart();
        }
    }
}
