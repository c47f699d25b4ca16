/*
 * A dialog that takes a list of queries, searches each one with a chosen search plugin and returns
 * the found URLs. Without a full license only the first five queries are kept. After the form is
 * shown, a background task replaces each query with the title returned by Tools.GetTitleFromURL
 * and then enables the search button. That button toggles between starting a background search
 * task and resetting it. The task writes each outcome into its grid row through Invoke. OK queues
 * a ResolveURLs command for the non-null URLs collected in _result.
 */
using Newtonsoft.Json;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Model;
using TeltaVo.Model.Search;
using TeltaVo.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using static LansaRio.GUI.Tools;

namespace TeltaVo.View.Search {
    public partial class ListSearchWindow : Form {
        /// <summary>
        /// Queries in grid row order. The Shown task overwrites entries in place with resolved
        /// titles, and ResetSearch rebuilds the rows from the current contents.
        /// </summary>
        private string[] _searchQueries;

        /// <summary>
        /// ToArray hands callers a new array, so they cannot change _result through it.
        /// </summary>
        public String[] Result { get { return _result.ToArray(); } }
        /// <summary>
        /// Gets one entry per searched query that did not throw: the URL on a hit, or null when no
        /// result was found. A query whose search threw adds nothing.
        /// </summary>
        private List<String> _result = new List<string>();

        /// <summary>
        /// Row under the pointer in the result column, or -1 elsewhere. The delayed popup task
        /// reads it to check that the pointer has not moved on.
        /// </summary>
        private int _lastEnteredRow = 0;
        /// <summary>
        /// Non-null from a search click until ResetSearch. b_search_Click uses this to decide
        /// between starting and resetting.
        /// </summary>
        private Task _searchTask = null;
        private bool _breakSearch;
        /// <summary>
        /// Bumped on every reset. A worker captures the value at start, so a worker from an earlier
        /// click stops even after a new click sets _breakSearch back to false. Example: a worker
        /// captures 1, a reset makes it 2, and that worker's check 1 != 2 returns.
        /// </summary>
        private int _searchGeneration = 0;

        private Controller.SearchPlugin _curSearchPlugin = null;


        /// <summary>
        /// For Designer only
        /// </summary>
        public ListSearchWindow() {
            InitializeComponent();
        }

        public ListSearchWindow(String[] searchQueries) {
            InitializeComponent();
            if(MainController.licenseManagment.HasFullLicense) {
                this._searchQueries = searchQueries;
            } else {
                // Example: eight queries without a full license keep indices 0 to 4.
                if(searchQueries.Count() > 5) {
                    this._searchQueries = searchQueries.ToList().GetRange(0, 5).ToArray();
                } else {
                    this._searchQueries = searchQueries;
                }
            }
            foreach(SearchPlugin plugin in MainController.getInstance().searchManager.GetSearchPlugins(true, false)) {
                cb_SearchPlugin.Items.Add(new ComboBoxProxy<SearchPlugin>(plugin.DisplayName, plugin));
            }
            // Setting the index raises SelectedIndexChanged, which fills _curSearchPlugin before
            // any search can start.
            cb_SearchPlugin.SelectedIndex = 0;
            ResetSearch();
        }

        /// <summary>
        /// Clears the grid and results and signals any running worker to stop. It does not wait for
        /// the worker.
        /// </summary>
        public void ResetSearch() {
            dgv_SearchResults.Rows.Clear();
            _result.Clear();
            b_search.Image = Resources.search;
            b_ok.Enabled = false;
            for(int i = 0; i < _searchQueries.Length; i++) {
                dgv_SearchResults.Rows.Add(i + 1, _searchQueries[i], "");
            }
            _breakSearch = true;
            _searchGeneration++;
            if(_searchTask != null) {
                // Task.Dispose is only allowed once a task has reached a final state, so a
                // still-running task is simply dropped.
                if(_searchTask.Status == TaskStatus.RanToCompletion
                    || _searchTask.Status == TaskStatus.Faulted
                    || _searchTask.Status == TaskStatus.Canceled) {
                    _searchTask.Dispose();
                }
                _searchTask = null;
            }
            cb_SearchPlugin.Enabled = true;
            toolTip1.SetToolTip(b_search, "Start search");
        }

        /// <summary>
        /// Starts a search, or resets when a task already exists from an earlier click.
        /// </summary>
        private void b_search_Click(object sender, EventArgs e) {
            if(_searchTask != null) {
                ResetSearch();
                return;
            }
            _breakSearch = false;
            b_search.Image = Resources.Status_Stopped;
            cb_SearchPlugin.Enabled = false;
            toolTip1.SetToolTip(b_search, "Reset search");
            int generation = _searchGeneration;
            _searchTask = Task.Run(() => {
                int currentRow = 0;
                foreach(String searchValue in _searchQueries) {
                    // Checked before each query so a reset or close stops the loop between
                    // queries.
                    if(_breakSearch || generation != _searchGeneration) return;

                    this.Invoke(new Action(() => {
                        dgv_SearchResults.Rows[currentRow].Cells["Result_URL"].Value = "searching...";
                    }));

                    SearchRequest searchRequest = MainController.getInstance().searchManager.GetDefaultSearchRequest(searchValue);
                    searchRequest.IncludePlaylists = false;
                    // A leading "!" marks failure text. It is stripped for display, the cell turns
                    // red, and null is stored instead of the text.
                    String resultURL = "!No results found";
                    bool addResult = false;
                    try {
                        Uri uri;
                        // An absolute URI is taken as the result as-is, without calling the
                        // plugin.
                        if(Uri.TryCreate(searchValue, UriKind.Absolute, out uri)) {
                            resultURL = searchValue;
                            addResult = true;
                        } else {
                            var results = _curSearchPlugin.search(searchRequest, 5000);
                            if(results != null && results.Count() > 0) {
                                var topResult = results.First();
                                resultURL = topResult.URL;
                            }
                            // Set even when nothing was found, so a null entry is still added for
                            // this query.
                            addResult = true;
                        }
                    } catch(Exception) {
                        resultURL = "!Error while searching";
                    }

                    // Checked again because the plugin call may have taken long enough for a reset
                    // or close to happen.
                    if(_breakSearch || generation != _searchGeneration) return;
                    try {
                        // The catch below swallows an Invoke failure if the form is torn down
                        // between this check and the call.
                        if(!IsHandleCreated)
                            return;
                        this.Invoke(new Action(() => {
                            // Rechecked on the UI thread because a reset can run after the
                            // worker's own check.
                            if(generation != _searchGeneration) return;
                            if(addResult) _result.Add(resultURL.StartsWith("!") ? null : resultURL);
                            if(resultURL.StartsWith("!")) {
                                resultURL = resultURL.Substring(1);
                                dgv_SearchResults.Rows[currentRow].Cells["Result_URL"].Style.BackColor = Color.Red;
                            } else {
                                dgv_SearchResults.Rows[currentRow].Cells["Result_URL"].Style.BackColor = Color.LightGreen;
                            }
                            dgv_SearchResults.Rows[currentRow].Cells["Result_URL"].Value = resultURL;
                        }));
                    } catch(Exception) { }



                    // Rows were added in the same order as _searchQueries, so this counter tracks
                    // the matching row.
                    currentRow++;
                }
                // Reached only when the loop finishes without an early return, so OK stays
                // disabled after an interrupted search.
                this.BeginInvoke(new Action(() => {
                    b_ok.Enabled = true;
                }));
            });
        }

        private void cb_SearchPlugin_SelectedIndexChanged(object sender, EventArgs e) {
            _curSearchPlugin = (cb_SearchPlugin.SelectedItem as ComboBoxProxy<SearchPlugin>).Value;
        }

        /// <summary>
        /// Clearing every selection keeps the read-only grid visually selection-free.
        /// </summary>
        private void dgv_SearchResults_SelectionChanged(object sender, EventArgs e) {
            dgv_SearchResults.ClearSelection();
        }

        /// <summary>
        /// Shows a popup for the hovered result cell after a 500 ms delay, but only if the pointer
        /// is still on that row and _result holds a non-null URL at that index.
        /// </summary>
        private void dgv_SearchResults_CellMouseEnter(object sender, DataGridViewCellEventArgs e) {
            if(e.RowIndex < 0 || e.ColumnIndex < 0 || e.ColumnIndex != dgv_SearchResults.Columns["Result_URL"].Index) {
                this._lastEnteredRow = -1;
                return;
            }
            this._lastEnteredRow = e.RowIndex;
            Rectangle r = dgv_SearchResults.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            Rectangle rowRect = dgv_SearchResults.RectangleToScreen(r);
            Point popupPos;
            // When half the screen's working area is wider than the form, the popup goes beside
            // the grid at the cell's height. Otherwise it goes below the cell at x 45.
            if(Screen.GetWorkingArea(dgv_SearchResults).Width / 2 > this.Width) {
                popupPos = dgv_SearchResults.PointToClient(Tools.GetDefaultPopupPosition(dgv_SearchResults));
                popupPos = new Point(popupPos.X, r.Y);
            } else {
                popupPos = new Point(45, r.Bottom);
            }
            Task.Run(() => {
                Thread.Sleep(500);
                if(_lastEnteredRow != e.RowIndex) return;
                String resultURL = null;
                if(_lastEnteredRow < 0 || _result.Count <= _lastEnteredRow || _result[_lastEnteredRow] == null)
                    return;
                resultURL = _result[_lastEnteredRow];
                if(resultURL != null)
                    Tools.showAndAutohideStreamInfoPopup(resultURL, dgv_SearchResults, popupPos, tooltipValidRectangle: rowRect);
            });
        }

        /// <summary>
        /// _breakSearch stops a running worker. Only non-null URLs are queued, and nothing is
        /// queued when there are none.
        /// </summary>
        private void b_ok_Click(object sender, EventArgs e) {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            _breakSearch = true;
            Close();
            if(_result != null) {
                var urls = _result.Where(r => r != null).ToList();
                if(urls.Count > 0)
                    MainController.getInstance().commandQueue.enqueueCommand(new ResolveURLs(urls, true));
            }
        }

        private void b_cancel_Click(object sender, EventArgs e) {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            _breakSearch = true;
            Close();
        }

        /// <summary>
        /// Replaces each query with its looked-up title. If the lookup returns null, the original
        /// text is kept.
        /// </summary>
        private void ListSearchWindow_Shown(object sender, EventArgs e) {
            Task.Run(() => {
                for(int i = 0; i < _searchQueries.Count(); i++) {
                    if(!IsHandleCreated) return;
                    // Invoke blocks until the UI delegate finishes, so the shared loop variable i
                    // still holds this iteration's value inside the lambda.
                    this.Invoke(new Action(() => {
                        dgv_SearchResults.Rows[i].Cells["SearchQuery"].Value = "Loading...";
                    }));
                    _searchQueries[i] = Tools.GetTitleFromURL(_searchQueries[i], false) ?? _searchQueries[i];
                    if(!IsHandleCreated) return;
                    this.Invoke(new Action(() => {
                        dgv_SearchResults.Rows[i].Cells["SearchQuery"].Value = _searchQueries[i];
                        dgv_SearchResults.FirstDisplayedScrollingRowIndex = i;
                    }));
                }
                // Search is enabled only after every title has loaded, so the search task reads
                // the final query text.
                if(!IsHandleCreated) return;
                this.Invoke(new Action(() => {
                    b_search.Enabled = true;
                    dgv_SearchResults.FirstDisplayedScrollingRowIndex = 0;
                    if(!MainController.licenseManagment.HasFullLicense) {
                        l_licenseNote.Text = "Get full license for more than five results. Click search to proceed.";
                        l_licenseNote.ForeColor = Color.Red;
                    } else {
                        l_licenseNote.Text = "Click search to proceed.";
                        l_licenseNote.ForeColor = Color.Black;
                    }
                }));
            });
        }
    }
}
