// Stand-in for ScChrom (a scripted browser) on machines without it: takes the resolver's command line
// (--config-file="<file>" or --config-base64=<config>, script parameters, --url="<url>", --proxy-settings=host|port)
// and answers on stdout through PageAnswer; also update_args, cmd_install=<dir> and latest_version_info. No browser.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace Stubs.Hosts {
    static class ScChrom {
        static int Main(string[] args) {
            try {
                if (args.Length == 0) { Console.Error.WriteLine("usage: ScChrom --config-file=<file> --url=<url>"); return 1; }
                if (args[0] == "latest_version_info") { Console.WriteLine("is latest version: true"); return 0; }
                string self = Assembly.GetEntryAssembly().Location;
                if (args[0] == "update_args") { Console.WriteLine("cmd_install=" + Path.GetDirectoryName(self)); return 0; }
                if (args[0].StartsWith("cmd_install=")) {
                    string dest = Path.Combine(Directory.CreateDirectory(args[0].Substring(12)).FullName, "ScChrom.exe");
                    if (Path.GetFullPath(dest) != self) File.Copy(self, dest, true);
                    Console.WriteLine("100%");
                    return 0;
                }
                string config = "";
                foreach (string a in args) {
                    if (a.StartsWith("--config-file=")) config += File.ReadAllText(a.Substring(14).Trim('"')) + "\n";
                    else if (a.StartsWith("--config-base64=")) config += Encoding.UTF8.GetString(Convert.FromBase64String(a.Substring(16))) + "\n";
                    else config += a + "\n";
                }
                var o = new Dictionary<string, string>();
                foreach (string line in config.Split('\n')) PageAnswer.Opt(line.Trim(), o);
                string url, proxy;
                if (!o.TryGetValue("url", out url)) { Console.WriteLine("No url given"); return 1; }
                o.TryGetValue("proxy-settings", out proxy);
                Console.WriteLine(PageAnswer.Answer(config, url, o, proxy == null ? null : proxy.Replace('|', ':')));
                return 0;
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
