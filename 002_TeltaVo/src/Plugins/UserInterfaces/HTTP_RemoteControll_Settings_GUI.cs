/*
 * Settings panel for the HTTP remote control interface. Assigning Settings loads an
 * HTTP_RemoteControll_Settings object into the controls, and later edits write straight back into
 * that same object through applySettings. The activate checkbox does more than set a flag: it
 * starts or ends the running interface through the main controller's interface manager. The
 * ignoreChange flag is raised while the code fills controls itself, so their change events neither
 * write half-loaded values back nor start the interface. Every change to the address box redraws a
 * QR code of that address into the picture box.
 */
using QRCoder;
using TeltaVo.Controller;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LansaRio.Net;
using System.Linq;

namespace TeltaVo.Plugins.UserInterfaces
{
    public class HTTP_RemoteControll_Settings_GUI : View.Components.SettingsGUI
    {
        public HTTP_RemoteControll_Settings_GUI()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The object being edited in place; the getter hands back this same reference, so the
        /// caller sees every edit without a separate save step.
        /// </summary>
        private HTTP_RemoteControll_Settings htc_settings;

        /// <summary>
        /// True only while this class sets control values itself; applySettings and
        /// cb_activate_CheckedChanged return at once while it is set.
        /// </summary>
        private bool ignoreChange;

        public override object Settings
        {
            get
            {
                return htc_settings;
            }
            set
            {
                // Throws InvalidCastException if a settings object of another type is assigned.
                htc_settings = (HTTP_RemoteControll_Settings)value;

                SuspendLayout();

                ignoreChange = true;

                cb_activate.Checked = htc_settings.IsActivated;
                // The checkbox follows null versus non-null, so an empty string still counts as a
                // custom root: the box is checked but the path box keeps its old text.
                cb_useCustomHTMLRoot.Checked = htc_settings.CustomHTMLRoot != null;
                if (!String.IsNullOrEmpty(htc_settings.CustomHTMLRoot))
                {
                    tb_rootPath.Text = htc_settings.CustomHTMLRoot;
                }
                InterfacePlugin ip = null;
                // The address is filled in only when an interface under this name is already
                // running; otherwise tb_adress keeps whatever text it had.
                if (MainController.getInstance().interfaceManager.RunningInterfaces.TryGetValue("HTTP remote control", out ip))
                {
                    tb_adress.Text = "http://" + (ip as HTTP_RemoteControll).Adress;
                }

                tb_DownloadFolder.Text = htc_settings.DefaultDownloadFolder;

                ignoreChange = false;

                // The enabled states are set here directly because applySettings, which normally
                // sets them, was suppressed during loading.
                tb_rootPath.Enabled = cb_useCustomHTMLRoot.Checked;
                b_searchFolder.Enabled = cb_useCustomHTMLRoot.Checked;

                ResumeLayout(false);

            }
        }

        /// <summary>
        /// Copies the control values into htc_settings and keeps the root-path controls enabled
        /// only while the custom-root box is checked. Example: checking the box with an empty path
        /// stores "", which a later load shows as checked with an empty box.
        /// </summary>
        private void applySettings()
        {
            if (ignoreChange)
                return;

            if (cb_useCustomHTMLRoot.Checked)
            {
                htc_settings.CustomHTMLRoot = tb_rootPath.Text;
                tb_rootPath.Enabled = true;
                b_searchFolder.Enabled = true;
            }
            else
            {
                // Null rather than empty, so the next load leaves the custom-root box unchecked.
                htc_settings.CustomHTMLRoot = null;
                tb_rootPath.Enabled = false;
                b_searchFolder.Enabled = false;
            }

            // Copied on every call, including calls triggered by the root-path controls.
            htc_settings.DefaultDownloadFolder = tb_DownloadFolder.Text;
        }

        private void cb_activate_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChange)
                return;
            if (((CheckBox)sender).Checked)
            {
                try
                {
                    // startInterface returns the started plugin; IsActivated is set only after the
                    // start call has returned without throwing.
                    var ipi = (HTTP_RemoteControll)MainController.getInstance().interfaceManager.startInterface("HTTP remote control", htc_settings);
                    htc_settings.IsActivated = true;
                    tb_adress.Text = "http://" + ipi.Adress;
                }
                catch (Exception ex)
                {
                    MainController.getInstance().informUser(new Model.Message("Error while starting HTTP Remote", "Error was: " + ex.Message, Model.Message.MessageType.Error));
                    // The checkbox is reset under ignoreChange so that unchecking it does not run
                    // the else branch and end interfaces.
                    ignoreChange = true;
                    cb_activate.Checked = false;
                    htc_settings.IsActivated = false;
                    ignoreChange = false;
                    tb_adress.Text = "";
                }
            }
            else
            {
                // Iterates over a snapshot of the values, so the loop does not rely on the live
                // collection staying unchanged while end() runs.
                foreach (var pl in MainController.getInstance().interfaceManager.RunningInterfaces.Values.ToList())
                {
                    // Every running HTTP_RemoteControll instance is ended, not only the first one
                    // found.
                    if (pl is HTTP_RemoteControll)
                        pl.end();

                }
                htc_settings.IsActivated = false;
                // The empty text disables the browser button and returns before drawing, leaving
                // the picture box as it was.
                tb_adress.Text = "";
            }
        }

        private void b_openBrowser_Click(object sender, EventArgs e)
        {
            Tools.openLinkInBrowser(tb_adress.Text);
        }

        private void cb_useCustomHTMLRoot_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();

        }

        private void tb_rootPath_TextChanged(object sender, EventArgs e)
        {
            applySettings();

        }

        private void b_searchFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                // Setting the text raises tb_rootPath_TextChanged, which saves the path through
                // applySettings.
                tb_rootPath.Text = fbd.SelectedPath;
            }
        }

        /// <summary>
        /// Not guarded by ignoreChange, so the QR code is also drawn while Settings is being
        /// loaded.
        /// </summary>
        private void tb_adress_TextChanged(object sender, EventArgs e)
        {
            var text = ((TextBox)sender).Text;
            b_openBrowser.Enabled = !String.IsNullOrEmpty(text);

            if (String.IsNullOrWhiteSpace(text))
            {
                return;
            }

            // Error-correction level Q is used for the code.
            using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
            using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
            using (QRCode qrCode = new QRCode(qrCodeData))
            {
                // Two pixels per module (libgdiplus draws one-pixel modules wrongly); ResizeImage
                // then scales it to fit the 150×150 box.
                Bitmap qrCodeImage = qrCode.GetGraphic(2);

                pb_QRCode.Image = View.Tools.ResizeImage(qrCodeImage, pb_QRCode.Width, pb_QRCode.Height, false);
            }
        }

        private void b_DefaultFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                // The TextChanged handler carries this path into DefaultDownloadFolder.
                tb_DownloadFolder.Text = fbd.SelectedPath;
            }
        }

        private void tb_DownloadFolder_TextChanged(object sender, EventArgs e)
        {
            applySettings();
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cb_activate;
        private System.Windows.Forms.Button b_openBrowser;
        private System.Windows.Forms.TextBox tb_adress;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cb_useCustomHTMLRoot;
        private System.Windows.Forms.Button b_searchFolder;
        private System.Windows.Forms.TextBox tb_rootPath;
        private System.Windows.Forms.TextBox tb_DownloadFolder;
        private System.Windows.Forms.Button b_DefaultFolder;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox pb_QRCode;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HTTP_RemoteControll_Settings_GUI));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tb_adress = new System.Windows.Forms.TextBox();
            this.cb_activate = new System.Windows.Forms.CheckBox();
            this.cb_useCustomHTMLRoot = new System.Windows.Forms.CheckBox();
            this.tb_DownloadFolder = new System.Windows.Forms.TextBox();
            this.b_DefaultFolder = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.b_openBrowser = new System.Windows.Forms.Button();
            this.b_searchFolder = new System.Windows.Forms.Button();
            this.tb_rootPath = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pb_QRCode = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pb_QRCode)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 15000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // tb_adress
            // 
            this.tb_adress.Location = new System.Drawing.Point(105, 37);
            this.tb_adress.Name = "tb_adress";
            this.tb_adress.ReadOnly = true;
            this.tb_adress.Size = new System.Drawing.Size(226, 20);
            this.tb_adress.TabIndex = 3;
            this.toolTip1.SetToolTip(this.tb_adress, "Enter this address into any browser to connect to the remote control");
            this.tb_adress.TextChanged += new System.EventHandler(this.tb_adress_TextChanged);
            // 
            // cb_activate
            // 
            this.cb_activate.AutoSize = true;
            this.cb_activate.Location = new System.Drawing.Point(15, 13);
            this.cb_activate.Name = "cb_activate";
            this.cb_activate.Size = new System.Drawing.Size(135, 17);
            this.cb_activate.TabIndex = 0;
            this.cb_activate.Text = "Activate remote control";
            this.toolTip1.SetToolTip(this.cb_activate, "Activation might need rights to change the firewall settings.");
            this.cb_activate.UseVisualStyleBackColor = true;
            this.cb_activate.CheckedChanged += new System.EventHandler(this.cb_activate_CheckedChanged);
            // 
            // cb_useCustomHTMLRoot
            // 
            this.cb_useCustomHTMLRoot.AutoSize = true;
            this.cb_useCustomHTMLRoot.Location = new System.Drawing.Point(15, 267);
            this.cb_useCustomHTMLRoot.Name = "cb_useCustomHTMLRoot";
            this.cb_useCustomHTMLRoot.Size = new System.Drawing.Size(144, 17);
            this.cb_useCustomHTMLRoot.TabIndex = 6;
            this.cb_useCustomHTMLRoot.Text = "Use custom HTML Root:";
            this.toolTip1.SetToolTip(this.cb_useCustomHTMLRoot, resources.GetString("cb_useCustomHTMLRoot.ToolTip"));
            this.cb_useCustomHTMLRoot.UseVisualStyleBackColor = true;
            this.cb_useCustomHTMLRoot.CheckedChanged += new System.EventHandler(this.cb_useCustomHTMLRoot_CheckedChanged);
            // 
            // tb_DownloadFolder
            // 
            this.tb_DownloadFolder.Location = new System.Drawing.Point(15, 350);
            this.tb_DownloadFolder.Name = "tb_DownloadFolder";
            this.tb_DownloadFolder.Size = new System.Drawing.Size(277, 20);
            this.tb_DownloadFolder.TabIndex = 10;
            this.toolTip1.SetToolTip(this.tb_DownloadFolder, "When downloading a stream via remote control\r\nit will be saved in this folder");
            this.tb_DownloadFolder.TextChanged += new System.EventHandler(this.tb_DownloadFolder_TextChanged);
            // 
            // b_DefaultFolder
            // 
            this.b_DefaultFolder.Location = new System.Drawing.Point(298, 348);
            this.b_DefaultFolder.Name = "b_DefaultFolder";
            this.b_DefaultFolder.Size = new System.Drawing.Size(34, 23);
            this.b_DefaultFolder.TabIndex = 9;
            this.b_DefaultFolder.Text = "...";
            this.toolTip1.SetToolTip(this.b_DefaultFolder, "Click to change the default folder");
            this.b_DefaultFolder.UseVisualStyleBackColor = true;
            this.b_DefaultFolder.Click += new System.EventHandler(this.b_DefaultFolder_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(87, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Remote address:";
            // 
            // b_openBrowser
            // 
            this.b_openBrowser.Enabled = false;
            this.b_openBrowser.Location = new System.Drawing.Point(213, 63);
            this.b_openBrowser.Name = "b_openBrowser";
            this.b_openBrowser.Size = new System.Drawing.Size(118, 23);
            this.b_openBrowser.TabIndex = 4;
            this.b_openBrowser.Text = "open in browser";
            this.b_openBrowser.UseVisualStyleBackColor = true;
            this.b_openBrowser.Click += new System.EventHandler(this.b_openBrowser_Click);
            // 
            // b_searchFolder
            // 
            this.b_searchFolder.Location = new System.Drawing.Point(298, 288);
            this.b_searchFolder.Name = "b_searchFolder";
            this.b_searchFolder.Size = new System.Drawing.Size(34, 23);
            this.b_searchFolder.TabIndex = 7;
            this.b_searchFolder.Text = "...";
            this.b_searchFolder.UseVisualStyleBackColor = true;
            this.b_searchFolder.Click += new System.EventHandler(this.b_searchFolder_Click);
            // 
            // tb_rootPath
            // 
            this.tb_rootPath.Enabled = false;
            this.tb_rootPath.Location = new System.Drawing.Point(15, 290);
            this.tb_rootPath.Name = "tb_rootPath";
            this.tb_rootPath.Size = new System.Drawing.Size(277, 20);
            this.tb_rootPath.TabIndex = 8;
            this.tb_rootPath.TextChanged += new System.EventHandler(this.tb_rootPath_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 334);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(122, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Default download folder:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 73);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(159, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "QR Code of the remote address:";
            // 
            // pb_QRCode
            // 
            this.pb_QRCode.Location = new System.Drawing.Point(95, 92);
            this.pb_QRCode.Name = "pb_QRCode";
            this.pb_QRCode.Size = new System.Drawing.Size(150, 150);
            this.pb_QRCode.TabIndex = 13;
            this.pb_QRCode.TabStop = false;
            // 
            // HTTP_RemoteControll_Settings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pb_QRCode);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tb_DownloadFolder);
            this.Controls.Add(this.b_DefaultFolder);
            this.Controls.Add(this.tb_rootPath);
            this.Controls.Add(this.b_searchFolder);
            this.Controls.Add(this.cb_useCustomHTMLRoot);
            this.Controls.Add(this.cb_activate);
            this.Controls.Add(this.b_openBrowser);
            this.Controls.Add(this.tb_adress);
            this.Controls.Add(this.label2);
            this.Name = "HTTP_RemoteControll_Settings_GUI";
            this.Size = new System.Drawing.Size(357, 401);
            ((System.ComponentModel.ISupportInitialize)(this.pb_QRCode)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
