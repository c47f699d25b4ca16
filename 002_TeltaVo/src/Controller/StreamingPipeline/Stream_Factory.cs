/*
 * Maps protocol names to stream source classes. IsSupportedProtocol says whether a name is
 * accepted, getStreamSource builds the matching provider, and MostlyFixedLength says whether a
 * protocol behaves like a download of fixed size or like an open-ended stream. All three work on
 * the same plain protocol strings, so a protocol added to one switch needs matching cases in the
 * others.
 */
using TeltaVo.Exceptions;
using TeltaVo.Plugins.StreamerProvider;
using System.Collections.Generic;

namespace TeltaVo.Controller.StreamingPipeline
{
    public static class Stream_Factory
    {

        public const string ADDITIONALINFO_HTTPHEADER = "HTTP_Header";
        public const string ADDITIONALINFO_COOKIES = "Cookies";
        public const string ADDITIONALINFO_EXTENSION = "Extension";

        /// <summary>
        /// Matching is exact and case-sensitive; null or any unlisted name falls out of the switch
        /// and returns false.
        /// </summary>
        public static bool IsSupportedProtocol(string protocol)
        {
            switch (protocol)
            {
                case "hls":
                case "m3u8":
                case "m3u8_native":
                case "mpd":
                case "http_dash_segments":
                case "http":
                case "https":
                case "pipe":
                case "local":
                case "lazy":
                case "udp":
                case "tcp":
                case "ffmpeg":
                case "rtmp":
                case "contact_stream":
                case "dummy":
                    return true;
            }

            return false;

        }

        public static StreamSource getStreamSource(string friendlyName, string url, string protocol, Dictionary<string, object> additionalInfo = null,bool isAudio=false)
        {
            // Several names share one provider, for example hls, m3u8 and m3u8_native all give an
            // HLS_StreamProvider. Only the MPD provider receives isAudio, only MPD and HLS receive
            // friendlyName, and the local, udp, tcp and dummy providers get no additionalInfo.
            switch (protocol)
            {
                case "http_dash_segments":
                case "mpd":
                    return new Plugins.StreamProvider.MPD_StreamProvider(friendlyName, url, additionalInfo,isAudio);

                case "hls":
                case "m3u8":
                case "m3u8_native":
                    return new Plugins.StreamProvider.HLS_StreamProvider(friendlyName, url, additionalInfo);

                case "http":
                case "https":
                    return new OnlineFile_StreamProvider(url, additionalInfo);
                case "pipe":
                        return new Pipe_StreamProvider(url, additionalInfo);
                case "local":
                    return new TeltaVo.Plugins.StreamProvider.LocalFile_StreamProvider(url);
                case "udp":
                    return new UDP_Provider(url);
                case "tcp":
                    return new TCP_Provider(url);
                case "ffmpeg":
                case "rtmp":
                    return new FFMPEG_StreamProvider(url, additionalInfo);
                    
                case "contact_stream":
                    return new TeltaVo.Plugins.StreamProvider.ContactStream_Provider(url,additionalInfo);
                case "dummy":
                    return new Plugins.StreamerProvider.Dummy_Provider();
            }

            
            // Reached for every name without a case above, reporting both the protocol and the
            // url.
            throw new UnsupportedProtocolException(protocol,url);
        }

        /// <summary>
        /// If a stream is MostlyFixedLength, means a segment is generally not send back
        /// for a download request, but only parts of it.
        /// In addition, they mostly do not contain a blocker until the more content is there
        /// like it is the case with hls streams usually.
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static bool MostlyFixedLength(string protocol)
        {
            // Live or pipe-like protocols return false and file or segment-list protocols return
            // true; lazy falls through to the dummy case and returns true.
            switch (protocol)
            {
                //not fixed length
                case "hls":
                case "m3u8":
                case "m3u8_native":
                case "pipe":
                case "udp":
                case "tcp":
                case "rtmp":
                case "ffmpeg":
                case "contact_stream":
                    return false;
                //all other cases are fixed length;
                case "unknown":
                case "https":
                case "http":
                case "mpd":
                case "http_dash_segments":
                    return true;
                case "local":
                    return true;
                case "lazy":

                case "dummy":
                    return true;

            }
            // Names outside every case throw instead of returning false, with "not given" in place
            // of a url.
            throw new UnsupportedProtocolException(protocol, "not given");

        }
    }
}
