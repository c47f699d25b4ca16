/*
 * Shows the stream qualities of the selected playlist entry in a drop-down and lets the user
 * change them through queued commands. On load it subscribes to the playlist manager's selection
 * event and to the current playlist's quality-changed event, and both lead into showQualities on
 * the UI thread. showQualities filters the qualities by window settings read from MainSettings and
 * keeps the stream's selected quality in the list whenever any qualities exist. A new pick
 * enqueues a ChangeQuality command; its Finished handler either re-applies the pick on Linux or
 * informs the user and queues a revert. The settings button builds a new context menu on each
 * click, which toggles the same filter settings and refreshes the list.
 */
using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Model;
using Message = TeltaVo.Model.Message;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    public partial class QualitySelector : UserControl
    {
        /// <summary>
        /// Assigning the field directly changes the stream without rebuilding the list; assigning
        /// through the property rebuilds it.
        /// </summary>
        private StreamInformation streamInformation;
        /// <summary>
        /// The field is assigned at once on the calling thread; from a non-UI thread the refresh is
        /// posted with BeginInvoke, so the setter returns before the list is rebuilt.
        /// </summary>
        public StreamInformation StreamInformation
        {
            get { return streamInformation; }
            set
            {
                streamInformation = value;
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        showQualities();
                    }));
                }
                else
                    showQualities();
            }
        }

        private bool _darkmode = false;
        public bool UseDarkmode
        {
            get {return _darkmode;}
            set
            {
                // Returns early when the value is unchanged, so setting the same mode twice does
                // not repaint the colors.
                if (_darkmode == value)
                    return;
                
                b_settings.UseDarkmode = value;
                if (value)
                {
                    // Dark mode uses the WindowSettings palette, and light mode goes back to the
                    // system control colors.
                    this.BackColor = WindowSettings.BackgroundColor_Dark;
                    this.ForeColor = WindowSettings.ForegroundColor_Dark;
                }
                else
                {
                    this.BackColor = SystemColors.Control;
                    this.ForeColor = SystemColors.ControlText;
                }
                cb_streamQuality.UseDarkmode = value;
                // The flag is stored only after the button, the control colors and the combo box
                // have all been switched.
                _darkmode = value;
            }
        }

        public QualitySelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selection handler from the main window's playlist manager. A null entry disables both
        /// controls and clears only the field, so showQualities does not run. Otherwise Invoke
        /// blocks the caller until the UI thread has enabled the button and set the property, which
        /// rebuilds the list.
        /// </summary>
        private void playlistManager1_SelectionChanged(PlaylistEntry entry)
        {
            if (entry == null)
            {
                b_settings.Enabled = false;
                cb_streamQuality.Enabled = false;
                streamInformation = null;
            }
            else
                this.Invoke(new Action(() =>
                {
                    b_settings.Enabled = true;
                    StreamInformation = entry.StreamInformation;
                }));
        }

        /// <summary>
        /// Looks up the resolver plugin named by the stream through PluginFactory, casts it to
        /// URLResolverPlugin, and passes it the current selection.
        /// </summary>
        private void b_setAsDefault_Click(object sender, EventArgs e)
        {
            if (StreamInformation != null)
            {
                ((URLResolverPlugin)(PluginFactory.getInstance().getPluginInstance(StreamInformation.ResolverName))).setAsDefault(StreamInformation.SelectedQuality);
            }
        }

        
        /// <summary>
        /// Displays the available qualities in the listbox.
        /// </summary>
        private void showQualities()
        {
            // The list is cleared first so that each call rebuilds it from scratch.
            cb_streamQuality.Items.Clear();
            if (StreamInformation != null)
            {
                // The filter flags are read fresh on every call, so a toggle made in the context
                // menu takes effect on the next rebuild.
                var filteredList = QualityEntry.FilterQualityEntries(StreamInformation.AvailableQualities, MainSettings.getCurrent().WindowSettings.ShowAllQualities, MainSettings.getCurrent().WindowSettings.Qualities_HideVideoOnly, MainSettings.getCurrent().WindowSettings.Qualities_HideAudioOnly, MainSettings.getCurrent().WindowSettings.Qualities_HideCustom, MainSettings.getCurrent().WindowSettings.Qualities_HideRedundant);

                // If the filters hide everything, the full list is used instead. For example, 3
                // available qualities that are all hidden still show all 3. With no qualities at
                // all the box stays empty.
                if (filteredList.Count <= 0)
                {
                    // filtered qualities are empty
                    if (StreamInformation.AvailableQualities.Count <= 0)
                    {
                        cb_streamQuality.ResumeLayout();
                        return;
                    }

                    // display at least available qualities
                    filteredList = StreamInformation.AvailableQualities;
                }
                cb_streamQuality.Items.AddRange(filteredList.ToArray());

                // Contains and IndexOf compare items with Equals, so the selected entry is
                // preselected only if it matches a listed item that way.
                if (cb_streamQuality.Items.Contains(StreamInformation.SelectedQuality))
                {
                    // selected quality can be found in the displayed qualities
                    int index = cb_streamQuality.Items.IndexOf(StreamInformation.SelectedQuality);
                    cb_streamQuality.SelectedIndex = index; // select automatically selected quality
                }
                else
                {
                    // A selected quality hidden by the filters is put at the top so the box still
                    // shows the real selection. With 2 filtered items, the box then holds 3 and
                    // index 0 is selected.
                    cb_streamQuality.Items.Insert(0, StreamInformation.SelectedQuality);
                    cb_streamQuality.SelectedIndex = 0;
                }
                // A single entry leaves nothing to choose, so the box is disabled.
                cb_streamQuality.Enabled = cb_streamQuality.Items.Count > 1;
            }
        }

        /// <summary>
        /// Triggered when a new quality is selected in the combobox.
        /// Changes the selected quality.
        /// Reverts, if the quality is not available.
        /// </summary>
        private void cb_streamQuality_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both checks are used because DesignMode alone is not set during construction or for
            // nested controls in the designer.
            if (this.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            if (StreamInformation == null)
                return;

            QualityEntry chosenQuality = (QualityEntry)((ComboBox)sender).SelectedItem;
            QualityEntry oldQuality = StreamInformation.SelectedQuality;
            // Selecting the entry that already is the stream's SelectedQuality, as showQualities
            // does when it fills the box, stops here and queues no command.
            if (oldQuality == chosenQuality)
                return;

            //  control which qualities are available and set the new quality
            ChangeQuality command = new ChangeQuality(StreamInformation, chosenQuality);
            // The handler is declared as null first so the lambda can refer to itself and
            // unsubscribe after the first Finished event.
            EventHandler<object> comFinish = null;
            comFinish = new EventHandler<object>((s, exception) =>
            {
                command.Finished -= comFinish;
                // A null ErrorWhileChanging means the command succeeded.
                if (command.ErrorWhileChanging == null)
                {     // quality available                    
                     
                    if (LansaRio.Common.RunningOnLinux)
                    {
                        // There is a display bug: The combobox does not update the text,
                        // which leads to a combobox with the wrong displayed quality.
                        Task.Run(() =>
                        {
                            // The wait runs on a pool thread, and the reselection is posted back
                            // to the UI thread with BeginInvoke.
                            System.Threading.Thread.Sleep(100);
                            this.BeginInvoke(new Action(() => ((ComboBox)sender).SelectedItem = chosenQuality));
                        });
                    }
                }
                else
                {  // quality not available
                    // On failure the user sees the chosen entry's ToString text. A second
                    // ChangeQuality back to oldQuality is then queued, with no Finished handler,
                    // so its outcome is not checked here.
                    Console.WriteLine("Error occured while changing quality: " + command.ErrorWhileChanging);
                    MainController.getInstance().informUser(new Message("Quality not available", "The chosen quality '" + chosenQuality.ToString() + "' is not available.", Message.MessageType.Error));

                    // reverts to old quality
                    MainController.getInstance().commandQueue.enqueueCommand(new ChangeQuality(StreamInformation, oldQuality));
                }
            });
            // The handler is attached before the command is queued, so it is in place before the
            // command can run.
            command.Finished += comFinish;
            MainController.getInstance().commandQueue.enqueueCommand(command);
        }

        private void QualitySelector_Load(object sender, EventArgs e)
        {
            // At design time there is no main window or controller to subscribe to.
            if (this.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            MainWindow.WindowInstance.playlistManager1.SelectionChanged += playlistManager1_SelectionChanged;
            MainController.getInstance().playlistController.CurrentPlaylist.SelectedQualityChanged += CurrentPlaylist_SelectedQualityChanged;
        }

        private void CurrentPlaylist_SelectedQualityChanged(PlaylistEntry obj)
        {
            // Refreshes only when the changed entry's stream is the same object as the one shown.
            // BeginInvoke posts the refresh to the UI thread.
            if (obj.StreamInformation == streamInformation)
            {
                this.BeginInvoke(new Action(() =>
                {
                    showQualities();
                }));
            }
        }

        /// <summary>
        /// Displays settings about the quality selector
        /// </summary>
        private void b_settings_Click(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            // The point is relative to the button. The button sits at (0,0) with a height of 24,
            // so Bounds.Bottom is 24 and the menu opens just below it.
            createContextMenu().Show(btn, new Point(0, btn.Bounds.Bottom));
        }

        /// <summary>
        /// Fills the context menu strip
        /// </summary>
        private ContextMenuStrip createContextMenu()
        {
            // A new menu is built on each click, so the checked and enabled states always match
            // the current settings.
            ContextMenuStrip menuStrip = new ContextMenuStrip();
            menuStrip.Renderer = new CustomMenuItemRender(this.UseDarkmode);

            // Each toggle flips its setting in MainSettings and then rebuilds the list straight
            // away.
            ToolStripMenuItem tsmi_showAll = new ToolStripMenuItem("show all qualities", null, (object sender, EventArgs ev) =>
            {
                MainSettings.getCurrent().WindowSettings.ShowAllQualities = !MainSettings.getCurrent().WindowSettings.ShowAllQualities;
                showQualities();

            });
            tsmi_showAll.Checked = MainSettings.getCurrent().WindowSettings.ShowAllQualities;
            menuStrip.Items.Add(tsmi_showAll);

            ToolStripMenuItem tsmi_hideVideo = new ToolStripMenuItem("hide video only qualities", null, (object sender, EventArgs ev) =>
            {
                MainSettings.getCurrent().WindowSettings.Qualities_HideVideoOnly = !MainSettings.getCurrent().WindowSettings.Qualities_HideVideoOnly;
                showQualities();
            });
            tsmi_hideVideo.Checked = MainSettings.getCurrent().WindowSettings.Qualities_HideVideoOnly;
            // The hide options are greyed out while show all qualities is checked.
            tsmi_hideVideo.Enabled = !MainSettings.getCurrent().WindowSettings.ShowAllQualities;
            menuStrip.Items.Add(tsmi_hideVideo);

            ToolStripMenuItem tsmi_hideAudio = new ToolStripMenuItem("hide audio only qualities", null, (object sender, EventArgs ev) =>
            {
                MainSettings.getCurrent().WindowSettings.Qualities_HideAudioOnly = !MainSettings.getCurrent().WindowSettings.Qualities_HideAudioOnly;
                showQualities();
            });
            tsmi_hideAudio.Checked = MainSettings.getCurrent().WindowSettings.Qualities_HideAudioOnly;
            tsmi_hideAudio.Enabled = !MainSettings.getCurrent().WindowSettings.ShowAllQualities;
            menuStrip.Items.Add(tsmi_hideAudio);

            ToolStripMenuItem tsmi_hideCustom = new ToolStripMenuItem("hide custom qualities", null, (object sender, EventArgs ev) =>
            {
                MainSettings.getCurrent().WindowSettings.Qualities_HideCustom = !MainSettings.getCurrent().WindowSettings.Qualities_HideCustom;
                showQualities();
            });
            tsmi_hideCustom.Checked = MainSettings.getCurrent().WindowSettings.Qualities_HideCustom;
            tsmi_hideCustom.Enabled = !MainSettings.getCurrent().WindowSettings.ShowAllQualities;
            menuStrip.Items.Add(tsmi_hideCustom);

            ToolStripMenuItem tsmi_hideRedundant = new ToolStripMenuItem("hide redundant qualities", null, (object sender, EventArgs ev) =>
            {
                MainSettings.getCurrent().WindowSettings.Qualities_HideRedundant = !MainSettings.getCurrent().WindowSettings.Qualities_HideRedundant;
                showQualities();
            });
            tsmi_hideRedundant.Checked = MainSettings.getCurrent().WindowSettings.Qualities_HideRedundant;
            tsmi_hideRedundant.Enabled = !MainSettings.getCurrent().WindowSettings.ShowAllQualities;
            menuStrip.Items.Add(tsmi_hideRedundant);

            menuStrip.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem tsmi_showEasyNames = new ToolStripMenuItem("display simple names", null, (object sender, EventArgs ev) =>
            {
                MainSettings.getCurrent().WindowSettings.Qualities_ShowEasyNames = !MainSettings.getCurrent().WindowSettings.Qualities_ShowEasyNames;
                // A null DisplayMember makes the combo box show each item's ToString text instead
                // of SimpleName.
                cb_streamQuality.DisplayMember = MainSettings.getCurrent().WindowSettings.Qualities_ShowEasyNames ? "SimpleName" : null;
                showQualities();
            });
            tsmi_showEasyNames.Checked = MainSettings.getCurrent().WindowSettings.Qualities_ShowEasyNames;
            menuStrip.Items.Add(tsmi_showEasyNames);

            ToolStripMenuItem tsmi_default = new ToolStripMenuItem("set selected quality as default", null, (object sender, EventArgs ev) =>
            {
                ((URLResolverPlugin)(PluginFactory.getInstance().getPluginInstance(StreamInformation.ResolverName))).setAsDefault(StreamInformation.SelectedQuality);
            });
            // Disabled when no stream is shown, because the click handler reads StreamInformation
            // without a null check.
            tsmi_default.Enabled = StreamInformation != null;
            menuStrip.Items.Add(tsmi_default);
            return menuStrip;
        }
    }
}
