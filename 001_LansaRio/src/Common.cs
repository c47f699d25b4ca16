using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using LansaRio.Net;
using Mono.Unix;

namespace LansaRio {
    /// <summary>
    /// Common helpers for processes, web access, strings, files and pipes.
    /// </summary>
    public static class Common {

        public static class ThreadSafeRandom {
            [ThreadStatic] static Random local;
            public static Random ThisThreadsRandom { get { return local ?? (local = new Random(unchecked(Environment.TickCount * 31 + System.Threading.Thread.CurrentThread.ManagedThreadId))); } }
        }

        public static bool RunningOnLinux {
            get { int p = (int)Environment.OSVersion.Platform; return p == 4 || p == 6 || p == 128; }
        }

        public static bool RunningInMono { get { return Type.GetType("Mono.Runtime") != null; } }

        #region processes

        static Process createProcess(string cmd, string arguments, bool redirect) {
            var p = new Process { EnableRaisingEvents = true };
            p.StartInfo = new ProcessStartInfo(cmd, arguments) {
                UseShellExecute = false, CreateNoWindow = redirect,
                RedirectStandardOutput = redirect, RedirectStandardError = redirect
            };
            return p;
        }

        /// <summary>
        /// Runs cmd and waits for it (timeoutMs 0 waits without limit; on timeout the process is killed and -1 returned).
        /// Returns the exit code and the lines of standard output (and, when includeErrorOutput is set and it failed, standard error).
        /// </summary>
        public static Tuple<int, List<string>> executeBlocking(string cmd, string arguments, int timeoutMs = 0, Encoding outputEncoding = null, bool includeErrorOutput = false) {
            var lines = new List<string>();
            var errors = new List<string>();
            using (var p = createProcess(cmd, arguments, true)) {
                p.StartInfo.RedirectStandardError = includeErrorOutput;
                if (outputEncoding != null) p.StartInfo.StandardOutputEncoding = p.StartInfo.StandardErrorEncoding = outputEncoding;
                p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
                p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) errors.Add(e.Data); };
                p.Start();
                p.BeginOutputReadLine();
                if (includeErrorOutput) p.BeginErrorReadLine();
                if (!p.WaitForExit(timeoutMs > 0 ? timeoutMs : -1)) {
                    try { p.Kill(); } catch (Exception) { }
                    lock (lines) return new Tuple<int, List<string>>(-1, lines.Concat(errors).ToList());
                }
                p.WaitForExit();
                if (p.ExitCode != 0) lines.AddRange(errors);
                return new Tuple<int, List<string>>(p.ExitCode, lines);
            }
        }

        /// <summary>
        /// Starts cmd and returns its process at once. With redirectOutput, standard output and error are redirected for the caller to read.
        /// </summary>
        public static Process executeNonBlocking(string cmd, string arguments, bool redirectOutput = false) {
            var p = createProcess(cmd, arguments, redirectOutput);
            p.Start();
            return p;
        }

        public static void execute(string cmd, string arguments, bool redirectOutput) {
            executeNonBlocking(cmd, arguments, redirectOutput);
        }

        /// <summary>
        /// Splits a command line into the command (quoted or up to the first space) and the rest.
        /// </summary>
        public static Tuple<string, string> splitCMDLineIntoCMDandArguments(string commandLine) {
            commandLine = commandLine.Trim();
            int end = commandLine.StartsWith("\"") ? commandLine.IndexOf('"', 1) : commandLine.IndexOf(' ');
            if (end < 0) return new Tuple<string, string>(commandLine.Trim('"'), "");
            return new Tuple<string, string>(commandLine.Substring(0, end + 1).Trim().Trim('"'), commandLine.Substring(end + 1).Trim());
        }

        #endregion

        #region web

        /// <summary>
        /// Downloads the given site as text; null if it could not be fetched. includeHeaders puts the response headers in front of the content.
        /// </summary>
        public static string getSite(string url, int TimeoutMs = 10000, string UserAgent = null, bool includeHeaders = false) {
            try {
                using (var client = new EnhancedWebClient(TimeoutMs > 0 ? TimeoutMs : 10000) { CustomUserAgent = UserAgent, AutomaticZipSupport = true }) {
                    byte[] data = client.DownloadData(url);
                    string text = (Net.Tools.GetEncodingFrom(client.ResponseHeaders, Encoding.UTF8) ?? Encoding.UTF8).GetString(data);
                    return includeHeaders ? client.ResponseHeaders.ToString() + text : text;
                }
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Downloads the given URL as bytes within timeoutMs; null on failure.
        /// </summary>
        public static byte[] downloadData(string url, int timeoutMs, string userAgent = null) {
            try {
                using (var client = new EnhancedWebClient(timeoutMs) { CustomUserAgent = userAgent, AutomaticZipSupport = true })
                    return client.DownloadDataInTime(url, timeoutMs);
            } catch (Exception) {
                return null;
            }
        }

        #endregion

        #region strings

        /// <summary>
        /// Text between the first start marker and the next end marker after it; empty if a marker is missing.
        /// </summary>
        public static string getTextBeween(string text, string start, string end) {
            int i = text.IndexOf(start);
            if (i < 0) return "";
            i += start.Length;
            int j = text.IndexOf(end, i);
            return j < 0 ? "" : text.Substring(i, j - i);
        }

        /// <summary>
        /// Text between the first two occurrences of marker.
        /// </summary>
        public static string getTextBetween(string text, string marker) {
            return getTextBeween(text, marker, marker);
        }

        public static IEnumerable<int> allIndicesOf(string text, string value) {
            for (int i = text.IndexOf(value); i >= 0; i = text.IndexOf(value, i + value.Length))
                yield return i;
        }

        /// <summary>
        /// Replaces every character not allowed in file names (on Windows or Linux) with '_'.
        /// </summary>
        public static string getCleanFileName(string name) {
            var invalid = Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").ToArray();
            return new string(name.Select(c => invalid.Contains(c) || char.IsControl(c) ? '_' : c).ToArray()).Trim();
        }

        /// <summary>
        /// Returns name if unused (unless alwaysAppendNumber), otherwise the first "name N" not in usedNames.
        /// </summary>
        public static string getNextFreeName(List<string> usedNames, string name, bool alwaysAppendNumber) {
            int i = 1;
            string result = alwaysAppendNumber ? name + " " + i++ : name;
            while (usedNames.Contains(result))
                result = name + " " + i++;
            return result;
        }

        /// <summary>
        /// Formats seconds as mm:ss, or hh:mm:ss from one hour on.
        /// </summary>
        public static string secondsToTimeString(this int seconds) {
            var t = TimeSpan.FromSeconds(seconds);
            string ms = t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
            return t.TotalHours >= 1 ? ((int)t.TotalHours).ToString("00") + ":" + ms : ms;
        }

        public static string SizeSuffix(long bytes) {
            string[] units = { "bytes", "KB", "MB", "GB", "TB", "PB" };
            double size = bytes;
            int u = 0;
            while (Math.Abs(size) >= 1024 && u < units.Length - 1) { size /= 1024; u++; }
            return size.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + units[u];
        }

        public static string getRandomStr() {
            return Guid.NewGuid().ToString("N");
        }

        public static Stream GenerateStreamFromString(string s) {
            return new MemoryStream(Encoding.UTF8.GetBytes(s ?? ""));
        }

        public static byte[] hexStringToByteArray(string hex) {
            var result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return result;
        }

        public static string byteArrayToString(byte[] bytes) {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// Reverses the bit order of b.
        /// </summary>
        public static byte mirrorBits(byte b) {
            int r = 0;
            for (int i = 0; i < 8; i++) r |= ((b >> i) & 1) << (7 - i);
            return (byte)r;
        }

        #endregion

        #region objects

        public static void shuffleList<T>(List<T> list) {
            for (int i = list.Count - 1; i > 0; i--) {
                int j = ThreadSafeRandom.ThisThreadsRandom.Next(i + 1);
                T tmp = list[i]; list[i] = list[j]; list[j] = tmp;
            }
        }

        /// <summary>
        /// Deep copy of a [Serializable] object through binary serialization.
        /// </summary>
        public static T getDeepCopy<T>(T obj) {
            using (var ms = new MemoryStream()) {
                var bf = new BinaryFormatter();
                bf.Serialize(ms, obj);
                ms.Position = 0;
                return (T)bf.Deserialize(ms);
            }
        }

        /// <summary>
        /// All loaded types deriving from baseType (abstract ones included).
        /// </summary>
        public static List<Type> getAllChildClasses(Type baseType) {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => {
                try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => t.IsSubclassOf(baseType)).ToList();
        }

        #endregion

        #region files and pipes

        public static bool IsPathValidLocalAbsolutePath(string path) {
            Uri uri;
            return !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0
                && Path.IsPathRooted(path) && Uri.TryCreate(path, UriKind.Absolute, out uri) && uri.IsFile;
        }

        public static void CopyDirectory(string source, string target) {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            foreach (var dir in Directory.GetDirectories(source))
                CopyDirectory(dir, Path.Combine(target, Path.GetFileName(dir)));
        }

        static string firstFree(string name, Func<string, bool> used) {
            string result = name;
            for (int i = 1; used(result); i++) result = name + "_" + i;
            return result;
        }

        /// <summary>
        /// name, or name_N if a pipe of that name exists already.
        /// </summary>
        public static string getNextFreeNamedPipeName(string name) {
            if (RunningOnLinux) return firstFree(name, n => File.Exists(Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + n)));
            var pipes = new HashSet<string>(Directory.GetFiles(@"\\.\pipe\").Select(p => Path.GetFileName(p)), StringComparer.OrdinalIgnoreCase);
            return firstFree(name, pipes.Contains);
        }

        /// <summary>
        /// Path of a socket file in the temp folder that does not exist yet.
        /// </summary>
        public static string getUnusedUnixSocketFile(string name) {
            return firstFree(Path.Combine(Path.GetTempPath(), name), File.Exists);
        }

        public static UnixListener getUnixListener(string socketFile) {
            return new UnixListener(socketFile);
        }

        public static UnixClient getUnixClient(string socketFile) {
            return new UnixClient(socketFile);
        }

        #endregion
    }
}
