using System;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    /// <summary>
    /// Shows the end user license agreement; the step is finished once it is accepted.
    /// </summary>
    public partial class EULAStep_GUI : UserControl, IStep_GUI
    {
        public EULAStep_GUI()
        {
            InitializeComponent();
        }

        private void cb_accept_CheckedChanged(object sender, EventArgs e)
        {
            if (cb_accept.Checked && Finished != null)
                Finished(this, EventArgs.Empty);
        }

        #region IStep_GUI MEMBERS
        public event EventHandler Finished;

        public bool IsFinished { get { return cb_accept.Checked; } }

        public bool IsLastStep { get; set; }

        public Action getDefaultAction()
        {
            return null;
        }
        #endregion
    }
}
