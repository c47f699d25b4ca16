/*
 * Binds one VLCSettings object to the controls of a player settings panel. Assigning Settings
 * pushes each stored value into the controls, and each control's change handler writes its value
 * straight back into that same object, so Settings has to be assigned before any handler can run.
 * These handlers also fire while the setter fills the controls, echoing the loaded values back. A
 * label naming the monitor under the panel is filled at construction and refreshed whenever the
 * hosting form moves.
 */
using LansaRio;
using LansaRio.Devices;
using TeltaVo.View.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Player
{
  /// <summary>
  /// the mainform's settings panel for the vlc player
  /// </summary>
  public partial class VLCSettings_GUI : SettingsGUI
  {

    /// <summary>
    /// the vlcsettings on which the information regarding this panel is stored
    /// </summary>
    VLCSettings vlcSettings;
    public VLCSettings_GUI()
    {
      InitializeComponent();
      // ParentForm is usually still null here, so the Move hook is attached later, once the panel
      // sits inside a form.
      ParentChanged += MPVSettings_GUI_ParentChanged;

      // On Linux the executable path row is hidden, leaving ExecutablePath as loaded.
      if (Common.RunningOnLinux)
      {
        this.tb_executablePath.Visible = false;
        this.b_executablePath.Visible = false;
        this.label1.Visible = false;
      }

     
      showCurrentMonitor();
    }


    /// <summary>
    /// used to track the moving of the main form, to update the current monitor info 
    /// when the main form is moved onto a different monitor
    /// </summary>
    private void MPVSettings_GUI_ParentChanged(object sender, EventArgs e)
    {
      // ParentChanged can fire before the panel reaches a form; the handler stays subscribed until
      // a form is found, then hooks that form's Move event once.
      if (ParentForm != null)
      {
        ParentChanged -= MPVSettings_GUI_ParentChanged;// prevent further execution of this method
        ParentForm.Move += (se, ev) =>
        {
          showCurrentMonitor();// update the current monitor
        };
      }
    }

    public override object Settings
    {
      get
      {
        return vlcSettings;
      }
      set
      {
        vlcSettings = (VLCSettings)value;

        this.SuspendLayout();

        tb_executablePath.Text = vlcSettings.ExecutablePath;

        cb_AlwaysOnTop.Checked = vlcSettings.AlwaysOnTop;

        // The enum value's name is passed, so it matches one of the names the list is filled with.
        addWindowModes(vlcSettings.windowState.ToString());

        cb_hideMenus.Checked = vlcSettings.playerView == VLCSettings.PlayerView.NoGUI;

        // NumericUpDown rejects values outside its 0 to 200 range, so Loudness must lie in that
        // range here.
        nud_Loudness.Value = (decimal)vlcSettings.Loudness;

        addScreens(vlcSettings.screenName);

        addAudioDevices(vlcSettings.AudioDevice);

        // The list is joined with a space; the text box stores it back as a single entry.
        if (vlcSettings.advancedSettings != null)
        {
          string val = "";
          foreach (string s in vlcSettings.advancedSettings)
          {
            val += (val.Length > 0 ? " " : "") + s;
          }
          tb_advancedSettings.Text = val;
        }
        rectangleSelector1.SelectedRectangle = new System.Drawing.Rectangle(vlcSettings.WindowX, vlcSettings.WindowY, vlcSettings.WindowWidth, vlcSettings.WindowHeight);

        // -1 in a field marks it as not set, and one real value is enough, e.g. X=-1, Y=-1,
        // Width=800, Height=-1 gives use_custom true.
        bool use_custom = vlcSettings.WindowX != -1 || vlcSettings.WindowY != -1 || vlcSettings.WindowWidth != -1 || vlcSettings.WindowHeight != -1;
        var cur_rect = rectangleSelector1.SelectedRectangle;
        // Without the flag, checking the box would overwrite the rectangle with 0,0,600,300 and
        // unchecking it with all -1.
        ignoreChange = true;// prevent the defaults of the control reset all values to default
        cb_UseCustomWindowPosition.Checked = use_custom;
        ignoreChange = false;
        // The rectangle captured before the checkbox change is reassigned so the loaded values
        // stay in the selector.
        rectangleSelector1.SelectedRectangle = cur_rect;


        cb_hideWindowFrame.Checked = vlcSettings.NoBorders;
        this.ResumeLayout(false);
      }
    }

    /// <summary>
    /// fills the window mode selection, optionally setting a selected value
    /// </summary>
    /// <param name="selected"></param>
    private void addWindowModes(string selected = null)
    {
      cb_windowMode.Items.Clear();
      // Items are the enum names as strings; the selection handler turns the chosen one back into
      // windowState with Enum.Parse.
      cb_windowMode.Items.AddRange(Enum.GetNames(typeof(VLCSettings.WindowState)));
      if (selected != null)
        cb_windowMode.SelectedItem = selected;
      else
        cb_windowMode.SelectedIndex = 0;
    }

    /// <summary>
    /// fills the screen selector, optionally setting a selected value
    /// </summary>
    /// <param name="selected"></param>
    private void addScreens(string selected = null)
    {
      cb_Screen.Items.Clear();
      cb_Screen.Items.Add("default");

      var dv = ScreenDevices.DeviceFriendlyName(Screen.AllScreens[0]);

      cb_Screen.Items.AddRange(ScreenDevices.GetAllMonitorsFriendlyNames().ToArray());

      // A saved name that is not among the current monitors falls back to index 0, "default".
      if (selected != null && cb_Screen.Items.Contains(selected))
        cb_Screen.SelectedItem = selected;
      else
        cb_Screen.SelectedIndex = 0;
    }

    /// <summary>
    /// adds available audio devices
    /// </summary>
    /// <param name="selected">device to select if present</param>
    private void addAudioDevices(string selected = null)
    {
      cb_SoundDevice.Items.Clear();
      cb_SoundDevice.Items.Add("default");

      var all_devices = SoundDevices.get_AudioDeviceinfos(false);

      cb_SoundDevice.Items.AddRange(
          all_devices.Where(dev => dev.IsConnected).ToArray()
          );

      // Lookup runs over all devices, connected or not, and matches either a GUID or a name; the
      // selection handler then stores the GUID, so a setting saved by name is rewritten as a GUID.
      var selected_device = all_devices.Find(device => device.GUID == selected || device.Name == selected);

      // No match selects "default", whose handler sets AudioDevice to null.
      if (selected_device != null)
      {
        if (!selected_device.IsConnected)
        {
          // A disconnected saved device is added as a labelled copy so it stays selected and
          // visible; the copy keeps the GUID, so the stored value does not change.
          selected_device = new SoundDevices.AudioDeviceInfo("[Not connected!] " + selected_device.Name, selected_device.Descprition, selected_device.GUID, selected_device.IsConnected);
          cb_SoundDevice.Items.Add(selected_device);
        }

        cb_SoundDevice.SelectedItem = selected_device;
      }
      else
        cb_SoundDevice.SelectedIndex = 0;

    }

    /// <summary>
    /// shows the current monitor name in the form
    /// </summary>
    void showCurrentMonitor()
    {
      var monitor = Screen.FromControl(this);// monitor that contains the most of the mainform
      var devicename = ScreenDevices.DeviceFriendlyName(monitor);
      // Assigns only on change, since Move fires repeatedly while the form is dragged.
      if (l_ScreenName.Text != devicename)
      {
        l_ScreenName.Text = devicename;
      }
    }


    private void b_executablePath_Click(object sender, EventArgs e)
    {
      var d = new OpenFileDialog();
      // The filter only accepts files named vlc.exe.
      d.Filter = "vlc 3|vlc.exe";

      if (d.ShowDialog(this) == DialogResult.OK)
      {
        // A rejected file leaves the path unchanged; an accepted one goes through the text box,
        // whose TextChanged handler stores it.
        if (!VLCSettings.correctVersion(d.FileName))
        {
          MessageBox.Show("The selected vlc executable is too old, please update to VLC 3 or higher", "VLC too old");
        }
        else
          tb_executablePath.Text = d.FileName;
      }
    }

    private void tb_executablePath_TextChanged(object sender, EventArgs e)
    {
      vlcSettings.ExecutablePath = tb_executablePath.Text;
    }

    private void cb_AlwaysOnTop_CheckedChanged(object sender, EventArgs e)
    {
      vlcSettings.AlwaysOnTop = cb_AlwaysOnTop.Checked;
    }

    private void cb_windowMode_SelectedIndexChanged(object sender, EventArgs e)
    {
      vlcSettings.windowState = (VLCSettings.WindowState)Enum.Parse(typeof(VLCSettings.WindowState), cb_windowMode.SelectedItem.ToString());
      bool is_fullscreen = vlcSettings.windowState == VLCSettings.WindowState.Fullscreen;
      // Fullscreen only disables the custom position controls; their stored values remain.
      this.cb_UseCustomWindowPosition.Enabled = !is_fullscreen;
      this.rectangleSelector1.Enabled = !is_fullscreen;
    }

    private void cb_hideMenus_CheckedChanged(object sender, EventArgs e)
    {
      vlcSettings.playerView = cb_hideMenus.Checked ? VLCSettings.PlayerView.NoGUI : VLCSettings.PlayerView.Normal;
    }

    private void cb_Screen_SelectedIndexChanged(object sender, EventArgs e)
    {
      vlcSettings.screenName = cb_Screen.SelectedItem.ToString();
    }

    bool ignoreChange = false;

    private void cb_UseCustomWindowPosition_CheckedChanged(object sender, EventArgs e)
    {
      // Checking the box offers a 600 by 300 rectangle at 0,0; unchecking sets all four values to
      // -1, the marker the Settings setter reads as no custom position. The ignoreChange flag
      // skips both resets while Settings is being loaded.
      if (cb_UseCustomWindowPosition.Checked)
      {
        if (!ignoreChange)
          rectangleSelector1.SelectedRectangle = new System.Drawing.Rectangle(0, 0, 600, 300);
        rectangleSelector1.Visible = true;
      }
      else
      {
        if (!ignoreChange)
          rectangleSelector1.SelectedRectangle = new System.Drawing.Rectangle(-1, -1, -1, -1);
        rectangleSelector1.Visible = false;
      }
    }


    private void nud_Loudness_ValueChanged(object sender, EventArgs e)
    {
      vlcSettings.Loudness = (int)nud_Loudness.Value;
    }

    private void cb_SoundDevice_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The "default" entry is a plain string, so the cast yields null and AudioDevice becomes
      // null.
      var info = cb_SoundDevice.SelectedItem as LansaRio.Devices.SoundDevices.AudioDeviceInfo;
      if (info == null)
        vlcSettings.AudioDevice = null;
      else
        vlcSettings.AudioDevice = info.GUID;
    }

    private void tb_advancedSettings_TextChanged(object sender, EventArgs e)
    {
      // Whitespace-only text clears the list instead of storing a blank parameter.
      if (string.IsNullOrWhiteSpace(tb_advancedSettings.Text))
      {
        vlcSettings.advancedSettings = null;
      }
      else
      {
        vlcSettings.advancedSettings = new List<string>() { tb_advancedSettings.Text };
      }
    }

    private void rectangleSelector1_ValueChanged(object sender, System.Drawing.Rectangle e)
    {
      // The rectangle is copied field by field, so -1 markers pass through unchanged.
      vlcSettings.WindowX = e.X;
      vlcSettings.WindowY = e.Y;
      vlcSettings.WindowWidth = e.Width;
      vlcSettings.WindowHeight = e.Height;
    }

    private void cb_hideWindowFrame_CheckedChanged(object sender, EventArgs e)
    {
      vlcSettings.NoBorders = cb_hideWindowFrame.Checked;
    }
  }
}
