/*
 * Builds the wizard step that installs the programs used to turn website links into media links:
 * youtube-dl, which is required, and PhantomJS and ScChrom, which are optional, each in its own
 * SetupHelper panel. The constructor only adjusts panel sizes and Linux file names. The real
 * wiring happens when the Load event runs setupScChrom, setupPhantomJS and setupYoutubeDL. Each
 * gives its panel callbacks that write the chosen path into the matching plugin's settings, check
 * those settings, and forward the panel's FinishedSetup event as this step's Finished event. The
 * step counts as finished only when the youtube-dl panel reports a correct setup.
 */
using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Plugins.URLResolver;
using TeltaVo.View.Components.Settings;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    public partial class ResolverStep_GUI : UserControl ,IStep_GUI
    {

        /// <summary>
        /// Create the settings GUI
        /// </summary>
        public ResolverStep_GUI()
        {
            InitializeComponent();
            if (Finished != null)
                Finished(this, null);
            // On Linux the two panels are widened to the control and made 15 pixels taller, and
            // the executables are looked for without the ".exe" suffix the designer sets.
            if (LansaRio.Common.RunningOnLinux)
            {
                this.sh_PhantomJS.Width = Width;
                this.sh_PhantomJS.Height += 15;
                this.sh_PhantomJS.ExecutableName = "phantomjs";

                this.sh_YoutubeDL.Width = Width;
                this.sh_YoutubeDL.Height += 15;

                this.sh_YoutubeDL.ExecutableName = "youtube-dl";
                this.sh_YoutubeDL.DownloadFileName = "youtube-dl";
            }
        }

        /// <summary>
        /// Create the settings GUI with an alternative info text
        /// </summary>
        /// <param name="alternativeInfoText"></param>
        public ResolverStep_GUI(string alternativeInfoText) : this()
        {
            // The chained constructor runs first, so the Linux adjustments still apply and only
            // the info label text differs.
            l_info.Text = alternativeInfoText;
        }
        #region IStep_GUI MEMBERS
        public event EventHandler Finished;

        /// <summary>
        /// Only youtube-dl decides completion; the optional PhantomJS and ScChrom panels never hold
        /// the step back.
        /// </summary>
        public bool IsFinished { get { return sh_YoutubeDL.CorrectlySetup; } }

        public bool IsLastStep { get; set; }
        /// <summary>
        /// Return the default action, which sets up youtube-dl automatically
        /// </summary>
        /// <returns></returns>
        public Action getDefaultAction()
        {
            // The returned action may be run off the UI thread, so the automatic youtube-dl setup
            // is marshalled onto the control's thread with Invoke.
            return new Action(() =>
            {
                this.Invoke(new Action(() =>
                {
                    this.sh_YoutubeDL.setupAutomatically();
                }));
            });
        }
        #endregion
        /// <summary>
        /// Create the ScChrom step setup
        /// </summary>
        private void setupScChrom()
        {

            sh_scchrom.IsOptional = true;
            // IsLastStep is read when the control loads, so a caller must set it before then for
            // the panel to pick it up.
            sh_scchrom.LastStep = this.IsLastStep;

            // The settings object is fetched once here and captured by the AfterPathSet callback
            // below.
            var ss = (ScChrom_Resolver_Settings)PluginFactory.getInstance().getPluginInstance("ScChrom resolver").Settings;
            sh_scchrom.CustomSetupMethod = new Action<Action<int>, Action<Exception>, CancellationToken>((progressChanged, errorOccured, ct) =>
                {
                    // The download runs on a worker thread; a non-null result from
                    // DownloadAndInstall is an exception and goes to the panel's error callback,
                    // while progress and cancellation are passed straight through.
                    Task.Run(() =>
                    {
                        var result = ScChrom_Resolver_Settings.DownloadAndInstall(args: null, cancelationToken: ct, progressChanged: progressChanged);
                        if (result != null)
                            errorOccured(result);
                    });
                });
            sh_scchrom.AfterPathSet = (path) =>
            {
                ss.ExecutablePath = path;
            };
            sh_scchrom.CheckIfFinished = () => { return PluginFactory.getInstance().getPluginInstance(typeof(ScChrom_Resolver)).Settings.checkSettings(); };
            sh_scchrom.FinishedSetup += (e, asd) =>
                {
                    if (Finished != null)
                        Finished(e, asd);
                };

            // On Linux the ScChrom panel is hidden and init is skipped, so ScChrom is never set up
            // there.
            if (LansaRio.Common.RunningOnLinux)
                sh_scchrom.Visible = false;
            else
                sh_scchrom.init();
        }
        /// <summary>
        /// Create the PhantomJS step setup
        /// </summary>
        private void setupPhantomJS()
        {

            sh_PhantomJS.IsOptional = true;
            sh_PhantomJS.LastStep = this.IsLastStep;
            // A cancelled download ends quietly; a failed one deletes the partial file and throws
            // so the error reaches the panel. A null event argument skips both checks and goes
            // straight to installing.
            sh_PhantomJS.AfterDownload = new Action<AsyncCompletedEventArgs, string>((e, downloadedFile) =>
                {
                    if (e != null)
                    {
                        if (e.Cancelled)
                            return;
                        if (e.Error != null)
                        {
                            if (System.IO.File.Exists(downloadedFile))
                                System.IO.File.Delete(downloadedFile);
                            throw new Exception("Error while downloading PhantomJS: \n" + e.Error.Message + "\nPlease try again");
                        }
                    }
                    // On Linux, unless the hosting form is topmost, the user is asked first
                    // because installing may go through apt and sudo; answering No leaves
                    // PhantomJS uninstalled.
                    if (LansaRio.Common.RunningOnLinux && !this.FindForm().TopMost)
                    {
                        DialogResult answer = DialogResult.Yes;
                        this.Invoke(new Action(() =>
                        {
                            answer = MessageBox.Show(this, "Do you want to use apt to install phantomjs?\nThis might ask for sudo authentification.", "Installing phantomjs", MessageBoxButtons.YesNo);
                        }));
                        if (answer != DialogResult.Yes)
                            return;
                    }
                    PhantomJS_Resolver_Settings.afterDownload(downloadedFile);
                });
            sh_PhantomJS.AfterPathSet = new Action<string>((path) =>
            {
                ((PhantomJS_Resolver_Settings)PluginFactory.getInstance().getPluginInstance(PhantomJS_Resolver.PluginName).Settings).ExecutablePath = path;
            });
            sh_PhantomJS.CheckIfFinished = () => { return PluginFactory.getInstance().getPluginInstance(PhantomJS_Resolver.PluginName).Settings.checkSettings(); };
            sh_PhantomJS.FinishedSetup += (e, asd) =>
                {
                    if (Finished != null)
                        Finished(e, asd);
                };

            sh_PhantomJS.DownloadURL = (LansaRio.Common.RunningOnLinux ? null : PhantomJS_Resolver_Settings.DownloadURL);
            sh_PhantomJS.init();
        }
        /// <summary>
        /// Creates the Youtube-dl step setup
        /// </summary>
        private void setupYoutubeDL()
        {

            sh_YoutubeDL.LastStep = this.IsLastStep;
            sh_YoutubeDL.AfterDownload = new Action<AsyncCompletedEventArgs, string>((e, downloadedFile) =>
            {

                // Cancellation and failure both throw here, unlike the PhantomJS handler; the
                // error text is logged first when there is one.
                if (e.Cancelled || e.Error != null)
                {
                    if (e.Error != null)
                        MainController.writeDebug("Download Error", "Error occured while downloading youtube-dl: " + e.Error.Message);
                    throw new Exception("Error occured while downloading youtube-dl. Please Retry.");
                }
                // create application youtube-dl directory if it doesn't exist
                if (!System.IO.Directory.Exists(Youtube_DLSettings.DEFAULT_YTDL_PATH))
                {
                    // The download is moved to the fixed default location: the folder is created
                    // if missing and any earlier copy deleted, because File.Move fails when the
                    // target exists; the plugin settings are then pointed at that path.
                    System.IO.Directory.CreateDirectory(Youtube_DLSettings.DEFAULT_YTDL_PATH);
                }
                // delete old youtube-dl file if it exists
                if (System.IO.File.Exists(Youtube_DLSettings.DEFAULT_YTDL_FILE_PATH))
                {
                    System.IO.File.Delete(Youtube_DLSettings.DEFAULT_YTDL_FILE_PATH);
                }
                System.IO.File.Move(downloadedFile, Youtube_DLSettings.DEFAULT_YTDL_FILE_PATH);
                ((Youtube_DLSettings)PluginFactory.getInstance().getPluginInstance(Youtube_DL.PluginName).Settings).ExecutablePath = Youtube_DLSettings.DEFAULT_YTDL_FILE_PATH;

                // On Linux the moved file needs read and execute rights, granted with chmod as
                // root; when only sudo is available the user is told to confirm in the console
                // first. Failures are only logged, so the download still counts as done.
                if (LansaRio.Common.RunningOnLinux)
                {
                    try
                    {
                        if (TeltaVo.Controller.Tools.LinuxProcessHelper.OnlySudoAvailable)
                            this.Invoke(new Action(() => MessageBox.Show("youtube-dl needs execution rights. Please verify the sudo command in the console.")));

                        TeltaVo.Controller.Tools.LinuxProcessHelper.ExecuteLinuxProcessAsRoot("chmod", "a+rx '" + Youtube_DLSettings.DEFAULT_YTDL_FILE_PATH + "'");
                    }
                    catch (Exception ex)
                    {
                        MainController.writeDebug(this, ex.ToString());
                    }
                }
            });
            this.sh_YoutubeDL.AfterPathSet = new Action<string>(path =>
            {
                ((Youtube_DLSettings)PluginFactory.getInstance().getPluginInstance(Youtube_DL.PluginName).Settings).ExecutablePath = path;
            });
            this.sh_YoutubeDL.CheckIfFinished = () => { return PluginFactory.getInstance().getPluginInstance(Youtube_DL.PluginName).Settings.checkSettings(); };
            this.sh_YoutubeDL.FinishedSetup += (e, asd) =>
            {
                if (Finished != null)
                    Finished(e, asd);
            };

            // The download URL is looked up from the site each time the step loads, before init.
            this.sh_YoutubeDL.DownloadURL = Youtube_DLSettings.getFileURLFromSite();
            this.sh_YoutubeDL.init();
        }

        /// <summary>
        /// Handles loading of the step
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void ResolverStep_GUI_Load(object sender, EventArgs ea)
        {
            // These run only on Load, so callbacks and LastStep values are fixed when the control
            // is first shown.
            setupScChrom();

            setupPhantomJS();

            setupYoutubeDL();
        }
    }
}
