using System;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Search;
using TeltaVo.Model;

namespace TeltaVo.View.Search
{
    /// <summary>
    /// Small search box opened by the quick search hotkey; Enter opens the search window at its location.
    /// </summary>
    public partial class QuickSearchDialog : Form
    {
        public QuickSearchDialog()
        {
            InitializeComponent();
            searchPanel1.UseDarkmode = MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow;
        }

        private void searchPanel1_SearchIssued(object sender, string e)
        {
            if (String.IsNullOrWhiteSpace(e)) return;
            MainController.getInstance().commandQueue.enqueueCommand(new Search_showGUI(e, Location));
            Close();
        }

        private void QuickSearchDialog_Shown(object sender, EventArgs e)
        {
            Activate();
            searchPanel1.Select();
        }

        private void QuickSearchDialog_Deactivate(object sender, EventArgs e)
        {
            Close();
        }
    }
}
