/*
 * Lets the user either download a file from a URL into the application data folder or point to a
 * copy already on disk. The caller first calls init, which sets the title and message, stores the
 * URL and callbacks, and derives FilePath from the URL. The download button starts the transfer on
 * a task, and the progress and completion handlers update the bar and close the dialog with OK. If
 * the download fails, the buttons are re-enabled for a retry. The set-path button opens a file
 * picker instead and passes the chosen path to the SetFilePath callback.
 */
using LansaRio.Net;
using TeltaVo.Controller;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.View.Common
{
    public partial class DownloadDialog : Form
    {
        public DownloadDialog()
        {
            InitializeComponent();
        }

        private string Filename;
        private string URL;
        private Action AfterDownload;
        private Action<string> SetFilePath;

        public string FilePath { get; set; }
        public bool NoSSLValidation { get; set; }

        public string UserInfo {
            get
            {
                return l_userMessage.Text;
            }
            set
            {
                l_userMessage.Text = value;
                // Puts the button panel 25 pixels below the auto-sized label, so a longer message
                // pushes the controls down.
                panel1.Location = new System.Drawing.Point(panel1.Location.X, l_userMessage.Height + 25);

                //Readjust form size
                int oldMargin = Height - ClientSize.Height; //Keep the titlebar &  window border sizes in mind

                // Example: a 13-pixel label puts the panel at Y 38, and 64 × 1.1 truncates to 70,
                // so the height becomes 108 plus the title bar and border margin.
                Height = panel1.Location.Y + (int)(panel1.Height * 1.1F) + oldMargin;
            }
        }

        public void init(string titleText, string userMessage, string filename, string url, Action afterDownload = null, Action<string> setFilepath = null)
        {
            Text = titleText;
            UserInfo = userMessage;

            Filename = filename;

            if (filename == null)
                b_setPath.Visible = false;

            AfterDownload = afterDownload;
            SetFilePath = setFilepath;
            URL = url;
            FilePath = MainController.AppDataPath + URL.Substring(URL.LastIndexOf("/"));

            if(FilePath.Contains("?"))
                FilePath = FilePath.Substring(0, FilePath.IndexOf("?"));

            FilePath = FilePath.Replace("/", "\\");
        }

        private EnhancedWebClient client;

        private void b_downloadNow_Click(object sender, EventArgs e)
        {
            Task t = new Task(() =>
            {
                client = new EnhancedWebClient();

                client.DownloadProgressChanged += client_DownloadProgressChanged;
                client.DownloadFileCompleted += client_DownloadFileCompleted;
                client.DownloadFileAsync(new Uri(URL), FilePath);
            });

            t.Start();

            // Cancel is disabled as well while the transfer runs; only the error branch of the
            // completion handler enables these buttons again.
            b_cancel.Enabled = false;
            b_setPath.Enabled = false;
            b_downloadNow.Enabled = false;
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            BeginInvoke((MethodInvoker)delegate
            {
                double bytesIn = double.Parse(e.BytesReceived.ToString());
                double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                // WebClient reports -1 when the server sends no length, and the bar then stays
                // unchanged, which also avoids dividing by zero.
                if (totalBytes <= 0)
                    return;
                double percentage = bytesIn / totalBytes * 100;
                // Example: 512 of 2048 bytes gives 25; Math.Min keeps the value at 100 or below.
                progressBar1.Value = Math.Min(100, int.Parse(Math.Truncate(percentage).ToString()));
            });
        }

        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }

            if (e.Error != null)
            {
                MessageBox.Show("Error occured while downloading, please try again");

                Invoke(new Action(() =>
                {
                    b_cancel.Enabled = true;
                    b_setPath.Enabled = true;
                    b_downloadNow.Enabled = true;
                    progressBar1.Value = 0;
                }));
                return;
            }

            // AfterDownload runs on the thread that raised the completion event, before the close
            // is queued to the UI thread.
            if (AfterDownload != null)
                AfterDownload();

            BeginInvoke((MethodInvoker)(() =>
            {
                DialogResult = DialogResult.OK;
                Close();
            }));
        }

        private void b_setPath_Click(object sender, EventArgs e)
        {
            OpenFileDialog dia = new OpenFileDialog();
            // The description and the pattern are both the filename, so the picker lists only
            // files with exactly that name.
            dia.Filter = Filename + " | " + Filename;

            bool dialogOk = false;

            // The picker runs on its own STA thread, and Join blocks this handler until it closes;
            // dialogOk becomes true only when a file was picked and a SetFilePath callback exists.
            Thread t = new Thread(() =>
            {
                if (dia.ShowDialog() == DialogResult.OK)
                {
                    if (SetFilePath != null)
                    {
                        SetFilePath(dia.FileName);
                        dialogOk = true;
                    }
                }
            });

            t.SetApartmentState(ApartmentState.STA);
            t.Start();

            t.Join();

            if (dialogOk)
                DialogResult = DialogResult.OK;

            Close();
        }
    }
}
