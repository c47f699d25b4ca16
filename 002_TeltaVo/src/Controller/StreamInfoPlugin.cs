using TeltaVo.Model;
using System;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Interface for receiving informations about streams
    /// </summary>
    public interface StreamInfoPlugin : Plugin
    {
        /// <summary>
        /// Returns a status object for the given url, null if unable to process the link
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        StreamStatus GetStreamInfo(String url);
    }
}
