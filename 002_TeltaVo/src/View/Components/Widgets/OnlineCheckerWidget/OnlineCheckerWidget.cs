using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using LansaRio.Serialization;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Model;
using TeltaVo.Plugins.EventSources;

namespace TeltaVo.View.Components.Widgets.OnlineCheckerWidget
{
    /// <summary>
    /// Watches one link and shows if its stream is online; the play button starts it.
    /// </summary>
    public partial class OnlineCheckerWidget : UserControl, Widget
    {
        private bool _usingDarkmode;
        private string _directUrlOf;
        private string _directUrl;

        int Widget.Width { get { return Width; } set { Width = value; } }
        int Widget.Height { get { return Height; } set { Height = value; } }
        string Plugin.Name { get { return Name; } }

        public PluginSettings Settings { get; set; }
        public OnlineCheckerWidgetSettings OCSettings { get { return (OnlineCheckerWidgetSettings)Settings; } }

        public class OnlineCheckerWidgetSettings : WidgetSettingsParent
        {
            public string URL { get; set; }
            public string Name { get; set; }
            public int SecondsBetweenChecks { get; set; }
            public string PlayerProfile { get; set; }
            public string Quality { get; set; }

            public OnlineCheckerWidgetSettings() : base(typeof(OnlineCheckerWidget)) { WidgetHeight = 48; WidgetWidth = 186; SecondsBetweenChecks = 300; }

            public T getJSONCopy<T>() where T : OnlineCheckerWidgetSettings
            {
                return JSON_Helper.getJSONCopy((T)this);
            }
        }

        public string Description { get { return "Shows whether a stream is online and lets you start it with one click."; } }
        public Image PreviewImage { get { return Properties.Resources.preview_OnlineChecker; } }

        public bool UseDarkmode
        {
            get { return _usingDarkmode; }
            set
            {
                BackColor = value ? WindowSettings.BackgroundColor_Dark : SystemColors.Control;
                ForeColor = value ? WindowSettings.ForegroundColor_Dark : SystemColors.ControlText;
                b_play.UseDarkmode = value;
                b_settings.UseDarkmode = value;
                _usingDarkmode = value;
            }
        }

        public OnlineCheckerWidget()
        {
            InitializeComponent();
            Settings = new OnlineCheckerWidgetSettings();
            Name = "Widget_OnlineChecker";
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

        private void OnlineCheckerWidget_Load(object sender, EventArgs e)
        {
            check();
        }

        private void t_check_Tick(object sender, EventArgs e)
        {
            check();
        }

        /// <summary>
        /// Looks up the stream status in the background; a cached status of the online checker task is used first.
        /// </summary>
        private void check()
        {
            var s = OCSettings;
            t_check.Interval = Math.Max(60, s.SecondsBetweenChecks) * 1000;
            t_check.Start();
            l_name.Text = String.IsNullOrWhiteSpace(s.Name) ? (s.URL ?? "no link set") : s.Name;
            b_play.Enabled = s.URL != null;
            if (s.URL == null) { l_status.Text = ""; return; }
            string url = s.URL;
            Task.Run(() =>
            {
                if (_directUrlOf != url) { _directUrl = LinkHelper.getDirectUrl(url) ?? url; _directUrlOf = url; }
                var status = StreamOnlineChecker.GetLatestCachedInfo(_directUrl) ?? Controller.Tools.StreamInfoFactory.RefreshCacheEntry(_directUrl);
                bool online = status != null && !status.IsOffline;
                if (IsHandleCreated) BeginInvoke(new Action(() =>
                {
                    l_status.Text = online ? (status.ChannelName + ": " + status.Title) : "offline";
                    pb_status.Image = online ? Properties.Resources.Live : Properties.Resources.Status_Stopped;
                    toolTip1.SetToolTip(l_status, l_status.Text);
                }));
            });
        }

        private void b_play_Click(object sender, EventArgs e)
        {
            var s = OCSettings;
            if (s.URL == null) return;
            MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndPlay(s.URL, s.PlayerProfile, s.Quality));
        }

        private void b_settings_Click(object sender, EventArgs e)
        {
            showSettings();
        }

        private void showSettings()
        {
            var dia = new SettingsWindow(OCSettings);
            dia.Location = Cursor.Position;
            if (dia.ShowDialog() != DialogResult.OK) return;
            if (dia.UrlChanged || dia.InformstatusChanged)
            {
                StreamOnlineChecker.RemoveNotificationTask(dia.InitialUrl);
                if (dia.Result.URL != null && dia.InformStatus != StreamOnlineChecker.InformOnChange.Never)
                    MainController.getInstance().commandQueue.enqueueCommand(new AddTask(StreamOnlineChecker.GetDefaultTaskwrapper(dia.Result.URL, dia.InformStatus), true));
                else
                    SaveTasks.DoIt();
            }
            PluginFactory.copySettingsInto(dia.Result, Settings);
            check();
        }
    }
}
