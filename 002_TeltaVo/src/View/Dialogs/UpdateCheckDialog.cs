using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.View.Dialogs
{
    /// <summary>
    /// First-run update check: looks for a newer version in the background and, if one is found,
    /// lets the updater offer it before the setup wizard starts.
    /// </summary>
    public partial class UpdateCheckDialog : Form
    {
        public UpdateCheckDialog()
        {
            InitializeComponent();
        }

        private void UpdateCheckDialog_Shown(object sender, EventArgs e)
        {
            bool newerFound = false;
            Task.Run(() =>
            {
                Program.checkForUpdate_main(false, null, found =>
                {
                    newerFound = found;
                    return false;
                });
            }).ContinueWith(t =>
            {
                if (!IsHandleCreated)
                    return;
                BeginInvoke(new Action(() =>
                {
                    if (newerFound)
                    {
                        l_status.Text = "A new version is available.";
                        Program.checkForUpdate_main(false);
                    }
                    Close();
                }));
            });
        }

        private void b_skip_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
