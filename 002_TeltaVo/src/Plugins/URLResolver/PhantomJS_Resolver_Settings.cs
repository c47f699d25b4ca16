using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Controller.Tools;
using TeltaVo.View.SetupWizard;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace TeltaVo.Plugins.URLResolver
{
    [Serializable]
    public class PhantomJS_Resolver_Settings : PluginSettings, InvalidSettingsIgnorable
    {
        public string ExecutablePath { get; set; }
        public Dictionary<string, Dictionary<string, string>> ScriptParameter { get; set; }

        [NonSerialized]
        private List<PhantomJS_Script> _availableScripts;

        public static string DownloadURL => "https://bitbucket.org/ariya/phantomjs/downloads/phantomjs-2.1.1-windows.zip";

        public PhantomJS_Resolver_Settings() : base(typeof(PhantomJS_Resolver), true)
        {
            ScriptParameter = new Dictionary<string, Dictionary<string, string>>();
        }

        public static string getDefaultDirectory()
        {
            return Path.Combine(MainController.AppDataPath, "PhantomJS");
        }

        public static string getScriptDirectory()
        {
            return Path.Combine(getDefaultDirectory(), "ResolverScripts");
        }

        /// <summary>
        /// Installs phantomjs via apt on Linux, otherwise extracts the downloaded zip into the default directory.
        /// </summary>
        public static void afterDownload(string downloadedFile)
        {
            var settings = (PhantomJS_Resolver_Settings)PluginFactory.getInstance().getPluginInstance(PhantomJS_Resolver.PluginName).Settings;
            if (Common.RunningOnLinux)
            {
                LinuxProcessHelper.ExecuteLinuxProcessAsRoot("apt install phantomjs", "", 30000);
                settings.ExecutablePath = "phantomjs";
                return;
            }
            string dir = getDefaultDirectory();
            string tmp = Path.Combine(Path.GetTempPath(), "phantomjs");
            if (Directory.Exists(tmp)) Directory.Delete(tmp, true);
            ZipFile.ExtractToDirectory(downloadedFile, tmp);
            string exe = Directory.GetFiles(tmp, "phantomjs.exe", SearchOption.AllDirectories).First();
            Directory.CreateDirectory(dir);
            File.Copy(exe, Path.Combine(dir, "phantomjs.exe"), true);
            Directory.Delete(tmp, true);
            File.Delete(downloadedFile);
            settings.ExecutablePath = Path.Combine(dir, "phantomjs.exe");
        }

        public Dictionary<string, string> getParameterValues(string scriptName)
        {
            if (ScriptParameter == null || !ScriptParameter.ContainsKey(scriptName))
                return null;
            return ScriptParameter[scriptName];
        }

        /// <summary>
        /// Returns the scripts (*.js) of the script directory, cached until clearCache is set.
        /// </summary>
        public List<PhantomJS_Script> getAvailableScripts(bool clearCache = false)
        {
            if (!clearCache && _availableScripts != null)
                return _availableScripts;
            string dir = getScriptDirectory();
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            var files = Directory.GetFiles(dir, "*.js").OrderBy(f => f).ToList();
            if (!MainController.licenseManagment.HasFullLicense)
                files = files.Take(3).ToList();
            _availableScripts = files.Select(f => PhantomJS_Script.fromFile(f)).Where(s => s != null).ToList();
            return _availableScripts;
        }

        public override bool checkSettings()
        {
            string path = ExecutablePath;
            if (string.IsNullOrWhiteSpace(path))
                path = Common.RunningOnLinux ? "phantomjs" : Path.Combine(getDefaultDirectory(), "phantomjs.exe");
            bool ok = File.Exists(path);
            if (!ok && Common.RunningOnLinux)
            {
                try
                {
                    ok = Common.executeBlocking(path, "--version", 5000).Item1 == 0;
                }
                catch (Exception ex)
                {
                    MainController.writeDebug(this, "phantomjs not found: " + ex.Message);
                }
            }
            if (ok) ExecutablePath = path;
            return ok;
        }

        public override IStep_GUI getCheckSettingsGUI()
        {
            return new ResolverStep_GUI("PhantomJS is not setup correctly.");
        }

        public override View.Components.SettingsGUI getOptionsGUI()
        {
            return new PhantomJS_Settings_GUI();
        }
    }
}
