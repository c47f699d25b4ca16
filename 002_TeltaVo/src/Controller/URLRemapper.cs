using System;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Rewrites a URL before further use.
    /// </summary>
    public interface URLRemapper : Plugin
    {
        /// <summary>
        /// changes the given url for the given service to the wished one
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        String remap(String url);
    }
}
