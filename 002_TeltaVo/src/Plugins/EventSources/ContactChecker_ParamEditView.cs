using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Model.Tasks;
using TeltaVo.View.Components.Settings;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.Plugins.EventSources
{
    public partial class ContactChecker_ParamEditView : UserControl, I_Eventsource_ParamEditor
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
                string connectionId, contactId, triggerType;
                value.TriggerParams.TryGetValue(ContactChecker.TRIGGERPARAM_CONNECTIONID, out connectionId);
                value.TriggerParams.TryGetValue(ContactChecker.TRIGGERPARAM_CONTACTID, out contactId);
                value.TriggerParams.TryGetValue(ContactChecker.TRIGGERPARAM_TYPE, out triggerType);
                _ignoreChange = true;
                cb_Connection.Text = connectionId ?? "";
                cb_Contact.Text = contactId ?? "";
                cb_Type.SelectedItem = triggerType;
                _ignoreChange = false;
                _result = value;
            }
        }

        bool _ignoreChange = false;

        public ContactChecker_ParamEditView()
        {
            InitializeComponent();
            cb_Type.Items.AddRange(new object[] {
                ContactChecker.TRIGGERPARAM_STATUSCHANGE_CONNECTIONCHANGE, ContactChecker.TRIGGERPARAM_STATUSCHANGE_CONNECTIONONLINE,
                ContactChecker.TRIGGERPARAM_STATUSCHANGE_CONNECTIONOFFLINE, ContactChecker.TRIGGERPARAM_STATUSCHANGE_CONTACTONLINE,
                ContactChecker.TRIGGERPARAM_STATUSCHANGE_CONTACTOFFLINE, ContactChecker.TRIGGERPARAM_STATUSCHANGE_CONTACTPLAYERCHANGED });
            // empty ids stand for any connection / any contact
            cb_Connection.Items.Add("");
            cb_Connection.Items.AddRange(MainController.getInstance().connectionManager.getConnections().Select(c => (object)c.ConnectionSettings.ConnectionName).ToArray());
            cb_Contact.Items.Add("");
            cb_Contact.Items.AddRange(MainController.getInstance().connectionManager.getContacts().Select(c => (object)c.Id).Distinct().ToArray());
        }

        private void setParam(string key, string value)
        {
            if (DesignMode || _ignoreChange || _result == null) return;
            _result.TriggerParams[key] = value;
            if (ResultChanged != null)
                ResultChanged(this, _result);
        }

        private void cb_Connection_TextChanged(object sender, EventArgs e)
        {
            setParam(ContactChecker.TRIGGERPARAM_CONNECTIONID, cb_Connection.Text);
        }

        private void cb_Contact_TextChanged(object sender, EventArgs e)
        {
            setParam(ContactChecker.TRIGGERPARAM_CONTACTID, cb_Contact.Text);
        }

        private void cb_Type_SelectedIndexChanged(object sender, EventArgs e)
        {
            cb_Contact.Enabled = cb_Type.SelectedItem == null || ContactChecker.doesTriggertypeNeedsContactId((string)cb_Type.SelectedItem);
            setParam(ContactChecker.TRIGGERPARAM_TYPE, (string)cb_Type.SelectedItem);
        }

        public void Added()
        {
        }

        public void Removed()
        {
        }
    }
}
