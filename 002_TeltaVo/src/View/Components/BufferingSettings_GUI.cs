/*
 * Edits a BufferSettings object in place. refreshValues copies its six values into the controls,
 * and each control's change handler calls setValues, which writes all six control values back. The
 * ignoreChange flag stops those handlers from writing while refreshValues fills the controls.
 */
using System;
using System.Windows.Forms;
using TeltaVo.Model.Settings;

namespace TeltaVo.View.Components
{
    public partial class BufferingSettings_Gui : SettingsGUI
    {
        public BufferSettings settings { get; private set; }

        /// <summary>
        /// Set only while refreshValues runs. Assigning Checked or Value there raises the control's
        /// change handler. Without this flag, setValues would copy controls that are not loaded
        /// yet, such as the designer default of 50 MB, over the real settings.
        /// </summary>
        private bool ignoreChange = false;

        public BufferingSettings_Gui()
        {
            InitializeComponent();
        }

        public BufferingSettings_Gui(BufferSettings bufferingSettings) :this()
        {
            settings = bufferingSettings;
            refreshValues();
        }

        void refreshValues()
        {
            ignoreChange = true;
            cb_IgnoreForFixedLength.Checked = settings.IgnoreForFixedLengthStreams;
            // NumericUpDown throws ArgumentOutOfRangeException for values outside its designer
            // range of 50 to 100000.
            nud_maxMegabytes.Value = Convert.ToDecimal(settings.MaxMegaBytesPerStream);
            // Minutes are shown as a TimeSpan, so 90 becomes 01:30.
            nud_maxMinutes.Value = new TimeSpan(0, settings.MaxMinutesPerStream, 0);
            cb_ForceWait.Checked = settings.ForceWaitBetweenSegmentDownloadRetries;
            nud_maxRetries.Value = Convert.ToDecimal(settings.MaxDownloadSegmentRetries);
            nud_SecondsBetweenRenewal.Value = Convert.ToDecimal(settings.SecondsBetweenLivestreamRenewals);
            ignoreChange = false;
        }

        void setValues()
        {
            if (ignoreChange) return;
            settings.IgnoreForFixedLengthStreams = cb_IgnoreForFixedLength.Checked;
            settings.MaxMegaBytesPerStream = (int)nud_maxMegabytes.Value;
            // The cast truncates TotalMinutes, so 01:30 is stored as 90.
            settings.MaxMinutesPerStream = (int)nud_maxMinutes.Value.TotalMinutes;
            settings.ForceWaitBetweenSegmentDownloadRetries = cb_ForceWait.Checked;
            settings.MaxDownloadSegmentRetries = (int)nud_maxRetries.Value;
            settings.SecondsBetweenLivestreamRenewals = (int)nud_SecondsBetweenRenewal.Value;
        }

        private void nud_maxMegabytes_ValueChanged(object sender, EventArgs e)
        {
            setValues();
            // Casting to Int64 before multiplying avoids int overflow, since 100000 MB is
            // 104857600000 bytes. The label also updates during refreshValues, because only
            // setValues checks ignoreChange.
            String formattedBytes = LansaRio.Common.SizeSuffix((Int64) nud_maxMegabytes.Value*1024*1024);           
            l_maxMB.Text = "= " + formattedBytes;
        }

        private void cb_IgnoreForFixedLength_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void nud_maxMinutes_ValueChanged(object sender, TimeSpan e)
        {
            setValues();
        }

        private void nud_maxRetries_ValueChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_ForceWait_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void nud_SecondsBetweenRenewel_ValueChanged(object sender, EventArgs e)
        {
            setValues();
        }

    }
}
