/*
 * A WinForms control for editing the parameters of a StreamOnlineChecker event trigger: a stream
 * URL textbox and a three-entry trigger-mode combobox. Assigning Result loads its "url" and
 * trigger type into the controls while _ignoreChange silences the handlers. After that, user edits
 * write straight into the same TriggerParams dictionary and raise ResultChanged, so Result must be
 * set before the user can edit. Added and Removed switch IgnoreEvents on the shared plugin
 * instance, and UseDarkmode restyles the child controls and the HTML label's stylesheet.
 */
using TeltaVo.Model;
using TeltaVo.Model.Tasks;
using TeltaVo.View;
using TeltaVo.View.Components.Settings;
using TeltaVo.View.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.Plugins.EventSources
{
    public partial class StreamOnlineChecker_ParamEditView : UserControl, I_Eventsource_ParamEditor
    {
        public string EventSourceName { get; set; }

        private bool _darkmode = false;
        public bool UseDarkmode {
            get
            {
                return _darkmode;
            }
            set
            {
                // In design mode nothing is applied and _darkmode keeps its old value.
                if (DesignMode) return;

                ecb_Trigger.UseDarkmode = value;
                placeholderTextbox1.UseDarkmode = value;

                String fontColor = Tools.ColorToHex(value ? WindowSettings.ForegroundColor_Dark : SystemColors.ControlText);
                String backColor = Tools.ColorToHex(value ? WindowSettings.BackgroundColor_Dark : SystemColors.Control);

                // The colors go into a rule for every element, so the label's whole HTML content
                // follows the chosen theme.
                htmlLabel1.BaseStylesheet = @"* {                
                    font-family: ""Microsoft"", Sans, serif;
                    font-size: 9pt;
                    color:" + fontColor + @";
                    background-color:" + backColor + @";
                }";

                Invalidate();
                _darkmode = value;
            }
        }

        public event EventHandler<EventTrigger> ResultChanged;

        EventTrigger _result = null;
        public EventTrigger Result
        {
            get
            {
                return _result;
            }
            set
            {
                // value must not be null. A missing "url" key leaves url null, which then goes
                // into the textbox, and a trigger type outside the three cases leaves the combobox
                // selection as it was.
                if (DesignMode) return;

                String url;
                value.TriggerParams.TryGetValue("url", out url);
                var triggerType = StreamOnlineChecker.GetTriggerType(value.TriggerParams); 

                // Setting SelectedIndex fires SelectedIndexChanged right away; without this flag
                // that handler would write into the previous _result, or fail on a null one at
                // first load, and raise ResultChanged.
                _ignoreChange = true;

                placeholderTextbox1.Text = url;

                switch (triggerType)
                {
                    case StreamOnlineChecker.InformOnChange.GoingOnline:
                        ecb_Trigger.SelectedIndex = 0;
                        break;
                    case StreamOnlineChecker.InformOnChange.StatusChange:
                        ecb_Trigger.SelectedIndex = 1;
                        break;
                    case StreamOnlineChecker.InformOnChange.GoingOffline:
                        ecb_Trigger.SelectedIndex = 2;
                        break;
                    default: break;
                }

                _ignoreChange = false;

                Invalidate();

                // Stores the same EventTrigger object, not a copy, so later edits change the
                // caller's instance directly.
                _result = value;
            }
        }


        bool _ignoreChange = false;

        public StreamOnlineChecker_ParamEditView()
        {
            InitializeComponent();

            if (DesignMode) return;

            ecb_Trigger.DropDownHeight = 60;
            ecb_Trigger.DropDownStyle = ComboBoxStyle.DropDownList;
            ecb_Trigger.Dock = DockStyle.Fill;
            // The item order sets the index mapping used in the Result setter and in
            // ecb_Trigger_SelectedIndexChanged: 0 going online, 1 status change, 2 going offline.
            ecb_Trigger.AddItems(new List<ComboboxItem>() 
            {
                    new ComboboxItem("Stream goes online", "Triggers when the stream goes online.<br>Not on status changes like changing stream title.", false, StreamOnlineChecker.InformOnChange.GoingOnline),
                    new ComboboxItem("Status change", "Triggers upon change in the stream.<br>This can be change of title or other metadata.", false, StreamOnlineChecker.InformOnChange.StatusChange),
                    new ComboboxItem("Stream goes offline", "Triggers when the stream goes offline.<br>Not on status changes like changing stream title.", false, StreamOnlineChecker.InformOnChange.GoingOffline),
            });

            htmlLabel1.Text = "<div align=\"justify\">You can set the URL of any stream TeltaVo can handle.</div>";
            htmlLabel1.IsSelectionEnabled = false;

            SizeChanged += StreamOnlineChecker_ParamEditView_SizeChanged;
        }

        void StreamOnlineChecker_ParamEditView_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the label 10 pixels narrower than the control so its text wraps inside the
            // visible area.
            htmlLabel1.MaximumSize = new Size(Width -10, Height);
        }
        
        private void ecb_Trigger_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DesignMode) return;
            if (_ignoreChange) return;

            // Each mode is stored as two string flags. Any other index, such as -1, leaves them
            // unchanged but ResultChanged is still raised.
            switch(ecb_Trigger.SelectedIndex)
            {
                case 0:
                    _result.TriggerParams["triggerOnStatusChange"] = "false";
                    _result.TriggerParams["triggerOnGoinOffline"] = "false";
                    break;
                case 1:
                    _result.TriggerParams["triggerOnStatusChange"] = "true";
                    _result.TriggerParams["triggerOnGoinOffline"] = "false";
                    break;
                case 2:
                    _result.TriggerParams["triggerOnStatusChange"] = "false";
                    _result.TriggerParams["triggerOnGoinOffline"] = "true";
                    break;
            }

            if (ResultChanged != null)
            {
                ResultChanged(this, _result);
            }
        }

        private static StreamOnlineChecker getStreamOnlineCheckerPlugin()
        {
            return TeltaVo.Controller.PluginFactory.getInstance().getPluginInstance(typeof(StreamOnlineChecker)) as StreamOnlineChecker;
        }

        public void Removed()
        {
            getStreamOnlineCheckerPlugin().IgnoreEvents = false;
        }

        public void Added()
        {
            // Added makes the shared StreamOnlineChecker plugin ignore events while this editor is
            // shown, and Removed turns that off again, so the two calls must be paired.
            getStreamOnlineCheckerPlugin().IgnoreEvents = true;
        }

        private void placeholderTextbox1_Validating(object sender, CancelEventArgs e)
        {
            if (DesignMode) return;
            if (_ignoreChange) return;

            // The URL is committed when the textbox validates, usually on leaving it, not on every
            // keystroke, and the raw text is stored as typed.
            _result.TriggerParams["url"] = placeholderTextbox1.Text;

            if (ResultChanged != null)
            {
                ResultChanged(this, _result);
            }
        }
    }
}
