using System;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    /// <summary>
    /// One step of the setup wizard.
    /// </summary>
    public interface IStep_GUI : IContainerControl
    {
        /// <summary>
        /// Raised when the step is done; IsFinished then reports true.
        /// </summary>
        event EventHandler Finished;
        bool IsFinished { get; }
        bool IsLastStep { get; set; }
        /// <summary>
        /// Action to run when the user keeps the defaults.
        /// </summary>
        Action getDefaultAction();
    }
}
