using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace TeltaVo.Plugins.StreamConsumer
{
   /// <summary>
   /// Serves the buffer over a local HttpListener. /HLS returns an m3u8 playlist, /MPD a DASH
   /// manifest, /HEADER the init data, and /&lt;n&gt; or /&lt;n&gt;.ts segment n. startProviding
   /// blocks until Dispose.
   /// </summary>
   public class HTTP_Segment_Provider : StreamDestination, IDisposable
   {
      public event Action<StreamDestination> Connected;

      public event Action<StreamDestination> Disconnected;

      public event Action<MediaSegment> MediaSegmentSended;

      public const string HLS_NAME = "HLS";
      public const string MPD_NAME = "MPD";
      public const string EDL_NAME = "EDL";
      public const string HEADER_NAME = "HEADER";
      private bool useEDLInsteadOfMPD = false;

      /// <summary>
      /// If no connection left when we close connection
      /// </summary>
      public bool DisconnectWhenNoConnectionLeft { get; set; }

      /// <summary>
      /// Information about the segment to start with
      /// </summary>
      public MediaSegment StartSegmentInfo { get; set; }

      /// <summary>
      /// Indicates whether the provider is currently sending something
      /// </summary>
      public bool IsProviding { get; private set; }

      /// <summary>
      /// If to use address for MPD or HLS if both is enabled, when not both enabled it takes care of that automatically
      /// </summary>
      public bool UseMPDAddress { get; private set; }

      /// <summary>
      /// The last received segment
      /// </summary>
      public MediaSegment LastReceivedSegment
      {
         get;
         private set;
      }

      /// <summary>
      /// Reading Address blocks until the listener has started.
      /// </summary>
      public string Address => waitTillReadyToConnect();

      private string baseUrl;
      /// <summary>
      /// Scanning for a free TCP port starts here.
      /// </summary>
      public const int startPort = 55556;
      private HttpListener listener;

      private AutoResetEvent waitForConnection = new AutoResetEvent(false);
      private ManualResetEvent waitForClose = new ManualResetEvent(false);
      private bool firstSegmentSent = false;
      private bool firstRun = true;
      private string _manifest_cached;
      private StreamBuffer streamBuffer;
      private string address;
      private int usedPort;

      public HTTP_Segment_Provider(StreamBuffer streamBuffer, bool useMPDAddress, long startSegmentIndex = 0)
      {
         this.streamBuffer = streamBuffer;
         StartSegmentInfo = new MediaSegment(startSegmentIndex, null, 0);
         this.UseMPDAddress = useMPDAddress;
         this.useEDLInsteadOfMPD = false;
      }

      public void writeSegment(MediaSegment segment)
      {
         if (!firstSegmentSent)
         {
            // Keeps a copy of the first segment handed in, which becomes the start reference from
            // then on.
            StartSegmentInfo = segment.getCopy(false);
            firstSegmentSent = true;
         }

         LastReceivedSegment = segment;
      }

      public void startProviding()
      {
         listener = new HttpListener();

         // The listener binds only to the loopback address, so the server is reachable only from
         // this machine.
         usedPort = LansaRio.Net.Tools.getNextAvailableTCPPort(startPort);
         address = "http://127.0.0.1:" + usedPort + "/";
         baseUrl = address;
         listener.Prefixes.Add("http://127.0.0.1:" + usedPort + "/");
         listener.Start();
         IsProviding = true;
         waitForConnection.Set();

         // Each callback re-arms BeginGetContext before it serves its request, so requests keep
         // being accepted until the listener stops.
         listener.BeginGetContext(requestWait, null);
         waitForClose.WaitOne();
         listener.Stop();
         IsProviding = false;

         if (Disconnected != null)
            Disconnected(this);
      }

      private void requestWait(IAsyncResult ar)
      {
         try
         {
            // Callbacks still pending after Stop land here and are ignored.
            if (!listener.IsListening)
               return;

            HttpListenerContext context = listener.EndGetContext(ar);
            listener.BeginGetContext(requestWait, null);
            // Every slash is removed and the path is upper-cased. For example "/12.ts" becomes
            // "12.TS" and then "12", and "/hls" matches HLS_NAME.
            string url = context.Request.RawUrl.Replace("/", "").ToUpper();

            if (url == HLS_NAME.ToUpper())
            {
               //se the cached file up until a specific index to improve loading times for large streams
               if (_manifest_cached == null || !streamBuffer.KnownSize)
                  _manifest_cached = getHLSIndexFile(streamBuffer);

               if (firstRun && Connected != null)
               {
                  Connected(this);
                  firstRun = false;
               }

               returnText(context, _manifest_cached, "application/x-mpegURL");
            }
            else if (url == MPD_NAME.ToUpper())
            {
               if (_manifest_cached == null)
                  _manifest_cached = getMPDManifestFile(streamBuffer, baseUrl);

               if (firstRun && Connected != null)
               {
                  Connected(this);
                  firstRun = false;
               }

               returnText(context, _manifest_cached, "application/dash+xml");
            }
            else if (url.ToUpper() == HEADER_NAME)
            {
               returnHeader(context, streamBuffer.HeaderInfo);
            }
            else
            {
               int seg_index = -1;
               url = url.Replace(".TS", "");
               if (!int.TryParse(url, out seg_index))
               {
                  return404(context);
                  return;
               }

               // Only segments below CompleteSegmentCount are served; any other index gets a 404.
               if (seg_index < 0 || seg_index >= streamBuffer.CompleteSegmentCount)
               {
                  return404(context);
                  return;
               }

               MediaSegment seg = streamBuffer.getSegment(seg_index, true);
               returnSegment(context, seg, streamBuffer.HeaderInfo);
               LastReceivedSegment = seg;
               if (MediaSegmentSended != null)
                  MediaSegmentSended(seg);
            }
         }
         catch (ObjectDisposedException) { }
         catch (IOException) { } //lost connection
         catch (HttpListenerException) { }
         catch (NullReferenceException) { }
      }

      private void returnText(HttpListenerContext context, string content, string mimeType = null)
      {
         byte[] b = Encoding.UTF8.GetBytes(content);

         //changes content type if needed
         if (mimeType != null)
            context.Response.ContentType = mimeType;
         else
            context.Response.ContentType = "plain/text";

         context.Response.ContentLength64 = b.Length;
         context.Response.OutputStream.Write(b, 0, b.Length);
         context.Response.OutputStream.Close();
         context.Response.Close();
      }

      private static string getHLSIndexFile(StreamBuffer streambuffer)
      {

         List<float> durations = streambuffer.SegmentDurations;
         StringBuilder manifest = new StringBuilder();
         manifest.Append("#EXTM3U").Append("\n");
         manifest.Append("#EXT-X-VERSION:3").Append("\n");

         //we guess that first segment has the target duration
         float durationForFirstElement = 2;
         if (durations != null && durations.Count > 0)
            durationForFirstElement = durations.First();
         else
         {
            MediaSegment seg = streambuffer.getFirstSegment();
            if (seg != null)
               durationForFirstElement = seg.Length;
         }

         manifest.Append("#EXT-X-TARGETDURATION:" + durationForFirstElement.ToString(CultureInfo.InvariantCulture)).Append("\n");

         //VOD MODE we know exactly how many segments we have
         if (streambuffer.KnownSize)
         {
            manifest.Append("#EXT-X-PLAYLIST-TYPE:VOD").Append("\n");
            for (int i = 0; i < streambuffer.CompleteSegmentCount; i++)
            {
               // A duration of 4.5 is written as "4.500". The comma replace covers cultures that
               // use a decimal comma.
               string duration = durations[i].ToString("0.000").Replace(",", ".");

               manifest.Append("#EXTINF:").Append(duration).Append(",").Append("\n");
               manifest.Append(i + ".ts\n");
            }

            manifest.Append("#EXT-X-ENDLIST").Append("\n");
         }
         else //LIVE MODE - we don't know how many segments we have
         {
            //because we cache it it won't take longer than any other approach no matter if we get only the index file
            //or a cached index file, only if we get it cached every time segment duration has to be known for every other segment
            MediaSegment firstSeg = streambuffer.getFirstSegment();
            MediaSegment lastSeg = streambuffer.getLastSegment();

            if (firstSeg != null && lastSeg != null)
            {
               // The media sequence starts at the oldest buffered index. Entries are listed from
               // that index up to the newest one.
               manifest.Append("#EXT-X-MEDIA-SEQUENCE:").Append(firstSeg.Index).Append("\n");
               //the loop runs from oldest to newest
               for (long i = firstSeg.Index; i <= lastSeg.Index; i++)
               {
                  // Every index between the first and last segment must still be in the buffer, or
                  // getSegment returns null and the resulting exception ends the request.
                  string duration = streambuffer.getSegment(i, false).Length.ToString("0.000").Replace(",", ".");
                  manifest.Append("#EXTINF:").Append(duration).Append(",live").Append("\n");

                  manifest.Append(i + ".ts\n");
               }
            }

         }


         return manifest.ToString();
      }

      private static string getMPDManifestFile(StreamBuffer streambuffer, string baseAddress)
      {
         /*
          From the specification   http://standards.iso.org/ittf/PubliclyAvailableStandards/MPEG-DASH_schema_files/DASH-MPD.xsd
          mediaPresentationDuration in ISO6801 = Duration,time value * 1000
          
          From XML: Schema Part 2: Datatypes Second Edition 3.2.6.1 Lexical representation resp. php equivalent: http://www.w3.org/TR/xmlschema-2/#duration: 
         
          SIGN ? 'P' ( ( Dur-YearMonth | Dur-Time ) | Dur-Month)
         Dur-YearMonth = (Number 'Y' (Number 'M')?) | (Number 'M')
         Dur-Month = Number 'M'
         Dur-Time = 'T' ((Number 'H' (Number 'M')? (Number ('.' Number)? 'S')?) | (Number 'M' (Number ('.' Number)? 'S')?) | (Number ('.' Number)? 'S'))
         Number = Digit+
         SIGN = '-'
         Digit = [0-9]

          */

         List<float> durations = streambuffer.SegmentDurations;
         // Sum yields 0 for an empty list.
         float totaldur = durations.Sum();

         StringBuilder manifest = new StringBuilder((int)streambuffer.CompleteSegmentCount * 20);
         manifest.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?>
<MPD xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns=""urn:mpeg:DASH:schema:MPD:2011""  xsi:schemaLocation=""urn:mpeg:DASH:schema:MPD:2011 DASH-MPD.xsd""" +
@" profiles=""urn:mpeg:dash:profile:isoff-main:2011"" type=""static"" mediaPresentationDuration=""PT" + totaldur.ToString(CultureInfo.InvariantCulture) + @"S"">
    <Period>
        <AdaptationSet id=""0"" mimeType=""video"">            
            <SegmentList startNumber=""0"" timescale=""1000"">
                <SegmentTimeline>
");

         foreach (float dur in durations)
         {
            //according to specification I thought it would be in seconds
            //but probably it's in ms, VLC seems to use that
            manifest.Append("<S d=\"");
            // timescale is 1000, so a 4.5 s segment becomes d="4500". The cast truncates any
            // fraction of a millisecond.
            manifest.Append((int)(dur * 1000));
            manifest.Append("\" />");
         }

         manifest.Append(
@"
                </SegmentTimeline>
            </SegmentList>
            <Representation id=""1"" bandwidth=""3"" startWithSAP=""1"">
            <BaseURL>" + baseAddress + @"</BaseURL>
            <SegmentList>
" );

         if (streambuffer.HeaderInfo != null)
         {
            manifest.Append(@"<Initialization sourceURL=""HEADER""/>");

         }

         // Segment URLs are bare indices. They resolve against BaseURL and are parsed by the
         // numeric branch of requestWait.
         for (int i = 0; i < durations.Count; i++)
         {
            manifest.Append("<SegmentURL media=\"").Append(i).Append("\" />");          
         }
         
         manifest.Append(@"
            </SegmentList>
         </Representation>
      </AdaptationSet>
   </Period>
</MPD>
");
         return manifest.ToString();
      }

      private string getMPDAddress(StreamBuffer streambuffer, string baseAddress)
      {         
         List<float> durations = streambuffer.SegmentDurations;

         StringBuilder EDL_builder = new StringBuilder();
         //edl required above vlc 2.2!
         EDL_builder.Append("edl://!mp4_dash;");

            // Builds an EDL string with one "<base><i>,length=<seconds>;" entry per complete
            // segment. The player fetches these URLs directly.
            for (int i = 0; i < streambuffer.CompleteSegmentCount; i++)
         {
            string dur = durations[i].ToString(CultureInfo.InvariantCulture);
            EDL_builder.Append(baseAddress).Append(i).Append(",length=" + dur + ";");
         }

         string edl = EDL_builder.ToString();

         return edl;
      }

      private void returnSegment(HttpListenerContext context, MediaSegment seg, byte[] headerInfo = null)
      {
         try
         {
            context.Response.ContentType = "application/octet-stream";

            //this is required when using edl but where only .ts files are possible for example when using HLS
            //this is the reason why useEDLInsteadOfMPD is missing
            if (headerInfo != null && this.useEDLInsteadOfMPD)
            {
               context.Response.ContentLength64 = seg.Data.Length + headerInfo.Length;
               context.Response.OutputStream.Write(headerInfo, 0, headerInfo.Length);
            }
            else
            {
               if (seg == null)
                  return;

               context.Response.ContentLength64 = seg.Data.Length;
            }

            context.Response.OutputStream.Write(seg.Data, 0, seg.Data.Length);
            context.Response.OutputStream.Close();
            context.Response.Close();
         }
         catch (ObjectDisposedException) { }
         catch (IOException) { }
         catch (HttpListenerException) { }
         catch (NullReferenceException) { }
      }

      private void returnHeader(HttpListenerContext context, byte[] headerInfo)
      {
         try
         {
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = headerInfo.Length;
            context.Response.OutputStream.Write(headerInfo, 0, headerInfo.Length);

            context.Response.OutputStream.Close();
            context.Response.Close();


         }
         catch (ObjectDisposedException) { }
         catch (IOException) { }
         catch (HttpListenerException) { }
         catch (NullReferenceException) { }
      }

      private static void return404(HttpListenerContext context)
      {
         context.Response.StatusCode = 404;
         context.Response.Close();
      }


      /// <summary>
      /// Blocks until startProviding has set the base address, then appends HLS or MPD to it, or
      /// replaces it with the EDL string. The result is computed once and cached.
      /// </summary>
      public string waitTillReadyToConnect()
      {
         if (baseUrl == null || address == baseUrl)
         {
            waitForConnection.WaitOne();

            if (UseMPDAddress)
            {
               if (this.useEDLInsteadOfMPD)
                  address = getMPDAddress(streamBuffer, address);
               else
                  address += MPD_NAME;
            }
            else
               address += HLS_NAME;
         }

         return address;

      }

      public void stopProviding()
      {
         Dispose();
      }

      #region IDisposable Support
      public void Dispose()
      {
         // Only signals the wait. startProviding then stops the listener and raises Disconnected
         // on its own thread.
         waitForClose.Set();
      }
      #endregion

      public override string ToString()
      {
         return "HTTP_Segment_Provider ";
      }
   }
}
