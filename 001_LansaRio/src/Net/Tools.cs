using LansaRio.Properties;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using static System.Environment;

namespace LansaRio.Net
{
    /// <summary>
    /// Various operations for interacting in the web, e.g. for downloading
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Creates a HTTP Web request.
        /// </summary>
        /// <param name="url">The URL that shall receive the created request.</param>
        /// <param name="keepalive">if set to <c>true</c> [keepalive].</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns></returns>
        public static HttpWebRequest CreateHTTPRequest(string url, bool keepalive = true, int timeout = 2000)
        {
            // CreateHttp throws NotSupportedException for schemes other than http and https. The
            // timeout covers obtaining the response.
            HttpWebRequest request = (HttpWebRequest)WebRequest.CreateHttp(url);
            request.KeepAlive = keepalive;
            request.Timeout = timeout;
            return request;
        }

        /// <summary>
        /// Gets the next available TCP port, beginning from the starting port given.
        /// </summary>
        /// <param name="startPort">The starting port.</param>
        /// <returns></returns>
        public static int getNextAvailableTCPPort(int startPort = 8800)
        {
            // The result is a snapshot: a port free now can be taken before the caller binds it,
            // so binding must still handle failure. UDP ports are not considered.
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpConnections();

            //collect all ports that are in use
            HashSet<int> occupiedPorts = new HashSet<int>();
            foreach (TcpConnectionInformation tcpi in tcpConnInfoArray)
            {
                occupiedPorts.Add(tcpi.LocalEndPoint.Port);
            }

            IPEndPoint[] endPoints = ipGlobalProperties.GetActiveTcpListeners();
            foreach (IPEndPoint ep in endPoints)
            {
                occupiedPorts.Add(ep.Port);
            }

            // Ports are scanned upward from startPort. 65535 itself is never returned, and a
            // startPort at or above it throws at once.
            for (int i = startPort; i < 65535; i++)
            {
                if (!occupiedPorts.Contains(i))
                {
                    return i;
                }
            }
            throw new Exception("No available TCP port found, beginning from " + startPort);
        }


        /// <summary>
        /// Checks if a process is still connected to the given port
        /// </summary>
        /// <param name="port">The port.</param>
        /// <returns></returns>
        public static bool TCPstillConnected(int port)
        {
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpConnections();

            foreach (var tcpi in tcpConnInfoArray)
            {
                // This matches the remote port, so it finds connections made to that port. The
                // first match decides, even if a later entry with the same port is established.
                if (tcpi.RemoteEndPoint.Port == port)
                {
                    return tcpi.State == TcpState.Established;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if a given url points on a file stored on a local computer.
        /// </summary>
        /// <param name="url">The URL to check.</param>
        /// <returns>
        ///   <c>True</c> if the URL points to a local file, otherwise <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Invalid url given
        /// </exception>
        public static bool isLocalFile(string url)
        {
            Uri validated_url = null;
            try
            {
                // The Uri constructor accepts only absolute URIs, so a relative path ends in
                // ArgumentException. An absolute Windows path such as C:\a.txt parses as a file
                // URI and gives true.
                validated_url = new Uri(url);
            }
            catch (Exception)
            {
                throw new ArgumentException("Invalid url given: " + url);
            }
            return validated_url.IsFile;
        }

        /// <summary>
        /// Downloads a file in background without blocking the executing thread. Throws an exception if the given directory is invalid or unreachable.
        /// </summary>
        /// <param name="url">The URL to retrieve the file from.</param>
        /// <param name="filepath">Name of the file, including absolute path to the download directory and its type extension.</param>
        /// <param name="progressChanged">The progress changed.</param>
        /// <param name="downloadComplete">The download complete.</param>
        public static void downloadFile(string url, string filepath, DownloadProgressChangedEventHandler progressChanged = null, AsyncCompletedEventHandler downloadComplete = null)
        {
            using (WebClient client = new WebClient())
            {
                if (progressChanged != null)
                {
                    client.DownloadProgressChanged += progressChanged;
                }
                if (downloadComplete != null)
                {
                    client.DownloadFileCompleted += downloadComplete;
                }
                // Returns at once. The download runs in the background and reports completion and
                // errors only through downloadComplete.
                client.DownloadFileAsync(new Uri(url), filepath);
            }
        }

        /// <summary>
        /// Gets the local ip address of the current computer
        /// </summary>
        /// <returns></returns>
        public static IPAddress getLocalIPAddress()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return null;
            }
            // Returns null when no network is available or the host has no IPv4 address. With
            // several addresses, the first in DNS order is taken.
            return (Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork));
        }


        /// <summary>
        /// Opens a given link in the browser specified for it
        /// </summary>
        /// <param name="link">The link to open.</param>
        public static void openLinkInBrowser(string link)
        {
            try
            {
                if (Common.RunningOnLinux)
                    Process.Start(new ProcessStartInfo("xdg-open", "\"" + link.Replace("\"", "\\\"") + "\"") { UseShellExecute = false });
                else
                    Process.Start(link);
            }
            catch (System.ComponentModel.Win32Exception) { } //this catch is needed because when executing an .exe file from mono for Windows, then the Windows-cmd prompts an error that the Win32 is missing - and this doesn't harm the visit to a webpage at all. However, if a .csproj is executed via mono directly under Windows, then only this exception is thrown.
        }

        /// <summary>
        /// Converts a parameter string (e.g. "dwLang=2fa73299-e44d-4f14-ae23-3119f71cf1f5; bIsOption=True") into a CookieCollection (only key-value withoout expiry dates or other properties)
        /// </summary>
        /// <param name="cookieString">The parameter string.</param>
        /// <returns>The cookie collection object representing that string</returns>
        public static CookieCollection getCookiesFromString(string cookieString)
        {
            CookieCollection result = new CookieCollection();
            // The char array splits on ';' and on ' ' separately, so "a=1; b=2" gives "a=1", ""
            // and "b=2". A value containing a space is cut at that space.
            string[] cookies = cookieString.Split("; ".ToArray());
            foreach (string c in cookies)
            {
                int i = c.IndexOf('=');
                // Skips empty entries and entries with nothing before "=".
                if (i >= 1)
                {
                    string name = c.Remove(i);
                    string value = c.Replace(name + "=", "");
                    result.Add(new Cookie(name, value));
                }
            }
            return result;
        }


        /// <summary>
        /// Gets the encoding from the given response header collection
        /// </summary>
        /// <param name="responseHeaders">The response headers.</param>
        /// <param name="defaultEncoding">The default encoding.</param>
        /// <returns>The encoding found, if not found the default encoding.</returns>
        /// <exception cref="System.ArgumentNullException">responseHeaders</exception>
        /// <exception cref="System.InvalidOperationException">
        /// The server returned data in an unknown encoding: " + chSet
        /// </exception>
        public static Encoding GetEncodingFrom(NameValueCollection responseHeaders, Encoding defaultEncoding = null)
        {
            if (responseHeaders == null)
                throw new ArgumentNullException("responseHeaders");

            var ct = responseHeaders["Content-Type"];
            if (ct == null)
                return defaultEncoding;

            // Content is something like: "text/html; charset=utf-8
            var items = ct.Split(';');
            // Example: "text/html; charset=utf-8" splits into two parts and yields UTF-8.
            if (items.Length <= 1)
                return defaultEncoding;

            // The parameters after the media type are searched, case-insensitively, for the first
            // one starting with charset.
            var charset = items.Skip(1).FirstOrDefault(p => p.TrimStart().StartsWith("charset", StringComparison.InvariantCultureIgnoreCase));
            if (charset == null)
                return defaultEncoding;

            var mkv = charset.Split('=');
            // Exactly one "=" is required. Otherwise the default is returned, which is null when
            // the caller passed none.
            if (mkv.Length != 2)
                return defaultEncoding;

            var chSet = mkv[1].Trim();
            if (chSet == "")
                return defaultEncoding;

            try
            {
                return Encoding.GetEncoding(chSet);
            }
            catch (ArgumentException)
            {
                // An unknown charset name raises here instead of falling back to the default.
                throw new System.InvalidOperationException("The server returned data in an unknown encoding: " + chSet);
            }
        }

        /// <summary>
        /// Serves a file for downloading at the local URL given. No multithreading involved.
        /// </summary>
        /// <param name="filepath">The absolute filepath of the file to serve.</param>
        /// <param name="url">The URL to host on this file.</param>
        /// <param name="customFileName">optional: custom name of the file served for downloading - when null, then it's the name of the given file.</param>
        /// <param name="timeout_ms">The timeout after which an exception is thrown if no download has been initiated at the given URL.</param>
        public static void serveFileViaHTTP(string filepath, string url, string customFileName = null, int timeout_ms = 5000)
        {
            var uri = new Uri(url);
            var path = uri.PathAndQuery;

            // HttpListener prefixes must end with "/", otherwise Add throws ArgumentException.
            if (!url.EndsWith("/"))
            {
                url += "/";
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();

            Exception occuredException = null;
            ManualResetEvent waitForFinish = new ManualResetEvent(false);

            Action<IAsyncResult> asyncServe = (result) =>
            {
                // This runs on the callback thread once a request arrives. Only that first request
                // is served, because finally stops the listener.
                try
                {
                    using (Stream stream = File.OpenRead(filepath))
                    {
                        //success
                        var context = ((HttpListener)result.AsyncState).EndGetContext(result);

                        HttpListenerResponse response = context.Response;
                        if (customFileName == null)
                        {
                            customFileName = Path.GetFileName(filepath);
                        }

                        response.ContentLength64 = stream.Length;
                        response.StatusCode = (int)HttpStatusCode.OK;
                        response.StatusDescription = "OK";
                        response.ContentType = "application/octet-stream";
                        response.AddHeader("Content-disposition", "attachment;filename=\"" + customFileName + "\"");
                        stream.CopyTo(response.OutputStream);
                        response.OutputStream.Dispose();
                        response.Close();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is captured here and rethrown on the calling thread after
                    // waitForFinish.
                    occuredException = ex; //pass this event to the calling thread
                }
                finally
                {
                    listener.Stop();
                }
                waitForFinish.Set();
            };
            // The wait handle is signaled when a request arrives, which can be before the callback
            // has finished writing. That is why waitForFinish is awaited as well.
            var mutex = listener.BeginGetContext(new AsyncCallback(asyncServe.Invoke), listener).AsyncWaitHandle;
            if (!mutex.WaitOne(timeout_ms))
            {
                listener.Stop();
                throw new TimeoutException("No connection esstablished in given timeout of " + (timeout_ms) + " ms");
            }

            //wait until serving HTTP is really finished (e.g. resourcec released, output written)
            waitForFinish.WaitOne();

            //if an exception occured in the background thread, throw it here in the calling thread
            if (occuredException != null)
            {
                throw occuredException;
            }
        }
    }
}
