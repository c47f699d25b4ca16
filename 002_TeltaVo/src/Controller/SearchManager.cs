/*
 * Runs search queries across the search plugins and delivers their result lists in three ways.
 * Search returns an asynchronous results object filled by per-plugin tasks, Search_Blocking waits
 * up to Timeout, and Search_Async raises AsyncSearchFinished with an identifier. GetSearchPlugins
 * decides which plugins take part and in what order, combining the loaded plugins with the
 * per-provider settings. Search_ShowGUI and Search_ShowQuicksearchDia move onto the main window's
 * thread before creating or reusing windows. The manager remembers the single open result window
 * until it closes.
 */
using LansaRio;
using TeltaVo.Model;
using TeltaVo.Model.Search;
using TeltaVo.Model.Settings;
using TeltaVo.View;
using TeltaVo.View.Dialogs;
using TeltaVo.View.Search;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Controller
{
    public class SearchManager : IDisposable
    {
        //sends out Requests to all search plugins
        //handles timeout

        private bool _dispsoed = false;

        public event EventHandler<AsyncSearchResult> AsyncSearchFinished;

        public event EventHandler SearchWindowClosed;

        private SearchResultWindow _searchWindow = null;
        /// <summary>
        /// The setter ignores null, so the field is cleared only through value_FormClosed, which is
        /// hooked to each window assigned here.
        /// </summary>
        public SearchResultWindow SearchWindow
        {
            get
            {
                return _searchWindow;
            }
            set
            {
                if (value == null) { return; }

                value.FormClosed += value_FormClosed;
                _searchWindow = value;
            }
        }

        void value_FormClosed(object sender, FormClosedEventArgs e)
        {
            _searchWindow = null;
        }

        /// <summary>
        /// The number of milliseconds Search_Blocking waits for all plugin tasks; the constructor
        /// sets it to 10000.
        /// </summary>
        public int Timeout
        {
            get; set;
        }

        public SearchManager()
        {
            Timeout = 10000;
        }

        /// <summary>
        /// With settingsOrder false, returns the plugins in load order, optionally dropping those
        /// whose settings are inactive. Otherwise the plugins follow the order of the provider
        /// settings, matched by Name. Any plugin with no matching setting is appended after them,
        /// whether or not excludeDeactivated is set. Example: settings [B active, A inactive] and
        /// plugins [A, B, C] give [B, C], or [B, A, C] when excludeDeactivated is false.
        /// </summary>
        public List<SearchPlugin> GetSearchPlugins(bool settingsOrder = true, bool excludeDeactivated = true)
        {
            List<SearchSettings.SearchProviderSetting> spsl = MainSettings.getCurrent().SearchSettings.SearchProviderSettings;
            
            
            List<SearchPlugin> sps = new List<SearchPlugin>();
            List<SearchPlugin> allPlugins = new List<SearchPlugin>(PluginFactory.getInstance().getPluginsOfType<SearchPlugin>());

            //not sorted
            if (settingsOrder == false)
            {
                sps = allPlugins;
                if(excludeDeactivated)
                {
                    sps.RemoveAll((sp) => { return !MainSettings.getCurrent().SearchSettings.getSettingsForSearchProvider(sp.Name, false).Active; });
                }
                return sps;
            }

            //sorted
            List<SearchPlugin> founded = new List<SearchPlugin>();

            //first sorted by settings

            foreach (SearchSettings.SearchProviderSetting spsIt in MainSettings.getCurrent().SearchSettings.SearchProviderSettings)
            {
                // If several plugins share this name, only the first one is used.
                IEnumerable<SearchPlugin> isp = allPlugins.Where((p) => { return p.Name == spsIt.ProviderPluginName; });
                if (isp.Count() > 0)
                {
                    SearchPlugin iPlugin = isp.First();
                    founded.Add(iPlugin);
                    if (!excludeDeactivated || spsIt.Active)
                    {
                        sps.Add(iPlugin);
                    }
                }

            }

            //add missing 
            foreach (SearchPlugin sp in allPlugins)
            {
                if (!founded.Contains(sp))
                {
                    sps.Add(sp);
                }
            }

            return sps;
        }

        public SearchPlugin GetSearchPlugin(string displayName)
        {
            // Deactivated plugins are searched as well, so a display name resolves even when its
            // provider is switched off.
            foreach (SearchPlugin sp in GetSearchPlugins(true, false))
            {
                if (sp.DisplayName == displayName)
                {
                    return sp;
                }
            }
            return null;
        }

        public string GetSearchPluginName(string displayName)
        {
            SearchPlugin a = GetSearchPlugin(displayName);
            if (a == null)
            {
                return null;
            }
            return a.Name;
        }

        public SearchRequest GetDefaultSearchRequest(string query)
        {
            return new SearchRequest(query, 10, true, true, true);
        }

        /// <summary>
        /// providerPlugins filters by plugin Name, while the results are keyed by DisplayName. Each
        /// plugin call is given 5000. A null reply becomes an empty list titled with the plugin's
        /// display name, so a plugin that returns nothing still yields a list.
        /// </summary>
        public SearchResults_Async Search(SearchRequest request, List<String> providerPlugins = null)
        {
            SearchResults_Async results = new SearchResults_Async(request.QueryString);

            foreach (SearchPlugin sp in GetSearchPlugins())
            {
                if (providerPlugins == null || providerPlugins.Contains(sp.Name))
                {
                    SearchTask st = new SearchTask(() =>
                    {
                        // The null check leaves an already named pool thread untouched, so a
                        // reused thread keeps the name of the first search it ran.
                        if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Search with " + sp.Name + " for: " + request.QueryString;
                        SearchResultList r = sp.search(request, 5000);
                        if (r == null)
                        {
                            r = new SearchResultList(sp.DisplayName);
                        }                      
                        return r;
                    }, request,sp);

                    results.AddTask(sp.DisplayName, st);

                }
            }
            return results;
        }

        public List<SearchResultList> Search_Blocking(SearchRequest request, List<String> providerPlugins = null)
        {
            List<SearchResultList> results = new List<SearchResultList>();


            List<Task<SearchResultList>> ts = new List<Task<SearchResultList>>();

            foreach (SearchPlugin sp in GetSearchPlugins())
            {
                if (providerPlugins == null || providerPlugins.Contains(sp.Name))
                {
                    Task<SearchResultList> st = new Task<SearchResultList>(() =>
                    {
                        if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Search with " + sp.Name + " for: " + request.QueryString;
                        SearchResultList r = sp.search(request, 5000);
                        if (r == null)
                        {
                            r = new SearchResultList(sp.DisplayName);
                        }
                        return r;
                    });

                    ts.Add(st);
                    st.Start();
                }
            }

            try
            {
                // WaitAll returns false on timeout instead of throwing, and it throws
                // AggregateException when a task faulted. Either way the loop below keeps only
                // finished tasks, while slower tasks keep running and are ignored.
                Task.WaitAll(ts.ToArray(), this.Timeout);
            }
            catch(AggregateException)
            {
                //Ignore the errors and proceed with the other search results
            }

            foreach (var t in ts)
            {
                if (t.Status == TaskStatus.RanToCompletion)
                {
                    results.Add(t.Result);
                }
            }

            return results;
        }

        /// <summary>
        /// Returns the search id at once. When none is given, the id is "Search:" plus a random
        /// string. Search_Blocking then runs on the thread pool, and any exception it throws is
        /// caught and stored for the event's Error. No event is raised once the manager is
        /// disposed. Without a full license every provider list is cut to its first result, so five
        /// results become one.
        /// </summary>
        public string Search_Async(SearchRequest request, List<String> providerPlugins = null, String searchId = null)
        {
            if (String.IsNullOrWhiteSpace(searchId))
            {
                searchId = "Search:" + Common.getRandomStr();
            }

            Task.Run(() =>
                     {
                         List<SearchResultList> res = null;
                         Exception er = null;
                         try
                         {
                             res = Search_Blocking(request, providerPlugins);
                         }
                         catch(Exception e)
                         {
                             er = e;
                         }
                         
                         if (_dispsoed == true) { return; }
                         if (AsyncSearchFinished != null)
                         {
                             if (!MainController.licenseManagment.HasFullLicense)
                             {
                                 foreach(SearchResultList srl in res)
                                 {
                                     if(srl.Count > 1)
                                     {
                                         srl.RemoveRange(1, srl.Count - 1);
                                     }
                                 }
                             }
                             
                             // This handler runs on a thread-pool thread.
                             AsyncSearchFinished.Invoke(this, new AsyncSearchResult { Request = request, Result = res, SearchId = searchId, Error = er });
                         }
                     });
            return searchId;
        }

        /// <summary>
        /// Runs on the main window's thread through BeginInvoke, because Windows Forms windows must
        /// be created and shown there. Starts a new asynchronous search and then either creates the
        /// result window or shows the existing one again with the new results at the given
        /// location.
        /// </summary>
        public void Search_ShowGUI(SearchRequest request, Point location)
        {
           Action a = new Action(() =>
            {
                SearchResults_Async result = MainController.getInstance().searchManager.Search(request);

                if (this.SearchWindow == null)
                {
                    this.SearchWindow = new SearchResultWindow(request.QueryString, result, location, MainSettings.getCurrent().SearchSettings.SearchWindowSize);
                    this.SearchWindow.Show();
                    // Assigning null through the property is ignored by its setter.
                    // value_FormClosed clears the field, and this handler raises
                    // SearchWindowClosed.
                    this.SearchWindow.FormClosed += (s, e) => { this.SearchWindow = null; if(this.SearchWindowClosed != null) { this.SearchWindowClosed(this, null); } };
                }
                else
                {
                    this.SearchWindow.Show(request.QueryString, location, MainSettings.getCurrent().SearchSettings.SearchWindowSize, result);
                    this.SearchWindow.Activate();
                }    
            });

           MainWindow.WindowInstance.BeginInvoke(a);
        }

        public void Search_ShowQuicksearchDia(Point location)
        {

            MainWindow.WindowInstance.BeginInvoke(new Action(() =>
            {
                QuickSearchDialog d = new QuickSearchDialog();
                d.Location = location;
                d.Show();
            }));

        }

        /// <summary>
        /// Only sets the flag that pending Search_Async tasks check before raising
        /// AsyncSearchFinished; running plugin tasks are not stopped.
        /// </summary>
        public void Dispose()
        {
            this._dispsoed = true;
        }

        
    }
}
