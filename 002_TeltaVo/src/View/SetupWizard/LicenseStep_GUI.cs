using System;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    /// <summary>
    /// Shows the licenses of the used components; nothing has to be done here.
    /// </summary>
    public partial class LicenseStep_GUI : UserControl, IStep_GUI
    {
        public LicenseStep_GUI()
        {
            InitializeComponent();
            tb_licenses.Text = Properties.Resources.TeltaVo_license;
        }

        #region IStep_GUI MEMBERS
        public event EventHandler Finished;

        public bool IsFinished { get { return true; } }

        public bool IsLastStep { get; set; }

        public Action getDefaultAction()
        {
            return null;
        }
        #endregion
    }
}
