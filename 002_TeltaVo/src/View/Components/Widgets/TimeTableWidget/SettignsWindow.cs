/*
 * A fixed dialog that edits a copy of the timetable widget's settings, kept in Result. The
 * constructor copies the given settings, then fills the provider list, check interval,
 * provider-settings dictionary, stream URL, player profile, quality and play-icon checkbox. While
 * it does so, ignoreChange is set, so the change events those assignments raise do not write back.
 * After setup, each control's change event calls setValues. setValues rewrites every Result field
 * from the current control values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TeltaVo.Model;
using TeltaVo.Plugins.TimeTableProvider;

using TeltaVo.Controller;

namespace TeltaVo.View.Components.Widgets.TimeTableWidget {
    public partial class SettignsWindow : Form {
        public TimeTablePreview.TimeTableSettings Result { get; set; }

        /// <summary>
        /// True only while the constructor fills the controls, so setValues ignores the events that
        /// filling raises and does not read half-filled controls.
        /// </summary>
        private bool ignoreChange;

        public SettignsWindow() {
            InitializeComponent();
        }
        public SettignsWindow(TimeTablePreview.TimeTableSettings settings) {
            InitializeComponent();

            dictionaryEditor1.DictionaryChanged += dictionaryEditor1_DictionaryChanged;

            //copy settings
            Result = new TimeTablePreview.TimeTableSettings();

            //copy via these file, because we not just copy the pointer to the TTPSettings
            PluginFactory.copySettingsInto(settings, Result);

            // The copy still points at the caller's dictionary, so it is replaced with one the
            // dialog owns.
            if (Result.TTPSettings != null) {
                // Gives the dialog its own dictionary so edits in the editor do not reach the
                // original.
                Result.TTPSettings = new Dictionary<string, string>(Result.TTPSettings);
            }

            ignoreChange = true;

            // add timetable providers
            cb_provider.Items.AddRange(TTPFactory.AvailableTTPs.Keys.ToArray());
            // Selecting an item here already raises cb_provider_SelectedIndexChanged. That handler
            // puts the provider's default settings into the dictionary editor, and the loaded
            // TTPSettings are put back a few lines below.
            if (cb_provider.Items.Contains(Result.TTPName)) {
                cb_provider.SelectedItem = Result.TTPName;
            }
            else {
                cb_provider.SelectedIndex = 0;
            }

            // An interval below one second falls back to three hours (10800 s, shown as 03:00:00).
            if (Result.SecondsBetweenUpdates < 1) { Result.SecondsBetweenUpdates = 3 * 60 * 60; }
            // At or above one day it is cut to 86399 s (23:59:59), just under the editor's one-day
            // maximum. For example, 90000 becomes 86399.
            if (Result.SecondsBetweenUpdates >= 1 * 60 * 60 * 24) { Result.SecondsBetweenUpdates = 1 * 60 * 60 * 24 - 1; }
            timeSpanEditor1.Value = new TimeSpan(0,0,Result.SecondsBetweenUpdates);

            //load ttp settings
            dictionaryEditor1.CurrentDictionary = Result.TTPSettings;

            // get given values
            tb_StreamURL.Text = Result.Stream_URL;

            //player profiles
            var profs = MainSettings.getCurrent().PlayerProfiles;
            // Index 0 stands for "no profile"; setValues turns it into a null profile name.
            cb_PlayerProfile.Items.Add("default");
            cb_PlayerProfile.Items.AddRange((from pp in profs select pp.Name).ToArray());
            if (Result.Stream_PlayerProfileName != null && cb_PlayerProfile.Items.Contains(Result.Stream_PlayerProfileName)) {
                cb_PlayerProfile.SelectedItem = Result.Stream_PlayerProfileName;
            }
            else {
                cb_PlayerProfile.SelectedIndex = 0;
            }

            //setting qualityFinder
            qualityFinder1.URL = Result.Stream_URL;
            qualityFinder1.QualityName = Result.Stream_QualityName;

            cb_showPlayicon.Checked = Result.ShowPlayIcon;
            tableLayoutPanel1.Enabled = Result.ShowPlayIcon;

            ignoreChange = false;
        }

        private void dictionaryEditor1_DictionaryChanged(object sender, Dictionary<string, string> e) {
            setValues();
        }

        private void tb_Name_TextChanged(object sender, EventArgs e) {
            setValues();
        }

        private void tb_URL_TextChanged(object sender, EventArgs e) {
            setValues();
            // A blank box leaves the quality finder on its previous URL.
            if (!String.IsNullOrWhiteSpace(tb_StreamURL.Text)) {
                qualityFinder1.URL = tb_StreamURL.Text;
            }
        }

        /// <summary>
        /// Changing provider replaces the editor's dictionary with the new provider's default
        /// settings, which discards edits made for the old provider. The provider's stream URL goes
        /// to setValues.
        /// </summary>
        private void cb_provider_SelectedIndexChanged(object sender, EventArgs e) {
            Result.TTPName = cb_provider.SelectedItem.ToString();
            var ttp = TTPFactory.getNewTTP(Result.TTPName);
            dictionaryEditor1.CurrentDictionary = ttp.Settings;

            setValues(ttp.StreamURL);
        }

        private void qualityFinder1_QualityChanged(object sender, QualityFinder.QualityChanged_EventArgs _args) {
            setValues();
        }

        private void timeSpanEditor1_ValueChanged(object sender, TimeSpan e) {
            setValues();
        }

        private void cb_showPlayicon_CheckedChanged(object sender, EventArgs e) {
            setValues();
        }

        private void cb_PlayerProfile_SelectedIndexChanged(object sender, EventArgs e) {
            setValues();
        }

        /// <summary>
        /// Copies all control values into Result at once, so the order of events does not matter.
        /// streamURL is passed only on a provider change.
        /// </summary>
        private void setValues(string streamURL = null) {
            if (ignoreChange) { return; }

            Result.TTPName = cb_provider.SelectedItem.ToString();
            Result.SecondsBetweenUpdates = (int)timeSpanEditor1.Value.TotalSeconds;

            Result.Stream_URL = tb_StreamURL.Text;

            Result.ShowPlayIcon = cb_showPlayicon.Checked;
            // The stream URL, profile and quality rows are usable only while the play icon is
            // shown.
            tableLayoutPanel1.Enabled = Result.ShowPlayIcon;
            // Selection "default" (index 0) or an empty list means no player profile.
            if (cb_PlayerProfile.SelectedIndex == 0 || cb_PlayerProfile.Items.Count <= 0) {
                Result.Stream_PlayerProfileName = null;
            }
            else {
                Result.Stream_PlayerProfileName = cb_PlayerProfile.SelectedItem.ToString();
            }
            Result.Stream_QualityName = qualityFinder1.QualityName;

            //copy dictionary
            Result.TTPSettings = dictionaryEditor1.CurrentDictionary;

            // Setting the text and the check raises TextChanged and CheckedChanged. Both call
            // setValues again, which stores the new URL and ShowPlayIcon = true in Result.
            if (!String.IsNullOrWhiteSpace(streamURL)) {
                tb_StreamURL.Text = streamURL;
                cb_showPlayicon.Checked = true;
            }
        }
    }
}
