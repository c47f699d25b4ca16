/*
 * Edits a WindowSettings object in place. refreshValues loads the controls under the ignoreChange
 * guard, and each change handler calls setValues to write every control back. Some handlers also
 * show or hide dependent controls. The removal button goes through the MainController singleton's
 * player manager instead of the settings object.
 */
using System;
using TeltaVo.Controller;
using TeltaVo.Model;

namespace TeltaVo.View.Components
{
    public partial class PlayerSettings_GUI : SettingsGUI
    {
        public WindowSettings settings { get; private set; }

        private bool ignoreChange = false;

        public PlayerSettings_GUI()
        {
            InitializeComponent();
        }

        public PlayerSettings_GUI(WindowSettings windowSettings) : this()
        {
            settings = windowSettings;
            refreshValues();
        }

        void refreshValues()
        {
            ignoreChange = true;
            cb_ClosePlayerWhenWindowClosed.Checked = settings.ClosePlayerOnExit;
            cb_closePlayersWhenEntryIsRemoved.Checked = settings.ClosePlayersWhenEntryIsRemoved;
            cb_StopBeforeNextStream.Checked = settings.StopBeforNextStream;
            cb_rememberPositions.Checked = settings.InformAboutLastPlaybackPosition;
            // The removal button appears only when positions are stored, and the amount controls
            // follow the remember checkbox.
            b_removePlaybakPositions.Visible = settings.PlaybackPositions.Count > 0;
            l_RemeberPositionAmounts.Visible = cb_rememberPositions.Checked;
            nud_playbackpositionamount.Visible = cb_rememberPositions.Checked;
            // NumericUpDown rejects values outside 1 to 250 with ArgumentOutOfRangeException.
            nud_playbackpositionamount.Value = Convert.ToDecimal(settings.MaxPlaylistpositionsCount);
            tb_subtitle.Text = settings.PreferredSubtitlesForPlayer;
            // Only setValues is guarded, so cb_subtitle's handler still runs its visibility lines
            // here. Checking the box reveals the subtitle label and text box, which the designer
            // starts hidden.
            cb_subtitle.Checked = settings.AutomaticSubtitlesForPlayer;
            ignoreChange = false;
        }

        void setValues()
        {
            if (ignoreChange) return;
            settings.ClosePlayerOnExit = cb_ClosePlayerWhenWindowClosed.Checked;
            settings.ClosePlayersWhenEntryIsRemoved = cb_closePlayersWhenEntryIsRemoved.Checked;
            settings.StopBeforNextStream = cb_StopBeforeNextStream.Checked;
            settings.InformAboutLastPlaybackPosition = cb_rememberPositions.Checked;
            settings.MaxPlaylistpositionsCount = (int)nud_playbackpositionamount.Value;
            settings.AutomaticSubtitlesForPlayer = cb_subtitle.Checked;
            // An unchecked box stores an empty code but leaves the text box unchanged. Unchecking
            // and then rechecking therefore writes the typed code, say "en", back again.
            if (cb_subtitle.Checked)
                settings.PreferredSubtitlesForPlayer = tb_subtitle.Text;
            else
                settings.PreferredSubtitlesForPlayer = "";
        }

        private void cb_StopBeforeNextStream_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_QuitPlayerWhenWindowClosed_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_closePlayersWhenEntryIsRemoved_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_rememberPositions_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
            l_RemeberPositionAmounts.Visible = cb_rememberPositions.Checked;
            nud_playbackpositionamount.Visible = cb_rememberPositions.Checked;
        }

        private void b_removePlaybackPositions_Click(object sender, EventArgs e)
        {
            // The button is hidden without rereading PlaybackPositions, and only refreshValues can
            // show it again.
            MainController.getInstance().playerManager.playbackPosition_remove(-1);
            b_removePlaybakPositions.Visible = false;
        }

        private void nud_playbackpositionamount_ValueChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_subtitle_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
            l_preferred_subtitle.Visible = cb_subtitle.Checked;
            tb_subtitle.Visible = cb_subtitle.Checked;
        }

        private void tb_subtitle_TextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke, so each partial code such as "e" is written to settings
            // while the box is checked.
            setValues();
        }

    }
}
