/*
 * A settings control that binds a Youtube_DLSettings object to its text box, combo box and check
 * boxes in both directions. Assigning Settings copies the values into the controls through
 * refreshValues while ignoreChange is set, so the change events this raises do not write
 * half-updated values back. After that, every control event calls setValues, which copies all
 * control values into the settings object at once. The speed-test button measures throughput and
 * picks a default quality from it, and that choice is saved through the same event path.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.Plugins.URLResolver
{
    public partial class YoutubeDL_SettingsGUI : View.Components.SettingsGUI
    {
        /// <summary>
        /// True only while refreshValues fills the controls; setValues does nothing while it is
        /// set.
        /// </summary>
        bool ignoreChange = false;

        public override object Settings {
            get {
                return this.ytdl_Settings;
            }
            set {
                // Throws InvalidCastException if the value is not a Youtube_DLSettings.
                this.ytdl_Settings = (Youtube_DLSettings)value;
                refreshValues();
            }
        }
        
        Youtube_DLSettings ytdl_Settings;

        public YoutubeDL_SettingsGUI()
        {
            InitializeComponent();
            // The license manager is read only at run time. Without a full license the
            // DASH-for-livestreams option stays disabled.
            if (!DesignMode)
            {
                cb_add_live_dash.Enabled = Controller.MainController.licenseManagment.HasFullLicense;
            } 
			
        }

        void refreshValues()
        {
            ignoreChange = true;
            tb_executablePath.Text = ytdl_Settings.ExecutablePath;

            // An unknown stored quality shows as "720" in the combo box. The setting itself is not
            // changed here because ignoreChange is set, so it is written only with the next user
            // change.
            if (cb_defaultQuality.Items.Contains(ytdl_Settings.DefaultQuality))
            {
                cb_defaultQuality.SelectedItem = ytdl_Settings.DefaultQuality;
            }
            else
            {
                cb_defaultQuality.SelectedItem = "720";
            }
            cb_keepUpdated.Checked = ytdl_Settings.KeepUpToDate;
            cb_AddDTToStreamnames.Checked = ytdl_Settings.AddStartingDateTimeToStreamNames;
            cb_prependDTToStreamTitles.Checked = ytdl_Settings.PrependDateTimeToStreamNames;
            cb_appendDescriptionToTitle.Checked = ytdl_Settings.AddDescriptionToTwitchStreamTitle;

          
            cb_add_live_dash.Checked = ytdl_Settings.AddDashQualtiesForLivestreams;

            ignoreChange = false;
        }

        void setValues()
        {
            if(!ignoreChange)
            {
                ytdl_Settings.ExecutablePath = tb_executablePath.Text;
                // ytdl_Settings must have been assigned before any control event fires, because it
                // is dereferenced here.
                ytdl_Settings.DefaultQuality = cb_defaultQuality.SelectedItem.ToString();
                ytdl_Settings.KeepUpToDate = cb_keepUpdated.Checked;
                ytdl_Settings.AddStartingDateTimeToStreamNames = cb_AddDTToStreamnames.Checked;
                ytdl_Settings.PrependDateTimeToStreamNames = cb_prependDTToStreamTitles.Checked;
                ytdl_Settings.AddDescriptionToTwitchStreamTitle = cb_appendDescriptionToTitle.Checked;
                ytdl_Settings.AddDashQualtiesForLivestreams = cb_add_live_dash.Checked;
            }
        }

        private void b_executablePath_Click(object sender, EventArgs e)
        {
            OpenFileDialog o = new OpenFileDialog();
            // The filter only shows files with exactly that name. Setting the text below raises
            // TextChanged, which saves the chosen path.
            o.Filter = "youtube-dl.exe|youtube-dl.exe";
            if(o.ShowDialog(this) == DialogResult.OK)
            {
                tb_executablePath.Text = o.FileName;
            }
        }

        private void tb_executablePath_TextChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_defaultQuality_SelectedIndexChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_keepUpdated_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_AddDTToStreamnames_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_appendDescriptionToTitle_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_add_live_dash_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_prependDTToStreamTitles_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void b_findFittingQuality_Click(object sender, EventArgs e)
        {
            // Runs InternetSpeedTestDialog modally and on top against a fixed sample video
            // address.
            View.Dialogs.InternetSpeedTestDialog internetSpeedTestDialog = new View.Dialogs.InternetSpeedTestDialog("https://www.sample-videos.com/video123/mp4/720/big_buck_bunny_720p_10mb.mp4", true);
            internetSpeedTestDialog.TopMost = true;
            DialogResult dialogResult = internetSpeedTestDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                // The result is divided by 1024 with integer division and compared to the
                // thresholds in order. For example, a result of 307200 gives 300, which is not
                // below 220 but is below 370, so "720" is chosen. From 740 upward "best" is
                // chosen, so "1440" is never picked here. Setting SelectedItem raises
                // SelectedIndexChanged, which stores the choice.
                long kiloByte = internetSpeedTestDialog.Result / 1024;
                if (kiloByte < 50)
                {
                    cb_defaultQuality.SelectedItem = "144";
                }
                else if(kiloByte < 100)
                {
                    cb_defaultQuality.SelectedItem = "240";
                }
                else if(kiloByte < 150)
                {
                    cb_defaultQuality.SelectedItem = "360";
                }
                else if(kiloByte < 220)
                {
                    cb_defaultQuality.SelectedItem = "480";
                }
                else if(kiloByte < 370)
                {
                    cb_defaultQuality.SelectedItem = "720";
                }
                else if (kiloByte < 740)
                {
                    cb_defaultQuality.SelectedItem = "1080";
                }
                else
                {
                    cb_defaultQuality.SelectedItem = "best";
                }
            }
        }
    }
}
