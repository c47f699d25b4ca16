using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Model;
using TeltaVo.Plugins.EventSources;
using TeltaVo.Plugins.TimeTableProvider;

namespace TeltaVo.View.Components.Widgets.TimeTableWidget
{
    /// <summary>
    /// Shows the time table of a TimeTableProvider, refreshed periodically, with an optional play button for its stream.
    /// </summary>
    public partial class TimeTablePreview : UserControl, Widget
    {
        private bool _usingDarkmode;

        public static Color Foregroundcolor { get { return WindowSettings.ForegroundColor_Dark; } }
        public static Color Backgroundcolor { get { return WindowSettings.BackgroundColor_Dark; } }

        int Widget.Width { get { return Width; } set { Width = value; } }
        int Widget.Height { get { return Height; } set { Height = value; } }
        string Plugin.Name { get { return Name; } }

        public PluginSettings Settings { get; set; }
        public TimeTableSettings TTSettings { get { return (TimeTableSettings)Settings; } }

        public class TimeTableSettings : WidgetSettingsParent
        {
            public Dictionary<string, string> TTPSettings { get; set; }
            public string TTPName { get; set; }
            public int SecondsBetweenUpdates { get; set; }
            public string Stream_URL { get; set; }
            public string Stream_PlayerProfileName { get; set; }
            public string Stream_QualityName { get; set; }
            public bool ShowPlayIcon { get; set; }

            public TimeTableSettings() : base(typeof(TimeTablePreview)) { WidgetHeight = 200; WidgetWidth = 186; SecondsBetweenUpdates = 3 * 60 * 60; TTPName = ICal_TimeTableprovider.PluginName; TTPSettings = new ICal_TimeTableprovider().Settings; }
        }

        public string Description { get { return "Shows the time table of a stream or calendar, e.g. to get reminded when an event starts."; } }
        public Image PreviewImage { get { return Properties.Resources.preview_TimeTable; } }

        public bool UseDarkmode
        {
            get { return _usingDarkmode; }
            set
            {
                BackColor = lv_entries.BackColor = value ? Backgroundcolor : SystemColors.Window;
                ForeColor = lv_entries.ForeColor = value ? Foregroundcolor : SystemColors.ControlText;
                b_play.UseDarkmode = value;
                b_settings.UseDarkmode = value;
                _usingDarkmode = value;
            }
        }

        public TimeTablePreview()
        {
            InitializeComponent();
            Settings = new TimeTableSettings();
            Name = "Widget_TimeTable";
        }

        public void initialize(PluginSettings settings)
        {
            if (settings == null && Settings != null) settings = LansaRio.Common.getDeepCopy(Settings);
            Settings = settings;
        }

        public void showInitialSetup()
        {
            showSettings();
        }

        private void TimeTablePreview_Load(object sender, EventArgs e)
        {
            refreshTimeTable();
        }

        private void t_update_Tick(object sender, EventArgs e)
        {
            refreshTimeTable();
        }

        private void refreshTimeTable()
        {
            var s = TTSettings;
            b_play.Visible = s.ShowPlayIcon && !String.IsNullOrWhiteSpace(s.Stream_URL);
            t_update.Interval = Math.Max(60, s.SecondsBetweenUpdates) * 1000;
            t_update.Start();
            if (s.TTPName == null || !TTPFactory.AvailableTTPs.ContainsKey(s.TTPName)) { l_title.Text = "no time table set"; return; }
            Task.Run(() =>
            {
                TimeTable table = null;
                try
                {
                    var ttp = TTPFactory.getNewTTP(s.TTPName);
                    ttp.initialize(s.TTPSettings ?? ttp.Settings, new Dictionary<string, object>());
                    table = ttp.getNewTimeTable();
                }
                catch (Exception ex)
                {
                    MainController.writeDebug(this, "Loading time table failed: " + ex.Message);
                }
                if (IsHandleCreated) BeginInvoke(new Action(() => showTimeTable(table)));
            });
        }

        private void showTimeTable(TimeTable table)
        {
            lv_entries.BeginUpdate();
            lv_entries.Items.Clear();
            il_tags.Images.Clear();
            l_title.Text = table == null ? "time table not available" : table.Name;
            if (table != null)
            {
                table.Entries.Sort();
                foreach (var tag in table.AvailableTags.Values) il_tags.Images.Add(tag.Name, UseDarkmode ? tag.DarkIcon : tag.Icon);
                int current = table.getEntryIndexAt();
                for (int i = 0; i < table.Entries.Count; i++)
                {
                    var entry = table.Entries[i];
                    var item = new ListViewItem(entry.StartTime.HasValue ? entry.StartTime.Value.ToString("ddd HH:mm") : "");
                    item.SubItems.Add(entry.Title);
                    item.Tag = entry;
                    item.ToolTipText = entry.InfoText;
                    if (entry.AddtionalTags.Count > 0) item.ImageKey = entry.AddtionalTags[0];
                    if (i == current) item.Font = new Font(lv_entries.Font, FontStyle.Bold);
                    else if (entry.isOver()) item.ForeColor = SystemColors.GrayText;
                    lv_entries.Items.Add(item);
                }
                if (current >= 0) lv_entries.EnsureVisible(current);
            }
            lv_entries.EndUpdate();
        }

        private void b_play_Click(object sender, EventArgs e)
        {
            var s = TTSettings;
            MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndPlay(s.Stream_URL, s.Stream_PlayerProfileName, s.Stream_QualityName));
        }

        private void b_settings_Click(object sender, EventArgs e)
        {
            showSettings();
        }

        private void showSettings()
        {
            var dia = new SettignsWindow(TTSettings);
            dia.Location = Cursor.Position;
            if (dia.ShowDialog() != DialogResult.OK) return;
            PluginFactory.copySettingsInto(dia.Result, Settings);
            refreshTimeTable();
        }

        private void lv_entries_DoubleClick(object sender, EventArgs e)
        {
            var entry = lv_entries.SelectedItems.Count > 0 ? lv_entries.SelectedItems[0].Tag as TimeTable.TimeTableEntry : null;
            if (entry != null && !String.IsNullOrWhiteSpace(entry.VodUrl))
                MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndPlay(entry.VodUrl, TTSettings.Stream_PlayerProfileName, TTSettings.Stream_QualityName));
        }

        private void lv_entries_MouseClick(object sender, MouseEventArgs e)
        {
            var item = lv_entries.GetItemAt(e.X, e.Y);
            var entry = item == null ? null : item.Tag as TimeTable.TimeTableEntry;
            if (e.Button != MouseButtons.Right || entry == null || !entry.StartTime.HasValue || entry.StartTime.Value < DateTime.Now) return;
            var menu = new ContextMenuStrip();
            menu.Items.Add("Remind me when it starts", Properties.Resources.time, (s, ev) =>
                AddTask.DoIt(DateTimeChecker.GetDefaultTaskwrapper(entry.StartTime.Value.ToUniversalTime(), TTSettings.Stream_URL, entry.Title)));
            menu.Renderer = new TeltaVo.View.Common.CustomMenuItemRender(UseDarkmode);
            menu.Show(lv_entries, e.Location);
        }
    }
}
