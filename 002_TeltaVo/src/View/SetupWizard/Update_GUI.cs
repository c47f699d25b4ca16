using LansaRio;
using LansaRio.Net;
using TeltaVo.Controller;
using TeltaVo.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.View.SetupWizard {
	public class Update_GUI : UserControl, IStep_GUI {
		private string URL;

		/// <summary>
		/// Gets or sets the path of file download via GUI
		/// </summary>
		public string DownloadedFile_Path { get; set; }

		private Action<String> AfterDownload;

		/// <summary>
		/// Gets or sets a singal-Event called as soon as the update is finished
		/// </summary>
		public event EventHandler Finished;

		private EnhancedWebClient client;

		/// <summary>
		/// Gets or sets an Action to be performed in contrast to automatic update (eg for updating plugins)
		/// </summary>
		public Action<Action<int>, Action<Exception>, CancellationToken> CustomAction { get; set; }

		/// <summary>
		/// Gets or sets a text to be hown to the user explaning what changes the update performes
		/// </summary>
		public string UserInfo {
			get {
				return this.rtb_InfoText.Text;
			}
			set {
				this.rtb_InfoText.Text = value;
			}
		}

		private bool isFinished;
		private CancellationTokenSource customAction_Cancellation;

		private IContainer components;
		private Label label1;
		private Label l_heading;
		private RichTextBox rtb_InfoText;
		private Button b_downloadNow;
		private Label label2;
		private ProgressBar progressBar1;
		private Label l_pluginName;
		private Label l_UpdateSuccessful;
		private PictureBox pb_Updatesuccessful;

		/// <summary>
		/// Gets a bool indicating whether this update step has finished
		/// </summary>
		public bool IsFinished {
			get {
				return this.isFinished;
			}
			private set {
				this.isFinished = value;
				// Without a handle the flag changes silently; Invoke blocks the caller until the
				// marks are shown. Setting false never hides them.
				if (this.IsHandleCreated) {
					this.Invoke(new Action(() => {
						if (value) {
							this.l_UpdateSuccessful.Visible = true;
							this.pb_Updatesuccessful.Visible = true;
						}
					}));
				}
			}
		}

		/// <summary>
		/// Gets or sets a value whether whether this update step is the last one
		/// </summary>
		public bool IsLastStep { get; set; }

		/// <summary>
		/// Creates a new Instance
		/// </summary>
		public Update_GUI() {
			this.InitializeComponent();
			this.IsFinished = false;
		}

		/// <summary>
		/// Initializes an Instance with some mandatory parameters
		/// </summary>
		/// <param name="titleText">The plugins name for wich this update step works</param>
		/// <param name="userMessage">A String for the user telling about changes this update introduces</param>
		/// <param name="url">The URL of the update, use this method if the onloy thing this update step does is downloading a file</param>
		/// <param name="afterDownload">An Action perfomed after the file download from the url parameter; performed on GUI_Thread</param>
		/// <param name="customAction">An optional parameter to define an anonymous update process, use this method if you dont want to use a simple file download</param>
		public Update_GUI(String titleText, String userMessage, String url, Action<String> afterDownload = null, Action<Action<int>, Action<Exception>, CancellationToken> customAction = null) : this() {
			this.init(titleText, userMessage, url, afterDownload, customAction);
			this.IsFinished = false;
		}

		public void init(String titleText, String userMessage, String url, Action<String> afterDownload = null, Action<Action<int>, Action<Exception>, CancellationToken> customAction = null) {
			this.l_pluginName.Text = titleText;
			this.UserInfo = userMessage;
			this.AfterDownload = afterDownload;
			this.CustomAction = customAction;
			this.URL = url;
			if (this.URL != null) {
				DownloadedFile_Path = MainController.AppDataPath + this.URL.Substring(this.URL.LastIndexOf("/"));
				if (this.DownloadedFile_Path.Contains("?")) {
					this.DownloadedFile_Path = this.DownloadedFile_Path.Substring(0, this.DownloadedFile_Path.IndexOf("?"));
				}
				if (LansaRio.Common.RunningOnLinux) {
					this.DownloadedFile_Path = this.DownloadedFile_Path.Replace("\\", "/");
				}
			}
			if(this.CustomAction != null) {
				// The token source exists only when a custom action is given to init; the click
				// handler reads its Token, so setting CustomAction later through the property
				// alone leaves it null.
				this.customAction_Cancellation = new CancellationTokenSource();
			}

			// Each call to init adds another handler.
			this.HandleDestroyed += (sender, e) => {
				// Form destroyed, cancel running downlaod
				if(this.client != null) {
					try {
						this.client.CancelAsync();
					} catch(Exception) { }
				}

				// Form destroyed, cancel running custom action
				if(this.customAction_Cancellation != null) {
					try {
						this.customAction_Cancellation.Cancel();
					} catch(Exception) { }
				}
			};
		}

		private void b_downloadNow_Click(object sender, EventArgs e) {

			if(this.CustomAction != null) {
				this.b_downloadNow.Enabled = false;

				// May be called from any thread. Values must stay within the bar's 0..100 range;
				// exactly 100 marks the step finished.
				Action<int> changeProgress = (progress) => {
					if(!this.IsHandleCreated || this.IsDisposed) {
						return;
					}

					try {
						this.BeginInvoke(new Action(() => {
							this.progressBar1.Value = progress;
							if(progress == 100) {
								this.IsFinished = true;
								// Cleared after completion so HandleDestroyed no longer cancels a
								// finished action.
								this.customAction_Cancellation = null;

								// perfom event outside of GUI_Thread
								Task.Run(() => {
									if (this.Finished != null) {
										this.Finished(this, null);
									}
								});
							}
						}));
					} catch(Exception) {
						// if form is closing, ommit error message
					}
				};

				Action<Exception> errorOccured = (ex) => {
					if (!this.IsHandleCreated || this.IsDisposed) {
						return;
					}

					try {
						this.BeginInvoke(new Action(() => {
							MessageBox.Show("Update failed, try again later, Reason: " + ex.Message);
							MainController.writeDebug(this, "Update failed, try again later, Reason: " + ex.Message);
						}));
					} catch (Exception) {
						// if form is closing, ommit error message
					}
				};

				// The custom action runs on a pool thread and reports only through the two
				// callbacks.
				Task.Run(() => {
					this.CustomAction(changeProgress, errorOccured, this.customAction_Cancellation.Token);
				});
				return;
			}
			
			MainController.writeDebug(this, "Start downloading '" + this.URL + "' to '" + this.DownloadedFile_Path + "'");

			// Without url, DownloadedFile_Path is never derived by init, so AfterDownload receives
			// whatever was set through the property.
			if (this.URL == null) {
				if(this.AfterDownload != null) {
					this.AfterDownload(this.DownloadedFile_Path);
				}
				this.IsFinished = true;
				if(this.Finished != null) {
					Finished(this, null);
				}
				this.b_downloadNow.Enabled = false;
				return;
			}

			Task t = new Task(() => {
				this.client = new EnhancedWebClient(2500);
				this.client.DownloadProgressChanged += client_DownloadProgressChanged;
				this.client.DownloadFileCompleted += client_DownloadFileCompleted;
				MainController.writeDebug(this, "Thread started downloading '" + this.URL + "' to '" + this.DownloadedFile_Path + "'");

				this.client.DownloadFileAsync(new Uri(this.URL), this.DownloadedFile_Path);
			});
			t.Start();

			this.b_downloadNow.Enabled = false;
		}

		private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
			try {
				this.BeginInvoke((MethodInvoker)delegate {
					// Example: 512 of 2048 bytes gives 25 percent. A total of zero or less means
					// the server sent no length.
					double bytesIn = double.Parse(e.BytesReceived.ToString());
					double totalBytesReceived = double.Parse(e.TotalBytesToReceive.ToString());
					if (totalBytesReceived <= 0) {
						// size unknown, no percentage available
						return;
					}
					double percentage = bytesIn / totalBytesReceived * 100;
					// Clamped so a rounding or size mismatch never pushes the bar outside 0..100.
					this.progressBar1.Value = Math.Min(100, Math.Max(0, int.Parse(Math.Truncate(percentage).ToString())));
				});
			} catch(Exception ex) {
				// if main window has been closed abort control access
				MainController.writeDebug(this, "Closed Update window before finishing download, error was: " + ex.Message);
				try {
					if(this.client != null) {
						this.client.Dispose();
						this.client = null;
					}
				} catch(Exception) { }
			}
        }

		private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
			if (this.client != null) {
				this.client.Dispose();
				this.client = null;
			}
			if(e.Error != null) {
				// perform messagebox as modal dialog in GUI thread and change enabled state of his button
				if (!this.IsHandleCreated) {
					// if main window has been closed abort control access
					return;
				}
				try {
					// Shown from the thread that raised the completion event, before the button is
					// re-enabled on the GUI thread.
					MessageBox.Show("Error occured while downloading, please try again");
					this.Invoke(new Action(() => {
						this.b_downloadNow.Enabled = true;
						this.progressBar1.Value = 0; // reset progress bar
					}));
				} catch(Exception ex) {
					MainController.writeDebug(this, "Error stopping download: " + ex.Message);
					return;
				}
				MainController.writeDebug(this, "Error while downloading: " + e.Error.Message);

			} else {
				if (!this.IsHandleCreated || this.IsDisposed) {
					// if main window has been closed abort control access
					MainController.writeDebug(this, "Update window closed, ommitting after downlaod action");
					return;
				}
				MainController.writeDebug(this, "Download completed and written to " + this.DownloadedFile_Path);
				if (this.AfterDownload != null) {
					// AfterDownload runs synchronously on the GUI thread and must be done with the
					// file, since it is deleted right after.
					this.Invoke(new Action(() => {
						this.AfterDownload(this.DownloadedFile_Path);
					}));
				}

				// Delete downloaded File
				if (File.Exists(this.DownloadedFile_Path)) {
					File.Delete(this.DownloadedFile_Path);
				}
				// Only set after the file is handled and deleted, so the success marks never
				// appear for a failed download.
				this.IsFinished = true;

				if (this.Finished != null) {
					this.Finished(this, null);
				}
			}
		}

		/// <summary>
		/// Gets an action tu updating without any user input and without showing the update step
		/// </summary>
		/// <returns>An action ready to perfom the default update mechanism for this specific step</returns>
		public Action getDefaultAction() {
			return () => {
				// invoke in form thread
				this.Invoke(new Action(() => {
					this.b_downloadNow_Click(this, null);
				}));
			};
		}

		protected override void Dispose(bool disposing) {
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.label1 = new Label();
			this.l_heading = new Label();
			this.rtb_InfoText = new RichTextBox();
			this.b_downloadNow = new Button();
			this.label2 = new Label();
			this.progressBar1 = new ProgressBar();
			this.l_pluginName = new Label();
			this.l_UpdateSuccessful = new Label();
			this.pb_Updatesuccessful = new PictureBox();
			((ISupportInitialize)this.pb_Updatesuccessful).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(4, 50);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(99, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Update information:";
			// 
			// l_heading
			// 
			this.l_heading.AutoSize = true;
			this.l_heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.l_heading.Location = new System.Drawing.Point(3, 9);
			this.l_heading.Name = "l_heading";
			this.l_heading.Size = new System.Drawing.Size(150, 20);
			this.l_heading.TabIndex = 2;
			this.l_heading.Text = "Update available for";
			// 
			// rtb_InfoText
			// 
			this.rtb_InfoText.Location = new System.Drawing.Point(7, 66);
			this.rtb_InfoText.Name = "rtb_InfoText";
			this.rtb_InfoText.ReadOnly = true;
			this.rtb_InfoText.Size = new System.Drawing.Size(425, 209);
			this.rtb_InfoText.TabIndex = 3;
			this.rtb_InfoText.Text = "";
			// 
			// b_downloadNow
			// 
			this.b_downloadNow.Location = new System.Drawing.Point(310, 288);
			this.b_downloadNow.Name = "b_downloadNow";
			this.b_downloadNow.Size = new System.Drawing.Size(122, 23);
			this.b_downloadNow.TabIndex = 1;
			this.b_downloadNow.Text = "download now";
			this.b_downloadNow.UseVisualStyleBackColor = true;
			this.b_downloadNow.Click += new EventHandler(this.b_downloadNow_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(4, 293);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(101, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "Download progress:";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(111, 288);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(193, 23);
			this.progressBar1.TabIndex = 4;
			// 
			// l_pluginName
			// 
			this.l_pluginName.AutoSize = true;
			this.l_pluginName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.l_pluginName.Location = new System.Drawing.Point(159, 9);
			this.l_pluginName.Name = "l_pluginName";
			this.l_pluginName.Size = new System.Drawing.Size(85, 20);
			this.l_pluginName.TabIndex = 8;
			this.l_pluginName.Text = "EXAMPLE";
			// 
			// l_UpdateSuccessful
			// 
			this.l_UpdateSuccessful.AutoSize = true;
			this.l_UpdateSuccessful.Location = new System.Drawing.Point(84, 333);
			this.l_UpdateSuccessful.Name = "l_UpdateSuccessful";
			this.l_UpdateSuccessful.Size = new System.Drawing.Size(97, 13);
			this.l_UpdateSuccessful.TabIndex = 14;
			this.l_UpdateSuccessful.Text = "Update successfull";
			this.l_UpdateSuccessful.Visible = false;
			// 
			// pb_Updatesuccessful
			// 
			this.pb_Updatesuccessful.Image = Resources.okSign;
			this.pb_Updatesuccessful.Location = new System.Drawing.Point(23, 320);
			this.pb_Updatesuccessful.Name = "pb_Updatesuccessful";
			this.pb_Updatesuccessful.Size = new System.Drawing.Size(39, 39);
			this.pb_Updatesuccessful.TabIndex = 13;
			this.pb_Updatesuccessful.TabStop = false;
			this.pb_Updatesuccessful.Visible = false;
			// 
			// Update_GUI
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.l_UpdateSuccessful);
			this.Controls.Add(this.pb_Updatesuccessful);
			this.Controls.Add(this.b_downloadNow);
			this.Controls.Add(this.l_pluginName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.rtb_InfoText);
			this.Controls.Add(this.l_heading);
			this.Controls.Add(this.label1);
			this.Name = "Update_GUI";
			this.Size = new System.Drawing.Size(435, 375);
			((ISupportInitialize)this.pb_Updatesuccessful).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
    }
}
