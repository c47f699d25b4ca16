/*
 * Turns a YouTube video link into the link of the channel that published it; every other input
 * comes back unchanged. getDirectUrl adds a scheme to bare twitch.tv addresses, parses the text as
 * an absolute URI and checks the host. Only YouTube hosts are passed to
 * getYTChannelFromLiveStream, which asks Youtube_Enhanced for the channel. Any exception makes
 * getDirectUrl return the input as given.
 */
using System;
using System.Linq;
using TeltaVo.Plugins.URLResolver;

namespace TeltaVo.View.Components.Widgets.OnlineCheckerWidget
{
    public static class LinkHelper
    {
        /// <summary>
        /// Translates a YouTube video URL ("...watch?v=...")
        /// to the URL of the channel that published it
        /// </summary>
        public static string getDirectUrl(string url)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(url)) return url;

                // Without the added scheme, a bare "twitch.tv/..." would not parse as an absolute
                // URI and would be returned as is.
                if (url.ToLower().StartsWith("twitch.tv")) url = "https://" + url;

                Uri uriResult = null;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uriResult))
                    return url;

                if (!uriResult.Host.ToLower().Contains("youtube.com"))
                    return url;

                return getYTChannelFromLiveStream(url);

            } catch(Exception)
            {
                return url;
            }
        }

        public static string getYTChannelFromLiveStream(string url)
        {
            if (!url.Contains("v="))
                return url;

            var info = Youtube_Enhanced.GetChannelInfoFromVideoUrl(url);
            // A failed lookup yields null rather than the input, and getDirectUrl passes that null
            // on to its caller.
            if (info == null) return null;
            else return info.ChannelUrl;
        }
    }
}
