using TeltaVo.Controller;
using TeltaVo.View.SetupWizard;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Connection
{
    /// <summary>
    /// Setup step that puts the native tox library next to the executable.
    /// </summary>
    public partial class ToxConnection_Installation_Step : UserControl, IStep_GUI
    {
        public ToxConnection_Installation_Step()
        {
            InitializeComponent();
        }

        public event EventHandler Finished;

        public bool IsFinished { get { return new ToxConnectionSettings().checkSettings(); } }

        public bool IsLastStep { get; set; }

        public Action getDefaultAction()
        {
            return new Action(() =>
            {
                Invoke(new Action(() =>
                {
                    sh_Tox.setupAutomatically();
                }));
            });
        }

        private static string getTargetPath()
        {
            return Path.Combine(MainController.StartupPath, ToxConnectionSettings.ToxDLLFileName);
        }

        private void ToxConnection_Installation_Step_Load(object sender, EventArgs ea)
        {
            sh_Tox.AfterDownload = (e, downloadedFile) =>
            {
                if (e != null && e.Error != null)
                    throw new Exception("Error while downloading the tox library: \n" + e.Error.Message + "\nPlease try again");
                using (ZipArchive zip = ZipFile.OpenRead(downloadedFile))
                {
                    ZipArchiveEntry dll = zip.Entries.FirstOrDefault(z => z.Name.ToLower() == ToxConnectionSettings.ToxDLLFileName);
                    if (dll == null)
                        throw new Exception("The downloaded archive contains no " + ToxConnectionSettings.ToxDLLFileName);
                    dll.ExtractToFile(getTargetPath(), true);
                }
                File.Delete(downloadedFile);
            };
            sh_Tox.AfterPathSet = (path) =>
            {
                if (Path.GetFullPath(path) != Path.GetFullPath(getTargetPath()))
                    File.Copy(path, getTargetPath(), true);
            };
            sh_Tox.CheckIfFinished = () => IsFinished;
            sh_Tox.FinishedSetup += (e, asd) =>
            {
                if (Finished != null)
                    Finished(e, asd);
            };
            sh_Tox.LastStep = IsLastStep;
            sh_Tox.DownloadURL = Environment.Is64BitProcess ? ToxConnectionSettings.DownloadURL_64 : ToxConnectionSettings.DownloadURL_32;
            sh_Tox.init();
        }
    }
}
