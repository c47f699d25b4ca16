using System;
using System.Windows.Forms;

namespace TeltaVo.View.Common
{
    /// <summary>
    /// Asks whether separate audio and video streams are merged after downloading; DialogResult.Yes continues.
    /// </summary>
    public partial class DownloadMergeDialog : Form
    {
        public bool Merge { get; private set; }

        public DownloadMergeDialog()
        {
            InitializeComponent();
        }

        private void b_merge_Click(object sender, EventArgs e)
        {
            Merge = true;
        }
    }
}
