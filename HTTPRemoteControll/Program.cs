using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace HTTPRemoteControll
{
    /// <summary>
    /// Helper of the HTTP remote control: serves the html root, relays lines between the browser and
    /// the pipe interface (POST /send, GET /events?from=n) and serves what "@AddProvider" registers.
    /// Usage: HTTPRemoteControll.exe &lt;ip&gt; &lt;port&gt; &lt;pipename&gt; "&lt;htmlroot&gt;"
    /// </summary>
    static class Program
    {
        static String htmlRoot;
        static StreamWriter pipeWriter;
        // Lines from the pipe for the browsers; firstLine is the number of lines dropped from the front.
        static readonly List<String> lines = new List<String>();
        static int firstLine;
        static readonly Dictionary<String, JObject> providers = new Dictionary<String, JObject>();

        static bool RunningOnLinux
        {
            get { int p = (int)Environment.OSVersion.Platform; return p == 4 || p == 6 || p == 128; }
        }

        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("Usage: HTTPRemoteControll.exe <ip> <port> <pipename> \"<htmlroot>\"");
                return 1;
            }
            htmlRoot = Path.GetFullPath(args[3]);
            Stream pipe = null;
            // TeltaVo may not listen yet when this starts, so connecting is retried for a while.
            for (int i = 0; pipe == null; i++)
            {
                try { pipe = openPipe(args[2], PipeDirection.InOut); }
                catch (Exception) { if (i >= 50) throw; Thread.Sleep(200); }
            }
            pipeWriter = new StreamWriter(pipe) { AutoFlush = true };

            var listener = new HttpListener();
            foreach (var host in new[] { args[0], "localhost", "127.0.0.1" }.Distinct())
                listener.Prefixes.Add("http://" + host + ":" + args[1] + "/");
            listener.Start();
            Console.WriteLine("Serving " + htmlRoot + " on " + String.Join(", ", listener.Prefixes));
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = listener.GetContext();
                        Task.Run(() => handle(ctx));
                    }
                }
                catch (Exception) { } // the listener was closed
            }) { IsBackground = true }.Start();

            var reader = new StreamReader(pipe);
            String line;
            try
            {
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("@"))
                        handleHelperCommand(line.Substring(1));
                    else
                        addLine(line);
                }
            }
            catch (IOException) { }
            // TeltaVo closed the pipe, so the helper ends too.
            listener.Close();
            return 0;
        }

        /// <summary>
        /// Windows: a named pipe on this machine. Linux: the Unix socket file the name points to.
        /// </summary>
        static Stream openPipe(String name, PipeDirection direction)
        {
            if (RunningOnLinux)
                return new Mono.Unix.UnixClient(name).GetStream();
            var client = new NamedPipeClientStream(".", name, direction, PipeOptions.Asynchronous);
            client.Connect(5000);
            return client;
        }

        static void addLine(String line)
        {
            lock (lines)
            {
                lines.Add(line);
                if (lines.Count > 1000)
                {
                    lines.RemoveAt(0);
                    firstLine++;
                }
                Monitor.PulseAll(lines);
            }
        }

        static void addEvent(String type, JObject provider)
        {
            var content = new JObject { ["uriPath"] = provider["uriPath"], ["filename"] = provider["filename"] };
            addLine(new JObject { ["event"] = new JObject { ["type"] = type, ["content"] = content } }.ToString(Newtonsoft.Json.Formatting.None));
        }

        /// <summary>
        /// ["AddProvider", {file, filename, byteCount, uriPath, timeout, removeAfterServed}]: serves a
        /// file, or a stream from "pipe:&lt;name&gt;", once under uriPath; unrequested it is dropped after timeout ms.
        /// </summary>
        static void handleHelperCommand(String json)
        {
            try
            {
                var command = JArray.Parse(json);
                if ((String)command[0] != "AddProvider")
                {
                    Console.Error.WriteLine("Unknown helper command: " + json);
                    return;
                }
                var provider = (JObject)command[1];
                var path = (String)provider["uriPath"];
                lock (providers)
                    providers[path] = provider;
                addEvent("provider_added", provider);
                int timeout = (int?)provider["timeout"] ?? 30000;
                Task.Delay(timeout).ContinueWith(t =>
                {
                    lock (providers)
                    {
                        if (!providers.TryGetValue(path, out var p) || p != provider)
                            return;
                        providers.Remove(path);
                    }
                    addEvent("provider_timeout", provider);
                });
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Invalid helper command '" + json + "': " + ex.Message);
            }
        }

        static void handle(HttpListenerContext ctx)
        {
            var request = ctx.Request;
            var response = ctx.Response;
            try
            {
                var path = request.Url.AbsolutePath;
                JObject provider = null;
                lock (providers)
                {
                    if (providers.TryGetValue(request.Url.PathAndQuery, out provider) || providers.TryGetValue(path, out provider))
                        providers.Remove((String)provider["uriPath"]);
                }
                if (provider != null)
                    serveProvider(response, provider);
                else if (path == "/send" && request.HttpMethod == "POST")
                    send(request, response);
                else if (path == "/events")
                    events(request, response);
                else
                    serveFile(path, response);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error on " + request.Url + ": " + ex.Message);
                try { response.StatusCode = 500; } catch (Exception) { }
            }
            try { response.Close(); } catch (Exception) { }
        }

        static void send(HttpListenerRequest request, HttpListenerResponse response)
        {
            String body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            lock (pipeWriter)
            {
                foreach (var line in body.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
                    pipeWriter.WriteLine(line);
            }
            response.StatusCode = 204;
        }

        /// <summary>
        /// Answers the next line number and the lines from "from" on, one a line; waits up to 25 s
        /// for new ones. Without "from" it starts at the newest line.
        /// </summary>
        static void events(HttpListenerRequest request, HttpListenerResponse response)
        {
            var result = new StringBuilder();
            lock (lines)
            {
                int from;
                if (!int.TryParse(request.QueryString["from"], out from) || from > firstLine + lines.Count)
                    from = firstLine + lines.Count;
                from = Math.Max(from, firstLine);
                while (from >= firstLine + lines.Count)
                    if (!Monitor.Wait(lines, 25000))
                        break;
                from = Math.Max(from, firstLine);
                result.Append(firstLine + lines.Count).Append('\n');
                foreach (var line in lines.Skip(from - firstLine))
                    result.Append(line).Append('\n');
            }
            writeText(response, result.ToString(), "text/plain; charset=utf-8");
        }

        static void serveProvider(HttpListenerResponse response, JObject provider)
        {
            var file = (String)provider["file"];
            bool isPipe = file.StartsWith("pipe:");
            response.ContentType = "application/octet-stream";
            if (provider["filename"] != null && provider["filename"].Type == JTokenType.String)
                response.AddHeader("Content-Disposition", "attachment; filename=\"" + (String)provider["filename"] + "\"");
            using (var source = isPipe ? openPipe(file.Substring(5), PipeDirection.In) : File.OpenRead(file))
            {
                if (provider["byteCount"] != null)
                    response.ContentLength64 = (long)provider["byteCount"];
                else if (!isPipe)
                    response.ContentLength64 = source.Length;
                else
                    response.SendChunked = true;
                source.CopyTo(response.OutputStream);
            }
            if (!isPipe && ((bool?)provider["removeAfterServed"] ?? false))
            {
                response.Close();
                File.Delete(file);
            }
        }

        static void serveFile(String path, HttpListenerResponse response)
        {
            var file = Path.GetFullPath(Path.Combine(htmlRoot, Uri.UnescapeDataString(path).TrimStart('/')));
            if (Directory.Exists(file))
                file = Path.Combine(file, "index.html");
            if (!file.StartsWith(htmlRoot) || !File.Exists(file))
            {
                response.StatusCode = 404;
                writeText(response, "Not found", "text/plain");
                return;
            }
            response.ContentType = System.Web.MimeMapping.GetMimeMapping(file);
            var data = File.ReadAllBytes(file);
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }

        static void writeText(HttpListenerResponse response, String text, String contentType)
        {
            var data = Encoding.UTF8.GetBytes(text);
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
