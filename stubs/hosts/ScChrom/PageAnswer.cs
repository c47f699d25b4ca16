// Stand-in part shared by the ScChrom and PhantomJS stand-ins (no browser, no JavaScript): loads the page with a plain
// HTTP request and answers what a resolver script asks that needs no engine, in the JSON the resolvers parse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Stubs.Hosts {
    static class PageAnswer {
        const RegexOptions RO = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>Reads "--key=value" into o (quotes around the value removed).</summary>
        public static void Opt(string a, Dictionary<string, string> o) {
            int i = a.IndexOf('=');
            if (a.StartsWith("--") && i > 2) o[a.Substring(2, i - 2)] = a.Substring(i + 1).Trim('"');
        }

        /// <summary>
        /// A script with a regex literal (.match(/re/)) gets the first match in the page (group 1 if any) as a plain url.
        /// Else the page's video sources: one {url,title} entry, or a {title,entries} playlist when the script builds
        /// "entries" (a parameter named max... limits them). No video gives {error}.
        /// </summary>
        public static string Answer(string script, string url, Dictionary<string, string> parameters, string proxy) {
            string html;
            try {
                var wc = new WebClient { Encoding = Encoding.UTF8 };
                if (!string.IsNullOrEmpty(proxy)) wc.Proxy = new WebProxy(proxy);
                html = wc.DownloadString(url);
            } catch (Exception ex) { return Error("failed to load " + url + ": " + ex.Message); }
            string title = WebUtility.HtmlDecode(Regex.Match(html, "<title[^>]*>(.*?)</title>", RO).Groups[1].Value.Trim());
            Match m = Regex.Match(script, @"\.match\(/((?:\\.|[^/\\])+)/[gimsuy]*\)");
            if (m.Success) {
                Match r = Regex.Match(html, m.Groups[1].Value.Replace("\\/", "/"));
                return r.Success ? Abs(url, r.Groups[r.Groups.Count > 1 ? 1 : 0].Value) : Error("no match found");
            }
            var videos = new List<string>();
            foreach (Match v in Regex.Matches(html, @"<video\b([^>]*)>(.*?)</video>", RO)) {
                string src = Src(v.Groups[1].Value) ?? Src(Regex.Match(v.Groups[2].Value, @"<source\b([^>]*)>", RO).Groups[1].Value);
                if (src != null) videos.Add(Abs(url, src));
            }
            if (videos.Count == 0) return Error("no video found");
            if (!script.Contains("entries")) return "{\"url\":" + Q(videos[0]) + ",\"title\":" + Q(title) + "}";
            string max = parameters.Where(p => p.Key.StartsWith("max", StringComparison.OrdinalIgnoreCase)).Select(p => p.Value).FirstOrDefault();
            int n;
            if (int.TryParse(max, out n)) videos = videos.Take(n).ToList();
            var entries = videos.Select((v, i) => "{\"url\":" + Q(v) + ",\"title\":" + Q(title + " " + (i + 1)) + ",\"formats\":[{\"url\":" + Q(v)
                + ",\"format_id\":\"default\",\"ext\":" + Q(Ext(v)) + ",\"protocol\":\"http\"}]}");
            return "{\"title\":" + Q(title) + ",\"entries\":[" + string.Join(",", entries) + "]}";
        }

        static string Src(string attributes) {
            Match m = Regex.Match(attributes, @"(?<![\w-])src\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RO);
            string s = m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value;
            return s == "" ? null : WebUtility.HtmlDecode(s);
        }

        static string Abs(string baseUrl, string s) { return new Uri(new Uri(baseUrl), s).ToString(); }

        static string Ext(string url) {
            string e = Path.GetExtension(new Uri(url).AbsolutePath).TrimStart('.');
            return e == "" ? "mp4" : e;
        }

        static string Error(string message) { return "{\"error\":" + Q(message) + "}"; }

        static string Q(string s) {
            var sb = new StringBuilder("\"");
            foreach (char c in s) sb.Append(c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
            return sb.Append('"').ToString();
        }
    }
}
