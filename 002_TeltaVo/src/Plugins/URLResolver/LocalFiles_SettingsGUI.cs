using TeltaVo.View.Components;
using System;
using System.Linq;

namespace TeltaVo.Plugins.URLResolver
{
    public partial class LocalFiles_SettingsGUI : SettingsGUI
    {
        private LocalFilesSettings lfSettings;
        private bool ignoreChange = false;

        public LocalFiles_SettingsGUI()
        {
            InitializeComponent();
        }

        public override object Settings
        {
            get { return lfSettings; }
            set
            {
                lfSettings = (LocalFilesSettings)value;
                ignoreChange = true;
                cb_SubDirectories.Checked = lfSettings.IncludeSubDirectories;
                tb_Formats.Text = string.Join(" ", lfSettings.SupportedFileFormats);
                ignoreChange = false;
            }
        }

        private void cb_SubDirectories_CheckedChanged(object sender, EventArgs e)
        {
            if (!ignoreChange) lfSettings.IncludeSubDirectories = cb_SubDirectories.Checked;
        }

        private void tb_Formats_TextChanged(object sender, EventArgs e)
        {
            if (ignoreChange) return;
            // stored lowercase with leading dot, as LocalFiles compares them
            lfSettings.SupportedFileFormats = tb_Formats.Text.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => (f.StartsWith(".") ? f : "." + f).ToLower()).ToList();
        }
    }
}
