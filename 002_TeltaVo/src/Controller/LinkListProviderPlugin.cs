using TeltaVo.Model;
using System.Collections.Generic;

namespace TeltaVo.Controller
{
    /// <summary>
    /// This plugin can be used to retrieve so called linklists, which can be converted into a stream for the local server
    /// fe. a .ts or .ass file
    /// </summary>
    public interface LinkListProviderPlugin : Plugin
    {
        /// <summary>
        /// Provides a list of links based on the given uri, fe. http://foo.bar/streamname.ts
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="reverese">if enabled, you should start providing links with the end of the stream</param>
        /// <returns></returns>
        List<Link> provideLinkList(string uri, int maximumLinkCount, bool reverese = false);

        /// <summary>
        /// Returns the name of the prtocol this plugin can use
        /// fi test -> test://foo.bar/streamname.ts
        /// </summary>
        string ProtocolName { get; }
    }
}
