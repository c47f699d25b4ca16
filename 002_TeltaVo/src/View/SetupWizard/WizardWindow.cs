using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    /// <summary>
    /// Walks the given steps. In single step mode the step list is hidden and "Finish" runs the
    /// default action of every unfinished step and waits for them. If blockAtRequiredStep is set,
    /// the steps after requiredStep open only once it is finished.
    /// </summary>
    public partial class WizardWindow : Form
    {
        private List<Step> _steps;
        private bool _singleStepMode;
        private bool _blockAtRequiredStep;
        private Step _requiredStep;
        private int _current = -1;
        private bool _finishing;

        public WizardWindow(List<Step> steps, bool singleStepMode, bool blockAtRequiredStep, Step requiredStep = null)
        {
            InitializeComponent();
            _steps = steps;
            _singleStepMode = singleStepMode;
            _blockAtRequiredStep = blockAtRequiredStep;
            _requiredStep = requiredStep;
            if (singleStepMode)
            {
                lb_steps.Visible = false;
                p_step.Width = p_step.Right - lb_steps.Left;
                p_step.Left = lb_steps.Left;
            }
            foreach (Step step in steps)
                step.ExecutionStatusChanged += step_ExecutionStatusChanged;
            refreshStepList();
            if (steps.Count > 0)
                showStep(0);
        }

        private void refreshStepList()
        {
            lb_steps.Items.Clear();
            foreach (Step step in _steps)
                lb_steps.Items.Add((step.ExecutionStatus == Step.Status.Finished ? "\u2713 " : "    ") + step.Name);
            if (_current >= 0)
                lb_steps.SelectedIndex = _current;
        }

        private bool canShow(int index)
        {
            if (!_blockAtRequiredStep || _requiredStep == null || _requiredStep.Control.IsFinished)
                return true;
            if (index <= _steps.IndexOf(_requiredStep))
                return true;
            MessageBox.Show(this, "Please complete the step '" + _requiredStep.Name + "' first.", Text);
            return false;
        }

        private void showStep(int index)
        {
            if (index == _current || index < 0 || index >= _steps.Count)
                return;
            Step step = _steps[index];
            step.BeforeActivation();
            Control control = (Control)step.Control;
            control.Dock = DockStyle.Fill;
            p_step.Controls.Clear();
            p_step.Controls.Add(control);
            _current = index;
            lb_steps.SelectedIndex = index;
            b_back.Enabled = index > 0;
            b_next.Text = index == _steps.Count - 1 ? "Finish" : "Next >";
            step.AfterActivation();
        }

        private void lb_steps_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = lb_steps.SelectedIndex;
            if (index < 0 || index == _current)
                return;
            if (canShow(index))
                showStep(index);
            else
                lb_steps.SelectedIndex = _current;
        }

        private void b_back_Click(object sender, EventArgs e)
        {
            showStep(_current - 1);
        }

        private void b_next_Click(object sender, EventArgs e)
        {
            if (_current < _steps.Count - 1)
            {
                if (canShow(_current + 1))
                    showStep(_current + 1);
                return;
            }
            if (!canShow(_steps.Count))
                return;
            if (_singleStepMode)
            {
                _finishing = true;
                b_next.Enabled = false;
                b_back.Enabled = false;
                foreach (Step step in _steps.Where(s => s.ExecutionStatus != Step.Status.Finished).ToList())
                    step.Do_DefaultAction();
            }
            closeIfFinished();
        }

        private void closeIfFinished()
        {
            if (_singleStepMode && _steps.Any(s => s.ExecutionStatus != Step.Status.Finished))
                return;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void step_ExecutionStatusChanged(object sender, Step.Status e)
        {
            if (!IsHandleCreated)
                return;
            BeginInvoke(new Action(() =>
            {
                refreshStepList();
                if (_finishing)
                    closeIfFinished();
            }));
        }

        private void b_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void WizardWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            foreach (Step step in _steps)
                step.ExecutionStatusChanged -= step_ExecutionStatusChanged;
        }
    }
}
