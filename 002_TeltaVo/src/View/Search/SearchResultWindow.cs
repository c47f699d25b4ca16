/*
 * Shows the results of a multi-provider search in a topmost form by rendering generated HTML in an
 * HtmlPanel, with one row per provider and a horizontally pageable strip of thumbnail entries in
 * each row. Each provider's results arrive through the async search's TaskFinished event, whose
 * handler swaps the finished row into _results under locker and calls refresh. refresh rebuilds
 * the whole HTML string on the UI thread through BeginInvoke. Links whose href starts with "!" are
 * dispatched to UICommand handlers, and other links are resolved, dragged or given a context menu.
 * Keyboard navigation and mouse hover both move _selectedElement (X = result index within a row, Y
 * = row index) and re-render to show the highlight.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using TeltaVo.Model;
using TeltaVo.Model.Search;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Search;
using System.Drawing.Imaging;
using TeltaVo.View.Controls;
using System.Text;
using HTMLRendererCore;
using TeltaVo.Controller.Commands.Download;
using TeltaVo.Controller.Commands.Resolving;
using static TeltaVo.Model.Settings.SearchSettings;
using TeltaVo.View.Common;
using TheArtOfDev.HtmlRenderer.Adapters;

namespace TeltaVo.View.Search {
    /// <summary>
    /// The form owns the per-row view state and renders all of it from scratch on each refresh;
    /// there is no incremental update of the panel's DOM.
    /// </summary>
    public class SearchResultWindow : Form {
        /// <summary>
        /// Any href starting with this prefix is treated as an internal command: clicks go to
        /// handleCommand and drags are not started for it.
        /// </summary>
        private const string COMMAND = "!";
        /// <summary>
        /// Each command string is written verbatim as an href in the generated HTML and is also the
        /// key in _commands; handleCommand looks up the whole href, so parameters such as index and
        /// direction travel as separate HTML attributes on the link.
        /// </summary>
        private const string COM_HIDE = "!hide";
        private const string COM_MOVE = "!move";
        private const string COM_CLOSE = "!close";
        private const string COM_SETTINGS = "!settings";

        /// <summary>
        /// Placeholders in the entry template, replaced with plain string.Replace in
        /// createSingleResultEntrytHTML; a custom HTML description from a result can use the same
        /// tokens.
        /// </summary>
        private const string TEMPLATE_Title = "{{Title}}";
        private const string TEMPLATE_URL = "{{URL}}";
        private const string TEMPLATE_ThumbURL = "{{ThumbURL}}";
        private const string TEMPLATE_Creator = "{{Creator}}";
        private const string TEMPLATE_Description = "{{Description}}";
        private const string TEMPLATE_Progress = "{{PROGRESS}}";
        private const string TEMPLATE_Row = "{{ROW}}";
        private const string TEMPLATE_Col = "{{COL}}";

        /// <summary>
        /// Keys under which generated images are stored in _predefinedImages, which is handed to
        /// the panel's resource server; the same keys are written as img src values in the HTML.
        /// </summary>
        private const string IMAGE_LeftArrow = "_moveLeftImage";
        private const string IMAGE_RightArrow = "_moveRightImage";

        /// <summary>
        /// Dark-mode variants are the same shapes drawn in light gray so they stand out on the dark
        /// background.
        /// </summary>
        private const string IMAGE_LeftArrow_dark = "_moveLeftImage_dark";
        private const string IMAGE_RightArrow_dark = "_moveRightImage_dark";

        private const string IMAGE_Settings = "_settingsImage";        
        private const string IMAGE_Settings_dark = "_settingsImage_dark";
        private const string IMAGE_Loading = "_loadingImage";

        /// <summary>
        /// Written as the thumbnail src whenever a result has a blank ThumbnailURL.
        /// </summary>
        public const string URL_MISSING_THUMB_URL = "_missingThumb";
        /// <summary>
        /// Fixed pixel width of the two arrow cells that frame each row's strip of entries.
        /// </summary>
        private const int ARROW_WIDTH = 15;

        /// <summary>
        /// Static and filled lazily once, so every window instance shares the same image objects.
        /// </summary>
        private static Dictionary<string, RImage> _predefinedImages = null;


        /// <summary>
        /// One entry per provider; a row's position in this list is the row index used in HTML
        /// attributes and in _selectedElement.Y. The whole list is replaced under locker by Show
        /// and by the TaskFinished handler.
        /// </summary>
        private List<ViewedResults> _results;
        /// <summary>
        /// Filled once by createCommands and keyed by the command href.
        /// </summary>
        private Dictionary<string, UICommand> _commands;
        private string _searchQuery = null;

        /// <summary>
        /// Set while the panel text is being replaced, so that hover events raised during that time
        /// neither move the selection nor trigger another refresh.
        /// </summary>
        private bool _refreshing=false;

        /// <summary>
        /// Read once in the base constructor; when false, refresh trims every result list to its
        /// first entry and the HTML shows a license notice.
        /// </summary>
        private bool hasFullLicense;
        /// <summary>
        /// Most recent element reported by LinkHovered; MouseDown copies it into _draggedLink as
        /// the drag source.
        /// </summary>
        private HTML_Element _lastHoveredLink;
        private HTML_Element _draggedLink;
        /// <summary>
        /// Playback positions in seconds keyed by result URL, loaded once in init and used to draw
        /// the progress ratio on thumbnails.
        /// </summary>
        private IDictionary<string, int> _cachedPlaybackpositions;
        /// <summary>
        /// Guards _results and _currentSearch, which are written from the TaskFinished handler and
        /// from Show, and read while the HTML is built.
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// Only TaskFinished events from this search are applied; events from any earlier search
        /// are dropped and unsubscribed.
        /// </summary>
        private SearchResults_Async _currentSearch;

        private System.ComponentModel.IContainer components = null;
        private TheArtOfDev.HtmlRenderer.WinForms.HtmlPanel htmlPanel1;

        /// <summary>
        /// Every other constructor chains to this one, so controls and command handlers exist
        /// before any rows are built.
        /// </summary>
        public SearchResultWindow() {
            InitializeComponent();
            createCommands();
            hasFullLicense = MainController.licenseManagment.HasFullLicense;
        }

        /// <summary>
        /// Builds rows from lists that are already complete; no async search is attached, so
        /// nothing updates these rows later.
        /// </summary>
        public SearchResultWindow(string searchQuery,List<SearchResultList> searchResults) : this() {
            _results = new List<ViewedResults>();
            foreach (SearchResultList result in searchResults) {
                _results.Add(new ViewedResults() { results = result });
            }
            init(searchQuery);
        }

        /// <summary>
        /// Creates one Loading placeholder row per provider in provider order, so rows keep a
        /// stable order while results come back in any order. Subscribing to TaskFinished before
        /// RunTasks ensures that tasks which finish quickly still reach the handler.
        /// </summary>
        public SearchResultWindow(string searchQuery, SearchResults_Async searchResults, Point location, Size windowSize):this() {
                        
            Location = location;            
            Size = windowSize;
            // Moves the window back onto the desktop if the saved location and size would put it
            // partly off screen.
            Tools.ensureWindowInsideDesktopBounds(windowSize,this);

            _results = new List<ViewedResults>();
            foreach(string provider in searchResults.Providers) {
                _results.Add(new ViewedResults() { results= new SearchResultList(provider) {Loading = true} });
            }
            // init renders the placeholders immediately, which shows a loading image for each
            // provider until its task finishes.
            init(searchQuery);

            _currentSearch = searchResults;
            searchResults.TaskFinished += SearchResults_TaskFinished;
            searchResults.RunTasks();

            applyColorMode();
        }

        /// <summary>
        /// X is the absolute result index within the row (not the position on the visible page) and
        /// Y is the row index; (0,0) selects the first result of the first row.
        /// </summary>
        private Point _selectedElement = new Point();

        /// <summary>
        /// The resource server must be set before refresh renders any img src that refers to a
        /// predefined image key.
        /// </summary>
        private void init(string query) {
            _cachedPlaybackpositions = MainController.getInstance().playerManager.GetPlaybackPositions();

            htmlPanel1.ResourceServer = new HTTPResourceServer(_getPredefinedImages(),null);
            htmlPanel1.LoadComplete += htmlPanel1_LoadComplete;

            Text = "Results for "+query;
            _searchQuery = query;
            refresh();
        }

        /// <summary>
        /// Reuses an open window for a new search. The work inside BeginInvoke runs on the UI
        /// thread; the previous search's handler stays attached, but its later events no longer
        /// match _currentSearch and the handler unsubscribes itself.
        /// </summary>
        public void Show(string query, Point location, Size size, SearchResults_Async searchResults) {
            if (!Visible) {
                Show();
            }
            // With no search supplied the call only makes the window visible and leaves the
            // current rows as they are.
            if(searchResults == null) {
                return;
            }

            _searchQuery = query;
            BeginInvoke(new Action(() => {
                Text = "Results for " + query;
                Location = location;
                Size = size;
                Tools.ensureWindowInsideDesktopBounds(size, this);

                // This block does not refresh by itself; the new placeholders reach the screen
                // with the next refresh, such as the one each TaskFinished event issues.
                lock (locker) {
                    _currentSearch = searchResults;
                    _results = new List<ViewedResults>();
                    foreach (string provider in searchResults.Providers) {
                        _results.Add(new ViewedResults() { results = new SearchResultList(provider) { Loading = true } });
                    }
                }

                searchResults.TaskFinished += SearchResults_TaskFinished;
                searchResults.RunTasks();


                // The selection resets to the first result of the first row because the old
                // indices refer to rows that no longer exist.
                _selectedElement = new Point();
            }));
        }

        /// <summary>
        /// Builds the shared image dictionary on first call and returns the cached one afterwards.
        /// It contains four arrow triangles, two settings icons and a loading image, each converted
        /// to the renderer's image type.
        /// </summary>
        private Dictionary<string, RImage> _getPredefinedImages() {
            if (_predefinedImages != null) {
                return _predefinedImages;
            }
            _predefinedImages = new Dictionary<string, RImage>();

            // Right arrow on a 13x90 bitmap: vertices (0,0), (12,45) and (0,90), a triangle
            // pointing right that fills the bitmap height.
            Bitmap image = new Bitmap(13, 90);
            using (Graphics g = Graphics.FromImage(image)) {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillPolygon(Brushes.Black, new PointF[] {
                    new PointF(0, 0),
                    new PointF(image.Width - 1, image.Height / 2),
                    new PointF(0, image.Height),
                });
            }
            _predefinedImages.Add(IMAGE_RightArrow, TheArtOfDev.HtmlRenderer.WinForms.Adapters.WinFormsAdapter.Instance.ConvertImage(image));

            // Left arrow is the mirror image: vertices (13,0), (0,45) and (13,90).
            Bitmap image2 = new Bitmap(13, 90);
            using (Graphics g = Graphics.FromImage(image2)) {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillPolygon(Brushes.Black, new PointF[] {
                    new PointF(image2.Width, 0),
                    new PointF(0, image2.Height / 2),
                    new PointF(image2.Width, image2.Height),
                });
            }
            _predefinedImages.Add(IMAGE_LeftArrow, TheArtOfDev.HtmlRenderer.WinForms.Adapters.WinFormsAdapter.Instance.ConvertImage(image2));

            // The same right-pointing triangle filled in light gray for dark mode.
            Bitmap image3 = new Bitmap(13, 90);
            using (Graphics g = Graphics.FromImage(image3)) {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillPolygon(Brushes.LightGray, new PointF[] {
                    new PointF(0, 0),
                    new PointF(image3.Width - 1, image3.Height / 2),
                    new PointF(0, image3.Height),
                });
            }
            _predefinedImages.Add(IMAGE_RightArrow_dark, TheArtOfDev.HtmlRenderer.WinForms.Adapters.WinFormsAdapter.Instance.ConvertImage(image3));

            // The same left-pointing triangle filled in light gray for dark mode.
            Bitmap image4 = new Bitmap(13, 90);
            using (Graphics g = Graphics.FromImage(image4)) {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillPolygon(Brushes.LightGray, new PointF[] {
                    new PointF(image4.Width, 0),
                    new PointF(0, image4.Height / 2),
                    new PointF(image4.Width, image4.Height),
                });
            }
            _predefinedImages.Add(IMAGE_LeftArrow_dark, TheArtOfDev.HtmlRenderer.WinForms.Adapters.WinFormsAdapter.Instance.ConvertImage(image4));
            
            // White pixels of the settings icon become transparent so the icon sits on either
            // background.
            Bitmap image5 = new Bitmap(Properties.Resources.Settings);
            image5.MakeTransparent(Color.White);
            _predefinedImages.Add(IMAGE_Settings,TheArtOfDev.HtmlRenderer.WinForms.Adapters.WinFormsAdapter.Instance.ConvertImage(image5));

            // The dark settings icon starts from the same transparent copy and then has its black
            // pixels remapped to light gray.
            Bitmap image6 = new Bitmap(Properties.Resources.Settings);
            image6.MakeTransparent(Color.White);

            ColorMap[] colorMap = new ColorMap[1];
            colorMap[0] = new ColorMap();
            colorMap[0].OldColor = Color.Black;
            colorMap[0].NewColor = Color.LightGray;

            ImageAttributes attr = new ImageAttributes();
            attr.SetRemapTable(colorMap);
            using (Graphics g = Graphics.FromImage(image6)) {
                // Drawing the bitmap onto itself through the remap table recolours it in place.
                g.DrawImage(image6, new Rectangle(0, 0, image6.Width, image6.Height),
                    0, 0, image6.Width, image6.Height, GraphicsUnit.Pixel, attr);
            }

            _predefinedImages.Add(IMAGE_Settings_dark, TheArtOfDev.HtmlRenderer.WinForms.Adapters.WinFormsAdapter.Instance.ConvertImage(image6));

            // The loading image has its white pixels remapped to a colour with alpha 0, which
            // makes them fully transparent.
            Bitmap image7 = new Bitmap(Properties.Resources.Status_Load);
            ColorMap[] colorMap1 = new ColorMap[1];
            colorMap1[0] = new ColorMap();
            colorMap1[0].OldColor = Color.White;
            colorMap1[0].NewColor = Color.FromArgb(0, 1, 1, 1);

            ImageAttributes attr1 = new ImageAttributes();
            attr1.SetRemapTable(colorMap1);
            using (Graphics g = Graphics.FromImage(image7)) {
                g.DrawImage(image7, new Rectangle(0, 0, image7.Width, image7.Height),
                    0, 0, image7.Width, image7.Height, GraphicsUnit.Pixel, attr1);
            }

            _predefinedImages.Add(IMAGE_Loading, TheArtOfDev.HtmlRenderer.WinForms.Adapters.WinFormsAdapter.Instance.ConvertImage(image7));

            return _predefinedImages;
        }

        /// <summary>
        /// Registers the three command handlers. Each receives the attribute dictionary of the
        /// clicked link, and any exception it throws, such as int.Parse failing on a bad index, is
        /// caught and logged by handleCommand.
        /// </summary>
        private void createCommands() {
            _commands = new Dictionary<string, UICommand>();
            
            // Pages a row by one result, not by a whole page: a direction starting with "r" (any
            // case) moves right and any other direction moves left. Arrow links are only rendered
            // when a step in that direction still leaves a result in view, and that is what keeps
            // startIndex in range.
            _commands.Add(COM_MOVE, new UICommand(COM_MOVE, (attributes) => {
                string direction = null;
                int index = -1;
                if(attributes.ContainsKey("direction")) {
                    direction = attributes["direction"];
                }
                if (attributes.ContainsKey("index")) {
                    index = int.Parse(attributes["index"]);
                }

                if(index >= 0) {
                    if (direction.ToLower().StartsWith("r")) {
                        _results[index].startIndex += 1;
                    } else {
                        _results[index].startIndex -= 1;
                    }
                    refresh();
                }
            }));

            // Opens the settings context menu at the mouse position.
            _commands.Add(COM_SETTINGS, new UICommand(COM_SETTINGS, (attributes) => {
                showSettings();
            }));

            // Toggles the clicked row between collapsed and expanded, then writes the Collapsed
            // flag for every row's provider so the saved state matches all visible rows, not only
            // the one clicked.
            _commands.Add(COM_HIDE, new UICommand(COM_HIDE, (attributes) => {
                int index = -1;
                if (attributes.ContainsKey("index")) {
                    index = int.Parse(attributes["index"]);
                }

                if (index >= 0) {
                    _results[index].Hidden = !_results[index].Hidden;

                    foreach(var sr in _results) {
                        string provider = sr.results.Provider;
                        SearchProviderSetting sps = MainSettings.getCurrent().SearchSettings.getSettingsForSearchProvider(provider, true);
                        if (sps != null) {
                            sps.Collapsed = sr.Hidden;
                        }
                    }
                    refresh();
                }
            }));
        }

        /// <summary>
        /// Builds a new context menu on every call, so checked states always reflect the current
        /// settings. Each item either toggles a setting and re-renders, or enqueues a new search
        /// through Search_showGUI.
        /// </summary>
        private void showSettings() {
            ContextMenuStrip cms = new ContextMenuStrip();
            cms.Renderer = new CustomMenuItemRender(MainSettings.getCurrent().SearchSettings.DarkMode);

            // Refresh here starts a new search for the same query through the command queue,
            // unlike refresh(), which only re-renders the current rows.
            var refreshItem = new ToolStripMenuItemEx("Refresh", null, (s, e) => {
                refresh(_searchQuery);
            });
            refreshItem.ShortcutKeys = Keys.F5;
            cms.Items.Add(refreshItem);

            var descriptiondecrion = new ToolStripMenuItemEx("Show Descriptions", null, (s, e) => {
                toggleDescriptions();
            });
            // Reflects only the first provider setting, because toggleDescriptions writes the same
            // value to every provider.
            descriptiondecrion.Checked = MainSettings.getCurrent().SearchSettings.SearchProviderSettings.First().ShowDescription;
            descriptiondecrion.ShortcutKeys = Keys.F6;
            cms.Items.Add(descriptiondecrion);

            var darkMode = new ToolStripMenuItemEx("Darkmode", null, (s, e) => {
                toggleDarkmode();
            });
            darkMode.Checked = MainSettings.getCurrent().SearchSettings.DarkMode;
            darkMode.ShortcutKeys = Keys.F7;
            cms.Items.Add(darkMode);

            var wcount = new ToolStripMenuItemEx("Show clicks/viewers", null, (s, e) => {
                toggleWatchCount();
            });
            wcount.Checked = MainSettings.getCurrent().SearchSettings.ShowWatchCount;
            wcount.ShortcutKeys = Keys.F8;
            cms.Items.Add(wcount);

            // Lists one checkable entry per saved provider setting that has a matching loaded
            // search plugin; the match is made by plugin name.
            var servicesItem =new ToolStripMenuItemEx("Used services");

            var searchPlugins = PluginFactory.getInstance().getPluginsOfType<SearchPlugin>();
            List<SearchProviderSetting> settingsToRemove = new List<SearchProviderSetting>();
            foreach(var sps in MainSettings.getCurrent().SearchSettings.SearchProviderSettings) {                
                var searchPlgin = searchPlugins.Find(spTemp => spTemp.Name == sps.ProviderPluginName);
                if (searchPlgin == null) {
                    settingsToRemove.Add(sps);
                } else {
                    // Toggling a provider re-runs the search at the current window location;
                    // reactivating a provider also clears its collapsed flag so its row appears
                    // expanded.
                    var menuItem = new ToolStripMenuItemEx(searchPlgin.DisplayName, null, (s, e) => {
                        sps.Active = !sps.Active;
                        if (sps.Active) {
                            sps.Collapsed = false;
                        }

                        MainController.getInstance().commandQueue.enqueueCommand(new Search_showGUI(_searchQuery, Location));
                    });
                    menuItem.Checked = sps.Active;
                    servicesItem.DropDownItems.Add(menuItem);
                }
            }
            // Settings without a plugin are removed only after the enumeration finishes, because
            // removing items from the list inside the foreach would invalidate the enumerator.
            foreach (var sps in settingsToRemove) {
                MainController.writeDebug(this, "Invalid search setting for a plugin with name '" + sps.ProviderPluginName + "' found, removing the settings");
                MainSettings.getCurrent().SearchSettings.SearchProviderSettings.Remove(sps);
            }
            cms.Items.Add(servicesItem);

            // Opens the full settings dialog modally.
            var allSettingsItem = new ToolStripMenuItemEx("All settings", null, (s, e) => {
                var waitingForm = new SettingsWindow("Search Settings");
                waitingForm.ShowDialog();
            });
            cms.Items.Add(allSettingsItem);

            cms.Show(Control.MousePosition, ToolStripDropDownDirection.BelowLeft);
        }

        /// <summary>
        /// The dark background is (51,51,51), which is #333 and matches the body colour in the
        /// header CSS, so no seam shows between the panel and the page.
        /// </summary>
        private void applyColorMode() {            
            if (MainSettings.getCurrent().SearchSettings.DarkMode) {
                htmlPanel1.BackColor = Color.FromArgb(51, 51, 51);
            } else {
                htmlPanel1.BackColor = Color.White;
            }            
        }

        /// <summary>
        /// Re-renders every row from _results. Without a full license each result list is trimmed
        /// in place to its first entry before rendering; for example a list of 7 results runs
        /// RemoveRange(1, 6) and keeps 1. Because the model lists themselves are trimmed, the
        /// dropped results cannot be shown again without a new search.
        /// </summary>
        public void refresh() {

            if (!hasFullLicense) {
                foreach (var res in _results) {
                    if (res.results.Count > 0) {
                        res.results.RemoveRange(1, res.results.Count - 1);
                    }
                }
            }

            // BeginInvoke needs a window handle, so before the handle exists nothing is rendered;
            // the Shown handler issues the first refresh once it does.
            if (IsHandleCreated) {
                BeginInvoke(new Action(() => {
                    _refreshing = true;
                    lock (locker) {
                        // Holding locker during generation keeps _results from being swapped by a
                        // TaskFinished event in the middle of building the HTML.
                        htmlPanel1.Text = createCompleteHTML(_results);
                    }
                    _refreshing = false;
                }));
            }
        }

        /// <summary>
        /// Starts a fresh search for the given query at the current location instead of
        /// re-rendering.
        /// </summary>
        public void refresh(string query) {
            MainController.getInstance().commandQueue.enqueueCommand(new Search_showGUI(query, Location));
        }

        /// <summary>
        /// Takes the first provider's ShowDescription as the current state and writes its negation
        /// to every provider setting and every row, so all rows switch together. With no provider
        /// settings nothing changes.
        /// </summary>
        public void toggleDescriptions() {
            List<SearchProviderSetting> providerSettings = MainSettings.getCurrent().SearchSettings.SearchProviderSettings;
            if(providerSettings.Count <= 0) {
                return;
            }
            bool _toggleDescriptions = providerSettings.First().ShowDescription;

            foreach(SearchProviderSetting sps in providerSettings) {
                sps.ShowDescription = !_toggleDescriptions;
            }

            foreach (ViewedResults vr in _results) {
                vr.showDescriptions = !_toggleDescriptions;
            }
            refresh();
        }

        /// <summary>
        /// Persists the setting first, because both applyColorMode and the HTML generation read it
        /// from the settings rather than from the argument.
        /// </summary>
        public void setDarkmode(bool useDarkmode) {
            MainSettings.getCurrent().SearchSettings.DarkMode = useDarkmode;
            applyColorMode();
            refresh();
        }

        public void toggleDarkmode() {
            setDarkmode(!MainSettings.getCurrent().SearchSettings.DarkMode);
        }

        /// <summary>
        /// Drops every result's thumbnail from the resource server cache before re-rendering with
        /// the new watch-count setting.
        /// </summary>
        public void toggleWatchCount() {
            MainSettings.getCurrent().SearchSettings.ShowWatchCount = !MainSettings.getCurrent().SearchSettings.ShowWatchCount;            
            removeAllImagesFromCache();
            refresh();
        }

        /// <summary>
        /// Maps a result link's "row" and "column" attributes back to the result; returns null when
        /// either attribute is missing or is not an integer.
        /// </summary>
        private SearchResult getResultFromAttributes(Dictionary<string, string> attributes) {
            if (attributes == null || !attributes.ContainsKey("row") || !attributes.ContainsKey("column")) {
                return null;
            }
            int rowNumber,colNumber;
            if(!int.TryParse(attributes["row"],out rowNumber) || !int.TryParse(attributes["column"],out colNumber)) {
                return null;
            }

            return getSelectedResult(rowNumber,colNumber);
        }

        /// <summary>
        /// Point.X is the result index and Point.Y the row index, matching _selectedElement.
        /// </summary>
        private SearchResult getSelectedResult(Point position) {
            return getSelectedResult(position.Y, position.X);
        }

        /// <summary>
        /// Returns null when row is at or past the end of _results, or when col is at or past the
        /// end of that row's results.
        /// </summary>
        private SearchResult getSelectedResult(int row,int col) {
            if (_results.Count < 0 || !(_results.Count > row)) {
                return null;
            }

            if (_results[row].results.Count < 0 || !(_results[row].results.Count > col)) {
                return null;
            }

            return _results[row].results[col];
        }

        /// <summary>
        /// Returns the document head with CSS, switching colours for dark mode. Braces are doubled
        /// because the string is interpolated. The selected and unselected classes both use a 1px
        /// solid border and differ only in colour, so moving the highlight does not change cell
        /// sizes.
        /// </summary>
        public string getHeaderHTML(bool darkMode) {
            return $@"
<!DOCTYPE html>
<html lang=""""en"" xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <meta charset = ""utf-8"" />
    <title> Chello </ title >
    <style>
        .thumb {{
            width:160px;
            height:90px;
        }}
        table {{
            table-layout: fixed;
        }}
        td {{            
            word-wrap:break-word;
        }}

        tr.result {{
            width:160px;
        }}
        body {{
            {(darkMode ? "color:lightgray;" : "")}
            {(darkMode ? "background-color: #333;" : "")}; 
            margin-bottom: 10px;
            font-size: small;
            margin-right: 0px;
        }}
        p {{
            font-size:medium;
            margin-top:1px;
            margin-bottom:1px;
        }}

        .selected{{
            border-style: solid;
            border-width: 1px;
            border-color: {(darkMode ? "#222" : "lightgray")};
            background-color: {(darkMode ? "#222" : "lightgray")};
        }}

        .unselected{{
            border-style: solid;
            border-width: 1px;
            border-color: {(darkMode ? "#333" : "white")};
            background-color: {(darkMode ? "#333" : "white")};
        }}

        a.clickable {{
            text-decoration: none;            
            {(darkMode ? "color:lightgray;" : "color: black;")}
        }}

    </style>
</head>";
        }

        /// <summary>
        /// Returns the plain text "No results" when there are no rows; otherwise it wraps the
        /// result tables in the header and body tags, reading the dark-mode and watch-count
        /// settings once for the whole document.
        /// </summary>
        public string createCompleteHTML(List<ViewedResults>searchResults) {
            if (searchResults.Count <= 0) {
                return "No results";
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(getHeaderHTML(MainSettings.getCurrent().SearchSettings.DarkMode));

            sb.AppendLine("<body>");
            bool darkMode = MainSettings.getCurrent().SearchSettings.DarkMode;
            bool showWatchCount = MainSettings.getCurrent().SearchSettings.ShowWatchCount;

            createCompleteResultHTML(searchResults,sb,darkMode,showWatchCount);
            
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");

            return sb.ToString();
        }

        /// <summary>
        /// Writes a top bar holding the license notice and a settings link, then an outer table
        /// with one row per provider whose content comes from createSingleResultLineHTML.
        /// </summary>
        public void createCompleteResultHTML(List<ViewedResults> searchResults,StringBuilder sb,bool darkmode, bool showWatchCount) {
            sb.AppendLine($@"
                <table  style=""width: 100%;"">
                    <tr>
                        <td style=""border-bottom-style:single;width:90%;"">Results:{(hasFullLicense ? "" : " <b style=\"color:red\">Get a full license to view more results</b>")}</td>
                        <td align=""right""><a href=""!settings""><img src=""{(darkmode ? IMAGE_Settings_dark : IMAGE_Settings)}""></img></a></td>
                    </tr>
                </table>
                <table  style=""width: 100%;"">
            ");

            // The loop index becomes the row index written into the HTML, so it must match the
            // position in _results that the command handlers and selection index into.
            for(int i = 0;i < searchResults.Count;i++) {
                var result = searchResults[i];
                sb.AppendLine("<tr><td>");
                createSingleResultLineHTML(result, i,sb,darkmode,showWatchCount);
                sb.AppendLine("</td></tr>");
            }

            sb.AppendLine(@"                        
                </table>
            ");
        }

        /// <summary>
        /// Writes one provider row: a heading paragraph with id "row{index}", which
        /// checkSelectionIndices uses to scroll, and, when the row is expanded and non-empty, a
        /// table of entries framed by arrow cells. The whole heading is a !hide link, so clicking
        /// it collapses or expands the row. The heading gets the selected style only when its row
        /// holds the selection and is collapsed.
        /// </summary>
        public void createSingleResultLineHTML(ViewedResults searchResultLine, int rowIndex, StringBuilder sb, bool darkmode, bool showWatchCount) {
            sb.Append($@"<p id=""row{rowIndex}""><a href=""!hide"" index=""{rowIndex}"" class=""clickable{(rowIndex == _selectedElement.Y && searchResultLine.Hidden ? " selected" : "")}"">");

            // A failed search shows an error heading and returns before any result markup is
            // written.
            if (searchResultLine.exception != null) {
                sb.Append($@"X <b>{searchResultLine.results.Provider}</b><b style=""color:red;"">{" (Error occured, try again later)"}<b></a></p>");
                return;
            } else if (searchResultLine.results == null || searchResultLine.results.Count <= 0) {
                // An empty list shows a spinner while the provider is still loading and returns
                // early; a finished empty list gets an "X" marker and continues to the count text.
                if(searchResultLine.results == null || !searchResultLine.results.Loading) {
                    sb.Append($"X"); //empty
                } else {
                    sb.Append($@"<img src=""{IMAGE_Loading}""></img><b>{searchResultLine.results.Provider}</b> (loading)</a></p>");
                    return;
                }                
            } else if (searchResultLine.Hidden) {
                sb.Append($"▶");
            } else {
                sb.Append($"<b>▼</b>");
            }

            // When there are more results than fit, the heading shows the visible range; for
            // example startIndex 2, VisibleResults 5 and Count 12 give "( 2-7 of 12 results)".
            if (searchResultLine.results.Count > searchResultLine.VisibleResults) {
                sb.Append(" <b>").Append(searchResultLine.results.Provider).Append("</b> ( ").Append(searchResultLine.startIndex).Append("-").Append(searchResultLine.startIndex + searchResultLine.VisibleResults).Append(" of ").Append(searchResultLine.results.Count).Append(" results)");
            } else {
                sb.Append(" <b>").Append(searchResultLine.results.Provider).Append("</b> (").Append(searchResultLine.results.Count).Append(" results)");
            }
            sb.Append(hasFullLicense ? "" : " <b style=\"color:red\">Get a full license to view more results</b>");
            sb.AppendLine(":</a></p>");
            
            if (searchResultLine.results.Count > 0 && !searchResultLine.Hidden) {
                sb.AppendLine($@"
                    <table  style=""width: 160px;"">
                        <tr class=""result"">                            
                ");

                // The left arrow cell is always written so entry columns keep their positions; the
                // arrow inside it only appears once the row has been paged right.
                sb.AppendLine($@"<td valign=""middle"" style=""width:{ARROW_WIDTH}px;"">");
                if (searchResultLine.startIndex > 0) {
                    sb.AppendLine($@"<a href=""!move"" direction=""left"" index=""{rowIndex}""><img src=""{(darkmode ? IMAGE_LeftArrow_dark : IMAGE_LeftArrow)}""></a>");
                }
                sb.AppendLine("</td>");

                // Renders at most VisibleResults entries starting at startIndex and stops at the
                // end of the list, so the last page can be shorter than the others.
                for (int index = searchResultLine.startIndex; index < searchResultLine.startIndex + searchResultLine.VisibleResults; index++) {
                    if (index >= searchResultLine.results.Count) {
                        break;
                    }

                    var selected = _selectedElement.Y == rowIndex && _selectedElement.X == index;
                    // The selected cell also gets the id "selectedStream", which the Apps key
                    // handler uses to find where to open the context menu.
                    sb.AppendLine("<td valign=\"top\" class=\""+(selected ? "selected":"unselected")+"\" id=\""+(selected? "selectedStream" : "") +"\">");
                    createSingleResultEntrytHTML(searchResultLine.results[index], searchResultLine.showDescriptions,rowIndex,index,showWatchCount,sb);                        
                    sb.AppendLine("</td>");
                }

                sb.AppendLine($@"<td valign=""middle"" style=""width:{ARROW_WIDTH}px;"">");
                // The right arrow appears only when results exist past the visible window; for
                // example startIndex 7, VisibleResults 5 and Count 12 give 12 < 12, which is
                // false, so there is no arrow.
                if (searchResultLine.startIndex + searchResultLine.VisibleResults < searchResultLine.results.Count()) {
                    sb.AppendLine($@"<a href=""!move"" direction=""right"" index=""{rowIndex}""><img src=""{(darkmode ? IMAGE_RightArrow_dark : IMAGE_RightArrow)}""></a>");
                }
                sb.AppendLine("</td>");

                sb.AppendLine(@"
                        </tr>  
                    </table>     
                ");
            }
        }

        /// <summary>
        /// Defines the default template which is used for single result entries
        /// </summary>
        public string getDefaultTemplate(string imageText = null) {
            // The imageText argument is written as a "text" attribute on the thumbnail image;
            // createSingleResultEntrytHTML passes the playtime and watch-count text there. Both
            // links carry row and column attributes so clicks and hovers can be mapped back to a
            // result.
            const bool showCreator = true;
            const bool showViews = true;
            string alt = "";
            if(imageText != null) {
                alt = " text=\"" + imageText + "\"";
            }

            return $@"                        
                        <table  style=""width: 160px;"">
                            <tr class=""result"">
                                <td>
                                    <a href=""{TEMPLATE_URL}"" row=""{TEMPLATE_Row}"" column=""{TEMPLATE_Col}""><img class=""thumb"" size=""160;90"" {TEMPLATE_Progress} src=""{TEMPLATE_ThumbURL}""{alt}></a>
                                </td>
                            </tr>
                            <tr class=""result"">
                                <td valign=""top"">
                                    {(showCreator ? TEMPLATE_Creator+"<br />" : "")}
                                    <a href=""{TEMPLATE_URL}"" row=""{TEMPLATE_Row}"" column=""{TEMPLATE_Col}"" class=""clickable""><b>{TEMPLATE_Title}</b></a> <br />
                                    {(showViews ? TEMPLATE_Description : "")}                                   
                                </td>
                            </tr>
                        </table>
            ";
        }

        /// <summary>
        /// Creates the row html for a single search result
        /// </summary>
        /// <param name="searchResult">The search result</param>
        public void createSingleResultEntrytHTML(SearchResult searchResult, bool showDescription,int rowIndex,int columnIndex, bool showWatchCount, StringBuilder sb) {
            // Builds the text shown on the thumbnail: playlists show "Playlist (n)"; otherwise a
            // Duration of 0 shows "Live", a positive Duration is formatted as a time, and a null
            // Duration leaves the text empty.
            string playtimeText = "";
            if (searchResult.IsPlaylist) {
                playtimeText = "Playlist (" + searchResult.PlaylistCount + ")";
            } else {
                if (searchResult.Duration != null) {
                    if (searchResult.Duration == 0) { 
                        playtimeText = "Live";
                    } else {
                        playtimeText = LansaRio.Common.secondsToTimeString(searchResult.Duration.Value);
                    }
                }
                // A WatchCount of -1 or less means no count, so nothing is prefixed.
                if (showWatchCount && searchResult.WatchCount > -1) {
                    string watchCount = searchResult.WatchCount+"";
                    // Abbreviates by digit count and truncates rather than rounds: 1234 becomes
                    // "1.2K", 98765 becomes "98.7K", 123456 becomes "123K", 1234567 becomes "1.2M"
                    // and 12345678901 becomes "12.3B".
                    if (watchCount.Length > 3) {
                        switch (watchCount.Length) {
                            case 4:
                                watchCount = watchCount[0] + "." + watchCount[1] + "K";
                                break;
                            case 5:
                                watchCount = watchCount[0] + "" + watchCount[1] + "." + watchCount[2] + "K";
                                break;
                            case 6:
                                watchCount = watchCount[0] + "" + watchCount[1] + "" + watchCount[2] + "K";
                                break;
                            case 7:
                                watchCount = watchCount[0] + "." + watchCount[1] + "M";
                                break;
                            case 8:                            
                                watchCount = watchCount[0] + "" + watchCount[1] + "." + watchCount[2] + "M";
                                break;
                            case 9:
                                watchCount = watchCount[0] + "" + watchCount[1] + "" + watchCount[2] + "M";
                                break;
                            case 10:
                                watchCount = watchCount[0] + "." + watchCount[1] + "B";
                                break;
                            case 11:
                                watchCount = watchCount[0] + "" + watchCount[1] + "." + watchCount[2] + "B";
                                break;
                            default:
                                watchCount = watchCount.Substring(0, watchCount.Length - 8)+"B";
                                break;                            
                        }
                    }                    
                    // The abbreviated count is placed before the playtime, for example "(1.2K) "
                    // followed by "Live".
                    playtimeText = "("+watchCount+") " + playtimeText;
                }
            }

            // A non-null custom description replaces the whole default template, and with it the
            // thumbnail and playtime text, but it still goes through the same placeholder
            // replacement below.
            string description = searchResult.Custom_HTML_Description??getDefaultTemplate(playtimeText);
            if (!string.IsNullOrWhiteSpace(searchResult.Custom_HTML_Description)) {
                description = searchResult.Custom_HTML_Description;
            }            

            // A blank thumbnail URL is turned into null so that the replacement below falls back
            // to URL_MISSING_THUMB_URL.
            string thumbUrl = searchResult.ThumbnailURL;
            if (string.IsNullOrWhiteSpace(searchResult.ThumbnailURL)) {
                thumbUrl = null;
            }
            int maxWidth = 100;
            
            string creator_html = "";
            if (!string.IsNullOrWhiteSpace(searchResult.Creator)) {
                creator_html = breakIntoLines(searchResult.Creator, maxWidth, true, 6);
            }                    
            
            string title_html = "";
            if (!string.IsNullOrWhiteSpace(searchResult.Title)) {
                title_html = breakIntoLines(searchResult.Title, maxWidth, true, 6);  
            }

            string desc_html = "";
            if (showDescription && !string.IsNullOrWhiteSpace(searchResult.Description)) {
                desc_html = breakIntoLines(searchResult.Description,maxWidth,true,6);
            }

            // Adds a progress attribute only when a playback position is cached for this URL and
            // the duration is positive, so live streams and unknown durations get none. The ratio
            // is written with the invariant culture so the decimal separator is a dot; for example
            // 90 s into a 360 s video gives progress="0.25".
            string playbackPositionString = "";
            int playbackSeconds = 0;
            if (_cachedPlaybackpositions.TryGetValue(searchResult.URL,out playbackSeconds)) {
                if(searchResult.Duration.GetValueOrDefault() > 0) {
                    float posRatio = ((float)playbackSeconds) / searchResult.Duration.Value;
                    playbackPositionString = "progress=\"" + posRatio.ToString(CultureInfo.InvariantCulture)+"\"";
                }
            }

            // Title, creator and description pass through removeHTMLTags before insertion, while
            // the URL and thumbnail URL are inserted as they are; an empty title becomes "-". Row
            // and column become the link attributes that map clicks and hovers back to this entry.
            var result = description.Replace(TEMPLATE_URL, searchResult.URL).Replace(TEMPLATE_Title, Tools.removeHTMLTags(string.IsNullOrWhiteSpace(title_html) ? "-" : title_html)).Replace(TEMPLATE_Progress,playbackPositionString).Replace(TEMPLATE_Description, Tools.removeHTMLTags(desc_html)).Replace(TEMPLATE_Creator, Tools.removeHTMLTags(creator_html)).Replace(TEMPLATE_ThumbURL, thumbUrl??URL_MISSING_THUMB_URL).Replace(TEMPLATE_Row,rowIndex+"").Replace(TEMPLATE_Col,columnIndex+"");
            sb.AppendLine(result);            
        }

        /// <summary>
        /// Wraps the text with WrapText at a fixed 140-pixel width in the default system font and
        /// joins the lines with spaces, each line preceded by one space, so the result starts with
        /// a space.
        /// </summary>
        private string breakIntoLines(string text,int lineLength = 120, bool breakWords = true,int minWordLengthToBreak = 6) {
            
            var list = WrapText(text, 140, SystemFonts.DefaultFont);
            
            var result = "";
            foreach (var line in list) {
                result = result + " " + line;
            }
            return result;
        }

        /// <summary>
        /// Greedy word wrap by measured pixel width: words are added to the current line until the
        /// running width exceeds maxWidth, then the line is flushed. A word wider than maxWidth is
        /// cut into a hyphenated head and a tail, and the tail is inserted as the next word, where
        /// it is measured and may be cut again.
        /// </summary>
        private static List<string> WrapText(string text, int maxWidth, Font font) {
            
            var l = text.Split(new String[] { " " }, StringSplitOptions.None).ToList();
            var strings = new List<string>();

            var sb = new StringBuilder();
            double currentLength = 0;

            for (var i = 0; i < l.Count; i++) {
                var s = l[i];
                var length = TextRenderer.MeasureText(s + " ", font).Width;

                if (length > maxWidth) {

                    // The number of pieces the word would need; for example a word measuring 300
                    // px against 140 px gives ceil(300/140) = 3, so the cut falls at one third of
                    // its characters.
                    var div = (int)Math.Ceiling(length / (float)maxWidth);
                    var splitString = SplitStringAt(s, s.Length / div);

                    s = splitString.First() + "-";
                    var last = splitString.Last();

                    // The remainder goes back into the word list right after the current word, so
                    // the loop handles it on the next iteration.
                    l.Insert(i + 1, last);
                }

                currentLength += length;

                // Once the running width exceeds the limit, the collected words become one line
                // and the current word starts the next line with its own width.
                if (currentLength > maxWidth) {
                    strings.Add(sb.ToString());
                    sb.Clear();
                    currentLength = length;
                }

                sb.Append(s + " ");
            }

            // Flushes the last partial line, which the loop never adds itself.
            if (sb.Length > 0) {
                strings.Add(sb.ToString());
            }

            return strings;
        }

        /// <summary>
        /// Cuts the string at the given character positions after sorting them and removing
        /// duplicates, returning one more piece than there are positions; "abcdefgh" cut at 2 and 5
        /// gives "ab", "cde" and "fgh". The loop's increment stores each cut in pos as the start of
        /// the next piece.
        /// </summary>
        public static string[] SplitStringAt(string source, params int[] index) {
            index = index.Distinct().OrderBy(x => x).ToArray();
            string[] output = new string[index.Length + 1];
            int pos = 0;

            for (int i = 0; i < index.Length; pos = index[i++])
                output[i] = source.Substring(pos, index[i] - pos);

            output[index.Length] = source.Substring(pos);
            return output;
        }

        /// <summary>
        /// Saves the size and issues the first refresh now that the window handle exists, since
        /// refresh renders nothing before that.
        /// </summary>
        private void SearchResultWindow_Shown(object sender, EventArgs e) {
            SearchResultWindow_ResizeEnd(this, null);
            refresh();
        }

        /// <summary>
        /// Applies one provider's finished task to its row. Events that arrive after disposal, or
        /// that come from a search other than _currentSearch, are ignored, and the stale search is
        /// unsubscribed. The handler unsubscribes from the current search once all its tasks are
        /// done, and rows are matched by provider name against the plugin's DisplayName, so a
        /// result with no matching row is dropped.
        /// </summary>
        private void SearchResults_TaskFinished(object sender, SearchTask e) {
            if (IsDisposed) {
                return;
            }
            
            lock(locker) {
                SearchResults_Async serach = sender as SearchResults_Async;
                if (serach == null) {                    
                    return;
                }
                // Events from a search this window no longer shows are not handled.
                if (serach != _currentSearch) {
                    serach.TaskFinished -= SearchResults_TaskFinished;
                    return;
                }
                if (serach.AllFinished) {
                    serach.TaskFinished -= SearchResults_TaskFinished;
                }
                
                int i = _results.FindIndex(vr => {
                    return vr.results.Provider == e.SearchingPlugin.DisplayName;
                });
                if (i < 0) {
                    return;
                }

                var view = _results[i];
                // On failure the row keeps its placeholder, records the exception and stops
                // loading, which makes the heading show the error text.
                if (e.Exception != null) {
                    view.exception = e.Exception;
                    view.results.Loading = false;
                } else {
                    // The row is replaced in a copy that is then assigned, so code already holding
                    // the previous list reference never sees it change underneath it.
                    var updated = new List<ViewedResults>(_results);
                    updated.RemoveAt(i);
                    // The new row starts with default paging (startIndex 0, five visible) and
                    // takes its collapsed and description flags from the saved provider settings
                    // when they exist.
                    ViewedResults res = new ViewedResults() { results = e.Result };
                    var sps = MainSettings.getCurrent().SearchSettings.getSettingsForSearchProvider(e.SearchingPlugin.DisplayName, true);
                    if (sps != null) {
                        res.Hidden = sps.Collapsed;
                        res.showDescriptions = sps.ShowDescription;
                    }
                    
                    // Thumbnails of live results are dropped from the image cache so that a new
                    // image is requested instead of a cached one.
                    removeLiveStreamImagesFromCache(res);
                    updated.Insert(i, res);
                    _results = updated;
                }
                // Recomputes the column count because the new row starts with the default of five.
                // refresh only queues the render through BeginInvoke, so calling it while holding
                // locker does not wait on the render's own lock.
                adjustColumnCount();
                refresh();
            }
        }

        /// <summary>
        /// Removes each live result's thumbnail URL from the resource server's image cache.
        /// </summary>
        private void removeLiveStreamImagesFromCache(ViewedResults results) {
            foreach(var res in results.results) {
                if (res.IsLive) {
                    ((HTTPResourceServer)htmlPanel1.ResourceServer).removeImageFromCache(res.ThumbnailURL);
                }
            }
        }

        /// <summary>
        /// Removes every result's thumbnail URL from the cache; this does nothing before any rows
        /// exist.
        /// </summary>
        private void removeAllImagesFromCache() {
            if(_results == null) {
                return;
            }
            foreach(var sr in _results) {
                foreach(var res in sr.results) {
                    ((HTTPResourceServer)htmlPanel1.ResourceServer).removeImageFromCache(res.ThumbnailURL);
                }
            }
        }

        /// <summary>
        /// Marks every click as handled so the panel does no navigation of its own. Command links
        /// go to handleCommand; a right-click on a result opens its context menu; any other click
        /// enqueues ResolveURL with the link.
        /// </summary>
        private void htmlPanel1_LinkClicked(object sender, TheArtOfDev.HtmlRenderer.Core.Entities.HtmlLinkClickedEventArgs e) {
            e.Handled = true;
            if (string.IsNullOrWhiteSpace(e.Link)) {
                return;
            }
            if (e.Link.StartsWith(COMMAND)) {
                //command
                handleCommand(e.Link, e.Attributes);
                return;
            }

            if (e.MouseButton == MouseButtons.Right) {
                SearchResult selResult = getResultFromAttributes(e.Attributes);
                if (selResult == null) {
                    return;
                }
                int row = -1;
                // The row attribute was already shown to parse by getResultFromAttributes, so row
                // is valid here; it selects which provider plugin adds extra menu items.
                int.TryParse(e.Attributes["row"],out row);
                createContextMenu(selResult,row).Show(this, PointToClient(Control.MousePosition)); //context menu                
            } else {
                MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Resolving.ResolveURL(e.Link,null,null,false,false));
            }
        }

        /// <summary>
        /// Builds the per-result menu: player actions, add to playlist, favourites (only with a
        /// full license, checked at the time the menu is built), download or record for
        /// non-playlist results, browser and clipboard actions, then any provider-specific items.
        /// </summary>
        private ContextMenuStrip createContextMenu(SearchResult result,int row) {
            string url = result.URL;
            ContextMenuStrip cms = new ContextMenuStrip();

            cms.Items.AddRange(Tools.createPlayerContextMenuItems(url));
            cms.Items.Add(new ToolStripSeparator());

            //Add to playlist
            cms.Items.Add(new ToolStripMenuItemEx("Add to playlist", Properties.Resources.add, (sender, ev) =>
                MainController.getInstance().commandQueue.enqueueCommand(new ResolveURL(url, null, null, false, false))));

            if(MainController.licenseManagment.HasFullLicense) {
                cms.Items.Add(new ToolStripMenuItemEx("Add to favourites", Properties.Resources.bookmark, (sender, ev) =>
                    MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndFavourite(url, null))));
            }

            if (!result.IsPlaylist) {

                string downloadText = "Download video";
                if(result.IsPlaylist) {
                    downloadText = "Download playlist";
                }
                // Live results are recorded rather than downloaded, so both the submenu title and
                // its first entry change wording.
                if (result.IsLive) {
                    downloadText = "Record stream";
                }                

                ToolStripMenuItemEx downloadContextMenu = new ToolStripMenuItemEx(downloadText, Properties.Resources.Download);
                downloadContextMenu.DropDownItems.Add(new ToolStripMenuItemEx(result.IsLive ? "Record" : "Download", Properties.Resources.Download, (sender, ev) => MainController.getInstance().commandQueue.enqueueCommand(new StartDownload_GUI(result.URL))));                
                downloadContextMenu.DropDownItems.Add(MainController.getInstance().converterManager.getConverterTSMI(result.URL,"Donwload and convert"));
                cms.Items.Add(downloadContextMenu);
            }
            cms.Items.Add(new ToolStripMenuItemEx("Open in browser", Properties.Resources.icon_Openlink, (sender, ev) => LansaRio.Net.Tools.openLinkInBrowser(url)));
            cms.Items.Add(new ToolStripMenuItemEx("Copy url to clipboard", null, (se, ev) => MainWindow.WindowInstance.setClipboardText(url)));
            
            // Provider items are only added when the row index is valid; the keyboard path and the
            // mouse path both pass a row that indexes _results.
            if(row >= 0 && row < _results.Count()) {

                string providerName = _results[row].results.Provider;
                SearchPlugin sp = MainController.getInstance().searchManager.GetSearchPlugin(providerName);

                ToolStripMenuItem[] additionalItems = null;
                // A provider plugin that throws while building its items is logged, and the menu
                // is still shown without those items.
                try {
                    additionalItems = sp.getAdditionalMenustripItems(result);
                } catch (Exception e) {
                    MainController.writeDebug(this, "Error while getting additional contextmenuitems for url " + result.URL + " : " + e.Message);
                }

                if (additionalItems != null && additionalItems.Count() > 0) {
                    cms.Items.Add(new ToolStripSeparator());
                    cms.Items.AddRange(additionalItems);
                }
            }            

            // The renderer matches the dark-mode setting so the menu fits the window's colours.
            cms.Renderer = new CustomMenuItemRender(MainSettings.getCurrent().SearchSettings.DarkMode);
            return cms;
        }

        /// <summary>
        /// Unknown command hrefs are ignored. Exceptions from a handler are logged instead of
        /// propagating into the panel's click event.
        /// </summary>
        private void handleCommand(string comLink, Dictionary<string, string> attributes) {
            if (_commands.ContainsKey(comLink)) {
                try {
                    _commands[comLink].ClickHandler(attributes);
                } catch (Exception ex) {
                    MainController.writeDebug(this,"Error while executing command "+ comLink+ ": "+ex.Message);
                }
            }
        }

        /// <summary>
        /// Derives how many entries fit in one row from the window width and applies that count to
        /// every row; returns true if any row changed. For example a width of 930 gives (930 - 30 -
        /// 50) / 161 = 5 columns, and the minimum width of 243 gives (243 - 80) / 161 = 1 column.
        /// </summary>
        private bool adjustColumnCount() {
            const int borderTolerance = 30;
            const int _arrowWith = 50;
            const int rowWidth = 160 + 1; //rather a magic number
            bool redrawRequired = false;

            int columnCount = (Width - borderTolerance - _arrowWith) / rowWidth;
            lock (locker) {
                foreach(var r in _results) {
                    if (r.VisibleResults != columnCount) {
                        redrawRequired = true;
                    }
                    r.VisibleResults = columnCount;
                }                
            }
            return redrawRequired;
        }

        /// <summary>
        /// Saves the final window size to the search settings when the user finishes resizing.
        /// </summary>
        private void SearchResultWindow_ResizeEnd(object sender, EventArgs e) {
            MainSettings.getCurrent().SearchSettings.SearchWindowSize = Size;
        }

        /// <summary>
        /// Re-renders during a resize only when the number of columns actually changes, which keeps
        /// continuous resizing cheap.
        /// </summary>
        private void SearchResultWindow_Resize(object sender, EventArgs e) {
            if (IsHandleCreated && adjustColumnCount()) {                
                refresh();
            }
        }

        private void htmlPanel1_LoadComplete(object sender, EventArgs e) {
        }

        /// <summary>
        /// KeyPreview is on, so the form sees keys before the panel does. Every key is tested
        /// independently against the list of shortcuts and navigation keys; the Up and Down
        /// keypresses are suppressed so the panel does not scroll on its own while the selection
        /// moves.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up) {
                e.SuppressKeyPress = true;
            }
            if (e.KeyCode == Keys.Escape) {
                Close();
            }
            if(e.KeyCode == Keys.F5) {
                MainController.getInstance().commandQueue.enqueueCommand(new Search_showGUI(_searchQuery, Location));
            }
            if (e.KeyCode == Keys.F6) {
                toggleDescriptions();
            }
            if (e.KeyCode == Keys.F7) {
                toggleDarkmode();
            }
            if (e.KeyCode == Keys.F8) {
                toggleWatchCount();
            }
            // The previous selection lets checkSelectionIndices tell a row change from a column
            // change and carry the on-page position across rows.
            var oldSelection = _selectedElement;
            if (e.KeyCode == Keys.Left) {
                // Because X is the absolute index, X is 0 only on the very first result; Left
                // there collapses the row instead of moving.
                if (_selectedElement.X == 0) { //close line
                    _results[_selectedElement.Y].Hidden = true;
                    refresh();
                    return;
                }
                _selectedElement.X--;
                checkSelectionIndices(oldSelection);
            }
            if (e.KeyCode == Keys.Right) {
                // Right on a collapsed row expands it and does not move the selection.
                if (_results[_selectedElement.Y].Hidden) { //open line
                    _results[_selectedElement.Y].Hidden = false;
                    refresh();
                    return;
                }

                _selectedElement.X++;
                checkSelectionIndices(oldSelection);
            }
            if (e.KeyCode == Keys.Up) {
                _selectedElement.Y--;
                checkSelectionIndices(oldSelection);
                e.Handled = true;
                e.SuppressKeyPress = true; //prevent scrolling problem
            }
            if (e.KeyCode == Keys.Down) {
                _selectedElement.Y++;
                checkSelectionIndices(oldSelection);
                e.Handled = true;
                e.SuppressKeyPress = true; //prevent scrolling problem
            }
            // Enter expands a collapsed row; otherwise it plays the selected result through
            // ResolveAndPlay, and does nothing if the selection points past the row's results.
            if (e.KeyCode == Keys.Enter) { 
                if (_results[_selectedElement.Y].Hidden) {
                    _results[_selectedElement.Y].Hidden = false;
                    refresh();
                    return;
                }

                if(getSelectedResult(_selectedElement) == null) {
                    return;
                }

                string url = _results[_selectedElement.Y].results[_selectedElement.X].URL;
                MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndPlay(url, null, null, false, null));
            }
            // Space expands a collapsed row; otherwise it opens the selected result through
            // ResolveURL instead of playing it.
            if (e.KeyCode == Keys.Space) { //open in resolve window
                if (_results[_selectedElement.Y].Hidden) {
                    _results[_selectedElement.Y].Hidden = false;
                    refresh();
                    return;
                }

                var selectedResult = getSelectedResult(_selectedElement);
                if (selectedResult == null) {
                    return;
                }
                string url = selectedResult.URL;                
                MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Resolving.ResolveURL(url,null,null,false,false));
            }
            // Opens the context menu at the centre of the cell with id "selectedStream". The
            // vertical scroll value is subtracted from the element rectangle to get a point inside
            // the window, and no menu opens for a collapsed row.
            if (e.KeyCode == Keys.Apps) { //context menu of the selected element                

                var posOfSelectedObject = htmlPanel1.GetElementRectangle("selectedStream");
                if (posOfSelectedObject != null) {
                    Point location = new Point((int)(posOfSelectedObject.Value.X + posOfSelectedObject.Value.Width / 2), (int)(posOfSelectedObject.Value.Y + posOfSelectedObject.Value.Height / 2));

                    if (htmlPanel1.VerticalScroll.Visible) {
                        int offset = -htmlPanel1.VerticalScroll.Value;
                        if (offset > 0) { //should not happen
                            offset = 0;
                        }
                        location.Offset(0,offset);
                    }

                    var viewedResult = _results[_selectedElement.Y];
                    if (!viewedResult.Hidden) {
                        createContextMenu(viewedResult.results[_selectedElement.X], _selectedElement.Y).Show(this, location);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selection to the hovered entry using its row and column attributes and
        /// re-renders only when the selection actually changes. The hovered element is remembered
        /// as a possible drag source, including non-result links and null; while a refresh is
        /// running the event is ignored entirely.
        /// </summary>
        private void htmlPanel1_LinkHovered(object sender, HTML_Element e) {
            if (_refreshing) {
                return;
            }

            int rowIndex;
            int columnIndex;
            if (e != null && e.Attributes.ContainsKey("row") && e.Attributes.ContainsKey("column") && int.TryParse(e.Attributes["row"], out rowIndex) && int.TryParse(e.Attributes["column"], out columnIndex)) {
                if (_selectedElement.Y == rowIndex && _selectedElement.X == columnIndex) {
                    return;
                }
                _selectedElement = new Point(columnIndex, rowIndex);
                refresh();
            }

            _lastHoveredLink = e;
        }

        /// <summary>
        /// Captures the link under the pointer at the moment the button goes down as the drag
        /// source.
        /// </summary>
        private void htmlPanel1_MouseDown(object sender, MouseEventArgs e) {
            _draggedLink = _lastHoveredLink;
        }

        /// <summary>
        /// Moving with the left button held starts a drag of the captured link's href; command
        /// links and empty hrefs are never dragged.
        /// </summary>
        private void htmlPanel1_MouseMove(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left && _draggedLink != null) {
                string url = _draggedLink.Href;
                if (string.IsNullOrWhiteSpace(url)) {
                    return;
                }
                if (url.StartsWith(COMMAND)) {
                    return;
                }
                htmlPanel1.DoDragDrop(_draggedLink.Href, DragDropEffects.All);
            }
        }

        /// <summary>
        /// Keeps _selectedElement valid after a keyboard move. A row change carries the position
        /// relative to the visible page into the new row and skips empty rows in the direction of
        /// travel; a column change on the same row pages the row by one result when the selection
        /// leaves the visible window. Early clamps return without re-rendering.
        /// </summary>
        private void checkSelectionIndices(Point oldSelection) {            
            //selection check
            if (_selectedElement.Y>  _results.Count - 1) {
                // Moving down past the last row pins Y to the last row and returns without a
                // refresh, so the highlight stays where it was.
                _selectedElement.Y = _results.Count - 1;
                return;
            }
            if (_selectedElement.Y < 0) { //should never happen
                _selectedElement.Y = 0;
                return;
            }
            if(_selectedElement.X < 0) {
                _selectedElement.X = 0;
                return;
            }

            //check if the actual line was changed            
            var newLine = _results[_selectedElement.Y];
            var oldLine = _results[oldSelection.Y];
            if (newLine != oldLine) {
                //row changed                
                int oldRelativeIndex = oldSelection.X - oldLine.startIndex;

                // An empty target row is skipped by searching further in the same direction for a
                // row with results.
                if(newLine.results.Count == 0) {
                    bool rowFound = false;
                    
                    if(_selectedElement.Y < oldSelection.Y) {
                        for (int u = _selectedElement.Y; u >= 0; u--) {
                            if (_results[u].results.Count > 0) {
                                rowFound = true;
                                _selectedElement.Y = u;
                                newLine = _results[_selectedElement.Y];
                                break;
                            }
                        }
                    } else {
                        for (int u = _selectedElement.Y; u < _results.Count; u++) {
                            if (_results[u].results.Count > 0) {
                                rowFound = true;
                                _selectedElement.Y = u;
                                newLine = _results[_selectedElement.Y];
                                break;
                            }
                        }
                    }

                    // If no row with results exists in that direction, Y stays on the empty row
                    // and nothing is re-rendered.
                    if (!rowFound) {
                        return;                        
                    }
                }

                _selectedElement.X = newLine.startIndex + oldRelativeIndex;
                if (_selectedElement.X > newLine.results.Count - 1) {
                    _selectedElement.X = newLine.results.Count - 1;
                }                

                // Scrolls so the new row's heading sits 40 px below the top of the view, using the
                // "row{index}" id written by createSingleResultLineHTML.
                if (htmlPanel1.VerticalScroll.Visible) {
                    var newLinePosition = htmlPanel1.GetElementRectangle("row" + _selectedElement.Y);
                    if (newLinePosition != null) {
                        var linePosition = new Point((int)newLinePosition.Value.X, (int)newLinePosition.Value.Y);

                        int newScroll = linePosition.Y - 40;
                        if (newScroll < 0) { //should not happen, but check it anyway
                            newScroll = 0;
                        }
                        htmlPanel1.VerticalScroll.Value = newScroll;
                    }                    
                }
            } else {                
                // On a collapsed row a horizontal move is undone.
                if (newLine.Hidden) { //when a line is closed, and we changed the x selection                    
                    _selectedElement = oldSelection;
                    return;
                }                

                if (_selectedElement.X > newLine.results.Count() - 1) {
                    _selectedElement.X = newLine.results.Count() - 1;
                    return;
                }

                //move page
                if(newLine.startIndex > _selectedElement.X) {
                    newLine.startIndex--;
                }                
                if(newLine.startIndex+ newLine.VisibleResults <= _selectedElement.X) {
                    newLine.startIndex++;
                }
            }
            refresh();
        }

        /// <summary>
        /// Disposes the designer component container together with the form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the HTML panel filling the form and wires its link, hover and mouse events. The
        /// panel's own selection and context menu are disabled so that right-clicks reach
        /// LinkClicked. KeyPreview enables OnKeyDown, and StartPosition Manual lets the
        /// constructor's Location take effect.
        /// </summary>
        private void InitializeComponent() {
            TheArtOfDev.HtmlRenderer.Core.DefaultResourceServer defaultResourceServer1 = new TheArtOfDev.HtmlRenderer.Core.DefaultResourceServer();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchResultWindow));
            this.htmlPanel1 = new TheArtOfDev.HtmlRenderer.WinForms.HtmlPanel();
            this.SuspendLayout();
            // 
            // htmlPanel1
            // 
            this.htmlPanel1.AutoScroll = true;
            this.htmlPanel1.BackColor = System.Drawing.SystemColors.Window;
            this.htmlPanel1.BaseStylesheet = null;
            this.htmlPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlPanel1.IsContextMenuEnabled = false;
            this.htmlPanel1.IsSelectionEnabled = false;
            this.htmlPanel1.Location = new System.Drawing.Point(0, 0);
            this.htmlPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.htmlPanel1.Name = "htmlPanel1";
            defaultResourceServer1.CssData = null;
            defaultResourceServer1.Html = "htmlPanel1";
            this.htmlPanel1.ResourceServer = defaultResourceServer1;
            this.htmlPanel1.Size = new System.Drawing.Size(914, 509);
            this.htmlPanel1.TabIndex = 0;
            this.htmlPanel1.Text = "htmlPanel1";
            this.htmlPanel1.LinkClicked += new System.EventHandler<TheArtOfDev.HtmlRenderer.Core.Entities.HtmlLinkClickedEventArgs>(this.htmlPanel1_LinkClicked);
            this.htmlPanel1.LinkHovered += new System.EventHandler<HTML_Element>(this.htmlPanel1_LinkHovered);
            this.htmlPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.htmlPanel1_MouseDown);
            this.htmlPanel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.htmlPanel1_MouseMove);
            // 
            // SearchResultWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(914, 509);
            this.Controls.Add(this.htmlPanel1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(243, 100);
            this.Name = "SearchResultWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "SeachResultWindow";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.SearchResultWindow_Shown);
            this.ResizeEnd += new System.EventHandler(this.SearchResultWindow_ResizeEnd);
            this.Resize += new System.EventHandler(this.SearchResultWindow_Resize);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Per-row view state: whether the row is collapsed, the index of the first visible result,
        /// how many results fit (set by adjustColumnCount), whether descriptions are shown, and the
        /// exception from a failed search.
        /// </summary>
        public class ViewedResults {
            public bool Hidden = false;
            public int startIndex = 0;
            public SearchResultList results;
            public int VisibleResults = 5;            
            public bool showDescriptions = true;            
            public Exception exception;            
        }

        /// <summary>
        /// Pairs a command href with the handler that receives the attribute dictionary of the
        /// clicked link.
        /// </summary>
        public class UICommand {
            public string URL { get; set; }
            public Action<Dictionary<string, string>> ClickHandler { get; set; }
            public UICommand(string url, Action<Dictionary<string, string>> clickHandler) {
                URL = url;
                ClickHandler = clickHandler;
            }
        }
    }
}
