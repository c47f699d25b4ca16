/*
 * Binds a ResolverSettings object to the controls: the settings constructor copies its values into
 * them, and each control's change event copies them back through setValues. A flag makes setValues
 * do nothing while values are loaded, so programmatic updates are not written back. The checkbox
 * shows or hides the command field and its test button.
 */
using TeltaVo.Controller;
using TeltaVo.Model;
using Message = TeltaVo.Model.Message;
using TeltaVo.Model.Settings;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    public partial class ResolverSettings_GUI : SettingsGUI
    {
        /// <summary>
        /// While true, setValues returns at once, so events raised by programmatic control updates
        /// do not write into settings.
        /// </summary>
        private bool ignoreChange = false;

        public ResolverSettings settings { get; private set; }

        public ResolverSettings_GUI() : base()
        {
            InitializeComponent();
        }

        public ResolverSettings_GUI(ResolverSettings resolverSettings) : this()
        {
            this.settings = resolverSettings;
            // Needs settings set first; the parameterless constructor leaves settings null.
            refreshValues();
        }

        private void refreshValues()
        {
            this.ignoreChange = true;
            this.nUD_maxParallelResolvingTasks.Value = this.settings.ParallelResolingTasks;
            this.tb_handle429Error.Text = this.settings.CommandFor429Error;
            // Checking the box raises CheckedChanged, which shows the text box and button; its
            // setValues call is skipped because ignoreChange is still true.
            this.cb_handle429Error.Checked = !String.IsNullOrWhiteSpace(settings.CommandFor429Error);
            this.ignoreChange = false;
        }

        private void setValues()
        {
            if (this.ignoreChange)
            {
                return;
            }

            // The NumericUpDown minimum is 1, so the stored count is at least 1.
            settings.ParallelResolingTasks = (int) nUD_maxParallelResolvingTasks.Value;
            settings.CommandFor429Error = tb_handle429Error.Text;
        }

        
        private void nud_PreviewWindowmaxheight_ValueChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_handle429Error_CheckedChanged(object sender, EventArgs e)
        {
            this.tb_handle429Error.Visible = this.cb_handle429Error.Checked;
            this.b_executeCommand.Visible = this.cb_handle429Error.Checked;

            if (!this.cb_handle429Error.Checked)
            {
                // The flag is saved and restored rather than set to false, so clearing the text
                // during refreshValues does not turn writes back on early.
                bool oldIgnoreChange = this.ignoreChange;
                this.ignoreChange = true;
                this.tb_handle429Error.Text = "";
                this.ignoreChange = oldIgnoreChange;
            }

            // When the user unchecks the box, this stores the now empty command.
            this.setValues();
        }

        private void tb_handle429Error_TextChanged(object sender, EventArgs e)
        {
            this.setValues();
        }

        private void b_executeCommand_Click(object sender, EventArgs e)
        {
            // A blank command does nothing; otherwise a list holding only 429 is passed to
            // HandleResolvingErrors.
            if (String.IsNullOrWhiteSpace(tb_handle429Error.Text))
            {
                return;
            }

            try
            {
                MainController.getInstance().resolverManager.HandleResolvingErrors(new List<int> { 429 });
            }
            catch (Exception ex)
            {
                // Any exception is reported to the user as an error message instead of leaving the
                // click handler.
                MainController.getInstance().informUser(new Message("Can't execute command",
                    "Error was: " + ex.Message, Message.MessageType.Error));
            }
        }
    }
}
