/*
 * Finds subtitles for a stream URL and returns the full text of a chosen subtitle, using the
 * YouTube stream-info provider for both. GetAvailableSubtitles checks the host, calls the provider
 * and stores its list. The _Async variants run the same calls on a pool task and report either the
 * result or the exception through one callback. GetMatchingSubtitle picks a list entry by language
 * code, falling back to the first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TeltaVo.Model;

namespace TeltaVo.Controller.Tools
{
    /// <summary>
    /// Subtitles are offered only for YouTube hosts. Lookup results are cached per URL for the
    /// process lifetime, with access to the cache locked.
    /// </summary>
    public static class SubtitleFactory
    {
        /// <summary>
        /// The cached list instance is returned to every caller. A null list from the provider is
        /// cached too and returned on later calls.
        /// </summary>
        private static Dictionary<string, List<Subtitle>> _cachedSubtitles = new Dictionary<string, List<Subtitle>>();

        public static bool SubtitlesAvailable(string streamUrl)
        {
            Uri uri = null;
            if (!Uri.TryCreate(streamUrl, UriKind.Absolute, out uri))
            {
                return false;
            }
            // The host is matched by substring after lowercasing, so hosts such as "m.youtube.com"
            // also qualify.
            if (!uri.Host.ToLower().Contains("youtube.com") && !uri.Host.ToLower().Contains("youtu.be"))
            {
                return false;
            }
            return true;
        }

        public static List<Subtitle> GetAvailableSubtitles(string streamUrl)
        {
            List<Subtitle> subs = null;
            // A null URL gives an empty list, while an unparsable or unsupported URL below gives
            // null.
            if (streamUrl == null) return new List<Subtitle>();

            lock (_cachedSubtitles)
            {
                if (_cachedSubtitles.TryGetValue(streamUrl, out subs))
                {
                    return subs;
                }
            }

            Uri uri = null;
            if (!Uri.TryCreate(streamUrl, UriKind.Absolute, out uri))
            {
                return null;
            }
            if (!uri.Host.ToLower().Contains("youtube.com") && !uri.Host.ToLower().Contains("youtu.be"))
            {
                return null;
            }
            // The lock is not held during the provider call, so concurrent callers may fetch the
            // same URL, and the last write is the one cached.
            subs = Plugins.StreamInfoProvider.StreamInfo_Youtube.GetAvailableSubtitles(streamUrl);
            lock (_cachedSubtitles)
            {
                _cachedSubtitles[streamUrl] = subs;
            }
            return subs;
        }

        public static void GetAvailableSubtitles_Async(string streamUrl, Action<List<Subtitle>, Exception> callback)
        {
            // The callback runs on a pool thread, with either a result and null or null and the
            // exception.
            System.Threading.Tasks.Task.Run(()=> {
                try
                {
                    List<Subtitle> subs = GetAvailableSubtitles(streamUrl);
                    callback(subs, null);
                }
                catch (Exception e)
                {
                    callback(null, e);
                }
            });
        }

        public static Subtitle GetSubtitle(Subtitle subtitle)
        {
            Subtitle fullSubtitle = Plugins.StreamInfoProvider.StreamInfo_Youtube.GetSubtitle(subtitle);
            if (fullSubtitle == null) return null;
            return fullSubtitle;
        }

        public static void GetSubtitle_Async(Subtitle subtitle, Action<Subtitle,Exception> callback) {
            System.Threading.Tasks.Task.Run(()=> {
                try
                {
                    Subtitle fullSubtitle = GetSubtitle(subtitle);
                    callback(fullSubtitle, null);
                }
                catch (Exception e)
                {
                    callback(null, e);
                }
            });
        }

        public static Subtitle GetMatchingSubtitle(List<Subtitle> subtitles, string languageCode)
        {
            if (subtitles == null || subtitles.Count <= 0) return null;
            // With no language code the first subtitle is returned. Otherwise the match is exact
            // and case-insensitive, so "EN" matches "en", and the first subtitle is returned if
            // nothing matches.
            if (String.IsNullOrWhiteSpace(languageCode)) return subtitles.First();
            foreach (var sub in subtitles)
            {
                if (!String.IsNullOrWhiteSpace(sub.Language) && sub.Language.ToLower() == languageCode.ToLower())
                {
                    return sub;
                }
            }

            return subtitles.First();
        }
        
    }
}
