using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TeltaVo.Plugins
{
    /// <summary>
    /// Talks to VLC's command line interface, either over its telnet interface ("host:port",
    /// password as given by the VLC plugin) or over the stdin/stdout of the VLC process. Every
    /// command waits for the "> " prompt that ends VLC's answer.
    /// </summary>
    public class VLCRemote
    {
        public const string PASSWORD = "teltavo";
        public const int CONNECT_TIMEOUT = 10000;

        private TcpClient client;
        private TextWriter writer;
        private TextReader reader;
        private bool closed;
        private readonly object locker = new object();

        /// <summary>
        /// Connects to the telnet interface, retrying while VLC is still starting.
        /// <exception cref="SocketException">if no connection could be made</exception>
        /// </summary>
        public VLCRemote(string address)
        {
            string[] parts = address.Replace("/", "").Split(':');
            int port = int.Parse(parts[parts.Length - 1]);
            string host = parts.Length > 1 ? parts[parts.Length - 2] : "localhost";
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    client = new TcpClient(host, port);
                    break;
                }
                catch (SocketException)
                {
                    if (sw.ElapsedMilliseconds > CONNECT_TIMEOUT)
                        throw;
                    Thread.Sleep(200);
                }
            }
            client.ReceiveTimeout = 5000;
            NetworkStream ns = client.GetStream();
            reader = new StreamReader(ns, Encoding.UTF8);
            writer = new StreamWriter(ns, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };

            readUntil("Password:");
            writer.WriteLine(PASSWORD);
            readUntil("> ");
        }

        /// <summary>
        /// Uses the redirected standard input and output of the VLC process.
        /// </summary>
        public VLCRemote(Process process)
        {
            reader = process.StandardOutput;
            writer = process.StandardInput;
            writer.NewLine = "\n";
        }

        public bool IsConnected
        {
            get { return !closed && (client == null || client.Connected); }
        }

        /// <summary>
        /// Reads until the text ends with the given end mark and returns it without "\r".
        /// </summary>
        private string readUntil(string end)
        {
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                int c = reader.Read();
                if (c < 0)
                {
                    closed = true;
                    throw new IOException("Connection to VLC closed");
                }
                if (c == '\r')
                    continue;
                sb.Append((char)c);
                if (sb.Length >= end.Length && sb.ToString(sb.Length - end.Length, end.Length) == end
                    && (end != "> " || sb.Length == 2 || sb[sb.Length - 3] == '\n'))
                    return sb.ToString(0, sb.Length - end.Length);
            }
        }

        /// <summary>
        /// Sends one command line and returns VLC's answer, or "" if the connection is lost.
        /// </summary>
        private string send(string command)
        {
            lock (locker)
            {
                if (closed)
                    return "";
                try
                {
                    writer.WriteLine(command);
                    return readUntil("> ");
                }
                catch (Exception ex)
                {
                    if (!(ex is IOException || ex is ObjectDisposedException || ex is SocketException || ex is InvalidOperationException))
                        throw;
                    closed = true;
                    return "";
                }
            }
        }

        private int getInt(string command)
        {
            int res;
            int.TryParse(send(command).Trim(), out res);
            return res;
        }

        /// <summary>
        /// The answer of "status": lines like "( state playing )"
        /// </summary>
        public string GetStatus
        {
            get { return send("status"); }
        }

        /// <summary>
        /// Position in seconds
        /// </summary>
        public int Position
        {
            get { return getInt("get_time"); }
            set { send("seek " + value); }
        }

        /// <summary>
        /// Length of the stream in seconds
        /// </summary>
        public int TotalTime
        {
            get { return getInt("get_length"); }
        }

        /// <summary>
        /// Volume from 0 to 100, VLC uses 256 for 100%
        /// </summary>
        public void SetVolume(int volume)
        {
            send("volume " + ((volume * 256 + 99) / 100));
        }

        public void Play()
        {
            send("play");
        }

        /// <summary>
        /// Toggles pause
        /// </summary>
        public void Pause()
        {
            send("pause");
        }

        public void Stop()
        {
            send("stop");
        }

        /// <summary>
        /// Adds the url to the playlist and plays it; options follow as " :option=value".
        /// </summary>
        public void Add(string url)
        {
            send("add " + url);
        }

        /// <summary>
        /// Shows the text in the video for duration milliseconds (needs the marq sub source)
        /// </summary>
        public void DisplayText(string text, int duration)
        {
            send("@marq marq-timeout " + duration);
            send("@marq marq-marquee " + text.Replace("\n", " "));
        }

        public void SendCommand(string command, string param)
        {
            send((command + " " + param).Trim());
        }

        /// <summary>
        /// Shuts VLC down and waits for its process to exit.
        /// </summary>
        public void Quit(int processId)
        {
            lock (locker)
            {
                if (!closed)
                {
                    try
                    {
                        writer.WriteLine("shutdown");
                    }
                    catch (Exception) { }
                }
                close();
            }
            try
            {
                Process.GetProcessById(processId).WaitForExit();
            }
            catch (ArgumentException) { }
        }

        public void close()
        {
            closed = true;
            if (client != null)
                client.Close();
        }
    }
}
