using TeltaVo.Model.Search;
using System.Linq;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Basic plugin class for search interface
    /// </summary>
    public interface SearchPlugin : Plugin
    {
        /// <summary>
        /// unique name of this plugin
        /// </summary>
        string DisplayName { get; }
        /// <summary>
        /// Performs a search based on the requested search parameter
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        SearchResultList search(SearchRequest request, int timeout = 5000);
        /// <summary>
        /// Returns the adress of the search page from the request
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        string getSearchPageURL(SearchRequest request = null);

        /// <summary>
        /// the returned items are appended to the end of the searchresult-contextmenustrip
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        System.Windows.Forms.ToolStripMenuItem[] getAdditionalMenustripItems(SearchResult result);
    }
}
