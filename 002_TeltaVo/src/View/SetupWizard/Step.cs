using TeltaVo.View.Components.Settings;
using System;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    public class Step
    {
        /// <summary>
        /// The execution status of a step
        /// </summary>
        public enum Status
        {
            None,
            Finished
        }

        public event EventHandler<Step.Status> ExecutionStatusChanged;

        /// <summary>
        /// The step's name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The current execution status
        /// </summary>
        public Step.Status ExecutionStatus { get; private set; }

        /// <summary>
        /// The action which should be called before the step is activated.
        /// </summary>
        public Action BeforeActivation_Action { get; private set; }

        /// <summary>
        /// The action wich should be called after the step was shown.
        /// </summary>
        public Action AfterActivation_Action { get; private set; }

        /// <summary>
        /// The step's control to be displayed
        /// </summary>
        public virtual IStep_GUI Control { get; private set; }

        /// <summary>
        /// Create a step with the specified information gui
        /// </summary>
        /// <param name="name">the step's name</param>
        /// <param name="userControl">The step's gui</param>
        /// <param name="directlyFinished">If set to true, <see cref="ExecutionStatus"/> will be <see cref="Status.Finished"/> from the beginning.</param>
        public Step(string name, IStep_GUI userControl, bool directlyFinished)
        {
            this.Name = name;
            this.Control = userControl;
            // A step that is finished from the start never subscribes to the control's Finished
            // event, so later Finished events from that control have no effect on it.
            if (directlyFinished)
                ExecutionStatus = Status.Finished;
            else userControl.Finished += new EventHandler(userControl_Finished);
        }

        /// <summary>
        /// This overload runs the three-argument constructor first and then stores the optional
        /// activation actions.
        /// </summary>
        public Step(string name, IStep_GUI userControl, bool directlyFinished = false, Action beforeActivation_Action = null, Action afterActivation_Action = null) : this(name, userControl, directlyFinished)
        {
            this.BeforeActivation_Action = beforeActivation_Action; 
            this.AfterActivation_Action = afterActivation_Action;
        }

        private void userControl_Finished(object sender, EventArgs e)
        {
            bool triggerFinished = false;
            // Finished raised by an optional SetupHelper does not finish the step. Only a required
            // helper, or any other sender, does.
            if (sender is SetupHelper)
            {
                if (!((SetupHelper)sender).IsOptional)
                {
                    ExecutionStatus = Status.Finished;
                    triggerFinished = true;
                }
            }
            else
            {
                ExecutionStatus = Status.Finished;
                triggerFinished = true;
            }
            // The status only ever moves to Finished and never back to None. The event is raised
            // with that status whenever a qualifying Finished arrives, even if the step was
            // already finished.
            if (triggerFinished && ExecutionStatusChanged != null)
                ExecutionStatusChanged(this, Status.Finished);
        }
        /// <summary>
        /// Performs the before activation action
        /// </summary>
        public void BeforeActivation()
        {
            if (BeforeActivation_Action != null)
                BeforeActivation_Action();
        }
        /// <summary>
        /// Performs the after activation action
        /// </summary>
        public void AfterActivation()
        {
            if (AfterActivation_Action != null)
                AfterActivation_Action();
        }

        /// <summary>
        /// Invokes the step's default action, if its control provides one
        /// </summary>
        public void Do_DefaultAction()
        {
            var action = Control.getDefaultAction();
            if (action != null)
                action();
        }
    }
}
