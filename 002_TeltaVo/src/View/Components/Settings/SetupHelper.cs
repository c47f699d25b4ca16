using LansaRio.Net;
using System;
using System.Windows.Forms;
using TeltaVo.Controller;
using System.ComponentModel;
using LansaRio;
using System.IO;
using System.Threading;
using static LansaRio.Net.EnhancedWebClient;
using System.Threading.Tasks;

namespace TeltaVo.View.Components.Settings
{
    public partial class SetupHelper : UserControl
    {
        EnhancedWebClient client;
        CancellationTokenSource customAction_Cancellation = null;

        string FilePath;
        bool lastStep = false;
        public Func<bool> CheckIfFinished;

        //Option to let the user automatically setup the program.
        public bool ProvideAutoSetup
        {
            get
            {
                // The two controls shown by a true value are hidden again by finished() once the
                // helper counts as set up, whatever this property says.
                return b_setup.Visible;
            }
            set
            {
                // Setters may be called from worker threads, so the change is marshalled to the UI
                // thread, since WinForms controls may only be touched there.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        l_or.Visible = value;
                        b_setup.Visible = value;
                    }));
                }
                else
                {
                    l_or.Visible = value;
                    b_setup.Visible = value;
                }
            }
        }

        //Displays the programname.
        public string ProgramName
        {
            get
            {
                return groupBox1.Text;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        // The same name heads the group box and labels the link, so both stay in
                        // step.
                        groupBox1.Text = value;
                        ll_Program.Text = value;
                    }));
                }
                else
                {
                    groupBox1.Text = value;
                    ll_Program.Text = value;
                }
            }
        }

        //Displays the description on where the service should be found
        public string Description
        {
            get
            {
                return l_Description.Text;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        l_Description.Text = value;
                    }));
                }
                else
                {
                    l_Description.Text = value;
                }
            }
        }

        //Contain the link to the program e.g. https://livestreamer.readthedocs.io/en/latest/install.html
        public string ProgramURL
        {
            get
            {
                // The link target is kept in the Tag of the link label; ll_Program_LinkClicked
                // reads it from there and does nothing when it is null.
                return (string)ll_Program.Tag;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        ll_Program.Tag = value;
                    }));
                }
                else
                {
                    ll_Program.Tag = value;
                }
            }
        }

        //The url of the websource to setup the download (e.g. http://www.image-line.com/energy/energyinst.exe)
        public string DownloadURL
        {
            get; set;
        }

        //The name of the executable file
        public string ExecutableName
        {
            get; set;
        }

        //The name of the filename it should be saved as for completing the setup.
        public string DownloadFileName
        {
            get; set;
        }

        //Indicates if the plugin is optional for the user, causing that no error messages should come.
        public bool IsOptional
        {
            get; set;
        }

        //Wizard-completed Check
        public event EventHandler FinishedSetup;

        //Shows wether this should be the last setup.
        public bool LastStep
        {
            get
            {
                return lastStep;
            }
            set
            {
                lastStep = value;
                // The text depends on IsOptional as read at this moment, so set IsOptional before
                // LastStep or the hint will be stale.
                Action a = new Action(() =>
                {
                    var text = "Setup correctly";
                    // Optional helpers get no "next"/"finish" hint, only "Setup correctly".
                    if (!IsOptional)
                    {
                        if (!lastStep)
                        {
                            text += ", proceed by clicking on 'next'";
                        }
                        else
                        {
                            text += ", proceed by clicking on 'finish'";
                        }
                    }

                    l_Success.Text = text;
                });

                if (this.InvokeRequired)
                {
                    this.Invoke(a);
                }
                else
                {
                    a();
                }
            }

        }

        //After this action, the main action is acutally finished
        public Action<string> AfterPathSet
        {
            get; set;
        }
        public Action<AsyncCompletedEventArgs, string> AfterDownload
        {
            get; set;
        }

        /// <summary>
        /// Receives a progress callback (100 means done), an error callback and a token that is
        /// cancelled when the control's handle is destroyed.
        /// </summary>
        public Action<Action<int>, Action<Exception>, CancellationToken> CustomSetupMethod
        {
            get; set;
        }

        public Action CustomSetupMethod_Cancel
        {
            get; set;
        }
        public bool CorrectlySetup
        {
            get
            {
                // Counts as not set up when CheckIfFinished was never set; finished() reads this
                // on every status refresh.
                return CheckIfFinished != null && CheckIfFinished();
            }
        }

        /// <summary>
        /// Setup
        /// </summary>
        public SetupHelper()
        {
            InitializeComponent();
            IsOptional = false;
        }
        /// <summary>
        /// Setup
        /// </summary>
        /// <param name="programName">Name of the program. Displays this name as headline</param>
        /// <param name="description">Description of where on the disk the file exists. Also contain a link to the program (I recommend to use "(") )</param>
        /// <param name="programURL">The link to the program.</param>
        /// <param name="executableName">The name of the executable so that it could be proved by the user that this is the file.</param>
        /// <param name="downloadFilename">The name that this setup-file has.</param>
        /// <param name="checkIfFinished">The method to check if the executable is already setup. Null for going out of requiring this method.</param>
        /// <param name="afterPathSet">What should be executed after the path was set.  String contains the new path.Null for going out of requiring this method.</param>
        /// <param name="afterDownload">What should be executed after the setup was downloaded.  Null for going out of requiring this method.</param>
        /// <param name="lastStep">True, if there is no other setup/next Step after this one.</param>
        public SetupHelper(string programName, string description, string programURL, string executableName, string downloadFilename, Func<bool> checkIfFinished, Action<string> afterPathSet, Action<AsyncCompletedEventArgs, string> afterDownload, bool lastStep = false)
        {
            InitializeComponent();
            ProgramURL = programURL;
            ProgramName = programName;
            Description = description;
            ExecutableName = executableName;
            DownloadFileName = downloadFilename;
            LastStep = lastStep;
            CheckIfFinished = checkIfFinished;
            AfterDownload = afterDownload;
            AfterPathSet = afterPathSet;

            // Closing the window cancels a running custom setup so it does not go on reporting to
            // a control that is gone.
            this.HandleDestroyed += (e, v) =>
            {
                try
                {
                    // Only a custom setup creates this source; a plain download is cancelled
                    // through changedProgress instead.
                    if (customAction_Cancellation != null)
                    {
                        customAction_Cancellation.Cancel();
                    }
                }
                catch (Exception) { }
            };
        }

        /// <summary>
        /// Automatically sets up the component, when it is not already setup.
        /// No informational popups provide that this is going automatically.
        /// </summary>
        public void setupAutomatically()
        {
            // Invoke needs a created handle, so this must not be called before the control is
            // shown.
            this.Invoke(new Action(() =>
            {
                if (!CorrectlySetup)
                {
                    b_setupAutomatically_Click(null, null);
                }
            }));
        }

        /// <summary>
        /// Updates the status. Do this before locking the component.
        /// </summary>
        public void init()
        {
            finished();
        }

        private void b_setupAutomatically_Click(object sender, EventArgs e)
        {
            // With nothing to download and no custom method, the completion path runs at once so
            // AfterDownload and the status refresh still happen, with null args and FilePath.
            if (String.IsNullOrWhiteSpace(DownloadURL) && CustomSetupMethod == null)
            {
                client_DownloadFileCompleted(null, null);
                return;
            }
            b_setup.Enabled = false;
            // The path button doubles as cancel while a setup runs; b_setPath_Click tells the two
            // modes apart by this exact text.
            b_setPath.Text = "cancel";
            pb_DownloadProgress.Visible = true;
            l_or.Visible = false;

            if (CustomSetupMethod != null)
            {
                // Each run gets a fresh source; a previous one is dropped without being disposed.
                customAction_Cancellation = new CancellationTokenSource();
                //CustomActions must be async because of the Info-wait-window
                Task.Run(() =>
                {
                    CustomSetupMethod(
                        (v) => changedProgress(v),
                        (v) => errorOccured(v),
                        customAction_Cancellation.Token);
                });
                return;
            }


            // Saved under the temp folder as DownloadFileName, so a second run overwrites the
            // first download.
            FilePath = Path.Combine(Path.GetTempPath(), DownloadFileName);

            MainController.writeDebug(this, "Start downloading '" + DownloadURL + "' to '" + FilePath + "'");

            var asyncTask = new Task(new Action(() =>
            {
                // The client is created inside the task, so the field stays null until it runs;
                // cancel before then hits a null client.
                client = new EnhancedWebClient(5000);
                client.DownloadProgressChanged += client_DownloadProgressChanged;
                client.DownloadFileCompleted += client_DownloadFileCompleted;
                client.DownloadFileAsync(new Uri(DownloadURL), FilePath);
            }));
            asyncTask.Start();
        }

        private void client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            changedProgress(e.ProgressPercentage);
        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // Throws if AfterDownload is null, which the catch turns into a message box on the
                // UI thread; finished() still runs afterwards.
                AfterDownload(e, FilePath);
            }
            catch (Exception ex)
            {
                errorOccured(ex);
            }
            try
            {
                finished();
            }
            catch (Exception ex)
            {
                MainController.writeDebug(this, ex.Message);
            }
        }

        private void changedProgress(int progress)
        {
            try
            {
                // Invoke throws InvalidOperationException once the handle is gone, which is taken
                // as the window having closed.
                this.Invoke(new Action(() =>
                {
                    // For a custom method, 100 is the signal that it is done; the bar is not set
                    // to 100 then.
                    if (CustomSetupMethod != null && progress == 100)
                    {
                        finished();
                        return;
                    }
                    pb_DownloadProgress.Value = progress;
                }));
            }
            catch (InvalidOperationException)
            {
                if (client != null)
                {
                    client.CancelAsync();
                }
                MainController.writeDebug(this, "Canceled download after closing window");
            }
        }

        private void errorOccured(Exception ex)
        {
            if (ex == null)
            {
                return;
            }
            try
            {
                // BeginInvoke so the worker thread is not held up while the message box is open.
                this.BeginInvoke(new Action(() =>
                {
                    MainController.writeDebug(this, "Error occured while setting up a plugin: " + ex.Message);
                    MessageBox.Show("Error occured: " + ex.Message);
                }));
            }
            catch (Exception expectedException)
            {
                MainController.writeDebug(this, "Error while informing user about setup error: " + expectedException.Message);
            }

        }

        private void b_setPath_Click(object sender, EventArgs e)
        {
            // Cancel mode; the label is reset before cancelling so a second click opens the file
            // dialog instead.
            if (b_setPath.Text == "cancel")
            {
                b_setPath.Text = "set path";
                if (CustomSetupMethod_Cancel != null)
                {
                    CustomSetupMethod_Cancel();
                    return;
                }
                // Only the download path reaches here, so client is expected to be set.
                client.CancelAsync();
                return;
            }
            OpenFileDialog op = new OpenFileDialog();
            // Filter of the form "description | pattern" using the executable name for both, so
            // only files with that exact name are listed.
            op.Filter = ExecutableName + " | " + ExecutableName;
            if (op.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Errors from AfterPathSet are shown to the user, but the status is refreshed
                    // either way.
                    AfterPathSet(op.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finished();
            }
        }

        private void ll_Program_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var tag = ((LinkLabel)sender).Tag;
            if (tag != null)
            {
                LansaRio.Net.Tools.openLinkInBrowser(tag.ToString());
            }
        }

        /// <summary>
        /// Locks the component.
        /// </summary>
        private void finished()
        {
            // Re-enters itself on the UI thread so callers on any thread can use it.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => finished()));
                return;
            }
            bool result = CorrectlySetup;
            pb_Success.Visible = result;
            l_Success.Visible = result;
            b_setPath.Visible = !result;
            b_setup.Visible = !result;
            // On success every setup control is hidden and the success mark shown; otherwise the
            // controls are reset so the user can try again.
            pb_DownloadProgress.Visible = !result;

            if (!result)
            {
                pb_DownloadProgress.Value = 0;
                pb_DownloadProgress.Visible = false;
                b_setup.Enabled = true;
                b_setPath.Text = "set path";
            }
            else
            {
                b_setPath.Text = "set path";
                l_or.Visible = false;
            }

            // Raised only on success, and on every refresh that finds it set up, so handlers may
            // fire more than once.
            if (FinishedSetup != null && result)
            {
                FinishedSetup(this, null);
            }
        }
    }
}
