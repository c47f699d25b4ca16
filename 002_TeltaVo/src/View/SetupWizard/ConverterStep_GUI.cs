/*
 * Builds the wizard step that sets up the FFMPEG converter through a SetupHelper control. The
 * constructor adapts the helper for Linux, and the Load handler wires its callbacks. After a
 * download, the archive is extracted to a temporary folder and its first subdirectory is copied
 * into the plugin's default directory. A path the user picks by hand is written straight into the
 * plugin's settings. Completion, both for IsFinished and for the helper, is judged by the "FFMPEG
 * Converter" plugin's checkSettings. The helper's FinishedSetup is forwarded as this step's
 * Finished event, and init runs only after every callback and the download URL are set.
 */
using LansaRio;
using LansaRio.Compression;
using Open.Nat;
using TeltaVo.Controller;
using TeltaVo.Plugins.Converter;
using System;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    public partial class ConverterStep_GUI : UserControl,IStep_GUI, IContainerControl
    {
        public ConverterStep_GUI()
        {
            InitializeComponent();
            // On Linux the executable name has no .exe suffix, and the helper is stretched to the
            // step's width and made 15 pixels taller.
            if (LansaRio.Common.RunningOnLinux)
            {
                sh_FFMPEG.ExecutableName = "ffmpeg";
                sh_FFMPEG.Width = Width;
                sh_FFMPEG.Height += 15;
            }

            if (Finished != null)
                Finished(this, null);
        }

        /// <summary>
        /// Runs the default constructor first, then replaces the designer's info text.
        /// </summary>
        public ConverterStep_GUI(string alternativeInfoText) : this()
        {
            l_info.Text = alternativeInfoText;
        }

        public bool IsFinished
        {
            get
            {
                return PluginFactory.getInstance().getPluginInstance("FFMPEG Converter").Settings.checkSettings();
            }
        }

        public bool IsLastStep
        {
            get;
            set;
        }

        public Action getDefaultAction()
        {
            return new Action(() => {
                // The returned action may run off the UI thread, so Invoke moves
                // setupAutomatically onto the control's thread.
                Invoke(new Action(() =>
                {
                    sh_FFMPEG.setupAutomatically();
                }));
            });
        }

        public new event EventHandler Finished;

        private void ConverterStep_GUI_Load(object sender,EventArgs ea)
        {
            sh_FFMPEG.AfterDownload = (ew,downloadedFile) =>
            {


                // On Linux no archive is extracted; instead, if the user answers Yes, apt installs
                // ffmpeg as root with a 30000 ms limit.
                if (LansaRio.Common.RunningOnLinux)
                {
                    Invoke(new Action(() =>
                    {
                        if (MessageBox.Show("Do you want to use apt to install ffmpeg?\nThis might ask for sudo authentification.", "Installing FFMPEG", MessageBoxButtons.YesNo) == DialogResult.Yes)                        
                            Controller.Tools.LinuxProcessHelper.ExecuteLinuxProcessAsRoot("apt install ffmpeg", "", 30000);                        
                    }));
                    return;
                }

                // A failed download can leave a partial file, which is removed before the error is
                // thrown.
                if (ew.Error != null)
                {
                    if (File.Exists(downloadedFile))
                    {
                        File.Delete(downloadedFile);
                    }

                    throw new Exception("Error while downloading FFMPEG: \n" + ew.Error.Message + "\nPlease try again");
                }

                string ffmpegPath = FFMPEG_Converter_Settings.getDefaultDirectory();
                                
                string _8zTempPath = Path.Combine(Path.GetTempPath(), "ffmpeg");

                // The temp folder is recreated empty so that GetDirectories below sees only this
                // archive's content.
                if (Directory.Exists(_8zTempPath))
                    Directory.Delete(_8zTempPath, true);
                Directory.CreateDirectory(_8zTempPath);

                SevenZipper.extractSevenZipFile(MainController.StartupPath, downloadedFile, _8zTempPath,false);
                
                // The previous install is removed so the copy does not mix files from two
                // versions.
                if (Directory.Exists(ffmpegPath))
                    Directory.Delete(ffmpegPath, true);
                
                // Expects the archive to hold a top-level folder; index 0 throws if extraction
                // produced no subdirectory.
                string extractedSubDirectory = Directory.GetDirectories(_8zTempPath)[0];


                LansaRio.Common.CopyDirectory(extractedSubDirectory, ffmpegPath);

                if (File.Exists(downloadedFile))
                {
                    File.Delete(downloadedFile);
                }


                if (Directory.Exists(extractedSubDirectory))
                    Directory.Delete(extractedSubDirectory, true);

                ((FFMPEG_Converter_Settings)(PluginFactory.getInstance().getPluginInstance("FFMPEG Converter").Settings)).ExecutablePath = FFMPEG_Converter_Settings.getDefaultFilePath();

            };

            sh_FFMPEG.IsOptional = true;
            sh_FFMPEG.LastStep = IsLastStep;
            sh_FFMPEG.AfterPathSet = (path) => {
                ((FFMPEG_Converter_Settings)PluginFactory.getInstance().getPluginInstance("FFMPEG Converter").Settings).ExecutablePath = path;
            };

            sh_FFMPEG.CheckIfFinished = () =>
            {
                return PluginFactory.getInstance().getPluginInstance("FFMPEG Converter").Settings.checkSettings();
            };

            sh_FFMPEG.FinishedSetup += (e, asd) =>
            {
                if (Finished != null)
                    Finished(e, asd);
            };

            bool is64 = Environment.Is64BitOperatingSystem;

            // On Windows the download matches the OS bitness; on Linux it stays null, since
            // AfterDownload installs through apt there.
            sh_FFMPEG.DownloadURL = LansaRio.Common.RunningOnLinux ? null : FFMPEG_Converter_Settings.getDefaultDownloadURL(is64);

            sh_FFMPEG.init();
        }
    }
}
