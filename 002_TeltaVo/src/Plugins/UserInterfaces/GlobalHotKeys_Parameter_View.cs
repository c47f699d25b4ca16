/*
 * Provides the editor panel for one Global Hotkeys trigger: an HTML description above a
 * key-combination editor. Setting Result loads the trigger's "keys" value into the editor while
 * _ignoreChange is set, so the editor's change event does not write it back. Later edits by the
 * user are checked against the hotkeys plugin's current table, stored in the same trigger's
 * TriggerParams and announced through ResultChanged. Added stops the plugin's global hook and
 * Removed starts it again, so keys typed while editing do not fire existing hotkeys.
 */
using LansaRio.MouseKeyHook;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Model.Tasks;
using TeltaVo.View;
using TeltaVo.View.Components;
using TeltaVo.View.Components.Settings;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.Plugins.UserInterfaces
{
    public class GlobalHotKeys_Parameter_View : UserControl, I_Eventsource_ParamEditor
    {
        #region Members

        private bool _darkmode;
        /// <summary>
        /// Trigger being edited; the change handler writes into its TriggerParams dictionary in
        /// place, so the object passed to Result is modified directly.
        /// </summary>
        private EventTrigger _result;
        public event EventHandler<EventTrigger> ResultChanged;
        public String EventSourceName
        {
            get;
            set;
        }

        public bool UseDarkmode
        {
            get
            {
                return _darkmode;
            }
            set
            {
                // In design mode nothing is applied or stored, so the getter keeps returning the
                // previous value.
                if (DesignMode)
                    return;

                // Light mode falls back to the system control colours; both colours become hex
                // text for the stylesheet below.
                var fore = View.Tools.ColorToHex(value ? WindowSettings.ForegroundColor_Dark : SystemColors.ControlText);
                var back = View.Tools.ColorToHex(value ? WindowSettings.BackgroundColor_Dark : SystemColors.Control);
                esDescr.BaseStylesheet = "* {                " +
                    "    font-family: \"Microsoft\", Sans, serif;" +
                    "    font-size: 9pt;" +
                    "    color:" + fore+";" +
                    "    background-color:"+back+";" +
                    "}";
                keyCombinationEditor1.UseDarkmode = value;

                // The stylesheet change only shows after a repaint.
                this.Invalidate();
                _darkmode = value;
            }
        }

        /// <summary>
        /// True only while Result pushes a combination into the editor, so the change event raised
        /// by that assignment skips the in-use check and writes nothing.
        /// </summary>
        private bool _ignoreChange;

        public EventTrigger Result
        {
            get
            {
                return _result;
            }
            set
            {
                Invalidate();
                _ignoreChange = true;
                String combination = null;
                // If the trigger has no "keys" entry, combination stays null and the editor gets a
                // KeyCombination built from null.
                value.TriggerParams.TryGetValue("keys", out combination);
                keyCombinationEditor1.SelectedCombination = new KeyCombination(combination);
                _ignoreChange = false;
                _result = value;
            }
        }
        #endregion

        #region Constructor
        public GlobalHotKeys_Parameter_View()
        {
            InitializeComponent();
            // The text is HTML rendered by the HtmlLabel, so the br tags give paragraph breaks.
            esDescr.Text = "<div align=\"justify\">Click in the field below and type the key or key combination that should trigger this. " +
                                "When using a combination the order is recognized.<br><br>" +
                                "You can clear the combination by clicking on the X button.<br><br>" +
                                "The key combination will not trigger this while editing a combination of keys.</div>";
            esDescr.IsSelectionEnabled = false;

            if (DesignMode)
                return;

            // Registered only outside the designer, so design-time instances never resize the
            // label.
            SizeChanged += StreamOnlineChecker_ParamEditView_SizeChanged;

        }
        #endregion

        #region Handling


        private void StreamOnlineChecker_ParamEditView_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the label 10 pixels narrower than the view so the text wraps inside it; e.g. a
            // width of 345 gives at most 335. The 180-pixel height cap matches the table's fixed
            // first row.
            esDescr.MaximumSize = new System.Drawing.Size(Width - 10, 180);
        }

        /// <summary>
        /// A null combination means the user cleared it and is stored as a null "keys" value. A
        /// non-null one that is already in the plugin's table shows a message and returns, leaving
        /// the trigger and ResultChanged untouched.
        /// </summary>
        private void keyCombinationEditor1_KeyCombination_Changed(object sender, KeyCombination e)
        {
            if (_ignoreChange)
                return;

            var keys = e == null ? null : e.ToString();
            if(getGlobalHotkeysPlugin().checkIfInUse(keys))
            {
                e = null;
                MessageBox.Show("This combination is already in use.");
                return;
            }

            // refreshHotkeys skips null or blank keys, so a cleared trigger fires nothing.
            if (e == null)
                _result.TriggerParams["keys"] = null;
            else
                _result.TriggerParams["keys"] = e.ToString();

            if (ResultChanged != null)
                ResultChanged(this, _result);
        }

   
        /// <summary>
        /// Looks up the plugin instance held by PluginFactory; the as-cast gives null if that
        /// instance is not a GlobalHotkeys.
        /// </summary>
        private static GlobalHotkeys getGlobalHotkeysPlugin()
        {
            return PluginFactory.getInstance().getPluginInstance(typeof(GlobalHotkeys)) as GlobalHotkeys;
        }

        /// <summary>
        /// Restarts the hook; start also rebuilds the hotkey table, so a combination edited here
        /// takes effect from this point.
        /// </summary>
        public void Removed()
        {
            getGlobalHotkeysPlugin().start();
        }

        /// <summary>
        /// Detaches the global key handlers while the editor is shown, so typing a combination does
        /// not fire hotkeys.
        /// </summary>
        public void Added()
        {
            getGlobalHotkeysPlugin().end();
        }

        #endregion

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private TheArtOfDev.HtmlRenderer.WinForms.HtmlLabel esDescr;
        private TeltaVo.View.Components.KeyCombinationEditor keyCombinationEditor1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a one-column table with a fixed 180-pixel row for the description and a filling
        /// row for the editor, and wires the editor's change event to the handler above.
        /// </summary>
        private void InitializeComponent()
        {
            TheArtOfDev.HtmlRenderer.Core.DefaultResourceServer defaultResourceServer1 = new TheArtOfDev.HtmlRenderer.Core.DefaultResourceServer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.esDescr = new TheArtOfDev.HtmlRenderer.WinForms.HtmlLabel();
            this.keyCombinationEditor1 = new TeltaVo.View.Components.KeyCombinationEditor();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.esDescr, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.keyCombinationEditor1, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 180F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(345, 214);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // esDescr
            // 
            this.esDescr.BackColor = System.Drawing.SystemColors.Window;
            this.esDescr.BaseStylesheet = null;
            this.esDescr.Location = new System.Drawing.Point(3, 3);
            this.esDescr.MinimumSize = new System.Drawing.Size(10, 10);
            this.esDescr.Name = "htmlLabel1";
            defaultResourceServer1.CssData = null;
            defaultResourceServer1.Html = "<div>";
            this.esDescr.ResourceServer = defaultResourceServer1;
            this.esDescr.Size = new System.Drawing.Size(10, 10);
            this.esDescr.TabIndex = 1;
            this.esDescr.Text = "<div>";
            // 
            // keyCombinationEditor1
            // 
            this.keyCombinationEditor1.Dock = System.Windows.Forms.DockStyle.Top;
            this.keyCombinationEditor1.InfoText = null;
            this.keyCombinationEditor1.Label_Text = "Key or combination:";
            this.keyCombinationEditor1.Location = new System.Drawing.Point(3, 183);
            this.keyCombinationEditor1.Name = "keyCombinationEditor1";
            this.keyCombinationEditor1.SelectedCombination = null;
            this.keyCombinationEditor1.Size = new System.Drawing.Size(339, 27);
            this.keyCombinationEditor1.TabIndex = 2;
            this.keyCombinationEditor1.UseDarkmode = false;
            this.keyCombinationEditor1.KeyCombination_Changed += new System.EventHandler<KeyCombination>(this.keyCombinationEditor1_KeyCombination_Changed);
            // 
            // GlobalHotKeys_Parameter_View
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "GlobalHotKeys_Parameter_View";
            this.Size = new System.Drawing.Size(345, 214);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
