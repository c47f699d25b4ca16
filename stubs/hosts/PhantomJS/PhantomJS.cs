// Stand-in for PhantomJS on machines without it: takes the resolver's command line ([--local-storage-quota=N]
// [--proxy=host:port] "<script.js>" "<url>" [--key="value"...]) and answers on stdout through PageAnswer what the
// script would print with console.log. Runs no JavaScript.
using System;
using System.Collections.Generic;
using System.IO;

namespace Stubs.Hosts {
    static class PhantomJS {
        static int Main(string[] args) {
            try {
                if (args.Length > 0 && args[0] == "--version") { Console.WriteLine("2.1.1"); return 0; }
                var o = new Dictionary<string, string>();
                var positional = new List<string>();
                foreach (string a in args) {
                    if (a.StartsWith("--")) PageAnswer.Opt(a, o); else positional.Add(a);
                }
                if (positional.Count < 2) { Console.Error.WriteLine("usage: phantomjs [options] <script.js> <url> [--key=value]"); return 1; }
                string proxy;
                o.TryGetValue("proxy", out proxy);
                Console.WriteLine(PageAnswer.Answer(File.ReadAllText(positional[0]), positional[1], o, proxy));
                return 0;
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
