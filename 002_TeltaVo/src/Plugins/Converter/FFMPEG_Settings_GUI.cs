/*
 * Binds an ffmpeg converter settings object to the executable-path text box and log checkbox:
 * assigning Settings copies its values into the controls, and the controls' change handlers write
 * every edit straight back into that same object. Picking a file in the browse dialog only fills
 * the text box, whose change handler then stores the path.
 */
using TeltaVo.View.Components;
using System;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Converter
{
    public partial class FFMPEG_Settings_GUI : SettingsGUI
    {
        public FFMPEG_Settings_GUI()
        {
            InitializeComponent();
        }

        private FFMPEG_Converter_Settings ffmpegSettings;
        public override object Settings
        {
            get { return this.ffmpegSettings; }
            set
            {
                // The field is assigned before the controls are filled, because setting Text and
                // Checked fires the change handlers, which write into this object.
                this.ffmpegSettings = (FFMPEG_Converter_Settings)value;

                this.SuspendLayout();
                this.tb_executablePath.Text = ffmpegSettings.ExecutablePath;
                this.cb_logOutput.Checked = ffmpegSettings.LogFFMPEGOutput;
                this.ResumeLayout(false);
            }
        }

        private void b_executablePath_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "ffmpeg.exe|ffmpeg.exe";
            if (ofd.ShowDialog(this)== System.Windows.Forms.DialogResult.OK)
            {
                // Setting Text fires tb_executablePath_TextChanged, which copies the chosen path
                // into the settings.
                tb_executablePath.Text = ofd.FileName;
            }
        }

        private void tb_executablePath_TextChanged(object sender, EventArgs e)
        {
            ffmpegSettings.ExecutablePath = tb_executablePath.Text;
        }

        private void cb_logOutput_CheckedChanged(object sender, EventArgs e)
        {
            ffmpegSettings.LogFFMPEGOutput = cb_logOutput.Checked;
        }
    }
}
