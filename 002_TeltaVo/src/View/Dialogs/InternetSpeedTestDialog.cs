using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.View.Dialogs
{
    /// <summary>
    /// Measures the download speed by loading the given file; Result is in bytes per second.
    /// </summary>
    public partial class InternetSpeedTestDialog : Form
    {
        private const int MAX_SECONDS = 15;
        private string url;
        private bool autostart;
        private volatile bool cancelled;

        public int Result { get; private set; }

        public InternetSpeedTestDialog(string url, bool autostart)
        {
            InitializeComponent();
            this.url = url;
            this.autostart = autostart;
        }

        private void InternetSpeedTestDialog_Shown(object sender, EventArgs e)
        {
            if (autostart) b_start.PerformClick();
        }

        private void InternetSpeedTestDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            cancelled = true;
        }

        private async void b_start_Click(object sender, EventArgs e)
        {
            b_start.Enabled = false;
            b_ok.Enabled = false;
            l_status.Text = "Testing...";
            try
            {
                Result = await Task.Run(() => measure());
                l_status.Text = "Download speed: " + (Result / 1024) + " KB/s";
                b_ok.Enabled = Result > 0;
            }
            catch (Exception ex)
            {
                if (IsDisposed) return;
                l_status.Text = "Test failed: " + ex.Message;
            }
            b_start.Enabled = true;
        }

        private int measure()
        {
            var request = WebRequest.Create(url);
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                long total = response.ContentLength;
                long read = 0;
                byte[] buffer = new byte[64 * 1024];
                var watch = Stopwatch.StartNew();
                int count;
                while (!cancelled && watch.Elapsed.TotalSeconds < MAX_SECONDS && (count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    read += count;
                    int percent = total > 0 ? (int)(read * 100 / total) : (int)(watch.Elapsed.TotalSeconds * 100 / MAX_SECONDS);
                    BeginInvoke(new Action(() => pb_progress.Value = Math.Min(100, percent)));
                }
                return (int)(read / Math.Max(0.001, watch.Elapsed.TotalSeconds));
            }
        }
    }
}
