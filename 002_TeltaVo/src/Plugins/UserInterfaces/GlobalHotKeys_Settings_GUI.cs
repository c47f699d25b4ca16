/*
 * Edits the global hotkey settings: each fixed hotkey string is parsed into a key-combination
 * editor when Settings is assigned, and each edit is written back to the settings object by
 * property name, after asking the running hotkeys plugin whether the combination is taken, then
 * pushed to that plugin. While the page is in use the plugin is paused, and closing the parent
 * form unpauses it. Custom commands are pairs of a hotkey string and a macro, drawn as one panel
 * each on the Custom tab. Every control in a panel carries its pair in Tag, which the click and
 * change handlers use to find and replace the entry in the settings list.
 */
using LansaRio;
using LansaRio.MouseKeyHook;
using TeltaVo.Controller;
using TeltaVo.Model;
using Message = TeltaVo.Model.Message;
using TeltaVo.Plugins.UserInterfaces;
using TeltaVo.Properties;
using TeltaVo.View;
using TeltaVo.View.Components;
using TeltaVo.View.Macros;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
namespace TeltaVo.Plugins.UserInterfaces
{
    public partial class GlobalHotKeys_Settings_GUI : SettingsGUI
    {
        /// <summary>
        /// The settings object being edited in place. It is assigned only by the Settings setter,
        /// and every handler dereferences it, so Settings must be set before the page is used.
        /// </summary>
        private GlobalHotkeys_Settings gh_settings;

        #region resources
        /// <summary>
        /// Static, so every instance shares these images. They are recolored once, by the first
        /// instance constructed and with that instance's BackColor.
        /// </summary>
        private static Image _icon_remove;
        private static Image _icon_add;
        private static Image _icon_edit;
        #endregion


        /// <summary>
        /// Replaces white in the resource icons with the control background, so the icons blend
        /// into the buttons. Each icon is built only while its static field is still null.
        /// </summary>
        public GlobalHotKeys_Settings_GUI()
            : base()
        {
            InitializeComponent();
            if (_icon_add == null) _icon_add = Tools.ChangeColor(Resources.add, Color.White, this.BackColor);
            if (_icon_remove == null) _icon_remove = Tools.ChangeColor(Resources.icon_ClearBuffer, Color.White, this.BackColor);
            if (_icon_edit == null) _icon_edit = Tools.ChangeColor(Resources.Settings, Color.White, this.BackColor);
        }

        /// <summary>
        /// On Linux, the explanation text is swapped and the checkbox disabled. The method returns
        /// before subscribing to FormClosed, so this path never unpauses the plugin.
        /// </summary>
        private void GlobalHotKeys_Settings_GUI_Load(object sender, EventArgs e)
        {
            if (Common.RunningOnLinux)
            {
                label2.Text = "GlobalHotkeys are not supported when running in linux.";
                cb_activate.Enabled = false;
                return;
            }
            // ParentForm is null while the page is not yet hosted in a form; then no unpause is
            // wired here.
            if (this.ParentForm != null)
                this.ParentForm.FormClosed += ParentForm_FormClosed;
        }

        /// <summary>
        /// Unpauses the running hotkeys plugin when the dialog closes. The handler is removed only
        /// when a plugin is found. It can be attached both by Load and by activation, and each run
        /// removes one subscription.
        /// </summary>
        private void ParentForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Only ObjectDisposedException and NullReferenceException are swallowed; any other
            // exception from the body propagates to the form-closing code.
            try
            {
                GlobalHotkeys gh = getGlobalHotkeysPlugin();
                if (gh != null)
                {
                    gh.Paused = false;
                    this.ParentForm.FormClosed -= ParentForm_FormClosed;
                }
            }
            catch (ObjectDisposedException)
            {
                //ignore
            }
            catch (NullReferenceException)
            {
                //ignore
            }
        }

        /// <summary>
        /// The getter returns the same object the setter received, with the user's edits applied to
        /// it directly. The setter throws an InvalidCastException if given any other type.
        /// </summary>
        public override object Settings
        {
            get { return gh_settings; }
            set
            {
                this.gh_settings = (GlobalHotkeys_Settings)value;
                SuspendLayout();
                // Setting Checked raises cb_activate_CheckedChanged when the value differs, which
                // enables the tabs. Because IsActivated already equals the new state, that handler
                // neither starts nor stops the plugin. If Checked is unchanged, the tabs keep
                // their enabled state from the designer (disabled).
                cb_activate.Checked = gh_settings.IsActivated;

                GlobalHotkeys gh = getGlobalHotkeysPlugin();
                //pause the globalHotkeys plugin while we are on the globalHotkeys page
                if (gh != null) gh.Paused = true;

                // Each combination is parsed in its own try, so one unparsable string resets only
                // its editor to null. A null, empty or whitespace string leaves that editor's
                // current value untouched.
                try
                {
                    if (!string.IsNullOrWhiteSpace(gh_settings.ToggleMainWindow_Combination)) kce_toggleMainWindow.SelectedCombination = new KeyCombination(gh_settings.ToggleMainWindow_Combination);
                }
                catch (Exception) { kce_toggleMainWindow.SelectedCombination = null; }

                try
                {
                    if (!string.IsNullOrWhiteSpace(gh_settings.TogglePreviewWindow_Combination)) kce_Toggle_PreviewWindow.SelectedCombination = new KeyCombination(gh_settings.TogglePreviewWindow_Combination);
                }
                catch (Exception) { kce_Toggle_PreviewWindow.SelectedCombination = null; }

                try
                {
                    if (!string.IsNullOrWhiteSpace(gh_settings.Toogle_HideEverything)) kce_ShowHideEverything.SelectedCombination = new KeyCombination(gh_settings.Toogle_HideEverything);
                }
                catch (Exception) { kce_ShowHideEverything.SelectedCombination = null; }

                try
                {
                    if (!string.IsNullOrWhiteSpace(gh_settings.Close_Combination)) kce_close.SelectedCombination = new KeyCombination(gh_settings.Close_Combination);
                }
                catch (Exception) { kce_close.SelectedCombination = null; }

                try
                {
                    if (!string.IsNullOrWhiteSpace(gh_settings.PlayLastEntry_Combination)) kce_playLastEntry.SelectedCombination = new KeyCombination(gh_settings.PlayLastEntry_Combination);
                }
                catch (Exception) { kce_playLastEntry.SelectedCombination = null; }

                try
                {
                    if (!string.IsNullOrWhiteSpace(gh_settings.BossKeyCombination)) kce_toggle_hide_allplayer.SelectedCombination = new KeyCombination(gh_settings.BossKeyCombination);
                }
                catch (Exception) { kce_toggle_hide_allplayer.SelectedCombination = null; }

                try
                {
                    if (!string.IsNullOrWhiteSpace(gh_settings.ToggleMuteAllPlayer_Combination)) kce_MutePlayers.SelectedCombination = new KeyCombination(gh_settings.ToggleMuteAllPlayer_Combination);
                }
                catch (Exception) { kce_MutePlayers.SelectedCombination = null; }

                try
                {
                    if (!string.IsNullOrWhiteSpace(gh_settings.CloseAllPlayer_Combination)) kce_ClosePlayers.SelectedCombination = new KeyCombination(gh_settings.CloseAllPlayer_Combination);
                }
                catch (Exception) { kce_ClosePlayers.SelectedCombination = null; }

                try
                {
                    if (!string.IsNullOrWhiteSpace(gh_settings.Search_ShowQuicksearch)) kce_Quicksearch.SelectedCombination = new KeyCombination(gh_settings.Search_ShowQuicksearch);
                }
                catch (Exception) { kce_Quicksearch.SelectedCombination = null; }

                ResumeLayout(false);
            }
        }

        /// <summary>
        /// Enables the hotkey tabs to match the box, and starts or stops the plugin only when the
        /// box differs from the stored IsActivated flag.
        /// </summary>
        private void cb_activate_CheckedChanged(object sender, EventArgs e)
        {
            bool checkState = ((CheckBox)sender).Checked;
            tb_Hotkeys.Enabled = checkState;

            if (gh_settings.IsActivated != checkState)
            {
                if (checkState)
                {
                    try
                    {
                        // Starts the plugin through the interface manager by name, passing the
                        // settings object. It is then paused so that pressing keys while editing
                        // does not trigger actions, and FormClosed is wired to unpause it.
                        GlobalHotkeys gh = (GlobalHotkeys)MainController.getInstance().interfaceManager.startInterface("Global Hotkeys", this.gh_settings);
                        gh_settings.IsActivated = true;

                        //pause hotkeys while edit the settings
                        gh.Paused = true;

                        this.ParentForm.FormClosed += ParentForm_FormClosed;
                    }
                    catch (Exception ex)
                    {
                        // Unticking the box re-enters this handler with false, which disables the
                        // tabs. The explicit reset and return keep IsActivated false however far
                        // the try got before failing.
                        MainController.getInstance().informUser(new Message("Error while starting global hotkeys", "Error was: " + ex.Message, Message.MessageType.Error));
                        cb_activate.Checked = false;
                        gh_settings.IsActivated = false;
                        return;
                    }
                }
                else
                {
                    // Iterates a copy of the running interfaces, so the loop does not enumerate
                    // the live collection while plugins are ended.
                    foreach (InterfacePlugin ip in MainController.getInstance().interfaceManager.RunningInterfaces.Values.ToList())
                    {
                        if (ip is GlobalHotkeys)
                            ip.end();
                    }
                    gh_settings.IsActivated = false;
                }
            }
            // Every path that reaches here leaves IsActivated equal to the checkbox state.
            this.gh_settings.IsActivated = checkState;
        }

        #region key combination
        /// <summary>
        /// Each fixed editor has a handler that passes one settings property name to setHotkeyvalue
        /// and clears the editor if the value is rejected. The names must match
        /// GlobalHotkeys_Settings properties exactly, and each pairs with the property the Settings
        /// setter loaded into that editor.
        /// </summary>
        private void kce_toggleMainWindow_KeyCombination_Changed(object sender, KeyCombination e)
        {
            if (!setHotkeyvalue("ToggleMainWindow_Combination", e == null ? null : e.ToString()))
            {
                (sender as KeyCombinationEditor).SelectedCombination = null;
            }
        }

        private void kce_Toggle_PreviewWindow_KeyCombination_Changed(object sender, KeyCombination e)
        {
            if (!setHotkeyvalue("TogglePreviewWindow_Combination", e == null ? null : e.ToString()))
            {
                (sender as KeyCombinationEditor).SelectedCombination = null;
            }
        }

        private void kce_ShowHideEverything_KeyCombination_Changed(object sender, KeyCombination e)
        {
            if (!setHotkeyvalue("Toogle_HideEverything", e == null ? null : e.ToString()))
            {
                (sender as KeyCombinationEditor).SelectedCombination = null;
            }
        }

        private void kce_close_KeyCombination_Changed(object sender, KeyCombination e)
        {
            if (!setHotkeyvalue("Close_Combination", e == null ? null : e.ToString()))
            {
                (sender as KeyCombinationEditor).SelectedCombination = null;
            }
        }

        private void kce_playLastEntry_KeyCombination_Changed(object sender, KeyCombination e)
        {
            if (!setHotkeyvalue("PlayLastEntry_Combination", e == null ? null : e.ToString()))
            {
                (sender as KeyCombinationEditor).SelectedCombination = null;
            }
        }

        /// <summary>
        /// This editor writes BossKeyCombination, matching the property the Settings setter reads
        /// into kce_toggle_hide_allplayer.
        /// </summary>
        private void kce_toggle_allplayer_KeyCombination_Changed(object sender, KeyCombination e)
        {
            if (!setHotkeyvalue("BossKeyCombination", e == null ? null : e.ToString()))
            {
                (sender as KeyCombinationEditor).SelectedCombination = null;
            }
        }

        private void kce_MutePlayers_KeyCombination_Changed(object sender, KeyCombination e)
        {
            if (!setHotkeyvalue("ToggleMuteAllPlayer_Combination", e == null ? null : e.ToString()))
            {
                (sender as KeyCombinationEditor).SelectedCombination = null;
            }
        }

        private void kce_Quicksearch_KeyCombination_Changed(object sender, KeyCombination e)
        {
            if (!setHotkeyvalue("Search_ShowQuicksearch", e == null ? null : e.ToString()))
            {
                (sender as KeyCombinationEditor).SelectedCombination = null;
            }
        }

        private void kce_ClosePlayers_KeyCombination_Changed(object sender, KeyCombination e)
        {
            if (!setHotkeyvalue("CloseAllPlayer_Combination", e == null ? null : e.ToString()))
            {
                (sender as KeyCombinationEditor).SelectedCombination = null;
            }
        }

        /// <summary>
        /// Resolves the property by name with reflection. An unknown name yields a null
        /// PropertyInfo, which fails in the overload below.
        /// </summary>
        private bool setHotkeyvalue(string propertyName, string hotkey)
        {
            return setHotkeyvalue(gh_settings.GetType().GetProperty(propertyName), hotkey);
        }

        private bool setHotkeyvalue(PropertyInfo property, string hotkey)
        {
            var current = property.GetValue(gh_settings) as string;
            // A value counts as unchanged if the strings are equal, or both are non-null and parse
            // to equal KeyCombinations. An unchanged value returns true without asking the plugin
            // or touching the settings, so re-entering the current combination is not reported as
            // a conflict with itself.
            if (current == hotkey || (current != null && hotkey != null && new KeyCombination(current).Equals(new KeyCombination(hotkey))))
            {
                return true;
            }

            // Only a conflict reported by the running plugin returns false, which makes the caller
            // clear its editor. Otherwise the property is written and the plugin is refreshed.
            if (getGlobalHotkeysPlugin().checkIfInUse(hotkey))
            {
                MessageBox.Show("This combination is already in use.");
                return false;
            }
            property.SetValue(gh_settings, hotkey);
            refresh();
            return true;
        }
        #endregion

        /// <summary>
        /// Returns the first running GlobalHotkeys interface, or null when none is running.
        /// </summary>
        private GlobalHotkeys getGlobalHotkeysPlugin()
        {
            foreach (var ip in MainController.getInstance().interfaceManager.RunningInterfaces.Values.ToList())
            {
                if (ip is GlobalHotkeys)
                    return (GlobalHotkeys)ip;
            }
            return null;
        }

        /// <summary>
        /// Pushes the whole settings object to the running plugin. Failures are shown in a message
        /// box rather than thrown, so a value already stored by the caller stays stored even if the
        /// plugin rejects it.
        /// </summary>
        private void refresh()
        {
            GlobalHotkeys gh = getGlobalHotkeysPlugin();
            try
            {
                gh.refreshHotkeys(gh_settings);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Can't set combination: " + ex.Message);
            }
        }

        #region custom hotkey
        /// <summary>
        /// Matches panels by reference, because Tag is typed object and == compares references. It
        /// then moves the new pair onto the panel and all its children and relabels the editor with
        /// the new macro's command name. Later clicks read the pair from Tag, so skipping this
        /// would leave them pointing at a replaced entry.
        /// </summary>
        private void exchangeCustomCommandTags(Tuple<string, Macro> oldCC, Tuple<string, Macro> newCC)
        {
            foreach (Control c in tb_Hotkeys.TabPages["tp_Custom"].Controls)
            {
                Panel p = c as Panel;
                if (p != null && p.Tag == oldCC)
                {
                    p.Tag = newCC;
                    foreach (Control kceAndLabel in p.Controls)
                    {
                        kceAndLabel.Tag = newCC;
                        if (kceAndLabel is KeyCombinationEditor)
                        {
                            ((KeyCombinationEditor)kceAndLabel).Label_Text = newCC.Item2.CommandName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the Custom tab from scratch. The tab is cleared, the notice and add button are
        /// re-added, and one panel is stacked per command at counter * 60 pixels. With three
        /// commands and a full license, panels sit at y = 0, 60 and 120, and the add button moves
        /// to 3 * 60 + 5 * 2 = 190.
        /// </summary>
        private void refreshCustomCommands(List<Tuple<string, Macro>> customCommands = null)
        {
            SuspendLayout();
            bool hasFullLicense = MainController.licenseManagment.HasFullLicense;

            // A null list is treated as empty, leaving only the add button, which is then visible.
            if (customCommands == null) customCommands = new List<Tuple<string, Macro>>();

            TabPage custom = tb_Hotkeys.TabPages["tp_Custom"];
            int panel_height = 60;
            int divider_height = 5;
            custom.Controls.Clear();

            custom.Controls.Add(l_FreeNotice);
            custom.Controls.Add(b_addnewCustomCommand);
            b_addnewCustomCommand.Image = _icon_add;

            int counter = 0;
            foreach (Tuple<string, Macro> cc in customCommands)
            {
                // Without a full license the loop stops after the first command, so only one panel
                // is ever built. The notice is then shown and the add button hidden.
                if (counter > 0 && !hasFullLicense)//no full license and not a first entry: do not add more
                    break;

                Panel ccPanel = new Panel();
                ccPanel.Height = panel_height;
                ccPanel.Width = custom.Width - 18;
                ccPanel.Location = new Point(1, counter * (panel_height));
                ccPanel.Tag = cc;
                ccPanel.Margin = new Padding(0);
                ccPanel.Padding = new Padding(0);

                // The editor is created with an empty combination and then given the stored hotkey
                // string. Tag holds the pair so kce_KeyCombination_Changed can find the list
                // entry.
                KeyCombinationEditor kce = new KeyCombinationEditor(cc.Item2.CommandName, new KeyCombination((string)null));
                kce.Name = "kce_" + counter;
                kce.Location = new Point(2, -2);
                kce.Width = ccPanel.Width;
                kce.Tag = cc;
                kce.SelectedCombination = new KeyCombination(cc.Item1);
                kce.KeyCombination_Changed += kce_KeyCombination_Changed;
                ccPanel.Controls.Add(kce);

                Button b_edit = new Button();
                b_edit.Name = "b_edit_" + counter;
                b_edit.Text = "edit command";
                b_edit.Tag = cc;
                b_edit.Image = _icon_edit;
                b_edit.ImageAlign = ContentAlignment.TopLeft;
                b_edit.TextAlign = ContentAlignment.MiddleRight;
                b_edit.Width = 100;
                b_edit.Height = 24;
                // Both buttons sit just under the editor. The remove button is right-aligned with
                // a 4-pixel margin.
                b_edit.Location = new Point(4, kce.Height - 2);
                b_edit.Click += B_editMacro_Click;
                ccPanel.Controls.Add(b_edit);

                Button b_remove = new Button();
                b_remove.Name = "b_remove_" + counter;
                b_remove.Text = "remove";
                b_remove.ImageAlign = ContentAlignment.TopLeft;
                b_remove.TextAlign = ContentAlignment.MiddleRight;
                b_remove.Image = _icon_remove;
                b_remove.Tag = cc;
                b_remove.Width = 68;
                b_remove.Height = 24;
                b_remove.Location = new Point(ccPanel.Width - b_remove.Width - 4, kce.Height - 2);
                b_remove.Click += B_remove_Click;
                ccPanel.Controls.Add(b_remove);

                Label divider = new Label();
                divider.Name = "divider_" + counter;
                divider.AutoSize = false;
                divider.Height = divider_height - 3;
                divider.Width = ccPanel.Width;
                divider.BorderStyle = BorderStyle.Fixed3D;
                divider.Location = new Point(0, b_edit.Location.Y + b_edit.Height + 3);
                ccPanel.Controls.Add(divider);

                custom.Controls.Add(ccPanel);
                counter++;
            }

            l_FreeNotice.Visible = counter > 0 && !hasFullLicense;
            // The add button shows when there are no commands, or when there is a full license.
            b_addnewCustomCommand.Visible = counter > 0 ? hasFullLicense : true;
            b_addnewCustomCommand.Location = new Point(b_addnewCustomCommand.Location.X, counter * (panel_height) + divider_height * 2);
            ResumeLayout();
        }

        /// <summary>
        /// On OK from the macro editor, the pair is replaced at its original index by a new pair
        /// with the same hotkey and the edited macro. IndexOf and Remove use Tuple's value
        /// equality. The panel is retagged rather than rebuilt, and the plugin is refreshed.
        /// </summary>
        private void B_editMacro_Click(object sender, EventArgs e)
        {
            Tuple<string, Macro> ccTuple = (Tuple<string, Macro>)((Button)sender).Tag;
            MacroEditorWindow mew = new MacroEditorWindow(ccTuple.Item2);
            if (mew.ShowDialog() != DialogResult.OK)
                return;

            List<Tuple<string, Macro>> ccs = this.gh_settings.getCustomCommands();
            int index = ccs.IndexOf(ccTuple);
            ccs.Remove(ccTuple);
            Tuple<string, Macro> combination = new Tuple<string, Macro>(ccTuple.Item1, mew.Result);
            ccs.Insert(index, combination);

            exchangeCustomCommandTags(ccTuple, combination);
            gh_settings.setCustomCommands(ccs);
            refresh();
        }

        /// <summary>
        /// Removes the pair, stores the list, rebuilds the tab from the stored list and then
        /// refreshes the plugin.
        /// </summary>
        private void B_remove_Click(object sender, EventArgs e)
        {
            Tuple<string, Macro> ccTuple = (Tuple<string, Macro>)((Button)sender).Tag;
            List<Tuple<string, Macro>> ccs = this.gh_settings.getCustomCommands();

            if (ccs != null) ccs.Remove(ccTuple);

            this.gh_settings.setCustomCommands(ccs);
            refreshCustomCommands(this.gh_settings.getCustomCommands());
            refresh();
        }

        /// <summary>
        /// Unlike setHotkeyvalue, there is no unchanged check: any combination the plugin reports
        /// as in use is cleared from the editor and refused. Otherwise the pair is replaced in
        /// place with the new hotkey string and the same macro.
        /// </summary>
        private void kce_KeyCombination_Changed(object sender, KeyCombination e)
        {
            Tuple<string, Macro> ccTuple = (Tuple<string, Macro>)((KeyCombinationEditor)sender).Tag;
            string kc = e == null ? null : e.ToString();
            GlobalHotkeys gh = getGlobalHotkeysPlugin();
            if (gh.checkIfInUse(kc))
            {
                (sender as KeyCombinationEditor).SelectedCombination = null;
                MessageBox.Show("This combination is already in use.");
                return;
            }

            List<Tuple<string, Macro>> ccs = this.gh_settings.getCustomCommands();
            int index = ccs.IndexOf(ccTuple);
            ccs.Remove(ccTuple);
            Tuple<string, Macro> combination = new Tuple<string, Macro>(kc, ccTuple.Item2);
            ccs.Insert(index, combination);

            exchangeCustomCommandTags(ccTuple, combination);
            this.gh_settings.setCustomCommands(ccs);
            refresh();
        }

        /// <summary>
        /// Appends a new pair with a null hotkey and rebuilds the tab, then scrolls the add button
        /// into view. refresh() is not called here, so the plugin is next updated when a key is
        /// assigned, a macro edited or a command removed.
        /// </summary>
        private void b_addnewCustomCommand_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            MacroEditorWindow mew = new MacroEditorWindow();
            if (mew.ShowDialog() != DialogResult.OK)
                return;

            List<Tuple<string, Macro>> ccs = this.gh_settings.getCustomCommands();
            if (ccs == null)
            {
                ccs = new List<Tuple<string, Macro>>();
            }

            var newCombination = new Tuple<string, Macro>(null, mew.Result);
            ccs.Add(newCombination);

            this.gh_settings.setCustomCommands(ccs);
            refreshCustomCommands(ccs);
            this.tb_Hotkeys.TabPages["tp_Custom"].ScrollControlIntoView(button);
        }

        /// <summary>
        /// Selecting the Custom tab is what first fills it with command panels from the settings.
        /// It is rebuilt on every selection, so the panels always reflect the stored list.
        /// </summary>
        private void tb_Hotkeys_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tb_Hotkeys.SelectedTab.Name == "tp_Custom")
            {//refresh custom commands
                refreshCustomCommands(this.gh_settings.getCustomCommands());
            }
        }
        #endregion
    }
}
