/*
 * Keeps a settings user control and one ChatPopout_Settings object in step in both directions. The
 * Settings setter writes the stored values into the controls while the ignoreChange flag is
 * raised. Every change handler then calls applySettings, which copies all control values back into
 * that same object. The handlers also show, hide, enable or disable dependent controls: the custom
 * browser group, the new-window options (offered only for a known browser path), the Chatty group
 * and the two rectangle selectors. In those selectors, four -1 values stand for the default window
 * position.
 */
using TeltaVo.View.Components;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TeltaVo.Plugins.ExternalApp
{
    public partial class ChatPopoutSettings_GUI : SettingsGUI
    {
        /// <summary>
        /// The settings object being edited; applySettings writes into it in place, so the getter
        /// returns the same object with the user's edits. It must be assigned through Settings
        /// before any handler runs, because applySettings and the position checks read it without a
        /// null check.
        /// </summary>
        private ChatPopout_Settings cpSettings;
        /// <summary>
        /// True only while the Settings setter fills the controls. It stops applySettings from
        /// writing half-loaded control values back, and it stops the custom-position handlers from
        /// overwriting the loaded rectangles with their seed values.
        /// </summary>
        private bool ignoreChange;

        public ChatPopoutSettings_GUI()
        {
            InitializeComponent();
            ParentChanged += CPSettings_GUI_ParentChanged;
            // Without a full license the custom browser checkbox stays disabled and gets a suffix,
            // so the custom browser group below can never be switched on.
            if (Controller.MainController.licenseManagment.HasFullLicense == false)
            {
                cb_CustomBrowser.Enabled = false;
                cb_CustomBrowser.Text += " (only for full license)";
            } else
            {
                cb_CustomBrowser.Enabled = true;
            }
        }

        /// <summary>
        /// Unsubscribes itself the first time the control has a parent form; apart from that it has
        /// no effect.
        /// </summary>
        private void CPSettings_GUI_ParentChanged(object sender, EventArgs e)
        {
            if (ParentForm != null)
                ParentChanged -= CPSettings_GUI_ParentChanged;
        }


        public override object Settings
        {
            get
            {
                return cpSettings;
            }

            set
            {
                // Raised before anything is assigned, because each assignment below fires a change
                // handler. Without it, the first handler would copy the still-unloaded controls
                // over the incoming values.
                ignoreChange = true;
                cpSettings = (ChatPopout_Settings)value;

                SuspendLayout();

                cb_ShowIcon.Checked = cpSettings.ShowIcon;

                cb_CustomBrowser.Checked = cpSettings.UseCustomBrowser;
                tb_executablePath.Text = cpSettings.ExecutablePath;
                cb_newWindow.Checked = cpSettings.OpenNewWindow;
                cb_AlwaysOnTop.Checked = cpSettings.AlwaysOnTop;
                cb_CustomWindowTitle.Checked = cpSettings.CustomWindowTitle;
                cb_MinimalWindow.Checked = cpSettings.MinimalWindow;
                tb_advancedSettings.Text = cpSettings.AdditionalParameter;

                // The rectangle is set before cb_UseCustomWindowPosition is checked, so that
                // handler only has to decide visibility. The selector stays hidden unless
                // cb_newWindow, which was set earlier, is also checked.
                rectangleSelector1.SelectedRectangle = new Rectangle(cpSettings.WindowX, cpSettings.WindowY, cpSettings.WindowWidth, cpSettings.WindowHeight);
                bool usingWindowPos = usingCustomWindowPos();
                var rect = rectangleSelector1.SelectedRectangle;
                rectangleSelector1.SelectedRectangle = rect;
                cb_UseCustomWindowPosition.Checked = usingWindowPos;


                cb_useChatty.Checked = cpSettings.Use_Chatty;
                cb_ChattyPortable.Checked = cpSettings.Chatty_Portable;
                cb_chattySingleInstance.Checked = cpSettings.Chatty_SingleInstance;
                tb_chattyExe.Text = cpSettings.Chatty_ExecutablePath;
                rs_Chatty.SelectedRectangle = new Rectangle(
                    cpSettings.Chatty_WindowX,
                    cpSettings.Chatty_WindowY,
                    cpSettings.Chatty_WindowWidth,
                    cpSettings.Chatty_WindowHeight);
                // The checkbox state comes from the stored coordinates. A loaded rectangle of (-1,
                // -1, -1, -1) leaves it unchecked and the selector hidden.
                cb_chattyCustomPosition.Checked = usingCustomChattyPos();
                tb_chattyParameter.Text = cpSettings.Chatty_AdditionalParameter;

                ResumeLayout(false);

                ignoreChange = false;
            }
        }

        /// <summary>
        /// Copies every control into cpSettings, not only the one that changed, so each handler can
        /// call it without knowing which field it affects. The rectangle fields come straight from
        /// the selectors' current SelectedRectangle.
        /// </summary>
        private void applySettings()
        {
            if (ignoreChange)
                return;

            cpSettings.ShowIcon = cb_ShowIcon.Checked;
            cpSettings.UseCustomBrowser = cb_CustomBrowser.Checked;
            cpSettings.ExecutablePath = tb_executablePath.Text;
            cpSettings.AlwaysOnTop = cb_AlwaysOnTop.Checked;
            cpSettings.OpenNewWindow = cb_newWindow.Checked;
            cpSettings.MinimalWindow = cb_MinimalWindow.Checked;
            cpSettings.CustomWindowTitle = cb_CustomWindowTitle.Checked;
            cpSettings.WindowX = rectangleSelector1.SelectedRectangle.X;
            cpSettings.WindowY = rectangleSelector1.SelectedRectangle.Y;
            cpSettings.WindowWidth = rectangleSelector1.SelectedRectangle.Width;
            cpSettings.WindowHeight = rectangleSelector1.SelectedRectangle.Height;
            cpSettings.AdditionalParameter = tb_advancedSettings.Text;


            cpSettings.Use_Chatty = cb_useChatty.Checked;
            cpSettings.Chatty_ExecutablePath = tb_chattyExe.Text;
            cpSettings.Chatty_SingleInstance = cb_chattySingleInstance.Checked;
            cpSettings.Chatty_Portable = cb_ChattyPortable.Checked;


            cpSettings.Chatty_WindowX = rs_Chatty.SelectedRectangle.X;
            cpSettings.Chatty_WindowY = rs_Chatty.SelectedRectangle.Y;
            cpSettings.Chatty_WindowWidth = rs_Chatty.SelectedRectangle.Width;
            cpSettings.Chatty_WindowHeight = rs_Chatty.SelectedRectangle.Height;
            cpSettings.Chatty_AdditionalParameter = tb_chattyParameter.Text;


        }

        private void b_executablePath_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // Limits the dialog to .exe files. Picking one sets the path text box, whose
            // TextChanged handler stores the path and updates the warning.
            ofd.Filter = "Browser|*.exe";
            if (ofd.ShowDialog(this) == DialogResult.OK)
                tb_executablePath.Text = ofd.FileName;
        }

        /// <summary>
        /// There are three outcomes. An invalid local absolute path shows "Please set the path…". A
        /// valid path that enableOpenNewWindow does not accept shows "Unknown browser…" and
        /// disables cb_newWindow. A valid, accepted path hides the warning. cb_MinimalWindow is
        /// enabled separately, from the Chromium check.
        /// </summary>
        private void tb_executablePath_TextChanged(object sender, EventArgs e)
        {
            applySettings();

            l_browserWarning.Visible = true;
            string path = tb_executablePath.Text.ToLower();
            if (LansaRio.Common.IsPathValidLocalAbsolutePath(path) == false)
            {
                l_browserWarning.Text = "Please set the path of browser executable";

            }
            else
            {
                string executableName = Path.GetFileName(path);
                bool validBrowser = enableOpenNewWindow();
                if (validBrowser == false)
                    l_browserWarning.Text = "Unknown browser, can't open new window for it";
                else
                    l_browserWarning.Visible = false;
                cb_newWindow.Enabled = validBrowser;
                cb_MinimalWindow.Enabled = ChatPopout_Settings.IsChromiumBased(tb_executablePath.Text.ToLower());
            }
        }

        private void cb_AlwaysOnTop_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();
        }

        /// <summary>
        /// Checking the box outside of loading seeds the selector with 200, 200, 300, 600.
        /// Unchecking it resets the selector to -1 in all four fields, which usingCustomWindowPos
        /// reads as "default". The selector is shown only while cb_newWindow is also checked.
        /// </summary>
        private void cb_UseCustomWindowPosition_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();
            if (cb_UseCustomWindowPosition.Checked && cb_newWindow.Checked)
            {
                if (ignoreChange == false)
                    rectangleSelector1.SelectedRectangle = new Rectangle(200, 200, 300, 600);
                rectangleSelector1.Visible = true;
            }
            else
            {
                if (ignoreChange == false)
                    rectangleSelector1.SelectedRectangle = new Rectangle(-1, -1, -1, -1);
                rectangleSelector1.Visible = false;
            }
        }

        private void tb_advancedSettings_TextChanged(object sender, EventArgs e)
        {
            applySettings();
        }

        private void rectangleSelector1_ValueChanged(object sender, Rectangle e)
        {
            applySettings();
        }

        private void cb_CustomWindowTitle_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();
        }

        private void cb_ShowIcon_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();
        }

        private void cb_CustomBrowser_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();

            // Disabling the group box disables all of its child controls as well, but leaves their
            // values and stored settings unchanged.
            gb_customBrowser.Enabled = ((CheckBox)sender).Checked;
        }

        private void cb_newWindow_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();

            // The sub-options stay hidden unless a new window is requested and the path passes
            // enableOpenNewWindow. The selector also needs stored coordinates that are not all -1.
            bool visible = cb_newWindow.Checked && enableOpenNewWindow();
            cb_CustomWindowTitle.Visible = visible;
            cb_AlwaysOnTop.Visible = visible;
            cb_MinimalWindow.Visible = visible;
            cb_UseCustomWindowPosition.Visible = visible;
            if (visible == false)
                rectangleSelector1.Visible = false;
            else
                rectangleSelector1.Visible = usingCustomWindowPos();
        }

        private void cb_MinimalWindow_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();
        }

        /// <summary>
        /// Lower-cases the path and checks it. It returns false for a path that is not a valid
        /// local absolute path. Otherwise it returns whatever ChatPopout_Settings.IsKnwonBrowser
        /// says about the file name alone.
        /// </summary>
        private bool enableOpenNewWindow()
        {
            var path = tb_executablePath.Text.ToLower();
            if (LansaRio.Common.IsPathValidLocalAbsolutePath(path) == false)
                return false;
            var executableName = Path.GetFileName(path);
            return ChatPopout_Settings.IsKnwonBrowser(executableName);

        }
        /// <summary>
        /// Returns true, if one of the window position attributes isn't set to default (-1) and
        /// so there needs to be a custom position defined
        /// </summary>
        /// <returns></returns>
        private bool usingCustomWindowPos()
        {
            // Example: (-1, -1, -1, -1) gives false, while (200, -1, -1, -1) gives true because
            // any single non-default value counts.
            return cpSettings.WindowX != -1 ||
                cpSettings.WindowY != -1 ||
                cpSettings.WindowWidth != -1 ||
                cpSettings.WindowHeight != -1;
        }



        /// <summary>
        /// Returns true, if one of the window position attributes isn't set to default (-1) and
        /// so there needs to be a custom position defined
        /// </summary>
        /// <returns></returns>
        private bool usingCustomChattyPos()
        {
            return cpSettings.Chatty_WindowX != -1 ||
                cpSettings.Chatty_WindowY != -1 ||
                cpSettings.Chatty_WindowWidth != -1 ||
                cpSettings.Chatty_WindowHeight != -1;
        }
        private void cb_useChatty_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();
            gb_Chatty.Enabled = cb_useChatty.Checked;
            // Checks the stored path rather than the text box. During loading applySettings
            // returns early, but cpSettings already holds the loaded path, so the check still
            // reflects it.
            l_chattyWarning.Visible = File.Exists(cpSettings.Chatty_ExecutablePath) == false;
        }

        private void b_browseChattyExe_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // The filter accepts only files named exactly chatty.exe.
            ofd.Filter = "chatty|chatty.exe";
            if (ofd.ShowDialog(this) == DialogResult.OK)
                tb_chattyExe.Text = ofd.FileName;
        }

        private void tb_chattyExe_TextChanged(object sender, EventArgs e)
        {
            applySettings();

            // The warning stays visible until the stored path names a file that exists.
            l_chattyWarning.Visible = File.Exists(cpSettings.Chatty_ExecutablePath) == false;
        }

        private void cb_chattyCustomPosition_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();

            // Visibility is set even while loading. Only the seeding of 200, 200, 300, 600 on
            // check, and of -1 values on uncheck, is skipped while ignoreChange is raised.
            rs_Chatty.Visible = cb_chattyCustomPosition.Checked;
            if (cb_chattyCustomPosition.Checked)
            {
                if (ignoreChange == false)
                    rs_Chatty.SelectedRectangle = new Rectangle(200, 200, 300, 600);
            }
            else
            {
                if (ignoreChange == false)
                    rs_Chatty.SelectedRectangle = new Rectangle(-1, -1, -1, -1);
            }
        }

        private void rs_Chatty_ValueChanged(object sender, Rectangle e)
        {
            applySettings();
        }

        private void cb_chattySingleInstance_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();
        }

        private void tb_chattyParameter_TextChanged(object sender, EventArgs e)
        {
            applySettings();
        }

        private void cb_ChattyPortable_CheckedChanged(object sender, EventArgs e)
        {
            applySettings();
        }
    }
}
