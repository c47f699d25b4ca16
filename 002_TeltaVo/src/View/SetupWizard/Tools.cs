using TeltaVo.View.SetupWizard;
using TeltaVo.Controller;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    /// <summary>
    /// Provides several methods to perform different wizards
    /// </summary>
    public static class Tools
    {
        #region Not dependent GUIs
        /// <summary>
        /// The information GUI showed first on the first time wizard
        /// </summary>
        /// <returns></returns>
        public static IStep_GUI get_FirstTimeSetupGUI()
        {
            return new InformationStep_GUI("First time setup", "This wizard helps you to setup TeltaVo and all necessary components.\n\nThe necessary steps are shown on the left. All settings can be changed later.");
        }
        /// <summary>
        /// The information GUI showed at the end of the first time wizard
        /// </summary>
        /// <returns></returns>
        private static IStep_GUI get_FinishedSetupGUI()
        {
            return new InformationStep_GUI("Setup finished", "The setup is complete and TeltaVo is ready to run.\n\nClick finish to start TeltaVo.");
        }
        /// <summary>
        /// Displays a page telling, some plugin settings are invalid an need to be checked my the user.
        /// </summary>
        /// <param name="pluginNames">the plugins invalid settings names of which are displayed</param>
        /// <returns></returns>
        private static IStep_GUI get_InvalidSettingsGUI(List<string> pluginNames)
        {
            StringBuilder sb = new StringBuilder("Invalid settings for the following plugins are found:\n\n");
            foreach (var pn in pluginNames)
                sb.Append("- ").AppendLine(pn);
            sb.AppendLine();
            sb.Append("You can use this wizard to repair the settings");
            return new InformationStep_GUI("Invalid settings found", sb.ToString());
        }
        /// <summary>
        /// Displays a page telling, some plugin settings are invalid an need to be checked my the user.
        /// </summary>
        /// <param name="pluginNames">the plugins invalid settings names of which are displayed</param>
        /// <returns></returns>
        private static IStep_GUI get_CheckPreviewGUI(List<string> pluginNames)
        {
            string heading = "Invalid plugin settings found!";
            StringBuilder sb = new StringBuilder("The settings need to be fixed before TeltaVo can be started:\n\n");
            sb.AppendLine("The settings of following plugins need to be repaired:\n");
            foreach (var pn in pluginNames)
                sb.Append("- ").AppendLine(pn);
            sb.AppendLine();
            return new InformationStep_GUI(heading, sb.ToString());
        }
        /// <summary>
        /// Displays the updates available for the installed plugins
        /// </summary>
        /// <param name="pluginNames">the plugins for which updates are available</param>
        /// <returns></returns>
        public static IStep_GUI get_UpdatePreviewGUI(List<string> pluginNames)
        {
            // The heading is "Update available" for one plugin and "Updates available" for more
            // than one.
            string heading = "Update" + (pluginNames.Count > 1 ? "s" : "") + " available";
            StringBuilder sb = new StringBuilder("Updates are available for the following plugins:\n\n");
            foreach (var pn in pluginNames)
                sb.Append("- ").AppendLine(pn);
            sb.AppendLine();
            sb.Append("Click 'finish' to update all");
            return new InformationStep_GUI(heading, sb.ToString());
        }
        #endregion

        /// <summary>
        /// Shows the window with the update GUIs
        /// </summary>
        /// <param name="ps">the plugins updates should be performed on</param>
        /// <returns>the successfully installed plugins</returns>
        public static List<Plugin> Show_UpdateGUI(List<Plugin> ps)
        {
            MainController.writeDebug("Wizard_Tools", "show update gui");

            bool singleElement = ps.Count == 1;
            List<Step> steps = new List<Step>();
            Dictionary<Plugin, Step> pluginStepDic = new Dictionary<Plugin, Step>();
            // add preview
            List<string> names = ps.Select(p => p.Name).ToList();
            // With a single plugin the summary page is skipped, so the window shows only that
            // plugin's own step.
            if (!singleElement)
                steps.Add(new Step("Update summary", get_UpdatePreviewGUI(names), true));
            foreach (Plugin p in ps)
            {
                var pName = p.Name;
                var ps2 = p.Settings;
                IStep_GUI gui = null;
                try
                {
                    gui = ps2.getUpdateGUI();
                }
                catch (Exception ex)
                {
                    MainController.writeDebug("SetupWizard.Tools", "Error while creating updateGUI for " + pName + ". Error was: " + ex.Message);
                }
                // A plugin whose update GUI throws or returns null gets no step, so it can never
                // appear in the returned list.
                if (gui != null)
                {
                    var s = new Step(pName, gui, false);
                    steps.Add(s);
                    pluginStepDic.Add(p, s);
                }
            }
            WizardWindow w = new WizardWindow(steps, true, false) { TopMost = true, Text = "TeltaVo - Plugin updates" };
            w.ShowDialog();

            List<Plugin> r = new List<Plugin>();

            // Only plugin steps are in the dictionary, so the summary page never contributes to
            // the result. Plugins whose step did not reach Finished are left out.
            foreach (var p_s in pluginStepDic)
            {
                if (p_s.Value.ExecutionStatus == Step.Status.Finished)
                    r.Add(p_s.Key);
            }
            return r;
        }
        /// <summary>
        /// Shows the window to let the user correct invalid settings automatically
        /// </summary>
        /// <returns></returns>
        public static bool Show_CheckGUI(List<Plugin> ps, bool RunningAtStartup = true)
        {
            MainController.writeDebug("Wizard_Tools", "show check gui");
            foreach (Plugin p in ps)
            {
                MainController.writeDebug("Wizard_Tools", "plugin to check: " + p.Name);

            }
            // Player plugins are removed from the caller's list itself. They are replaced by a
            // single combined "MPV and VLC" step added at the end.
            bool player = 0 < ps.RemoveAll(p => p is PlayerPlugin);
            List<Step> steps = new List<Step>();
            List<string> names = ps.Select(p => p.Name).ToList();
            // add preview
            if (player)
                names.Add("MPV and VLC");
            // The summary page is added only when more than one non-player plugin remains.
            if (ps.Count > 1)
                steps.Add(new Step("Invalid settings found", get_CheckPreviewGUI(names), true));
            foreach (Plugin p in ps)
            {
                var pName = p.Name;
                var ps2 = p.Settings;
                IStep_GUI gui = ps2.getCheckSettingsGUI();
                if (gui != null)
                    steps.Add(new Step(pName, gui, false));
            }
            if (player)
                steps.Add(new Step("MPV and VLC", new PlayerStep_GUI("At least mpv must be setup correctly!"), false));

            // configure last step to create appropriate next/finish button texts
            if (steps.Count > 0)
                steps.Last().Control.IsLastStep = true;


            bool singleStepMode = false;
            if (steps.Count == 1)
                singleStepMode = true;
            // display steps
            using WizardWindow w = new WizardWindow(steps, singleStepMode, false) { TopMost = true, Text = "TeltaVo - Plugin settings check" };
            // At startup, cancelling the check window asks the user whether to quit the whole
            // application.
            if (RunningAtStartup)
                w.FormClosing += Dia_FormClosing;
            return w.ShowDialog() == DialogResult.OK;
        }

        private static void Dia_FormClosing(object sender, FormClosingEventArgs e)
        {
            var f = (Form)sender;
            if (f.DialogResult == DialogResult.Cancel)
            {
                var dr = MessageBox.Show("Closing the wizard will quit the application.\nReally quit?", "Really quit appliaction?", MessageBoxButtons.YesNo);
                if (dr == DialogResult.Yes)
                {
                    // The handler is detached before Application.Exit so the closing triggered by
                    // the exit does not ask the question again.
                    f.FormClosing -= Dia_FormClosing;
                    Application.Exit();
                }
                else e.Cancel = true;
            }
        }
        /// <summary>
        /// Shows the wizard on the first time of programm execution
        /// </summary>
        /// <returns></returns>
        public static bool Show_FirstTimeWizard()
        {
            MainController.writeDebug("Wizard_Tools", "starting first time wizard");
            List<Step> steps = new List<Step>();
            // Information about TeltaVo
            steps.Add(new Step("Information", get_FirstTimeSetupGUI(), true));
            // EULA
            steps.Add(new Step("EULA", new EULAStep_GUI(), false));
            // GPL License and Newtonsoft.Json license Information
            steps.Add(new Step("License", new LicenseStep_GUI(), true));

            // YouTube, Livestream and Twitch specific setup
            steps.Add(new Step("URL Resolver", new ResolverStep_GUI(), false));
            // Player specific setup
            steps.Add(new Step("Player", new PlayerStep_GUI(), false));
            // converter specific setup
            steps.Add(new Step("Converter", new ConverterStep_GUI(), true));
            // Application default settings
            steps.Add(new Step("Default Settings", new DefaultSettings_GUI(), true));

            // Information based on components the user selected
            steps.Add(new Step("Finished", get_FinishedSetupGUI(), true));
            // steps[1] is the EULA step, passed as an extra argument to the window. The wizard
            // counts as completed for any result other than Cancel.
            return new WizardWindow(steps, false, true, steps[1]) { Text = "TeltaVo - First time setup" }.ShowDialog() != DialogResult.Cancel;
        }
    }
}
