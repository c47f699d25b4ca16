using System;
using System.Net;

namespace LansaRio.Net
{
    /// <summary>
    /// A Web Client with more properties, e.g. for enabling supporting multisocket (with keep alive), (de-) compression and only getting headers (which results in quicker calls, e.g. for just checking if URL is reachable)
    /// </summary>
    /// <seealso cref="System.Net.WebClient" />
    public class EnhancedWebClient : WebClient
    {
        /// <summary>
        /// Gets or sets a value indicating whether [head only].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [head only]; otherwise, <c>false</c>.
        /// </value>
        public bool HeadOnly { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [automatic zip support].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [automatic zip support]; otherwise, <c>false</c>.
        /// </value>
        public bool AutomaticZipSupport { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [allow automatic redirect].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow automatic redirect]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowAutoRedirect { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [keep alive].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [keep alive]; otherwise, <c>false</c>.
        /// </value>
        public bool KeepAlive { get; set; }
        /// <summary>
        /// Gets or sets the custom user agent.
        /// </summary>
        /// <value>
        /// The custom user agent.
        /// </value>
        public string CustomUserAgent { get; set; }
        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        /// <value>
        /// The timeout.
        /// </value>
        public int Timeout { get; set; }

        private object locker = new object();

        //Static MemoryStream to avoid expensive redim of growing streams for every call 
        private static object _staticLock = new object();
        /// <summary>
        /// One buffer is shared by all instances. It is only touched under _staticLock, and ToArray
        /// hands out a copy, so callers never hold the shared stream.
        /// </summary>
        private static System.IO.MemoryStream _downloadBuffer = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnhancedWebClient"/> class.
        /// </summary>
        public EnhancedWebClient() : this(500) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnhancedWebClient"/> class.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public EnhancedWebClient(int timeout = 500)
        {
            // Timeout is applied to every request in GetWebRequest. The parameterless constructor
            // uses 500 ms. Keep-alive and automatic redirects are on by default.
            this.Timeout = timeout;
            KeepAlive = true;
            AllowAutoRedirect = true;
        }


        /// <summary>
        /// Adds the http header to the header of this instance that will be sent with the http requests
        /// </summary>
        /// <param name="hTTPHeader">The HTTP header consisting on key, value pairs</param>
        public void addHTTPHeader(System.Collections.Generic.Dictionary<string, string> hTTPHeader = null)
        {
            if (hTTPHeader != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in hTTPHeader)
                {
                    // Set replaces any existing value with the same header name. A null dictionary
                    // does nothing.
                    this.Headers.Set(kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Gets the web request object.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns></returns>
        protected override WebRequest GetWebRequest(Uri address)
        {
            // The properties are read each time a request is created, so changes take effect on
            // the next call.
            WebRequest wr = base.GetWebRequest(address);
            HttpWebRequest httpWebRequest = wr as HttpWebRequest;
            wr.Timeout = Timeout;
            if (AutomaticZipSupport && httpWebRequest != null)
            {
                // This also makes the request advertise gzip and deflate, and the body arrives
                // already decompressed.
                httpWebRequest.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
            }
            // Only GET is turned into HEAD. Other methods keep their verb.
            if (HeadOnly && wr.Method == "GET")
            {
                wr.Method = "HEAD";
            }
            // Non-HTTP requests, such as file URIs, receive only the timeout.
            if (wr is HttpWebRequest)
            {
                HttpWebRequest httpWebR = (HttpWebRequest)wr;
                httpWebR.AllowAutoRedirect = AllowAutoRedirect;
                httpWebR.KeepAlive = KeepAlive;
                if (CustomUserAgent != null)
                {
                    httpWebR.UserAgent = CustomUserAgent;
                }
            }
            return wr;
        }

        /// <summary>
        /// Downloads the given URL content to byte array. Downloading will abort after the given time has passed.
        /// </summary>
        /// <param name="url">The URL to download.</param>
        /// <param name="MaxTimeInMS">Abort hard downloading after this amount of milliseconds.</param>
        /// <returns>
        /// Content from the given URL as a byte array
        /// </returns>
        /// <exception cref="System.TimeoutException">Thrown when the time has passed.</exception>
        public byte[] DownloadDataInTime(string url, int MaxTimeInMS, string acceptingHeaders = null)
        {
            // Static locking needed for resusing same memory buffer 
            lock (_staticLock)
            {
                // Timer for accurate measure of the time elapsed
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                // The lock is static, so DownloadDataInTime calls on all instances run one after
                // another. Time spent waiting for the lock is not counted against MaxTimeInMS.
                sw.Start();
                try
                {
                    // Open the stream, this enables us to act on headers once we get them
                    // and not wait for the entire download to finish. 
                    using (var stream = OpenRead(url))
                    {
                        //accepting headers are set, not nulll. continue only if a given header type matches
                        if (acceptingHeaders != null)
                        {
                            // This is a substring match on each value, e.g. "text/html" accepts
                            // "text/html; charset=utf-8". A response without Content-Type is
                            // rejected.
                            string[] currentContentTypes = this.ResponseHeaders.GetValues("Content-Type");
                            bool found = false;
                            if (currentContentTypes != null)
                            {
                                foreach (string currentType in currentContentTypes)
                                {
                                    if (currentType.Contains(acceptingHeaders))
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                            }
                            if (!found)
                            {
                                // Returning here disposes the stream before any body bytes are
                                // read.
                                return null;
                            }
                        }
                        byte[] buffer = new byte[81920]; //4096b = BufferSize, //81920 = maximum byte size that can be allocated in one piece without it going on the large object heap :: https://blogs.msdn.microsoft.com/seteplia/2017/12/12/large-object-heap-in-depth_mdash_part-ii/
                        int count;
                        if (_downloadBuffer == null)
                            _downloadBuffer = new System.IO.MemoryStream();
                        else
                        {
                            // Resetting position and length keeps the capacity allocated by
                            // earlier downloads.
                            _downloadBuffer.Position = 0;
                            _downloadBuffer.SetLength(0);
                        }
                        while ((count = stream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            // The limit is checked only after a chunk has arrived. A Read that
                            // blocks is bounded by the request's own timeouts, not by MaxTimeInMS.
                            _downloadBuffer.Write(buffer, 0, count);

                            // Check the clock and bail if over specified time
                            if (sw.ElapsedMilliseconds > MaxTimeInMS)
                            {
                                sw.Stop();
                                throw new TimeoutException("Download timed out after " + sw.ElapsedMilliseconds + " ms: " + url);
                            }
                        }
                        sw.Stop();
                        // Return a byte array, the exact size of the content read...
                        return _downloadBuffer.ToArray();
                    }
                }
                catch (Exception)
                {
                    // The stopwatch is stopped and the exception is rethrown unchanged, including
                    // a WebException from OpenRead.
                    sw.Stop();
                    throw;
                }
            }
        }



        /// <summary>
        /// Gets the redirect location of the URL given. This method only works with URLs that make use of 302-Found or 301-MovedPermanently.
        /// </summary>
        /// <param name="redirectUrl">The URL for which the redirect location shall be retrieved.</param>
        /// <returns>The redirect location. If no redirect can be found - and they're not chained - then this method returns the same URL as given in the method call</returns>
        public string GetRedirectlocation(string redirectUrl)
        {
            // The cast throws InvalidCastException for URIs that do not create an HttpWebRequest.
            // The settings below override those applied in GetWebRequest.
            var request = (System.Net.HttpWebRequest)GetWebRequest(new Uri(redirectUrl));
            request.Method = "HEAD";
            // Redirects must not be followed here. Otherwise the final response would arrive
            // instead of the 3xx that carries Location.
            request.AllowAutoRedirect = false;
            request.SendChunked = false;
            request.ContentLength = 0;
            request.Timeout = Timeout;
            var response = (System.Net.HttpWebResponse)request.GetResponse();
            // Only 302 and 301 are handled, so other redirect codes such as 303 or 307 return the
            // input URL. Location is returned as sent and can be relative. Error statuses make
            // GetResponse throw WebException.
            if (response.StatusCode == HttpStatusCode.Found || response.StatusCode == HttpStatusCode.MovedPermanently)
            {
                string redirectLocation = response.GetResponseHeader("Location");
                response.Close();
                return redirectLocation;
            }

            response.Close();
            return redirectUrl;
        }
    }
}
