using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Net;

namespace LansaRio.Updater
{
    public class UpdaterForm : Form
    {
        

        #region getter setter
        public bool downloaded = false;
        string LinkToBinary;






       /// <summary>
       /// Holds changelog to be shown to the user. Format is humanly readabale.
       /// </summary>
        public string Changelog;



        /// <summary>
        /// Holds version of update to be shown to the user.
        /// </summary>
        public string Version;


        /// <summary>
        /// Holds current version of running instance to be shown to the user.
        /// </summary>
        public string CurrentVersion;

        #endregion


        private IContainer components = null;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RichTextBox rtb_changelog;
        private System.Windows.Forms.Button b_update;
        private System.Windows.Forms.Button b_skip;
        private System.Windows.Forms.ProgressBar pg_Download;
        private System.Windows.Forms.Label l_version;



        /// <summary>
        /// Initialize the NORVEVEX Updater dialog.
        /// </summary>
        /// <param name="linkToBinary">Link to packaged binary. Only http url are supported.</param>
        public UpdaterForm(string linkToBinary=null)
        {
            InitializeComponent();
            this.LinkToBinary = linkToBinary;
        }










        private void b_update_Click(object sender, EventArgs e)
        {

            b_update.Enabled = false;
            b_skip.Enabled = false;

            System.Threading.Tasks.Task.Run(new Action(() => {

                // create listener to completed event called after update has been downloaded and remove old files
                Action<Exception> completed = (ex) => {
                    if(ex!=null) {
                        Invoke(new Action(() => {
                            MessageBox.Show("Error occured while downloading update:\n" + ex.Message+ "\n\nTry again later.", "Downaloding update failed", MessageBoxButtons.OK);
                            b_update.Enabled = true;
                            b_skip.Enabled = true;
                        }));
                        return;
                        
                    }

                    downloaded = true;

                    // close form to indicate successful download
                    Invoke(new Action(() => {
                        this.Close();
                    }));

                };



                // download update and unzip
                Updater.downloadUpdate(LinkToBinary, new DownloadProgressChangedEventHandler(client_DownloadProgressChanged), completed);


            }));
        }











        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {

            BeginInvoke(new Action(() => {pg_Download.Value = e.ProgressPercentage; }));
        }

        private void b_skip_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void UpdaterForm_Load(object sender, EventArgs e)
        {
            l_version.Text = "New version "+Version+" is ready for download !";
            rtb_changelog.Text = Changelog;
            rtb_changelog.SelectionStart = rtb_changelog.Text.Length;
            rtb_changelog.ScrollToCaret();

        }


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
            this.label2 = new System.Windows.Forms.Label();
            this.rtb_changelog = new System.Windows.Forms.RichTextBox();
            this.b_update = new System.Windows.Forms.Button();
            this.b_skip = new System.Windows.Forms.Button();
            this.pg_Download = new System.Windows.Forms.ProgressBar();
            this.l_version = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Changelog:";
            // 
            // rtb_changelog
            // 
            this.rtb_changelog.Location = new System.Drawing.Point(12, 38);
            this.rtb_changelog.Name = "rtb_changelog";
            this.rtb_changelog.ReadOnly = true;
            this.rtb_changelog.Size = new System.Drawing.Size(696, 465);
            this.rtb_changelog.TabIndex = 2;
            this.rtb_changelog.Text = "";
            // 
            // b_update
            // 
            this.b_update.Location = new System.Drawing.Point(582, 538);
            this.b_update.Name = "b_update";
            this.b_update.Size = new System.Drawing.Size(126, 23);
            this.b_update.TabIndex = 3;
            this.b_update.Text = "update";
            this.b_update.UseVisualStyleBackColor = true;
            this.b_update.Click += new System.EventHandler(this.b_update_Click);
            // 
            // b_skip
            // 
            this.b_skip.Location = new System.Drawing.Point(12, 538);
            this.b_skip.Name = "b_skip";
            this.b_skip.Size = new System.Drawing.Size(75, 23);
            this.b_skip.TabIndex = 4;
            this.b_skip.Text = "skip";
            this.b_skip.UseVisualStyleBackColor = true;
            this.b_skip.Click += new System.EventHandler(this.b_skip_Click);
            // 
            // pg_Download
            // 
            this.pg_Download.Location = new System.Drawing.Point(12, 509);
            this.pg_Download.Name = "pg_Download";
            this.pg_Download.Size = new System.Drawing.Size(696, 23);
            this.pg_Download.TabIndex = 5;
            // 
            // l_version
            // 
            this.l_version.AutoSize = true;
            this.l_version.Location = new System.Drawing.Point(9, 0);
            this.l_version.Name = "l_version";
            this.l_version.Size = new System.Drawing.Size(90, 13);
            this.l_version.TabIndex = 6;
            this.l_version.Text = "Version available!";
            // 
            // UpdaterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(720, 566);
            this.Controls.Add(this.l_version);
            this.Controls.Add(this.pg_Download);
            this.Controls.Add(this.b_skip);
            this.Controls.Add(this.b_update);
            this.Controls.Add(this.rtb_changelog);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdaterForm";
            this.Text = "Newer version available";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.UpdaterForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }


    }
}
