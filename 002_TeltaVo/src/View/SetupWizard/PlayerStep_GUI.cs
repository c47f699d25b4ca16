/*
 * Builds the wizard step for choosing media players: MPV is required and VLC is optional, each
 * handled by its own SetupHelper. Load calls setupMPV and then setupVLC. Each sets its helper's
 * callbacks for installing after a download, accepting a manual path and checking completion, then
 * fetches a download link and calls init. If fetching a link throws, automatic setup is turned off
 * for that player and its error label is shown. The step counts as finished once MPV is correctly
 * set up, and either helper's FinishedSetup raises this step's Finished event.
 */
using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Plugins.Player;
using System;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard
{
    public partial class PlayerStep_GUI : UserControl,IStep_GUI, IContainerControl
    {
        public PlayerStep_GUI()
        {
            InitializeComponent();
            if (LansaRio.Common.RunningOnLinux)
            {                
                // On Linux both helpers widen to the step and grow by 15 pixels, and the
                // executable names drop the .exe suffix.
                sh_MPV.Width = Width;
                sh_MPV.Height += 15;

                sh_MPV.ExecutableName = "mpv";
                
                sh_VLC.Width = Width;
                sh_VLC.Height += 15;


                sh_VLC.ExecutableName = "vlc";
            }
        }
        public PlayerStep_GUI(string customMainText):this()
        {

        }

        /// <summary>
        /// Only MPV decides completion, because VLC is optional.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                return sh_MPV.CorrectlySetup;
            }
        }

        public bool IsLastStep
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null when MPV is already set up, leaving nothing to do by default; otherwise it
        /// returns an action that runs MPV's automatic setup on the UI thread.
        /// </summary>
        public Action getDefaultAction()
        {
            if (sh_MPV.CorrectlySetup)
                return null;

            return new Action(() => {
                Invoke(new Action(() =>
                {
                    sh_MPV.setupAutomatically();
                }));
            });
        }

        public new event EventHandler Finished;

        private void PlayerStep_GUI_Load(object sender,EventArgs ea)
        {
            setupMPV();
            setupVLC();
                        
        }
        private void setupMPV() {

            sh_MPV.IsOptional = false;

            sh_MPV.LastStep = IsLastStep;
            
            sh_MPV.AfterDownload = (e,downloadedFile) =>
            {
                if (LansaRio.Common.RunningOnLinux) {

                    // Invoke blocks until the dialog closes, so answer holds the user's choice
                    // when it is read below; the install itself then runs on the calling thread.
                    DialogResult answer = DialogResult.No;
                    Invoke(new Action(() => {
                        answer = MessageBox.Show("Do you want to use apt to install mpv?\n\nThis will also add the repository ppa:examplemaintainer/mpv-tests\nto get the latest mpv version\n\nThis might ask for sudo authentification.", "Installing mpv", MessageBoxButtons.YesNo);                        
                    }));
                    if (answer == DialogResult.Yes)
                        MPVSettings.getAfterDownload_Action(null).Invoke(downloadedFile);
                    return;
                }

                // Null event args are tolerated; on a download error the partial file is deleted
                // before throwing.
                if (e != null && e.Error != null)
                {
                    if (System.IO.File.Exists(downloadedFile))
                    {
                        System.IO.File.Delete(downloadedFile);
                    }

                    throw new Exception("Error while downloading MPV: \n" + e.Error.Message + "\nPlease try again");
                }
                
                // The shared MPV install action handles the downloaded file, which is deleted
                // afterwards if it still exists.
                MPVSettings.getAfterDownload_Action(null).Invoke(downloadedFile);

                
                if (downloadedFile != null && System.IO.File.Exists(downloadedFile))
                    System.IO.File.Delete(downloadedFile);
            };

            // Stores a path the user chose directly in the MPV plugin's settings.
            sh_MPV.AfterPathSet = (path) => {
                ((MPVSettings)PluginFactory.getInstance().getPluginInstance(MPV.PlayerName).Settings).ExecutablePath = path;
            };

            sh_MPV.CheckIfFinished = () =>
            {
                return PluginFactory.getInstance().getPluginInstance(MPV.PlayerName).Settings.checkSettings();
            };

            sh_MPV.FinishedSetup += (e, asd) =>
            {
                if (Finished != null)
                    Finished(e, asd);
            };


            // Looking up the link can throw; in that case automatic setup is turned off and the
            // error label is shown, but init below still runs either way.
            try
            {
                if (LansaRio.Common.RunningOnLinux)
                    sh_MPV.DownloadURL = null;
                else
                    sh_MPV.DownloadURL = MPVSettings.getDefaultDownloadLink();
                
            }
            catch (Exception)
            {
                sh_MPV.ProvideAutoSetup = false;
                l_mpvError.Visible = true;
            }

            sh_MPV.init();
        }
        private void setupVLC() {

            // VLC is optional, so it does not affect IsFinished.
            sh_VLC.IsOptional = true;
            sh_VLC.LastStep = IsLastStep;

            sh_VLC.AfterDownload = (e,downloadedFile) =>
            {
                // On Linux there is no automatic VLC install; the user only sees a message
                // pointing to manual installation.
                if (LansaRio.Common.RunningOnLinux)
                {
                    MessageBox.Show("For now there is no automatic installation of vlc for linux based system.\nPlease visit https://www.videolan.org/vlc to learn how to install it.");
                    return;
                }
                if (e.Error != null)
                {
                    if (System.IO.File.Exists(downloadedFile))
                    {
                        System.IO.File.Delete(downloadedFile);
                    }

                    throw new Exception("Error while downloading VLC: \n" + e.Error.Message + "\nPlease try again");
                }

                // A successful download is handed to VLCSettings' install action.
                VLCSettings.getAfterDownload_Action().Invoke(downloadedFile);

            };

            sh_VLC.AfterPathSet = (path) => {

                // A VLC older than version 3 is rejected by throwing, so its path is never saved.
                if (!VLCSettings.correctVersion(path))
                {
                    throw new InvalidOperationException("VLC must be version 3 or higher. Please update your version to use it with TeltaVo.");
                }
                ((VLCSettings)PluginFactory.getInstance().getPluginInstance(VLC.PlayerName).Settings).ExecutablePath = path;
            };

            // On Linux only checkSettings decides. Elsewhere, a stored path that fails
            // correctVersion is cleared to an empty string and reported as unfinished, so an
            // outdated VLC is not kept.
            sh_VLC.CheckIfFinished = () => {

                var vlc = PluginFactory.getInstance().getPluginInstance(VLC.PlayerName) as VLC;
                    

                var vlcSettings = vlc.VLCSettings;
                if (LansaRio.Common.RunningOnLinux)
                {
                    return vlcSettings.checkSettings();
                }
                if (!VLCSettings.correctVersion(vlcSettings.ExecutablePath))
                {
                    vlc.VLCSettings.ExecutablePath = "";
                    return false;
                }
                else
                    return vlcSettings.checkSettings();
            };

            sh_VLC.FinishedSetup += (e, asd) =>
            {
                if (Finished != null)
                    Finished(e, asd);
            };
            
            try
            {
                // The Windows download link depends on whether the OS is 64-bit.
                if (LansaRio.Common.RunningOnLinux)
                    sh_VLC.DownloadURL = null;
                else
                    sh_VLC.DownloadURL = VLCSettings.getDownloadLink_VLC(Environment.Is64BitOperatingSystem);
                
            }
            catch (Exception)
            {
                sh_VLC.ProvideAutoSetup = false;
                l_VLCError.Visible = true;
            }

            // init runs after every callback and the download URL are set, as in setupMPV.
            sh_VLC.init();
        }

    }
}
