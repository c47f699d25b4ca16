/*
 * A Task that produces one provider's result list and remembers the request and plugin behind it.
 * The base constructor leaves it unstarted, so it runs only after Start is called.
 */
using TeltaVo.Controller;
using System.Threading.Tasks;

namespace TeltaVo.Model.Search
{
    public class SearchTask : Task<SearchResultList>
    {
        public SearchRequest Request { get; private set; }
        public SearchPlugin SearchingPlugin { get; private set; }
        public SearchTask(System.Func<SearchResultList> act, SearchRequest request, SearchPlugin searchingPlugin) : base(act)
        {
            Request = request;
            SearchingPlugin = searchingPlugin;
        }
    }
}
