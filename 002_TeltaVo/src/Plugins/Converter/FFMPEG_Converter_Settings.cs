using LansaRio;
using TeltaVo.Controller;
using TeltaVo.View.SetupWizard;
using System;
using System.Collections.Generic;
using System.IO;

namespace TeltaVo.Plugins.Converter
{
    [Serializable]
    public class FFMPEG_Converter_Settings : PluginSettings
    {
        public string ExecutablePath { get; set; }
        public bool LogFFMPEGOutput { get; set; }

        public FFMPEG_Converter_Settings() : base(typeof(FFMPEG_Converter), true)
        {
            ExecutablePath = "";
            LogFFMPEGOutput = false;
        }

        public static string getDefaultDirectory()
        {
            return Path.Combine(MainController.AppDataPath, "ffmpeg");
        }

        public static string getDefaultFilePath()
        {
            return Path.Combine(getDefaultDirectory(), "bin", "ffmpeg.exe");
        }

        public static string getDefaultDownloadURL(bool is64)
        {
            // only 64 bit builds are offered
            return "https://www.gyan.dev/ffmpeg/builds/ffmpeg-release-essentials.7z";
        }

        /// <summary>
        /// An empty path means the default download or the ffmpeg on PATH; the path found is stored.
        /// </summary>
        public override bool checkSettings()
        {
            string path = ExecutablePath;
            if (string.IsNullOrWhiteSpace(path))
                path = !Common.RunningOnLinux && File.Exists(getDefaultFilePath()) ? getDefaultFilePath() : "ffmpeg";
            bool ok = File.Exists(path);
            if (!ok)
            {
                try
                {
                    ok = Common.executeBlocking(path, "-version", 5000).Item1 == 0;
                }
                catch (Exception ex)
                {
                    MainController.writeDebug(this, "ffmpeg not found: " + ex.Message);
                }
            }
            if (ok) ExecutablePath = path;
            return ok;
        }

        public bool checkSettings_WithWizard()
        {
            if (checkSettings()) return true;
            var w = new WizardWindow(new List<Step>() { new Step("Configure FFMPEG", getCheckSettingsGUI(), true) }, true, false, null);
            w.TopMost = true;
            w.ShowDialog();
            return checkSettings();
        }

        public override IStep_GUI getCheckSettingsGUI()
        {
            return new ConverterStep_GUI("FFMPEG is not set up correctly.");
        }

        public override View.Components.SettingsGUI getOptionsGUI()
        {
            return new FFMPEG_Settings_GUI();
        }
    }
}
