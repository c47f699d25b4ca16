/*
 * Edits a DownloadSettings object live from a settings panel. The second constructor binds the
 * object, and refreshValues copies its values into the controls with ignoreChange raised, so the
 * change events fired by those assignments write nothing back. After that, each control's change
 * handler calls setValues, which copies all controls back into the object and reapplies the proxy
 * settings. The proxy and subtitle checkboxes also show or hide the controls that depend on them.
 */
using TeltaVo.Model.Settings;
using System;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    public partial class DownloadSettings_GUI : SettingsGUI
    {
        public Model.Settings.DownloadSettings settings { get; private set; }
        /// <summary>
        /// While true, setValues does nothing; refreshValues raises it only around its own
        /// assignments.
        /// </summary>
        private bool ignoreChange = false;

        public DownloadSettings_GUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before refreshValues
        /// writes to them.
        /// </summary>
        public DownloadSettings_GUI(Model.Settings.DownloadSettings downloadSettings):this()
        {
            settings = downloadSettings;
            refreshValues();
        }

        private void refreshValues()
        {
            ignoreChange = true;

            cb_RemoveEntryAfterDownload.Checked = settings.RemoveEntryAfterDownload;
            // NumericUpDown rejects values below its Minimum of 1, so a stored count of 0 would
            // throw here.
            nUD_maxParallelDownloads.Value = settings.ParallelBatchDownloadsCount;
            nUD_maxParallelConverts.Value = settings.ParallelBatchConvertsCount;
            
            // The proxy counts as used when either host or port is non-blank; for example, a blank
            // host with port "8080" still checks the box.
            if (!(String.IsNullOrWhiteSpace(settings.ProxyHost) && String.IsNullOrWhiteSpace(settings.ProxyPort)))
            {
                // Checking the box first fires cb_useProxy_CheckedChanged, which clears both text
                // boxes, so host and port must be filled only after this line.
                cb_useProxy.Checked = true;
                tb_proxy.Text = settings.ProxyHost;
                tb_port.Text = settings.ProxyPort;
            } else
            {
                cb_useProxy.Checked = false;
            }

            cb_insertSubttitles.Checked = settings.IncludeSubtitleOnConversion;
            // A blank stored code leaves the text box unchanged instead of overwriting it.
            if (!string.IsNullOrWhiteSpace(settings.PreferredSubtitleOnConversation))
            {
                tb_preferredDownloadLan.Text = settings.PreferredSubtitleOnConversation;
            }

            cb_Automerge.Checked = settings.AutomergeOnDownload;

            ignoreChange = false;
        }

        /// <summary>
        /// Writes every setting on each call, not only the one whose control changed.
        /// </summary>
        private void setValues()
        {
            if (!ignoreChange)
            {
                settings.RemoveEntryAfterDownload = cb_RemoveEntryAfterDownload.Checked;
                settings.ParallelBatchDownloadsCount = (int) nUD_maxParallelDownloads.Value;
                settings.ParallelBatchConvertsCount = (int) nUD_maxParallelConverts.Value;
                settings.ProxyHost = tb_proxy.Text;
                settings.ProxyPort = tb_port.Text;

                Program.applyProxySettings(null);

                settings.IncludeSubtitleOnConversion = cb_insertSubttitles.Checked;
                settings.PreferredSubtitleOnConversation = tb_preferredDownloadLan.Text;

                settings.AutomergeOnDownload = cb_Automerge.Checked;
            }
        }

        private void cb_useProxy_CheckedChanged(object sender, EventArgs e)
        {
            // Clearing fires the text boxes' TextChanged handlers, so toggling the box either way
            // also empties ProxyHost and ProxyPort in settings once changes are no longer ignored.
            tb_proxy.Text="";
            tb_port.Text="";
            setValues();
            p_proxy.Visible = cb_useProxy.Checked;
        }

     
        private void tb_proxy_TextChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void tb_port_TextChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_alwaysOnTop_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void nud_PreviewWindowmaxheight_ValueChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void nUD_maxParallelConverts_ValueChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_insertSubttitles_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
            // The subtitle note, label and language box are shown only while subtitles are
            // included.
            l_subtitleInfo.Visible = cb_insertSubttitles.Checked;
            l_subtitle.Visible = cb_insertSubttitles.Checked;
            tb_preferredDownloadLan.Visible = cb_insertSubttitles.Checked;
        }

        private void tb_preferredDownloadLan_TextChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_Automerge_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }
    }
}
