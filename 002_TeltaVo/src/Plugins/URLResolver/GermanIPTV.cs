/*
 * Maps user-entered links for a fixed set of live TV channels to hard-coded stream or channel
 * URLs, and builds a one-entry Playlist for the first match. resolveURL normalizes the input, then
 * tries each channel check in turn. Every check compares the host and the path or query, and
 * returns null when it does not apply. A matching check passes its stream URL to createPlaylist.
 * createPlaylist lets the Youtube_DL plugin parse the stream, drops repeated heights, labels the
 * remaining qualities by height and picks a default quality from the Youtube_DL settings. The only
 * instance state is Settings and ResolvedURL.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using TeltaVo.Controller;
using TeltaVo.Exceptions;
using TeltaVo.Helper;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO.Compression;
using System.Linq;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Returns null for links it does not recognize, but once a channel matches, createPlaylist
    /// throws if the stream cannot be parsed.
    /// </summary>
    public class GermanIPTV : URLResolverPlugin
    {
        /// <summary>
        /// Also passed into each StreamInformation as the name of the resolving plugin.
        /// </summary>
        public string Name { get { return "German_IPTV"; } }
        public PluginSettings Settings { get; private set; }
        public string ResolvedURL { get; private set; }

        public GermanIPTV()
        {
            // Default settings, in effect until initialize replaces them.
            Settings = new GermanIPTV_Settings();
        }

        /// <summary>
        /// Analyzes the given URL and returns a valid playAble URL. Returns null if we are unable to resolve
        /// </summary>
        /// <param name="url">Unresolved URL provided by the user</param>
        /// <returns>Playable Playlist</returns>
        /// <exception cref="QualityNotAvailableException">Thrown if the stream of a known channel is not available</exception>       
        public Playlist resolveURL(string url)
        {
            // Stored before normalization, so a bare entry such as rbtv stays rbtv here.
            ResolvedURL = url;

            Uri uri = null;
            if (!url.ToLower().StartsWith("http")) url = "http://" + url; //ensure that we have a valid url led by either http or https
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return null; //Url not valid, probably a placeholder, don't resolve this link

            Playlist pl = null;

            // Order matters: the first non-null result wins. The shorthand check runs on the
            // normalized string because names like rbtv are not real hosts. Several later checks
            // accept the same media library host and differ only in the kanal value of the query.
            pl = resolveRBTV(url);
            if (pl != null) return pl;
            pl = resolveARD(uri);
            if (pl != null) return pl;
            pl = resolveZDF(uri);
            if (pl != null) return pl;
            pl = resolveARTE(uri);
            if (pl != null) return pl;
            pl = resolvePhoenix(uri);
            if (pl != null) return pl;
            pl = resolve3SAT(uri);
            if (pl != null) return pl;
            pl = resolveKIKA(uri);
            if (pl != null) return pl;
            pl = resolveARDalpha(uri);
            if (pl != null) return pl;
            pl = resolveTagesschau24(uri);
            if (pl != null) return pl;
            pl = resolveOne(uri);
            if (pl != null) return pl;
            pl = resolveDW(uri);
            if (pl != null) return pl;
            pl = resolveN24(uri);
            if (pl != null) return pl;
            pl = resolveDeluxeMusic(uri);
            if (pl != null) return pl;

            // No check matched; callers get null, not an exception.
            return null;
        }
        private Playlist createPlaylist(string friendlyName, string givenURL, string realURL)
        {
            // Throws QualityNotAvailableException when the Youtube_DL plugin yields no entry, so a
            // matched channel whose stream is down surfaces as an exception rather than null.
            PlaylistEntry tmp_pe = resolveWithYTDL(realURL); //We will use YT-DL to parse m3u intern

            // removeDoubles keeps the first entry of each height, in list order.
            var qes = removeDoubles(tmp_pe.StreamInformation.AvailableQualities); //Some streams have different qualities available with multiple times the same height. Remove the heigher bitrates because we will never use them anyway
            setQualityFormats(qes); //Set the quality format depending on the resolution
            var settings = MainSettings.getCurrent().getPluginSettingsFor(typeof(Youtube_DL)) as Youtube_DLSettings;
            // The default quality comes from the Youtube_DL plugin's settings, because this plugin
            // stores none (see setAsDefault).
            QualityEntry qe = StreamInformation.getDefaultQuality(qes, settings.DefaultQuality);

            // realURL becomes the stream source, while givenURL is kept on the entry as the link
            // the user entered.
            StreamInformation si = new StreamInformation(realURL, friendlyName, this.Name, qes, qe);
            PlaylistEntry pe = new PlaylistEntry(friendlyName, givenURL, si);

            Playlist pl = new Playlist();
            pl.Add(pe);
            return pl;
        }
        private Playlist resolveARD(Uri uri)
        {
            if (uri.Host.ToLower() != "www.daserste.de" && uri.Host.ToLower() != "www.ardmediathek.de") return null;
            // A root path has the single segment "/", so the site's start page passes. A path like
            // /news has two segments and is rejected unless the path or query contains live. The
            // path tests are case-sensitive, unlike the host test.
            if (uri.Host.ToLower() == "www.daserste.de" && uri.Segments.Count() > 1 && !uri.PathAndQuery.Contains("live") ) return null; //ignore all subpages
            // On the media library host only the matching channel query is accepted, whatever the
            // segment count.
            if (uri.Host.ToLower() == "www.ardmediathek.de" && !(uri.PathAndQuery.Contains("Das-Erste/live?kanal=208")) ) return null; //ignore all subpages

            return createPlaylist("ARD Live TV", uri.ToString(), "https://mcdn.daserste.de/daserste/int/master_3744.m3u8");          
        }

        private Playlist resolveZDF(Uri uri)
        {
            if (uri.Host.ToLower() == "www.zdf.de")
            {
                // Same rule as resolveARD: the start page, or a path containing one of the two
                // live markers.
                if (uri.Segments.Count() > 1 && !uri.PathAndQuery.Contains("live-tv") && !uri.PathAndQuery.Contains("zdf-live-beitrag-100")) return null; //ignore all subpages     
            } 
            else
            {
                return null;
            }

            return createPlaylist("ZDF Live TV", uri.ToString(), "https://zdf-hls-01.akamaized.net/hls/live/2002460/de/high/master.m3u8");           
        }

        private Playlist resolveARTE(Uri uri)
        {
            // The media library host passes this first test for every channel, so the kanal value
            // on the next lines decides which resolver claims the link.
            if (uri.Host.ToLower() != "www.arte.tv" && uri.Host.ToLower() != "www.ardmediathek.de") return null;
            if (uri.Host.ToLower() == "www.arte.tv" && uri.Segments.Count() > 1 && !uri.PathAndQuery.Contains("de/live")) return null; //ignore all subpages
            if (uri.Host.ToLower() == "www.ardmediathek.de" && !(uri.PathAndQuery.Contains("live?kanal=5880"))) return null; //ignore all subpages
     
            return createPlaylist("Arte Live TV", uri.ToString(), "http://artelive-lh.akamaihd.net/i/artelive_de@393591/master.m3u8");      
        }

        private Playlist resolvePhoenix(Uri uri)
        {
            if (uri.Host.ToLower() != "www.phoenix.de" && uri.Host.ToLower() != "www.ardmediathek.de") return null;
            if (uri.Host.ToLower() == "www.phoenix.de" && uri.Segments.Count() > 1 && !uri.PathAndQuery.Contains("livestream")) return null; //ignore all subpages
            if (uri.Host.ToLower() == "www.ardmediathek.de" && !(uri.PathAndQuery.Contains("live?kanal=5888"))) return null; //ignore all subpages

            return createPlaylist("Phoenix Live TV", uri.ToString(), "https://zdfhls19-i.akamaihd.net/hls/live/744752/de/high/master.m3u8");
        }

        private Playlist resolve3SAT(Uri uri)
        {
            if (uri.Host.ToLower() != "www.3sat.de" && uri.Host.ToLower() != "www.ardmediathek.de") return null;
            // Here the live page is recognized by its query string rather than by a word in the
            // path.
            if (uri.Host.ToLower() == "www.3sat.de" && uri.Segments.Count() > 1 && !uri.PathAndQuery.Contains("?mode=play&obj=42667")) return null; //ignore all subpages
            if (uri.Host.ToLower() == "www.ardmediathek.de" && !(uri.PathAndQuery.Contains("live?kanal=5900"))) return null; //ignore all subpages

            return createPlaylist("3Sat Live TV", uri.ToString(), "https://zdfhls18-i.akamaihd.net/hls/live/744751/dach/high/master.m3u8");
        }

        private Playlist resolveARDalpha(Uri uri)
        {
            // Reachable only through the media library host with this channel value.
            if (uri.Host.ToLower() != "www.ardmediathek.de") return null;
            if (!(uri.PathAndQuery.Contains("live?kanal=5868"))) return null; //ignore all subpages

            return createPlaylist("ARD Alpha Live TV", uri.ToString(), "http://livestreams.br.de/i/bralpha_germany@119899/master.m3u8");
        }

        private Playlist resolveKIKA(Uri uri)
        {
            if (uri.Host.ToLower() != "www.kika.de" && uri.Host.ToLower() != "www.ardmediathek.de") return null;
            if (uri.Host.ToLower() == "www.kika.de" && uri.Segments.Count() > 1 && !uri.PathAndQuery.Contains("livestream")) return null; //ignore all subpages
            if (uri.Host.ToLower() == "www.ardmediathek.de" && !(uri.PathAndQuery.Contains("live?kanal=5886"))) return null; //ignore all subpages

            return createPlaylist("KiKa Live TV", uri.ToString(), "https://kikade-lh.akamaihd.net/i/livetvkika_de@450035/master.m3u8");
        }

        private Playlist resolveTagesschau24(Uri uri)
        {
            if (uri.Host.ToLower() != "www.ardmediathek.de") return null;
            if (!(uri.PathAndQuery.Contains("live?kanal=5878"))) return null; //ignore all subpages

            return createPlaylist("Tagesschau24 Live TV", uri.ToString(), "https://tagesschau-lh.akamaihd.net/i/tagesschau_3@66339/master.m3u8");
        }
        private Playlist resolveOne(Uri uri)
        {
            if (uri.Host.ToLower() != "www.ardmediathek.de") return null;
            if (!(uri.PathAndQuery.Contains("live?kanal=673348"))) return null; //ignore all subpages

            return createPlaylist("One Live TV", uri.ToString(), "https://onelivestream-lh.akamaihd.net/i/one_livestream@568814/master.m3u8");
        }

        private Playlist resolveDW(Uri uri)
        {
            if (uri.Host.ToLower() != "www.ardmediathek.de") return null;
            if (!(uri.PathAndQuery.Contains("live?kanal=5876"))) return null; //ignore all subpages

            return createPlaylist("DW Live TV", uri.ToString(), "http://dwstream72-lh.akamaihd.net/i/dwstream72_live@123556/master.m3u8");
        }

        private Playlist resolveRBTV(string url)
        {
            if (url.ToLower() == "http://rbtv" || url.ToLower() == "http://rbtv.twitch")
            {
                // The given URL is a fixed short name, not the user's text. The real URL is a
                // channel page that Youtube_DL must resolve to a stream.
                return createPlaylist("RocketbeansTV", "rbtv", "http://www.twitch.tv/rocketbeanstv");
            }

            if (url.ToLower() == "http://rocketbeanstv" || url.ToLower() == "http://rocketbeans.tv" || url.ToLower() == "http://rbtv.yt" || url.ToLower() == "http://rbtv.youtube")
            {
                return createPlaylist("RocketbeansTV YT", "rocketbeans.tv", "https://www.youtube.com/c/rocketbeanstv/live");
            }

            return null;
        }

        private Playlist resolveN24(Uri uri)
        {
            // Substring test on the whole lowercased URL, so the scheme, and anything after this
            // prefix, does not affect the match.
            if (!uri.ToString().ToLower().Contains("www.welt.de/tv-programm-live-stream/")) return null;

            return createPlaylist("N24 Live TV", uri.ToString(), "https://live2weltcms-lh.akamaihd.net/i/Live2WeltCMS_1@444563/master.m3u8");
        }

        private Playlist resolveDeluxeMusic(Uri uri)
        {
            // Same substring test as resolveN24, against a single page path.
            if (!uri.ToString().ToLower().Contains("www.deluxemusic.tv/tv.html")) return null;

            return createPlaylist("DELUXE MUSIC", uri.ToString(), "https://streaming-02.mivitec.net/live/smil:test.smil/playlist.m3u8");
        }

        /// <summary>
        /// Removes QE's with the same height
        /// </summary>
        private List<QualityEntry> removeDoubles(List<QualityEntry> allQes)
        {
            var result = new List<QualityEntry>();

            var tmpHeights = new List<int>();

            // Example: heights 720, 720, 360 in that order keep the first 720 and the 360.
            foreach (var qe in allQes)
            {
                if (!tmpHeights.Contains(qe.Height))
                {
                    result.Add(qe);
                    tmpHeights.Add(qe.Height);
                }
            }

            return result;
        }

        private void setQualityFormats(List<QualityEntry> qes)
        {
            var format_code = "Format_code";
            foreach (var qe in qes)
            {
                // Heights not listed keep whatever Format_code they already had; height 0 is
                // labeled as sound only.
                switch (qe.Height)
                {
                    case   0: qe.changePropertyValue(format_code, "sound only"); break;
                    case 136: qe.changePropertyValue(format_code, "mini-preview"); break;
                    case 176: qe.changePropertyValue(format_code, "preview"); break;
                    case 180: qe.changePropertyValue(format_code, "preview"); break;
                    case 234: qe.changePropertyValue(format_code, "mobile"); break;
                    case 240: qe.changePropertyValue(format_code, "mobile"); break;
                    case 270: qe.changePropertyValue(format_code, "mobile"); break;
                    case 272: qe.changePropertyValue(format_code, "PSP"); break;
                    case 288: qe.changePropertyValue(format_code, "SD"); break;
                    case 360: qe.changePropertyValue(format_code, "SD"); break;
                    case 480: qe.changePropertyValue(format_code, "SD+"); break;
                    case 540: qe.changePropertyValue(format_code, "HD"); break;
                    case 576: qe.changePropertyValue(format_code, "HD"); break;
                    case 720: qe.changePropertyValue(format_code, "720p"); break;
                }
            }
        }

        /// <summary>
        /// Resolves the url given by the user/youtube with YT-DL
        /// </summary>
        private PlaylistEntry resolveWithYTDL(string url)
        {
            // Delegates the actual parsing to the Youtube_DL plugin instance obtained from
            // PluginFactory.
            var tmpPl = ((URLResolverPlugin)PluginFactory.getInstance().getPluginInstance(typeof(Youtube_DL))).resolveURL(url);

            if (tmpPl == null || tmpPl.Entries.Count == 0)
            {
                throw new QualityNotAvailableException("Stream not available", false);
            }

            // Only the first entry is used; any further entries from Youtube_DL are ignored.
            var tmpPe = tmpPl.Entries.First();

            return tmpPe;
        }

        /// <summary>
        /// A no-op, so a quality chosen by the user is not remembered; createPlaylist reads the
        /// default from the Youtube_DL settings instead.
        /// </summary>
        public void setAsDefault(QualityEntry qe)
        {
            //we don't store this setting
        }

        public void initialize(PluginSettings settings)
        {
            // Replaces the default settings object created in the constructor.
            Settings = settings;
        }    

        public void Dispose()
        {
            //nothing to dispose here
        }
    }
}
