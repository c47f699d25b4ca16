using TeltaVo.Model;
using System;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    /// <summary>
    /// The main window settings most users want to choose once; they are written to the current settings directly.
    /// </summary>
    public partial class DefaultSettings_GUI : UserControl, IStep_GUI
    {
        private bool _ignoreChange;

        public DefaultSettings_GUI()
        {
            InitializeComponent();
            WindowSettings ws = MainSettings.getCurrent().WindowSettings;
            _ignoreChange = true;
            cb_playDirectly.Checked = ws.StartDirectly;
            cb_history.Checked = ws.KeepInHistory;
            cb_clipboard.Checked = ws.AddLinksFromClipboard;
            cb_darkTheme.Checked = ws.UseDarkThemeForMainWindow;
            cb_alwaysOnTop.Checked = ws.AlwaysOnTop;
            _ignoreChange = false;
        }

        private void setValues(object sender, EventArgs e)
        {
            if (_ignoreChange)
                return;
            WindowSettings ws = MainSettings.getCurrent().WindowSettings;
            ws.StartDirectly = cb_playDirectly.Checked;
            ws.KeepInHistory = cb_history.Checked;
            ws.AddLinksFromClipboard = cb_clipboard.Checked;
            ws.UseDarkThemeForMainWindow = cb_darkTheme.Checked;
            ws.UseDarkThemeNotifications = cb_darkTheme.Checked;
            ws.UseDarkThemeForTaskbarPreviewWindow = cb_darkTheme.Checked;
            ws.AlwaysOnTop = cb_alwaysOnTop.Checked;
        }

        #region IStep_GUI MEMBERS
        public event EventHandler Finished;

        public bool IsFinished { get { return true; } }

        public bool IsLastStep { get; set; }

        public Action getDefaultAction()
        {
            return null;
        }
        #endregion
    }
}
