using TeltaVo.Model;
using TeltaVo.Model.Tasks;
using TeltaVo.View.Components.Settings;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.Plugins.EventSources
{
    public partial class DateTimeChecker_ParamEditView : UserControl, I_Eventsource_ParamEditor
    {
        public string EventSourceName { get; set; }

        private bool _darkmode = false;
        public bool UseDarkmode
        {
            get { return _darkmode; }
            set
            {
                if (DesignMode) return;
                BackColor = value ? WindowSettings.BackgroundColor_Dark : SystemColors.Control;
                ForeColor = value ? WindowSettings.ForegroundColor_Dark : SystemColors.ControlText;
                _darkmode = value;
            }
        }

        public event EventHandler<EventTrigger> ResultChanged;

        EventTrigger _result = null;
        public EventTrigger Result
        {
            get { return _result; }
            set
            {
                if (DesignMode) return;
                // the trigger stores UTC, the picker shows local time
                DateTime utc = new DateTimeChecker.CustomTrigger(value).actualDT;
                _ignoreChange = true;
                dtp_DateTime.Value = DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
                _ignoreChange = false;
                _result = value;
            }
        }

        bool _ignoreChange = false;

        public DateTimeChecker_ParamEditView()
        {
            InitializeComponent();
        }

        private void dtp_DateTime_ValueChanged(object sender, EventArgs e)
        {
            if (DesignMode || _ignoreChange || _result == null) return;
            _result.TriggerParams[DateTimeChecker.TRIGGERPARAM_DATETIME] = dtp_DateTime.Value.ToUniversalTime().ToString(DateTimeChecker.DATETIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
            if (ResultChanged != null)
                ResultChanged(this, _result);
        }

        public void Added()
        {
        }

        public void Removed()
        {
        }
    }
}
