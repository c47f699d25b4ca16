/*
 * A desktop widget that lets the user search without opening the main window by wrapping a
 * SearchPanel. When the panel raises SearchIssued, the widget works out a screen position beside
 * its parent form. It then queues a Search_showGUI command with the search text and that position.
 * It listens for the search window closing so it can give focus back to the panel. Dark mode
 * recolours both the widget and the panel, and text dropped onto the widget fills the panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Search;

namespace TeltaVo.View.Components.Widgets.Search
{
    [ToolboxItem(true)]
    public partial class SearchWidget : UserControl, Widget
    {
        /// <summary>
        /// These explicit interface members map the widget's size and plugin name straight onto the
        /// control's own Width, Height and Name.
        /// </summary>
        int Widget.Width
        {
            get { return Width; }
            set { Width = value; }
        }
        int Widget.Height
        {
            get { return Height; }
            set { Height = value; }
        }
        string Plugin.Name
        {
            get { return Name; }
        }

        #region Settings
        private bool _usingDarkmode;

        /// <summary>
        /// Used to save/restore current state
        /// </summary>
        public SearchWidgetSettings SWSettings
        {
            get
            {
                // The explicit cast throws if initialize stored some other PluginSettings type; a
                // null Settings passes through as null.
                return (SearchWidgetSettings) Settings;
            }
            set
            {
                Settings = value;
            }
        }

        public class SearchWidgetSettings : WidgetSettingsParent
        {
            public SearchWidgetSettings() : base(typeof(SearchWidget)) {}
        }

        public PluginSettings Settings { get; set; }

        public string Description
        {
            get { return "Simple widget to search without opening the main window."; }
        }

        public Image PreviewImage
        {
            get { return Properties.Resources.preview_Search; }
        }

        public bool UseDarkmode
        {
            get { return _usingDarkmode; }
            set {
                if (value)
                {
                    BackColor = WindowSettings.BackgroundColor_Dark;
                    ForeColor = WindowSettings.ForegroundColor_Dark;
                } else
                {
                    BackColor = SystemColors.Control;
                    ForeColor = SystemColors.ControlText;
                }
                searchPanel1.UseDarkmode = value;
                _usingDarkmode = value;
            }
        }

        #endregion

        public SearchWidget()
        {
            InitializeComponent();
            Settings = new SearchWidgetSettings();
            // This runs after InitializeComponent has set Name to "SearchWidget", so Plugin.Name
            // reports "Widget_Search".
            Name = "Widget_Search";
        }

        public void initialize(PluginSettings settings)
        {
            // When null is passed, a copy made by LansaRio.Common.getDeepCopy from the current
            // settings is kept instead; if both are null, Settings becomes null.
            if (settings == null && Settings != null) { 
                settings = LansaRio.Common.getDeepCopy(Settings);
            }
            Settings = settings;
        }

        public void showInitialSetup()
        {

        }

        private void SearchWidget_Load(object sender, EventArgs e)
        {
            searchPanel1.SearchIssued += searchPanel1_SearchIssued;
        }

        private void searchPanel1_SearchIssued(object sender, string e)
        {
            Point targetPos = default(Point);
            var screen = Screen.GetWorkingArea(ParentForm.Location);
            var localPos = PointToScreen(Location);
            var parentPos = ParentForm.Location;

            int windowWidth = MainSettings.getCurrent().SearchSettings.SearchWindowSize.Width;
            // The window goes to the left of the parent form if the gap to the screen's left edge
            // is wider than the window. For example, with the screen left at 0, the parent at X
            // 900 and a width of 600, it goes at X 300. With the parent at X 400, it goes at
            // ParentForm.Right.
            if (parentPos.X - screen.Left > windowWidth)
            {
                targetPos.X = parentPos.X - windowWidth;
            }
            else
            {
                targetPos.X = ParentForm.Right;
            }
            targetPos.Y = localPos.Y;



            // The handler is added on each search and removes itself when the window closes, so
            // each show is paired with one removal.
            MainController.getInstance().searchManager.SearchWindowClosed += searchManager_SearchWindowClosed;
            MainController.getInstance().commandQueue.enqueueCommand(
                new Controller.Commands.Search.Search_showGUI(e, targetPos));

        }

        private void searchManager_SearchWindowClosed(object sender, EventArgs e)
        {
            MainController.getInstance().searchManager.SearchWindowClosed -= searchManager_SearchWindowClosed;
            // Selecting is skipped when the control has no window handle, for example after it has
            // been disposed.
            if (IsHandleCreated)
            {
                searchPanel1.Select();
            }
        }

        private void SearchWidget_DragDrop(object sender, DragEventArgs e)
        {
            // Only drops that offer plain text are used; any other data is ignored.
            if (e.Data.GetFormats().Contains(DataFormats.Text))
            {
                searchPanel1.Text = e.Data.GetData(DataFormats.Text).ToString();
                searchPanel1.MarkText();
            }
        }
    }
}
