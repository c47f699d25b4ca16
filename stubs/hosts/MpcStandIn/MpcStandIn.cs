// Stand-in for MPC-HC/MPC-BE on machines without it: takes MPC's command line and answers its web
// interface (/variables.html, /command.html, /browser.html?path=) with the state the commands set. It decodes no media.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace Stubs.Hosts
{
    static class MpcStandIn
    {
        static readonly object locker = new object();
        static readonly Stopwatch clock = new Stopwatch();
        static string file = "";
        static int state = -1, volume = 100, port = 13579; // state: -1 nothing loaded, 0 stopped, 1 paused, 2 playing
        static bool muted;
        static long duration, basePos; // milliseconds

        static string PortFile { get { return Path.Combine(Path.GetTempPath(), "mpc-standin.port"); } }

        static void Main(string[] args)
        {
            Console.WriteLine("mpc stand-in: " + string.Join(" ", args));
            bool isNew = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i].ToLowerInvariant())
                {
                    case "/new": isNew = true; break;
                    case "/webport": port = int.Parse(args[++i]); break;
                    case "/dub": case "/slave": i++; break;
                    default: if (!args[i].StartsWith("/") || args[i].IndexOf('/', 1) > 0) file = args[i]; break; // switches have no second slash, Linux paths do
                }
            }
            // Like MPC's single instance: without /new the file goes to the running player, which gets it through its web interface.
            if (!isNew && file != "" && File.Exists(PortFile))
            {
                try
                {
                    new WebClient().DownloadString("http://127.0.0.1:" + File.ReadAllText(PortFile).Trim() + "/browser.html?path=" + Uri.EscapeDataString(file));
                    return;
                }
                catch (WebException) { }
            }
            if (file != "")
                open(file);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            File.WriteAllText(PortFile, port.ToString());
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    handle(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("mpc stand-in: " + ex.Message);
                }
            }
        }

        static void open(string path)
        {
            lock (locker)
            {
                file = path;
                duration = File.Exists(path) ? probeDuration(path) : 0;
                setState(2);
                basePos = 0;
            }
        }

        static long probeDuration(string path)
        {
            try
            {
                var p = Process.Start(new ProcessStartInfo("ffprobe", "-v error -show_entries format=duration -of csv=p=0 \"" + path + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                string output = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                return (long)(double.Parse(output, CultureInfo.InvariantCulture) * 1000);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        // The position runs on while playing; at the end the player stays paused on the last frame, as MPC does.
        static long position()
        {
            long pos = basePos + (state == 2 ? clock.ElapsedMilliseconds : 0);
            if (duration > 0 && pos >= duration)
            {
                pos = duration;
                if (state == 2)
                {
                    basePos = duration;
                    state = 1;
                    clock.Reset();
                }
            }
            return pos;
        }

        static void setState(int newState)
        {
            if (state < 0 && newState > 0 && file == "")
                return;
            basePos = newState == 0 ? 0 : position();
            state = newState;
            if (state == 2)
                clock.Restart();
            else
                clock.Reset();
        }

        static void handle(HttpListenerContext context)
        {
            var fields = new Dictionary<string, string>();
            string query = context.Request.Url.Query.TrimStart('?');
            if (context.Request.HasEntityBody)
                using (var reader = new StreamReader(context.Request.InputStream))
                    query += "&" + reader.ReadToEnd();
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
            string page = context.Request.Url.AbsolutePath.ToLowerInvariant(), answer = "";
            bool exit = false;
            lock (locker)
            {
                if (page == "/command.html" && fields.ContainsKey("wm_command"))
                    exit = command(int.Parse(fields["wm_command"]), fields);
                else if (page == "/browser.html" && fields.ContainsKey("path"))
                    open(fields["path"]);
                else if (page == "/variables.html")
                    answer = variables();
                else
                    context.Response.StatusCode = 404;
            }
            byte[] data = Encoding.UTF8.GetBytes("<html><head><title>MPC-BE WebServer</title></head><body>" + answer + "</body></html>");
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
            if (exit)
            {
                if (File.Exists(PortFile) && File.ReadAllText(PortFile).Trim() == port.ToString())
                    File.Delete(PortFile);
                Environment.Exit(0);
            }
        }

        // MPC's wm_command ids; -1 seeks to the "position" field (hh:mm:ss), -2 sets the "volume" field.
        static bool command(int id, Dictionary<string, string> fields)
        {
            switch (id)
            {
                case -1:
                    basePos = Math.Max(0, (long)TimeSpan.Parse(fields["position"], CultureInfo.InvariantCulture).TotalMilliseconds);
                    if (duration > 0)
                        basePos = Math.Min(basePos, duration);
                    if (state == 2)
                        clock.Restart();
                    break;
                case -2: volume = Math.Max(0, Math.Min(100, int.Parse(fields["volume"]))); break;
                case 887: setState(2); break;
                case 888: setState(1); break;
                case 889: setState(state == 2 ? 1 : 2); break;
                case 890: setState(0); break;
                case 907: volume = Math.Min(100, volume + 5); break;
                case 908: volume = Math.Max(0, volume - 5); break;
                case 909: muted = !muted; break;
                case 816: return true;
            }
            return false;
        }

        static string variables()
        {
            long pos = position();
            string[] names = { "Stopped", "Paused", "Playing" };
            return p("file", Path.GetFileName(file)) + p("filepath", file) + p("state", state.ToString()) +
                p("statestring", state < 0 ? "N/A" : names[state]) + p("position", pos.ToString()) +
                p("positionstring", TimeSpan.FromMilliseconds(pos).ToString(@"hh\:mm\:ss")) + p("duration", duration.ToString()) +
                p("durationstring", TimeSpan.FromMilliseconds(duration).ToString(@"hh\:mm\:ss")) +
                p("volumelevel", volume.ToString()) + p("muted", muted ? "1" : "0");
        }

        static string p(string id, string value)
        {
            return "<p id=\"" + id + "\">" + WebUtility.HtmlEncode(value) + "</p>\n";
        }
    }
}
