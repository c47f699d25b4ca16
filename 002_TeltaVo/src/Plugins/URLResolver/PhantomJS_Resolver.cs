using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Resolves page addresses by running PhantomJS with the first script whose URL_Regex matches.
    /// The script output has the same format as the ScChrom scripts' output.
    /// </summary>
    public class PhantomJS_Resolver : URLResolverPlugin, Plugin, IDisposable
    {
        public static string PluginName { get { return "PhantomJS resolver"; } }

        public string Name { get { return PluginName; } }
        public string ResolvedURL { get; private set; }
        public PluginSettings Settings { get; private set; }
        public PhantomJS_Resolver_Settings PJSettings { get { return (PhantomJS_Resolver_Settings)Settings; } }

        public PhantomJS_Resolver()
        {
            Settings = new PhantomJS_Resolver_Settings();
        }

        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        public void setAsDefault(QualityEntry qe)
        {
        }

        public Playlist resolveURL(string url)
        {
            ResolvedURL = url;
            if (!PJSettings.checkSettings()) return null;
            PhantomJS_Script script = PJSettings.getAvailableScripts(false).Find(s => s.URL_Regex != null && Regex.IsMatch(url, s.URL_Regex));
            if (script == null) return null;

            string result = executeScript(script, url, PJSettings.getParameterValues(script.getFilenameOnly()));
            if (string.IsNullOrWhiteSpace(result) || result == url) return null;
            Playlist pl = ScChrom_Resolver.PlaylistFromScriptResult(result, url);
            if (pl != null)
                foreach (PlaylistEntry pe in pl.Entries)
                    if (pe.StreamInformation != null) pe.StreamInformation.setResolvername(PluginName);
            return pl;
        }

        /// <summary>
        /// Runs the script with the url and " --key="value"" parameters and returns its output lines joined by "\n".
        /// </summary>
        public string executeScript(PhantomJS_Script script, string url, Dictionary<string, string> parameter = null, int timeout = 30000)
        {
            string args = "";
            if (script.Local_Storage_Quota >= 0) args += "--local-storage-quota=" + script.Local_Storage_Quota + " ";
            string proxyHost = MainSettings.getCurrent().DownloadSettings.ProxyHost;
            if (!string.IsNullOrWhiteSpace(proxyHost))
                args += "--proxy=" + proxyHost + (string.IsNullOrWhiteSpace(MainSettings.getCurrent().DownloadSettings.ProxyPort) ? "" : ":" + MainSettings.getCurrent().DownloadSettings.ProxyPort) + " ";
            args += "\"" + script.Filename + "\" \"" + url.Replace("\"", "%22") + "\"";
            if (parameter != null)
                foreach (var p in parameter) args += " --" + p.Key + "=\"" + p.Value + "\"";

            MainController.writeDebug(this, "Starting PhantomJS with arguments: " + args);
            Tuple<int, List<string>> res = Common.executeBlocking(PJSettings.ExecutablePath, args, timeout);
            string output = res.Item2 == null ? "" : string.Join("\n", res.Item2);
            if (res.Item1 != 0) throw new Exception(output);
            return output;
        }

        public void Dispose()
        {
        }
    }
}
