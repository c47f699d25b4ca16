using System.Windows.Forms;

namespace TeltaVo.View.Dialogs
{
    public partial class AboutDialouge : Form
    {
        public AboutDialouge()
        {
            InitializeComponent();
            l_version.Text = "Version " + Properties.Resources.Version;
            tb_license.Text = Properties.Resources.TeltaVo_license;
        }
    }
}
