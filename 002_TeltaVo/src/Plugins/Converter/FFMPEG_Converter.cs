using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace TeltaVo.Plugins.Converter
{
    /// <summary>
    /// Converts or merges one playlist entry with an ffmpeg process. One instance runs one conversion.
    /// </summary>
    public class FFMPEG_Converter : ConverterPlugin
    {
        public const string PluginName = "FFMPEG Converter";

        public event ConverterPlugin_EventHandler ConversionStarted;
        public event ConverterPlugin_EventHandler ConverterFinished;
        public event ConverterPlugin_EventHandler<Exception> ErrorOccured;
        public event ConverterPlugin_EventHandler<int> ConverterProgressChanged;

        public string Name { get { return PluginName; } }
        public PluginSettings Settings { get; private set; }
        public FFMPEG_Converter_Settings FFMPEG_ConverterSettings { get { return (FFMPEG_Converter_Settings)Settings; } }
        public string Id { get; private set; }
        public string CreatedFile { get; private set; }
        public bool Running { get { return Started && !Finished; } }
        public bool Started { get; private set; }
        public bool Finished { get; private set; }
        public bool Canceled { get; private set; }
        public int Progress { get; private set; }
        public ConverterSettings ConversionSettings { get; private set; }

        private Process process;
        private double duration = -1;
        private string lastLine = "";

        public FFMPEG_Converter()
        {
            Settings = new FFMPEG_Converter_Settings();
            Progress = -1;
        }

        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        public void convert(PlaylistEntry entry, ConverterSettings settings, string convertId)
        {
            Id = convertId ?? Common.getRandomStr();
            ConversionSettings = settings;
            if (!FFMPEG_ConverterSettings.checkSettings())
            {
                ErrorOccured?.Invoke(this, new ConversionFailedException("FFMPEG is not set up correctly", entry));
                return;
            }

            string video = settings.InputFile, audio = settings.InputFile_Audio;
            QualityEntry qe = entry?.StreamInformation?.SelectedQuality;
            if (string.IsNullOrWhiteSpace(video))
            {
                video = qe != null && qe.Stream_url != null ? qe.Stream_url : entry.URL;
                if (string.IsNullOrWhiteSpace(audio) && qe != null) audio = qe.Stream_url_Audio;
            }
            CreatedFile = settings.OutputFile;

            string args = settings.CustomParameters != null
                ? ConverterSettings.getFinalParameter(settings.CustomParameters, video, CreatedFile, audio) + " \"" + CreatedFile + "\""
                : getParameter(settings, video, audio, CreatedFile);
            MainController.writeDebug(this, "Starting ffmpeg with args: " + args);

            process = new Process();
            process.StartInfo = new ProcessStartInfo(FFMPEG_ConverterSettings.ExecutablePath, "-hide_banner " + args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            process.EnableRaisingEvents = true;
            process.ErrorDataReceived += (s, e) => handleOutput(e.Data);
            process.Exited += (s, e) => processExited(entry);
            try
            {
                process.Start();
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();
            }
            catch (Exception ex)
            {
                ErrorOccured?.Invoke(this, new ConversionFailedException("Failed to start ffmpeg: " + ex.Message, entry));
                return;
            }
            Started = true;
            ConversionStarted?.Invoke(this, EventArgs.Empty);
        }

        private static string getParameter(ConverterSettings cs, string video, string audio, string output)
        {
            var sb = new StringBuilder(cs.OverwriteOldFile ? "-y" : "-n");
            sb.Append(" -i \"" + video + "\"");
            if (!string.IsNullOrWhiteSpace(audio)) sb.Append(" -i \"" + audio + "\"");

            if (!cs.UseVideo) sb.Append(" -vn");
            else if (cs.CopyVideo) sb.Append(" -c:v copy");
            else
            {
                if (!string.IsNullOrEmpty(cs.V_OutputCodec)) sb.Append(" -c:v " + cs.V_OutputCodec);
                if (cs.RescalingNecessary && (cs.ResolutionX_Output > 0 || cs.ResolutionY_Output > 0))
                    sb.Append(" -vf scale=" + (cs.ResolutionX_Output > 0 ? cs.ResolutionX_Output : -2) + ":" + (cs.ResolutionY_Output > 0 ? cs.ResolutionY_Output : -2));
            }

            if (!cs.UseAudio) sb.Append(" -an");
            else if (cs.CopyAudio) sb.Append(" -c:a copy");
            else
            {
                if (!string.IsNullOrEmpty(cs.A_OutputCodec)) sb.Append(" -c:a " + (cs.A_OutputCodec == "pcm" ? "pcm_s16le" : cs.A_OutputCodec));
                if (cs.A_Bitrate > 0) sb.Append(" -b:a " + cs.A_Bitrate + "k");
            }
            sb.Append(" \"" + output + "\"");
            return sb.ToString();
        }

        private void handleOutput(string line)
        {
            if (line == null) return;
            if (FFMPEG_ConverterSettings.LogFFMPEGOutput) MainController.writeDebug(this, line);
            lastLine = line;

            // "Duration: 00:01:02.50" of the first input, then "time=00:00:10.00" while converting
            Match m = Regex.Match(line, @"(Duration: |time=)(\d+):(\d\d):(\d\d(?:\.\d+)?)");
            if (!m.Success) return;
            double t = int.Parse(m.Groups[2].Value) * 3600 + int.Parse(m.Groups[3].Value) * 60 + double.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture);
            if (m.Groups[1].Value != "time=")
            {
                if (duration <= 0) duration = t;
                return;
            }
            if (duration <= 0) return;
            int p = (int)Math.Min(100, t * 100 / duration);
            if (p == Progress) return;
            Progress = p;
            ConverterProgressChanged?.Invoke(this, p);
        }

        private void processExited(PlaylistEntry entry)
        {
            process.WaitForExit();
            Started = false;
            if (Canceled) return;
            if (process.ExitCode != 0)
            {
                ErrorOccured?.Invoke(this, new ConversionFailedException("ffmpeg failed (exit code " + process.ExitCode + "): " + lastLine, entry));
                return;
            }
            Finished = true;
            if (Progress != 100)
            {
                Progress = 100;
                ConverterProgressChanged?.Invoke(this, 100);
            }
            ConverterFinished?.Invoke(this, EventArgs.Empty);
        }

        public void cancel()
        {
            if (Canceled) return;
            Canceled = true;
            Started = false;
            try
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
                if (CreatedFile != null && File.Exists(CreatedFile)) File.Delete(CreatedFile);
            }
            catch (Exception ex)
            {
                MainController.writeDebug(this, "Error while canceling conversion: " + ex.Message);
            }
        }

        public void Dispose()
        {
            if (Running) cancel();
        }
    }
}
