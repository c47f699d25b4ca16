using TeltaVo.Model;
using System;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Plugin class which resolves a given url into a playlist containing qualityentries
    /// </summary>
    public interface URLResolverPlugin : Plugin
    {
        /// <summary>
        /// Resolves a given URL 
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        Playlist resolveURL(String url);

        /// <summary>
        /// returns the Url with which the "resolveURL"-method was called last time
        /// </summary>
        string ResolvedURL { get; }

        /// <summary>
        /// Sets the qualityEntry as default
        /// </summary>
        /// <param name="qe"></param>
        void setAsDefault(QualityEntry qe);
    }
}
