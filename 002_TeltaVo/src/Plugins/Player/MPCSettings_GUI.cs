/*
 * Edits an MPCSettings object through a WinForms user control. The Settings setter loads each
 * stored value into the controls, and each control's change handler writes its value straight back
 * into that same object, so nothing is copied or applied later. The ignoreChange flag is raised
 * around some programmatic assignments so that the affected handlers skip their write-back or
 * their reset of the window rectangle. Settings must be assigned before any handler runs, because
 * the handlers dereference mpcSettings without a null check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LansaRio.Devices;
using TeltaVo.View.Components;

namespace TeltaVo.Plugins.Player
{
    public partial class MPCSettings_GUI : SettingsGUI
    {
        private MPCSettings mpcSettings;
        private bool ignoreChange;

        public MPCSettings_GUI()
        {
            InitializeComponent();
            ParentChanged += MPVSettings_GUI_ParentChanged;
        }

        /// <summary>
        /// Detaches itself the first time the control sits on a form; apart from that it takes no
        /// action.
        /// </summary>
        private void MPVSettings_GUI_ParentChanged(object sender, EventArgs e)
        {
            if (ParentForm != null)
            {
                ParentChanged -= MPVSettings_GUI_ParentChanged;
            }
        }

        public override object Settings
        {
            get { return mpcSettings; }
            set
            {
                // Assigned before any control is touched, because the assignments below raise
                // change handlers that write into mpcSettings.
                mpcSettings = (MPCSettings) value;
                SuspendLayout();
                tb_executablePath.Text = mpcSettings.ExecutablePath;
                cb_AlwaysOnTop.Checked = mpcSettings.AlwaysOnTop;
                cb_useCustomSettings.Checked = mpcSettings.UseCustomWindowSettings;
                // CheckedChanged fires only when the value changes, and the box starts unchecked,
                // so a false setting would never reach the handler that hides the group; hence the
                // explicit hide.
                if (!mpcSettings.UseCustomWindowSettings)
                {
                    groupBox1.Visible = false;
                }
                cb_customAudioSettings.Checked = mpcSettings.UseCustomAudioSettings;
                // Same reason as the window group: an unchanged false value raises no
                // CheckedChanged, so the loudness controls are hidden here.
                if (!mpcSettings.UseCustomAudioSettings)
                {
                    nud_Loudness.Visible = false;
                    label6.Visible = false;
                }
                cb_closeOnBufferFail.Checked = mpcSettings.CloseOnCancelBuffer;
                // The enum's integer value is used as a list index, so enum values must run 0, 1,
                // 2… in the order Enum.GetNames returns them, or the wrong entry (or an exception)
                // results.
                addWindowModes((int) mpcSettings.windowState);
                addWindowProfiles((int)mpcSettings.windowProfile);
                // NumericUpDown throws if the value lies outside its range, here 0 to 200.
                nud_Loudness.Value = mpcSettings.Loudness;
                addAudioDevices(mpcSettings.AudioDevice);

                if (mpcSettings.advancedSettings != null)
                {
                    // Entries are joined with a space. The text box writes back a single
                    // entry, so a loaded list of several becomes one on the next edit.
                    var advSettings = "";
                    foreach (string a in mpcSettings.advancedSettings)
                    {
                        advSettings += (advSettings.Length > 0 ? " " : "") + a;
                    }
                    ignoreChange = true;
                    tb_advancedSettings.Text = advSettings;
                    ignoreChange = false;
                }
                
                rectangleSelector1.SelectedRectangle = new Rectangle(mpcSettings.WindowX, mpcSettings.WindowY,
                    mpcSettings.WindowWidth, mpcSettings.WindowHeight);
                // A value of -1 in all four fields means no custom window; example: (-1,-1,-1,-1)
                // leaves the box unchecked and the selector hidden, while (-1,0,-1,-1) checks it.
                var useCustomWs = mpcSettings.WindowX != -1 || mpcSettings.WindowY != -1 || 
                    mpcSettings.WindowWidth != -1 || mpcSettings.WindowHeight != -1;
                // The rectangle is saved and reapplied around the checkbox change, and
                // ignoreChange stops the handler from replacing the loaded rectangle with its
                // 600x300 or all -1 default.
                var curr = rectangleSelector1.SelectedRectangle;
                ignoreChange = true;
                cb_UseCustomWindowPosition.Checked = useCustomWs;
                ignoreChange = false;
                rectangleSelector1.SelectedRectangle = curr;
                ResumeLayout(false);
            }
        }

        private void addWindowModes(int selectionIndex = 0)
        {
            cb_windowMode.Items.Clear();
            cb_windowMode.Items.AddRange(Enum.GetNames(typeof(MPCSettings.WindowState)));
            cb_windowMode.SelectedIndex = selectionIndex;
        }

        private void addWindowProfiles(int selectionIndex = 0)
        {
            cb_windowProfile.Items.Clear();
            cb_windowProfile.Items.AddRange(Enum.GetNames(typeof(MPCSettings.WindowProfile)));
            cb_windowProfile.SelectedIndex = selectionIndex;
        }
        private void addAudioDevices(int selected = 0)
        {
            // AudioDevice is 1-based. With two connected devices the list holds six entries
            // (default, two DirectSound, three renderers); AudioDevice 3 selects "3. DirectSound
            // 2", and AudioDevice 7 gives index 6, which is out of range and falls back to 0.
            var selIdx = selected - 1; // reserve 0 for default device
            cb_SoundDevice.Items.Clear();
            cb_SoundDevice.Items.Add("1. default");
            var directSoundDeviceCount = SoundDevices.AudioDeviceinfos
                .Where(dev => dev.IsConnected)
                .Count();
            for (int i = 0; i < directSoundDeviceCount; i++)
            {
                cb_SoundDevice.Items.Add($"{i + 2}. DirectSound {i + 1}");
            }
            cb_SoundDevice.Items.Add($"{directSoundDeviceCount + 2}. Null Audio renderer (Any)");
            cb_SoundDevice.Items.Add($"{directSoundDeviceCount + 3}. Null Audio renderer (Uncompressed)");
            cb_SoundDevice.Items.Add($"{directSoundDeviceCount + 4}. MPC Audio Renderer");
            if (selIdx > cb_SoundDevice.Items.Count - 1 || selIdx < 0)
            {
                selIdx = 0;
            }
            // Suppresses the write-back, so a stored out-of-range device number stays unchanged in
            // the settings until the user picks one.
            ignoreChange = true;
            cb_SoundDevice.SelectedIndex = selIdx;
            ignoreChange = false;
        }

        private void b_executablePath_Click(object sender, EventArgs e)
        {
            var nofd = new OpenFileDialog();
            nofd.Filter = "MPC-BE or MPC-HC|*.exe";
            if (nofd.ShowDialog(this) == DialogResult.OK)
            {
                tb_executablePath.Text = nofd.FileName;
            }
        }

        private void tb_executablePath_TextChanged(object sender, EventArgs e)
        {
            mpcSettings.ExecutablePath = tb_executablePath.Text;
        }

        private void cb_AlwaysOnTop_CheckedChanged(object sender, EventArgs e)
        {
            mpcSettings.AlwaysOnTop = cb_AlwaysOnTop.Checked;
        }

        private void cb_windowMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Relies on the same index-to-enum ordering as addWindowModes.
            mpcSettings.windowState = (MPCSettings.WindowState)cb_windowMode.SelectedIndex;
        }

        private void cb_windowProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            mpcSettings.windowProfile = (MPCSettings.WindowProfile)cb_windowProfile.SelectedIndex;
        }

        private void cb_UseCustomWindowPosition_CheckedChanged(object sender, EventArgs e)
        {
            if (cb_UseCustomWindowPosition.Checked)
            {
                if (!ignoreChange)
                {
                    // Only a user click applies this default rectangle; during loading the stored
                    // rectangle is kept.
                    rectangleSelector1.SelectedRectangle = new Rectangle(0, 0, 600, 300);
                }
                rectangleSelector1.Visible = true;
            }
            else
            {
                if (!ignoreChange)
                {
                    // All -1 marks the window position and size as unset, matching the check in
                    // the Settings setter.
                    rectangleSelector1.SelectedRectangle = new Rectangle(-1, -1, -1, -1);
                }
                rectangleSelector1.Visible = false;
            }
        }

        private void nud_Loudness_ValueChanged(object sender, EventArgs e)
        {
            mpcSettings.Loudness = (int) nud_Loudness.Value;
        }

        private void cb_SoundDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreChange) return;
            // Adds 1 to convert back to the 1-based numbering that addAudioDevices subtracts on
            // load.
            mpcSettings.AudioDevice = cb_SoundDevice.SelectedIndex + 1;
        }

        private void tb_advancedSettings_TextChanged(object sender, EventArgs e)
        {
            if (ignoreChange) return;
            if (string.IsNullOrWhiteSpace(tb_advancedSettings.Text))
            {
                // Blank or whitespace text stores null, so the loader then leaves the text box
                // alone.
                mpcSettings.advancedSettings = null;
            }
            else
            {
                // The whole text becomes one entry, spaces included; it is not split into separate
                // parameters.
                mpcSettings.advancedSettings = new List<string>
                {tb_advancedSettings.Text};
            }  
        }

        private void rectangleSelector1_ValueChanged(object sender, Rectangle e)
        {
            mpcSettings.WindowX = e.X;
            mpcSettings.WindowY = e.Y;
            mpcSettings.WindowWidth = e.Width;
            mpcSettings.WindowHeight = e.Height;
        }

        private void cb_closeOnBufferFail_CheckedChanged(object sender, EventArgs e)
        {
            mpcSettings.CloseOnCancelBuffer = cb_closeOnBufferFail.Checked;
        }

        private void cb_useCustomSettings_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the group's visibility and the stored flag in step on every toggle.
            groupBox1.Visible = cb_useCustomSettings.Checked;
            mpcSettings.UseCustomWindowSettings = cb_useCustomSettings.Checked;
        }

        private void cb_customAudioSettings_CheckedChanged(object sender, EventArgs e)
        {
            nud_Loudness.Visible = cb_customAudioSettings.Checked;
            label6.Visible = cb_customAudioSettings.Checked;
            mpcSettings.UseCustomAudioSettings = cb_customAudioSettings.Checked;
        }
    }
}
