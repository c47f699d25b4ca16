using System;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    /// <summary>
    /// Simple GUI with an information list
    /// </summary>
    public partial class InformationStep_GUI : UserControl, IStep_GUI
    {
        /// <summary>
        /// Create the settings GUI
        /// </summary>
        public InformationStep_GUI()
        {
            InitializeComponent();
            if (Finished != null)
                Finished(this, null);
        }

        /// <summary>
        /// Create the information GUI with specific texts
        /// </summary>
        /// <param name="heading">The step heading</param>
        /// <param name="info">The step learn more text</param>
        public InformationStep_GUI(string heading, string info)
        {
            this.InitializeComponent();
            l_heading.Text = heading;
            l_info.Text = info;
        }
        #region IStep_GUI MEMBERS
        public event EventHandler Finished;

        /// <summary>
        /// An information page never blocks the wizard from moving on.
        /// </summary>
        public bool IsFinished { get { return true; } }

        public bool IsLastStep { get; set; }

        public Action getDefaultAction()
        {
            // Null means there is no default action; Step.Do_DefaultAction skips the call in that
            // case.
            return null;
        }
        #endregion
    }
}
