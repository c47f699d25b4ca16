/*
 * Edits an MPVSettings object in place through a WinForms settings panel. Assigning Settings
 * stores the object and fills every control from it. Each control's change handler then writes its
 * value straight back, so the object returned by Settings always reflects the current controls.
 * Screen and audio lists are rebuilt from the attached monitors and sound devices on each load.
 * The label showing which monitor this panel is on is updated at construction and whenever the
 * hosting form moves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TeltaVo.View.Components;
using LansaRio.Devices;

namespace TeltaVo.Plugins.Player
{
    public partial class MPVSettings_GUI : SettingsGUI
    {
        /// <summary>
        /// The object being edited; handlers dereference it, so Settings must be assigned before
        /// the user can change any control.
        /// </summary>
        private MPVSettings mpvSettings;
        /// <summary>
        /// Set while loading so the custom-position checkbox handler keeps the loaded rectangle
        /// instead of resetting it to a default.
        /// </summary>
        private bool ignoreChange = false;

        public MPVSettings_GUI()
        {
            InitializeComponent();
            this.ParentChanged += MPVSettings_GUI_ParentChanged;
            // On Linux the executable path row is hidden, so ExecutablePath keeps whatever value
            // was loaded.
            if (LansaRio.Common.RunningOnLinux)
            {
                this.tb_executablePath.Visible = false;
                this.b_executablePath.Visible = false;
                this.label1.Visible = false;
            }
            this.showCurrentMonitor();
        }

        /// <summary>
        /// Waits until the control sits inside a form, then unsubscribes so the form's Move handler
        /// is attached only once.
        /// </summary>
        private void MPVSettings_GUI_ParentChanged(object sender, EventArgs e)
        {
            if (this.ParentForm != null)
            {
                this.ParentChanged -= MPVSettings_GUI_ParentChanged;
                this.ParentForm.Move += (se, ev) => { showCurrentMonitor(); };
            }
        }

        public override object Settings
        {
            get
            {
                return mpvSettings;
            }
            set
            {
                // Assigned before any control is touched, because setting control values fires the
                // change handlers, which write into this object.
                mpvSettings = (MPVSettings)value;
                this.SuspendLayout();

                this.tb_executablePath.Text = mpvSettings.ExecutablePath;
                this.cb_AlwaysOnTop.Checked = mpvSettings.AlwaysOnTop;
                this.addWindowModes(mpvSettings.windowState.ToString());
                // NumericUpDown only accepts 0 to 200 here, so a stored loudness outside that
                // range makes this assignment throw.
                nud_Loudness.Value = mpvSettings.Loudness;
                this.addScreens(mpvSettings.Screen);
                this.addAudioDevices(mpvSettings.AudioDevice);
                if (mpvSettings.advancedSettings != null)
                {
                    string advancedSettings = "";
                    // The entries are joined with a space. Saving writes the whole text back as one
                    // entry, which MPV appends to the command line the same way.
                    foreach(string setting in mpvSettings.advancedSettings)
                    {
                        if (advancedSettings.Length > 0)
                        {
                            advancedSettings += " ";
                        }
                        advancedSettings += setting;
                    }
                    this.tb_advancedSettings.Text = advancedSettings;
                }
                this.rectangleSelector1.SelectedRectangle = new System.Drawing.Rectangle(mpvSettings.WindowX, mpvSettings.WindowY, mpvSettings.WindowWidth, mpvSettings.WindowHeight);
                // Any coordinate other than -1 counts as a custom layout: (-1,-1,-1,-1) leaves the
                // box unchecked, while (0,0,600,300) checks it.
                bool useCustomWindowSettings = mpvSettings.WindowX != -1 || mpvSettings.WindowY != -1 || mpvSettings.WindowWidth != -1 || mpvSettings.WindowHeight != -1;
                System.Drawing.Rectangle rect = this.rectangleSelector1.SelectedRectangle;
                // CheckedChanged fires only when the value actually differs, and with ignoreChange
                // set, its handler only toggles the selector's visibility.
                this.ignoreChange = true;
                this.cb_UseCustomWindowPosition.Checked = useCustomWindowSettings;
                this.ignoreChange = false;
                // Re-applies the loaded rectangle after the checkbox handler has run.
                this.rectangleSelector1.SelectedRectangle = rect;
                this.tb_CustomConfFile.Text = mpvSettings.CustomConfFile;
                this.cb_hideWindowFrame.Checked = mpvSettings.NoBorders;
                this.cb_UseHardwareDecoding.Checked = mpvSettings.UseHardwareDecoding;
                this.cb_perferOpenGL.Checked = mpvSettings.PreferOpenGLOutput;
                this.cb_CloseOnFinish.Checked = this.mpvSettings.CloseOnFinish;
                this.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Lists every WindowState name; the selection handler parses the chosen name back into the
        /// enum.
        /// </summary>
        private void addWindowModes(string selected = null)
        {
            this.cb_windowMode.Items.Clear();
            this.cb_windowMode.Items.AddRange(Enum.GetNames(typeof(MPVSettings.WindowState)));
            if (selected != null)
            {
                this.cb_windowMode.SelectedItem = selected;
            }
            else
            {
                this.cb_windowMode.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Index 0 is the literal "default", followed by monitor friendly names; a stored name that
        /// is not currently attached falls back to "default".
        /// </summary>
        private void addScreens(string selected = null)
        {
            this.cb_Screen.Items.Clear();
            this.cb_Screen.Items.Add("default");
            this.cb_Screen.Items.AddRange(ScreenDevices.GetAllMonitorsFriendlyNames().ToArray());
            string mainScreen = Screen.AllScreens[0].DeviceName;
            if (selected != null && cb_Screen.Items.Contains(selected))
            {
                this.cb_Screen.SelectedItem = selected;
            }
            else
            {
                this.cb_Screen.SelectedIndex = 0;
            }
        }

        private void addAudioDevices(string selected = null)
        {
            this.cb_SoundDevice.Items.Clear();
            this.cb_SoundDevice.Items.Add("default");
            var allDevices = SoundDevices.get_AudioDeviceinfos(false);
            // Only connected devices are offered, but the stored value is matched against all
            // devices below.
            this.cb_SoundDevice.Items.AddRange(allDevices.Where((dev) => { return dev.IsConnected; }).ToArray());
            LansaRio.Devices.SoundDevices.AudioDeviceInfo matching = null;
            if (selected != null)
            {
                // The stored value may be either a GUID or a device name.
                matching = allDevices.Find((device) => { return device.GUID == selected || device.Name == selected; });
            }
            if (matching != null)
            {
                if (matching.IsConnected == false)
                {
                    // A disconnected saved device is shown as a labelled copy with the same GUID,
                    // so keeping that selection still stores the original GUID.
                    matching = new SoundDevices.AudioDeviceInfo("[Not connected!] " + matching.Name, matching.Descprition, matching.GUID, matching.IsConnected);
                    this.cb_SoundDevice.Items.Add(matching);
                }
                this.cb_SoundDevice.SelectedItem = matching;
            }
            else
            {
                this.cb_SoundDevice.SelectedIndex = 0;
            }
        }

        private void showCurrentMonitor()
        {
            Screen currentScreen = Screen.FromControl(this);
            string monitorFriendlyName = ScreenDevices.DeviceFriendlyName(Screen.FromControl(this));
            // Skips the assignment when the name is unchanged, since this runs on every move of
            // the parent form.
            if (l_ScreenName.Text != monitorFriendlyName)
            {
                l_ScreenName.Text = monitorFriendlyName;
            }
        }

        private void b_executablePath_Click(object sender, EventArgs e)
        {
            OpenFileDialog dl = new OpenFileDialog();
            dl.Filter = "mpv.exe|mpv.exe";
            if (dl.ShowDialog(this) == DialogResult.OK)
            {
                // The chosen path reaches the settings through the text box's TextChanged handler.
                this.tb_executablePath.Text = dl.FileName;
            }
        }

        private void tb_executablePath_TextChanged(object sender, EventArgs e)
        {
            mpvSettings.ExecutablePath = this.tb_executablePath.Text;
        }

        private void cb_AlwaysOnTop_CheckedChanged(object sender, EventArgs e)
        {
            mpvSettings.AlwaysOnTop = this.cb_AlwaysOnTop.Checked;
        }

        private void cb_windowMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            mpvSettings.windowState = (MPVSettings.WindowState)Enum.Parse(typeof(MPVSettings.WindowState), this.cb_windowMode.SelectedItem.ToString());
            bool fullscreenAllMonitors = mpvSettings.windowState == MPVSettings.WindowState.FullScreenAllMonitors;
            bool fullScreen = mpvSettings.windowState == MPVSettings.WindowState.Fullscreen;
            // FullScreenAllMonitors disables the screen choice; either fullscreen mode also
            // disables custom position and size.
            cb_Screen.Enabled = !(fullscreenAllMonitors );
            this.cb_UseCustomWindowPosition.Enabled = !(fullscreenAllMonitors || fullScreen);
            this.rectangleSelector1.Enabled = !(fullscreenAllMonitors || fullScreen);
        }

        private void cb_Screen_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Choosing "default" stores that literal string, which addScreens matches again on the
            // next load.
            mpvSettings.Screen = this.cb_Screen.SelectedItem.ToString();
        }

        private void cb_UseCustomWindowPosition_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the box seeds a 600x300 window at 0,0; unchecking it writes all -1, the
            // value that means no custom layout.
            if (this.cb_UseCustomWindowPosition.Checked)
            {
                if (!ignoreChange)
                {
                    this.rectangleSelector1.SelectedRectangle = new Rectangle(0, 0, 600, 300);
                }
                this.rectangleSelector1.Visible = true;
            }
            else
            {
                if (!ignoreChange)
                {
                    this.rectangleSelector1.SelectedRectangle = new Rectangle(-1, -1, -1, -1);
                }
                this.rectangleSelector1.Visible = false;
            }
        }

        private void nud_Loudness_ValueChanged(object sender, EventArgs e)
        {
            mpvSettings.Loudness = (int)this.nud_Loudness.Value;
        }

        private void cb_SoundDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The "default" entry is a plain string, so the cast yields null and AudioDevice is
            // cleared.
            SoundDevices.AudioDeviceInfo selectedDev = this.cb_SoundDevice.SelectedItem as SoundDevices.AudioDeviceInfo;
            if (selectedDev == null)
            {
                mpvSettings.AudioDevice = null;
            }
            else
            {
                this.mpvSettings.AudioDevice = selectedDev.GUID;
            }
        }

        private void tb_advancedSettings_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only input clears the option; otherwise the whole text is stored as one
            // entry, e.g. "--mute --loop" becomes a single string.
            if (string.IsNullOrWhiteSpace(this.tb_advancedSettings.Text))
            {
                this.mpvSettings.advancedSettings = null;
            }
            else
            {
                this.mpvSettings.advancedSettings = new List<string>() { this.tb_advancedSettings.Text };
            }
        }

        private void rectangleSelector1_ValueChanged(object sender, Rectangle e)
        {
            // The four rectangle parts map directly to the stored window fields, including -1
            // values.
            this.mpvSettings.WindowX = e.X;
            this.mpvSettings.WindowY = e.Y;
            this.mpvSettings.WindowWidth = e.Width;
            this.mpvSettings.WindowHeight = e.Height;
        }

        private void cb_hideWindowFrame_CheckedChanged(object sender, EventArgs e)
        {
            this.mpvSettings.NoBorders = this.cb_hideWindowFrame.Checked;
        }

        private void b_SetCustomConf_Click(object sender, EventArgs e)
        {
            OpenFileDialog dl = new OpenFileDialog();
            // The file's path reaches the settings through tb_CustomConfFile's TextChanged
            // handler.
            dl.Filter = "*.conf|*.conf";
            if (dl.ShowDialog(this) == DialogResult.OK)
            {
                this.tb_CustomConfFile.Text = dl.FileName;
            }
        }

        private void tb_CustomConfFile_TextChanged(object sender, EventArgs e)
        {
            // An empty or whitespace-only path is stored as null rather than an empty string.
            if (string.IsNullOrWhiteSpace(this.tb_CustomConfFile.Text))
            {
                this.mpvSettings.CustomConfFile = null;
            }
            else
            {
                this.mpvSettings.CustomConfFile = this.tb_CustomConfFile.Text;
            }
        }

        private void cb_UseHardwareDecoding_CheckedChanged(object sender, EventArgs e)
        {
            this.mpvSettings.UseHardwareDecoding = this.cb_UseHardwareDecoding.Checked;
            // The OpenGL option is enabled only while hardware decoding is on, but its stored
            // value is kept when it is disabled.
            this.cb_perferOpenGL.Enabled = this.cb_UseHardwareDecoding.Checked;
        }

        private void cb_CloseOnFinish_CheckedChanged(object sender, EventArgs e)
        {
            this.mpvSettings.CloseOnFinish = this.cb_CloseOnFinish.Checked;
        }

        private void cb_perferOpenGL_CheckedChanged(object sender, EventArgs e)
        {
            this.mpvSettings.PreferOpenGLOutput = this.cb_perferOpenGL.Checked;
        }
    }
}
