/*
 * Three commands that open search windows. One shows a list search window for given entries, one
 * opens the quick search dialog at a point, and one opens the search window for a request at a
 * location. The last two delegate to the search manager. Search_showGUI's query-only constructor
 * places the window to the right of the main window, moving it to the left when it would pass the
 * screen's working area.
 */
using TeltaVo.Model.Search;
using TeltaVo.View;
using TeltaVo.View.Search;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.Search {
    public class SearchList_showGUI : ICommand {
        public string Name {
            get {
                return "SearchList_showGUI";
            }
        }

        public SearchList_showGUI() { }

        public SearchList_showGUI(List<string> entries) {
            this.Entries = entries;
        }

        public List<string> Entries { get; set; }

        public void execute() {
            // BeginInvoke queues the window creation on the main window's UI thread, so execute
            // returns before the window is shown. Entries must be non-null by then.
            MainWindow.WindowInstance.BeginInvoke(new Action(() => {
                TeltaVo.View.Search.ListSearchWindow sw = new TeltaVo.View.Search.ListSearchWindow(Entries.ToArray());
                MainWindow.WindowInstance.DesktopLocation.Offset(MainWindow.WindowInstance.Width, 0);
                sw.TopMost = true;
                sw.Show();
            }));
        }
    }

    public class Search_showQuicksearchGUI : ICommand {

        public string Name {
            get {
                return "Search_showQuicksearchDia";
            }
        }

        public System.Drawing.Point Location { get; set; }

        public Search_showQuicksearchGUI() { }

        public Search_showQuicksearchGUI(System.Drawing.Point location) {
            Location = location;
        }
        public void execute() {
            MainController.getInstance().searchManager.Search_ShowQuicksearchDia(Location);
        }
    }

    public class Search_showGUI : ICommand {
        public string Name {
            get {
                return "Search_showGUI";
            }
        }

        public SearchRequest Request { get; set; }

        public System.Drawing.Point Location { get; set; }

        public Search_showGUI() { }

        /// <summary>
        /// Show new Searchwindow with the given values
        /// </summary>
        /// <param name="query"></param>
        public Search_showGUI(string query) {
            // The request is built once at construction from the search manager's default for the
            // query, not at execute time.
            Request = MainController.getInstance().searchManager.GetDefaultSearchRequest(query);
            Point location = new Point();
            // Only the stored search window width is used, to test whether the window fits on the
            // right.
            var s = Model.MainSettings.getCurrent().SearchSettings.SearchWindowSize;
            location = new Point(MainWindow.WindowInstance.Right, MainWindow.WindowInstance.Top);
            // The working area is that of the screen containing the main window's top centre
            // point. Example: a main window from 1000 to 1600, a search width of 500 and a screen
            // right of 1920 gives 2100 > 1920, so X becomes 1000 - 500 = 500.
            Rectangle screenRectangle = Screen.GetWorkingArea(new Point(MainWindow.WindowInstance.Location.X + MainWindow.WindowInstance.Size.Width / 2, MainWindow.WindowInstance.Location.Y));
            int screenRight = screenRectangle.Right;
            if (MainWindow.WindowInstance.Right + s.Width > screenRight) //If searchwindow would not be visible with default alignment -> align it left of mainwindow
            {
                location = new Point(MainWindow.WindowInstance.Left - s.Width, location.Y);
            }

            Location = location;

        }

        /// <summary>
        /// Uses the caller's location directly, with no fitting on screen.
        /// </summary>
        public Search_showGUI(string query, Point location) {
            Request = MainController.getInstance().searchManager.GetDefaultSearchRequest(query);
            this.Location = location;
        }

        public Search_showGUI(SearchRequest request, Point location) {
            Request = request;
            this.Location = location;
        }




        /// <summary>
        /// Both the request and the location are fixed at construction, and execute only passes
        /// them to the search manager.
        /// </summary>
        public void execute() {
            MainController.getInstance().searchManager.Search_ShowGUI(Request, Location);
        }
    }

}
