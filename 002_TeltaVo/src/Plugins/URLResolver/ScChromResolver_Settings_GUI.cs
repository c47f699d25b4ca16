/*
 * A WinForms panel that shows and edits a ScChrom_Resolver_Settings object assigned through
 * Settings. The path text box writes into that object on every change, and the script list box is
 * filled from its getAvailableScripts. Selecting a script enables the parameter and test buttons.
 * Parameter values are stored per script in ScriptParameter, keyed by getFilenameOnly. Every
 * handler dereferences scchromResolverSettings, so Settings must be assigned before the user can
 * interact with the panel.
 */
using LansaRio;
using LansaRio.Net;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Model;
using TeltaVo.View.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Plugins.URLResolver
{
    public class ScChromResolver_Settings_GUI : SettingsGUI
    {
        public ScChromResolver_Settings_GUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the SettingsObject to display and edit the settings of the plugin
        /// </summary>
        public override Object Settings
        {
            get
            {
                return scchromResolverSettings;
            }

            set
            {
                // The cast throws InvalidCastException for any value that is not a
                // ScChrom_Resolver_Settings. The field is set first because the next line fires
                // TextChanged, which writes into it.
                scchromResolverSettings = (ScChrom_Resolver_Settings)value;
                this.SuspendLayout();
                // Setting Text raises tb_executablePath_TextChanged, which writes the same path
                // back into the settings object.
                tb_executablePath.Text = scchromResolverSettings.ExecutablePath;
                List<ScChromResolver_Script> loadedScripts = scchromResolverSettings.getAvailableScripts();
                if (loadedScripts != null)
                {
                    lb_Scripts.Items.Clear();
                    lb_Scripts.Items.AddRange(loadedScripts.ToArray());
                }
                else
                {
                    lb_Scripts.Items.Clear();
                }
                // Reloads with the cache cleaned and replaces the items just added. It also
                // disables the test button and updates the license notice.
                refreshAvailableScripts(true);
                // Passing false resumes layout without forcing an immediate layout pass.
                this.ResumeLayout(false);
            }
        }

        private void b_executablePath_Click(object sender, EventArgs e)
        {
            //select executable file:
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The filter lets the dialog list only files ending in .exe.
            openFileDialog.Filter = "*.exe|*.exe";
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // No explicit save is needed, because the TextChanged handler copies this value
                // into the settings.
                tb_executablePath.Text = openFileDialog.FileName;
            }
        }

        private void tb_executablePath_TextChanged(object sender, EventArgs e)
        {
            // Every edit, including each keystroke, goes straight into the settings object without
            // validation.
            scchromResolverSettings.ExecutablePath = tb_executablePath.Text;
        }

        private void b_OpenScriptFolder_Click(object sender, EventArgs e)
        {
            // Opening the folder is enqueued on the controller's shared command queue rather than
            // done here.
            MainController.getInstance().commandQueue.enqueueCommand(new OpenFolder(ScChrom_Resolver_Settings.GetScriptDirectory()));
        }

        private void b_refresh_Click(object sender, EventArgs e)
        {
            refreshAvailableScripts(true);
        }

        private void refreshAvailableScripts(bool cleanCache = false)
        {
            // With cleanCache true, the settings object is asked to reload scripts rather than
            // return a cached list.
            List<ScChromResolver_Script> loadedScripts = scchromResolverSettings.getAvailableScripts(cleanCache);
            lb_Scripts.SuspendLayout();
            lb_Scripts.Items.Clear();
            lb_Scripts.Items.AddRange(loadedScripts.ToArray());
            // Clearing the items drops the selection, so testing stays disabled until a new script
            // is selected.
            b_testScript.Enabled = false;
            // The notice is visible only when the license manager reports no full license.
            l_missingLicenseNotice.Visible = !MainController.licenseManagment.HasFullLicense;
            lb_Scripts.ResumeLayout();
        }

        /// <summary>
        /// The designer wires this handler to b_OpenFolder's Click event, and it does the same as
        /// b_OpenScriptFolder_Click.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            MainController.getInstance().commandQueue.enqueueCommand(new OpenFolder(ScChrom_Resolver_Settings.GetScriptDirectory()));
        }

        private void lb_Scripts_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox lb = sender as ListBox;
            // SelectedIndex is -1 when nothing is selected, so the description and both buttons
            // are reset.
            if (lb.SelectedIndex < 0)
            {
                l_Description.Text = "Select a script to show its description here";
                this.b_Parameter.Enabled = false;
                this.b_testScript.Enabled = false;
                return;
            }
            ScChromResolver_Script sel = lb.SelectedItem as ScChromResolver_Script;
            if (sel != null)
            {
                l_Description.Text = sel.Description;
            }
            // The parameter button is enabled only when the script declares at least one
            // parameter.
            this.b_Parameter.Enabled = (sel.Parameter != null && sel.Parameter.Count() > 0);
            this.b_testScript.Enabled = true;
        }

        private void b_Parameter_Click(object sender, EventArgs e)
        {
            ScChromResolver_Script script = lb_Scripts.SelectedItem as ScChromResolver_Script;
            if (script.Parameter == null) return;
            // Both dictionary levels are created lazily. For a script with no stored values, an
            // empty inner dictionary is added under its filename key, and it remains even if the
            // dialog is cancelled.
            if (scchromResolverSettings.ScriptParameter == null) scchromResolverSettings.ScriptParameter = new Dictionary<string, Dictionary<string, string>>();
            if (!scchromResolverSettings.ScriptParameter.ContainsKey(script.getFilenameOnly())) scchromResolverSettings.ScriptParameter[script.getFilenameOnly()] = new Dictionary<string, string>();
            if (script != null)
            {
                // The dialog receives the script's parameter definitions and the stored values for
                // this script's key.
                PhantomJS_Settings_Parameter paramSetting = new PhantomJS_Settings_Parameter(script.Parameter, scchromResolverSettings.ScriptParameter[script.getFilenameOnly()]);
                paramSetting.TopMost = true;
                if (paramSetting.ShowDialog() == DialogResult.OK)
                {
                    // On OK, the stored values for the script are replaced by the dialog's Result.
                    // On cancel, the earlier entry is kept.
                    scchromResolverSettings.ScriptParameter[script.getFilenameOnly()] = paramSetting.Result;
                }
            }
        }

        private void b_testScript_Click(object sender, EventArgs e)
        {
            ScChromResolver_Script script = lb_Scripts.SelectedItem as ScChromResolver_Script;
            if (script == null)
            {
                MessageBox.Show("Please select a script first");
                return;
            }
            ScChrom_Configs_Editor editor = new ScChrom_Configs_Editor();
            editor.CurrentScript = script;
            // Stored values are looked up under the same filename key used by the parameter
            // dialog.
            editor.ParameterValues = scchromResolverSettings.getParameterValues(editor.CurrentScript.getFilenameOnly());
            editor.TopMost = true;
            // Show is non-modal, so the refresh below runs immediately after the editor opens, not
            // after it closes.
            editor.Show();
            refreshAvailableScripts(true);
        }

        private void b_openWebpage_Click(object sender, EventArgs e)
        {
            Tools.openLinkInBrowser("https://github.com/Velnotix/ScChrom");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds toolTip1 and is disposed only on the managed-dispose path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScChromResolver_Settings_GUI));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tb_executablePath = new System.Windows.Forms.TextBox();
            this.b_executablePath = new System.Windows.Forms.Button();
            this.lb_Scripts = new System.Windows.Forms.ListBox();
            this.b_refresh = new System.Windows.Forms.Button();
            this.b_OpenFolder = new System.Windows.Forms.Button();
            this.b_Parameter = new System.Windows.Forms.Button();
            this.b_testScript = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.l_Description = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.b_startScChrom = new System.Windows.Forms.Button();
            this.b_openWebpage = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.l_missingLicenseNotice = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tb_executablePath
            // 
            this.tb_executablePath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tb_executablePath.Location = new System.Drawing.Point(3, 3);
            this.tb_executablePath.Name = "tb_executablePath";
            this.tb_executablePath.Size = new System.Drawing.Size(316, 20);
            this.tb_executablePath.TabIndex = 1;
            this.toolTip1.SetToolTip(this.tb_executablePath, "Path of the PhantomJS executable, leave empty to use default installed ffmpeg");
            this.tb_executablePath.TextChanged += new System.EventHandler(this.tb_executablePath_TextChanged);
            // 
            // b_executablePath
            // 
            this.b_executablePath.Location = new System.Drawing.Point(325, 3);
            this.b_executablePath.Name = "b_executablePath";
            this.b_executablePath.Size = new System.Drawing.Size(29, 20);
            this.b_executablePath.TabIndex = 2;
            this.b_executablePath.Text = "...";
            this.toolTip1.SetToolTip(this.b_executablePath, "Click here to browse for the PhantomJS executable");
            this.b_executablePath.UseVisualStyleBackColor = true;
            this.b_executablePath.Click += new System.EventHandler(this.b_executablePath_Click);
            // 
            // lb_Scripts
            // 
            this.lb_Scripts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_Scripts.FormattingEnabled = true;
            this.lb_Scripts.Location = new System.Drawing.Point(3, 3);
            this.lb_Scripts.Name = "lb_Scripts";
            this.lb_Scripts.Size = new System.Drawing.Size(326, 245);
            this.lb_Scripts.TabIndex = 5;
            this.toolTip1.SetToolTip(this.lb_Scripts, "All scripts found in the scripts folder are listed here.");
            this.lb_Scripts.SelectedIndexChanged += new System.EventHandler(this.lb_Scripts_SelectedIndexChanged);
            // 
            // b_refresh
            // 
            this.b_refresh.BackColor = System.Drawing.Color.White;
            this.b_refresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.b_refresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_refresh.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.b_refresh.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.b_refresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_refresh.Image = ((System.Drawing.Image)(resources.GetObject("b_refresh.Image")));
            this.b_refresh.Location = new System.Drawing.Point(0, 3);
            this.b_refresh.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.b_refresh.Name = "b_refresh";
            this.b_refresh.Size = new System.Drawing.Size(24, 21);
            this.b_refresh.TabIndex = 8;
            this.toolTip1.SetToolTip(this.b_refresh, "refresh the list of available scripts");
            this.b_refresh.UseVisualStyleBackColor = false;
            this.b_refresh.Click += new System.EventHandler(this.b_refresh_Click);
            // 
            // b_OpenFolder
            // 
            this.b_OpenFolder.BackColor = System.Drawing.Color.White;
            this.b_OpenFolder.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.b_OpenFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_OpenFolder.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.b_OpenFolder.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.b_OpenFolder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_OpenFolder.Image = ((System.Drawing.Image)(resources.GetObject("b_OpenFolder.Image")));
            this.b_OpenFolder.Location = new System.Drawing.Point(0, 27);
            this.b_OpenFolder.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.b_OpenFolder.Name = "b_OpenFolder";
            this.b_OpenFolder.Size = new System.Drawing.Size(24, 21);
            this.b_OpenFolder.TabIndex = 9;
            this.toolTip1.SetToolTip(this.b_OpenFolder, "open folder containing the scripts");
            this.b_OpenFolder.UseVisualStyleBackColor = false;
            this.b_OpenFolder.Click += new System.EventHandler(this.button1_Click);
            // 
            // b_Parameter
            // 
            this.b_Parameter.BackColor = System.Drawing.Color.White;
            this.b_Parameter.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.b_Parameter.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_Parameter.Enabled = false;
            this.b_Parameter.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.b_Parameter.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.b_Parameter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_Parameter.Image = ((System.Drawing.Image)(resources.GetObject("b_Parameter.Image")));
            this.b_Parameter.Location = new System.Drawing.Point(0, 51);
            this.b_Parameter.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.b_Parameter.Name = "b_Parameter";
            this.b_Parameter.Size = new System.Drawing.Size(24, 21);
            this.b_Parameter.TabIndex = 10;
            this.toolTip1.SetToolTip(this.b_Parameter, "set the parameter for the script");
            this.b_Parameter.UseVisualStyleBackColor = false;
            this.b_Parameter.Click += new System.EventHandler(this.b_Parameter_Click);
            // 
            // b_testScript
            // 
            this.b_testScript.BackColor = System.Drawing.Color.White;
            this.b_testScript.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.b_testScript.Cursor = System.Windows.Forms.Cursors.Hand;
            this.b_testScript.Enabled = false;
            this.b_testScript.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.b_testScript.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.b_testScript.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_testScript.Image = ((System.Drawing.Image)(resources.GetObject("b_testScript.Image")));
            this.b_testScript.Location = new System.Drawing.Point(0, 75);
            this.b_testScript.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.b_testScript.Name = "b_testScript";
            this.b_testScript.Size = new System.Drawing.Size(24, 21);
            this.b_testScript.TabIndex = 11;
            this.toolTip1.SetToolTip(this.b_testScript, "test this script");
            this.b_testScript.UseVisualStyleBackColor = false;
            this.b_testScript.Click += new System.EventHandler(this.b_testScript_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 74);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(145, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Path to ScChrom executable:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 117);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(86, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Available scripts:";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.l_Description, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 74F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 18F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(357, 401);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel3.Controls.Add(this.lb_Scripts, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.flowLayoutPanel1, 1, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 132);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(357, 251);
            this.tableLayoutPanel3.TabIndex = 12;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.b_refresh);
            this.flowLayoutPanel1.Controls.Add(this.b_OpenFolder);
            this.flowLayoutPanel1.Controls.Add(this.b_Parameter);
            this.flowLayoutPanel1.Controls.Add(this.b_testScript);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(332, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(25, 251);
            this.flowLayoutPanel1.TabIndex = 6;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel2.Controls.Add(this.tb_executablePath, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.b_executablePath, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 90);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(357, 27);
            this.tableLayoutPanel2.TabIndex = 11;
            // 
            // l_Description
            // 
            this.l_Description.AutoSize = true;
            this.l_Description.Location = new System.Drawing.Point(3, 383);
            this.l_Description.Name = "l_Description";
            this.l_Description.Size = new System.Drawing.Size(205, 13);
            this.l_Description.TabIndex = 12;
            this.l_Description.Text = "Select a script to show its description here";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.l_missingLicenseNotice);
            this.panel1.Controls.Add(this.b_startScChrom);
            this.panel1.Controls.Add(this.b_openWebpage);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(357, 74);
            this.panel1.TabIndex = 13;
            // 
            // b_startScChrom
            // 
            this.b_startScChrom.Location = new System.Drawing.Point(187, 29);
            this.b_startScChrom.Name = "b_startScChrom";
            this.b_startScChrom.Size = new System.Drawing.Size(142, 23);
            this.b_startScChrom.TabIndex = 2;
            this.b_startScChrom.Text = "Start ScChrom";
            this.b_startScChrom.UseVisualStyleBackColor = true;
            this.b_startScChrom.Click += new System.EventHandler(this.b_startScChrom_Click);
            // 
            // b_openWebpage
            // 
            this.b_openWebpage.Location = new System.Drawing.Point(6, 29);
            this.b_openWebpage.Name = "b_openWebpage";
            this.b_openWebpage.Size = new System.Drawing.Size(142, 23);
            this.b_openWebpage.TabIndex = 1;
            this.b_openWebpage.Text = "Open webpage";
            this.b_openWebpage.UseVisualStyleBackColor = true;
            this.b_openWebpage.Click += new System.EventHandler(this.b_openWebpage_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(332, 26);
            this.label2.TabIndex = 0;
            this.label2.Text = "ScChrom is a chromium based scriptable browser that can be used to\r\nget direct stre" +
    "am URLs from website URLs.";
            // 
            // l_missingLicenseNotice
            // 
            this.l_missingLicenseNotice.AutoSize = true;
            this.l_missingLicenseNotice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_missingLicenseNotice.Location = new System.Drawing.Point(3, 55);
            this.l_missingLicenseNotice.Name = "l_missingLicenseNotice";
            this.l_missingLicenseNotice.Size = new System.Drawing.Size(335, 13);
            this.l_missingLicenseNotice.TabIndex = 3;
            this.l_missingLicenseNotice.Text = "Without a full license only 3 different scripts can be used!";
            // 
            // ScChromResolver_Settings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ScChromResolver_Settings_GUI";
            this.Size = new System.Drawing.Size(357, 401);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        private void b_startScChrom_Click(object sender, EventArgs e)
        {
            // Running the process start on a pool thread keeps the UI thread free while execute
            // runs.
            Task.Run(() =>
            {
                try
                {
                    Common.execute(scchromResolverSettings.ExecutablePath, "", false);
                }
                catch (Exception ex)
                {
                    // BeginInvoke routes the error report onto this panel's UI thread, because the
                    // catch runs on the pool thread.
                    this.BeginInvoke(new Action(() =>
                    {
                        MainController.getInstance().informUser(new TeltaVo.Model.Message("Failed to start ScChrom", ex.Message, TeltaVo.Model.Message.MessageType.Error));
                    }));
                }
            });
        }
        #endregion

        /// <summary>
        /// The settings object being edited. It is null until the Settings setter runs, and
        /// handlers read and write it directly.
        /// </summary>
        private ScChrom_Resolver_Settings scchromResolverSettings;

        /// <summary>
        /// Container for components created with it, such as toolTip1; it is released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private Label label1;
        private TextBox tb_executablePath;
        private ToolTip toolTip1;
        private Button b_executablePath;
        private ListBox lb_Scripts;
        private Label label3;
        private Button b_refresh;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Label l_Description;
        private Button b_OpenFolder;
        private TableLayoutPanel tableLayoutPanel3;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button b_Parameter;
        private Button b_testScript;
        private Panel panel1;
        private Label label2;
        private Button b_startScChrom;
        private Button b_openWebpage;
        private Label l_missingLicenseNotice;
    }
}
