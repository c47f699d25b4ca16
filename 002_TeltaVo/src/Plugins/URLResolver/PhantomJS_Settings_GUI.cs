/*
 * Lets the user edit the PhantomJS resolver settings, namely the executable path and per-script
 * parameter values, and lists the scripts that were found. Assigning Settings binds the control to
 * a PhantomJS_Resolver_Settings object and fills the controls, and from then on the event handlers
 * write changes straight into that object. Selecting a script shows its description and enables
 * the buttons that open its parameter dialog or a test window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.View.Components;

namespace TeltaVo.Plugins.URLResolver
{
    public partial class PhantomJS_Settings_GUI : SettingsGUI
    {
        private PhantomJS_Resolver_Settings phantomJSSettings;

        public PhantomJS_Settings_GUI()
        {
            InitializeComponent();
        }

        public override object Settings
        {
            get { return phantomJSSettings; }
            set
            {
                // Must be assigned before the text box is filled below, because setting its Text
                // raises TextChanged, whose handler writes into this object.
                phantomJSSettings = (PhantomJS_Resolver_Settings)value;
                this.SuspendLayout();
                //fill the GUI with relevant options from the settings
                tb_executablePath.Text = phantomJSSettings.ExecutablePath;

                //try to get current list of scripts from cache
                var availScripts = phantomJSSettings.getAvailableScripts(false);
                // Shows the cached list at once and treats null as no scripts; the refresh after
                // this branch replaces the list either way.
                if (availScripts != null)
                {
                    lb_Scripts.Items.Clear();
                    lb_Scripts.Items.AddRange(availScripts.ToArray<object>());
                }
                else
                {
                    //guess there is no script located in local directory, clear list
                    lb_Scripts.Items.Clear();
                }

                //refresh available scripts
                refreshAvailableScripts(true);

                this.ResumeLayout(false);
            }
        }

        private void b_executablePath_Click(object sender, EventArgs e)
        {
            //show openfiledialog for PhantomJS.exe
            OpenFileDialog f = new OpenFileDialog();
            // Only a file named PhantomJS.exe can be picked; the chosen path reaches the settings
            // through the text box's TextChanged handler.
            f.Filter = "PhantomJS.exe|PhantomJS.exe";
            if (f.ShowDialog(this) == DialogResult.OK)
            {
                tb_executablePath.Text = f.FileName;
            }
        }

        private void tb_executablePath_TextChanged(object sender, EventArgs e)
        {
            phantomJSSettings.ExecutablePath = tb_executablePath.Text;
        }

        private void b_OpenScriptFolder_Click(object sender, EventArgs e)
        {
            Controller.MainController.getInstance().commandQueue.enqueueCommand(new OpenFolder(PhantomJS_Resolver_Settings.getScriptDirectory(), null));
        }

        private void b_refresh_Click(object sender, EventArgs e)
        {
            refreshAvailableScripts(true);
        }

        private void refreshAvailableScripts(bool cleanCache = false)
        {
            var scripts = phantomJSSettings.getAvailableScripts(cleanCache);

            //update listbox
            lb_Scripts.SuspendLayout();
            lb_Scripts.Items.Clear();
            lb_Scripts.Items.AddRange(scripts.ToArray<object>());
            // The rebuilt list has no selection, so testing stays off until a script is picked
            // again.
            b_testScript.Enabled = false;
            lb_Scripts.ResumeLayout();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Controller.MainController.getInstance().commandQueue.enqueueCommand(new OpenFolder(PhantomJS_Resolver_Settings.getScriptDirectory(), null));
        }

        private void lb_Scripts_SelectedIndexChanged(object sender, EventArgs e)
        {
            var lb = sender as ListBox;
            if (lb.SelectedIndex < 0)
            {
                l_Description.Text = "Select a script to show its description here";
                b_Parameter.Enabled = false;
                b_testScript.Enabled = false;
                return;
            }

            var script = lb.SelectedItem as PhantomJS_Script;
            if (script != null) l_Description.Text = script.Description;
            // Enabled only when the script declares at least one parameter; a header with an empty
            // Parameter object leaves it disabled.
            b_Parameter.Enabled = script.Parameter != null && script.Parameter.Count() > 0;
            b_testScript.Enabled = true;
        }

        private void b_Parameter_Click(object sender, EventArgs e)
        {
            var script = lb_Scripts.SelectedItem as PhantomJS_Script;
            if (script.Parameter == null) return;

            if (phantomJSSettings.ScriptParameter == null) phantomJSSettings.ScriptParameter = new Dictionary<string, Dictionary<string, string>>();
            // Values are stored per file name without directory, and an empty entry is created
            // first so the dialog always starts from a dictionary; that entry stays even if the
            // dialog is cancelled.
            if (!phantomJSSettings.ScriptParameter.ContainsKey(script.getFilenameOnly())) phantomJSSettings.ScriptParameter[script.getFilenameOnly()] = new Dictionary<string, string>();

            if (script != null)
            {
                var pDialog = new PhantomJS_Settings_Parameter(script.Parameter, phantomJSSettings.ScriptParameter[script.getFilenameOnly()]);
                pDialog.TopMost = true;
                if (pDialog.ShowDialog() == DialogResult.OK)
                {
                    // On OK the dialog's result replaces the whole stored set for this script.
                    phantomJSSettings.ScriptParameter[script.getFilenameOnly()] = pDialog.Result;
                }
            }
        }

        private void b_testScript_Click(object sender, EventArgs e)
        {
            var selectedScript = lb_Scripts.SelectedItem as PhantomJS_Script;
            if (selectedScript == null)
            {
                MessageBox.Show("Please select a script first");
                return;
            }
            var testRunner = new PhantomJS_Settings_Editor();
            testRunner.CurrentScript = selectedScript;
            // The test window gets the stored parameter values for this script, looked up by its
            // file name.
            testRunner.ParameterValues = phantomJSSettings.getParameterValues(testRunner.CurrentScript.getFilenameOnly());
            testRunner.TopMost = true;
            testRunner.Show();
            // The test window is not modal, so this refresh runs right after it opens and clears
            // the selection, which turns the test button off again.
            refreshAvailableScripts(true);
        }
    }
}
