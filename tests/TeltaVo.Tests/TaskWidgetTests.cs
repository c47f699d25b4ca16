using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.GUI;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Model;
using TeltaVo.Model.Settings;
using TeltaVo.Model.Tasks;
using TeltaVo.Plugins.EventSources;
using TeltaVo.Plugins.TimeTableProvider;
using TeltaVo.Plugins.UserInterfaces;
using TeltaVo.View;
using TeltaVo.View.Components.Widgets;
using TeltaVo.View.Connections;
using Xunit;
using OnlineCheckerSettings = TeltaVo.View.Components.Widgets.OnlineCheckerWidget.OnlineCheckerWidget.OnlineCheckerWidgetSettings;
using PlayerControllerSettings = TeltaVo.View.Components.Widgets.PlayerController.PlayerController.PlayerControllerSettings;
using TimeTableSettings = TeltaVo.View.Components.Widgets.TimeTableWidget.TimeTablePreview.TimeTableSettings;

namespace TeltaVo.Tests {
    /// <summary>Tasks (event sources, macros), timetables and the preview window's widgets, as the program joins them.</summary>
    [Collection("MainController")]
    public class TaskWidgetTests : IDisposable {
        readonly MainController main = MainController.getInstance();
        readonly TaskManager tasks = MainController.getInstance().taskManager;
        readonly List<TaskWrapper> before;
        readonly BlockingCollection<ICommand> enqueued = new BlockingCollection<ICommand>();
        readonly ConcurrentQueue<Model.Message> messages = new ConcurrentQueue<Model.Message>();
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "TaskWidget_" + Guid.NewGuid().ToString("N"))).FullName;
        HttpListener http;

        public TaskWidgetTests() {
            // MainWindow_Shown does this in the program: TaskManager loads its tasks and hands the event sources its callback.
            var initialized = (ManualResetEvent)typeof(MainController).GetField("waitTillInitialized", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            if (!initialized.WaitOne(0))
                typeof(MainController).GetMethod("SetProgrameInitialized", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            ProgramFixture.Settle();
            before = tasks.GetAllTasks();
            main.commandQueue.CommandEnqueued += enqueued.Add;
            main.MessageCreated += messages.Enqueue;
        }

        public void Dispose() {
            main.commandQueue.CommandEnqueued -= enqueued.Add;
            main.MessageCreated -= messages.Enqueue;
            foreach (var t in tasks.GetAllTasks().Except(before)) tasks.Removetask(t, true);
            if (http != null) http.Close();
            Directory.Delete(dir, true);
        }

        T waitFor<T>(Func<T, bool> match, int ms) where T : class, ICommand {
            var end = DateTime.Now.AddMilliseconds(ms);
            ICommand c;
            while (enqueued.TryTake(out c, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
                if (c is T && match((T)c)) return (T)c;
            throw new TimeoutException("no " + typeof(T).Name + " was enqueued");
        }

        static TaskWrapper informTask(string source, Dictionary<string, string> trigger, string title) {
            return new TaskWrapper(title, new EventTrigger(source, trigger), new Macro(InformUser.CommandName, InformUser.GetParameterDict(title, null, null, 1)));
        }

        [Fact]
        public void DateTimeTask_FiresItsMacroAndIsRemoved() {
            var task = DateTimeChecker.GetDefaultTaskwrapper(DateTime.UtcNow.AddSeconds(2), "http://127.0.0.1:1/show", "Show");
            main.commandQueue.enqueueCommand(new AddTask(task, true));

            var inform = waitFor<InformUser>(c => c.Title == "Reminder for Show", 20000);
            Assert.Equal("http://127.0.0.1:1/show", inform.StreamUrl);
            Assert.Null(main.commandQueue.waitTillFinishedExecution(waitFor<RemoveTask>(c => c.OldTask == task, 5000)));
            Assert.DoesNotContain(task, tasks.GetAllTasks());
        }

        [Fact]
        public void SavedTask_ComesBackWithAMacroTheQueueRuns() {
            var task = informTask(GlobalHotkeys.PLUGIN_NAME, new Dictionary<string, string> { { "keys", "F8" } }, "Saved");
            task.IsEnabled = false;
            var loaded = new TaskManagerSettings();
            TaskManagerSettings.fromJSON(new TaskManagerSettings { Tasks = { task } }.getJsonText(), ref loaded);

            var back = Assert.Single(loaded.Tasks);
            Assert.Equal(("Saved", false, GlobalHotkeys.PLUGIN_NAME, "F8"), (back.Name, back.IsEnabled, back.Trigger.EventSourceName, back.Trigger.TriggerParams["keys"]));
            back.AttachedMacro.CheckIfValid();
            var command = Assert.IsType<InformUser>(back.AttachedMacro.getInitializedCommand());
            Assert.Equal(("Saved", 1), (command.Title, command.Showtime));
            Assert.Null(main.commandQueue.executeBlocking(command));

            // The macro editor's contract check: a mandatory parameter left out is named.
            var e = Assert.Throws<InvalidParametersException>(() => new Macro(InformUser.CommandName, new Dictionary<string, string> { { "content", "x" } }).CheckIfValid());
            Assert.Equal(InvalidParametersException.InvalidationType.missing, e.InvalidParameter["title"]);
        }

        [Fact]
        public void HotkeyTask_KeyPressRunsItsMacro() {
            var hotkeys = (GlobalHotkeys)tasks.GetEventSource(GlobalHotkeys.PLUGIN_NAME);
            tasks.AddTask(informTask(GlobalHotkeys.PLUGIN_NAME, new Dictionary<string, string> { { "keys", "F8" } }, "Key F8"));

            // The task manager window shows the hotkey editor, which pauses the hotkeys while a combination is typed.
            var editor = hotkeys.getTriggerEditView();
            editor.Added();
            editor.Removed();
            hotkeys.handleKeyDown(null, new KeyEventArgs(Keys.F8));
            hotkeys.handleKeyUp(null, new KeyEventArgs(Keys.F8));
            waitFor<InformUser>(c => c.Title == "Key F8", 5000);
        }

        [Fact]
        public void StreamOnlineTask_InformsWhenTheStreamIsOnline() {
            var url = serve("<html><head><meta property=\"og:title\" content=\"Live now\"><meta property=\"og:description\" content=\"on air\"></head></html>");
            tasks.AddTask(StreamOnlineChecker.GetDefaultTaskwrapper(url, StreamOnlineChecker.InformOnChange.GoingOnline));

            var inform = waitFor<InformUser>(c => c.StreamUrl == url, 30000);
            Assert.Equal("Stream is now online:", inform.Title);
            Assert.False(StreamOnlineChecker.GetLatestCachedInfo(url).IsOffline);
        }

        [Fact]
        public void ContactTasks_FromTheConnectionsTree_NeedTheFullLicense() {
            Assert.False(MainController.licenseManagment.HasFullLicense);
            var menu = (ToolStripMenuItem)ConnectionsTreeView.getConnectionAttachTaskMenuItems(PluginFactory.getInstance().Default_ConnectionPlugin);
            var item = Assert.Single(menu.DropDownItems.Cast<ToolStripItem>());
            Assert.Equal(("Full license required", false), (item.Text, item.Enabled));
        }

        [Fact]
        public void ICalFile_IsReadIntoATimeTableUpToTheDaysAhead() {
            var now = DateTime.UtcNow;
            Func<DateTime, string> f = d => d.ToString("yyyyMMdd'T'HHmmss'Z'");
            var ics = "BEGIN:VCALENDAR\r\nVERSION:2.0\r\n";
            foreach (var e in new[] { Tuple.Create("Next", now.AddHours(1)), Tuple.Create("Running", now.AddMinutes(-30)), Tuple.Create("Far", now.AddDays(40)) })
                ics += "BEGIN:VEVENT\r\nSUMMARY:" + e.Item1 + "\r\nDTSTART:" + f(e.Item2) + "\r\nDTEND:" + f(e.Item2.AddHours(1)) + "\r\nEND:VEVENT\r\n";
            var path = Path.Combine(dir, "cal.ics");
            File.WriteAllText(path, ics + "END:VCALENDAR\r\n");

            var ttp = TTPFactory.getNewTTP(ICal_TimeTableprovider.PluginName);
            var settings = new TimeTableSettings().TTPSettings;
            settings[ICal_TimeTableprovider.CalendarName] = "My TV";
            settings[ICal_TimeTableprovider.CalendarURLSettingName] = new Uri(path).AbsoluteUri;
            ttp.initialize(settings, new Dictionary<string, object>());
            var table = ttp.getNewTimeTable();

            Assert.Equal("My TV", table.Name);
            Assert.Equal(new[] { "Next", "Running" }, table.Entries.Select(e => e.Title));
            Assert.Same(table, ttp.CachedTimeTable);
            Assert.Equal(TimeSpan.FromHours(1), table.Entries[0].Duration);

            // The widget sorts before it marks the running entry.
            table.Entries.Sort();
            Assert.Equal(new[] { "Running", "Next" }, table.Entries.Select(e => e.Title));
            Assert.Equal(0, table.getEntryIndexAt(DateTime.Now));
            Assert.Equal(-1, table.getEntryIndexAt(DateTime.Now.AddHours(-1)));
            Assert.Equal(1, table.getEntryIndexAt(DateTime.Now.AddHours(2)));

            settings[ICal_TimeTableprovider.CalendarURLSettingName] = new Uri(Path.Combine(dir, "none.ics")).AbsoluteUri;
            Assert.Equal("missing calendar file", ttp.getNewTimeTable().Name);
        }

        [Fact]
        public void WidgetSettings_AreSavedAndRestoredInOrder() {
            var timetable = new TimeTableSettings { Stream_URL = "http://127.0.0.1:1/tv", ShowPlayIcon = true, WidgetHeight = 150 };
            timetable.TTPSettings[ICal_TimeTableprovider.CalendarName] = "My TV";
            var list = new List<WidgetSettingsParent> { new PlayerControllerSettings { WidgetHeight = 90 }, timetable, new OnlineCheckerSettings { URL = "http://127.0.0.1:1/live", SecondsBetweenChecks = 60 } };

            var back = WidgetSettings.loadSettings(WidgetSettings.getSettingsString(list));

            Assert.Equal(list.Select(s => s.GetType()), back.Select(s => s.GetType()));
            Assert.Equal(90, back[0].WidgetHeight);
            var tt = (TimeTableSettings)back[1];
            Assert.Equal((ICal_TimeTableprovider.PluginName, "My TV", "http://127.0.0.1:1/tv", true), (tt.TTPName, tt.TTPSettings[ICal_TimeTableprovider.CalendarName], tt.Stream_URL, tt.ShowPlayIcon));
            Assert.Equal(("http://127.0.0.1:1/live", 60), (((OnlineCheckerSettings)back[2]).URL, ((OnlineCheckerSettings)back[2]).SecondsBetweenChecks));

            var container = WidgetFactory.getWidgetInContainer(null, tt);
            Assert.Same(tt, container.EncapsulatedWidget.Settings);
            Assert.Equal(150 + container.Padding.Vertical, container.Height);
        }

        [Fact]
        public void FreeVersion_KeepsOneTaskPerEventSource() {
            Assert.False(MainController.licenseManagment.HasFullLicense);
            var first = DateTimeChecker.GetDefaultTaskwrapper(DateTime.UtcNow.AddDays(1), "http://127.0.0.1:1/a", "A");
            var second = DateTimeChecker.GetDefaultTaskwrapper(DateTime.UtcNow.AddDays(2), "http://127.0.0.1:1/b", "B");
            var other = informTask(GlobalHotkeys.PLUGIN_NAME, new Dictionary<string, string> { { "keys", "F9" } }, "other source");

            tasks.AddTask(first);
            tasks.AddTask(second);
            tasks.AddTask(other);

            var added = tasks.GetAllTasks();
            Assert.Contains(first, added);
            Assert.DoesNotContain(second, added);
            Assert.Contains(other, added);
            Assert.Contains(messages, m => m.Title == "Missing full license");
        }

        [Fact]
        public void FreeVersion_PreviewWindowShowsOneWidget() {
            var saved = new List<WidgetSettingsParent>(WidgetSettings.Instance.ListOfSettings);
            WidgetSettings.Instance.ListOfSettings.Clear();
            WidgetSettings.Instance.registerWidget(new PlayerControllerSettings());
            WidgetSettings.Instance.registerWidget(new TimeTableSettings());
            try {
                // What the "toggle preview window" hotkey runs; the window is made on the main window's thread.
                TaskbarPreviewWindow.ToggleVisbility();
                var instance = typeof(TaskbarPreviewWindow).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
                for (int i = 0; i < 100 && !TaskbarPreviewWindow.PopupVisible; i++) { Application.DoEvents(); Thread.Sleep(50); }
                var window = (TaskbarPreviewWindow)instance.GetValue(null);
                Assert.Equal(typeof(View.Components.Widgets.PlayerController.PlayerController), Assert.Single(window.WidgetContainers).EncapsulatedWidget.GetType());
                var add = (Control)typeof(TaskbarPreviewWindow).GetField("b_add", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
                Assert.False(add.Enabled);
                TaskbarPreviewWindow.ClosePopup(true);
                for (int i = 0; i < 100 && instance.GetValue(null) != null; i++) { Application.DoEvents(); Thread.Sleep(50); }
            } finally {
                WidgetSettings.Instance.ListOfSettings.Clear();
                WidgetSettings.Instance.ListOfSettings.AddRange(saved);
            }
        }

        [Fact]
        public void Triggers_MatchTheirTimeAndKind() {
            var at = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var trigger = new DateTimeChecker.CustomTrigger(DateTimeChecker.GetEventTrigger(at));
            Assert.Equal(at, trigger.actualDT.ToUniversalTime());
            Assert.True(trigger.IsCurrent(10000, at.AddSeconds(-4)));
            Assert.True(trigger.IsCurrent(10000, at.AddSeconds(4)));
            Assert.False(trigger.IsCurrent(10000, at.AddSeconds(12)));
            Assert.False(trigger.IsCurrent(10000, at.AddSeconds(-12)));
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("th-TH"); // a Buddhist-era calendar
            try { Assert.Equal(at, new DateTimeChecker.CustomTrigger(DateTimeChecker.GetEventTrigger(at)).actualDT.ToUniversalTime()); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }

            foreach (var kind in new[] { StreamOnlineChecker.InformOnChange.GoingOnline, StreamOnlineChecker.InformOnChange.StatusChange, StreamOnlineChecker.InformOnChange.GoingOffline })
                Assert.Equal(kind, StreamOnlineChecker.GetTriggerType(StreamOnlineChecker.GetEventTrigger("u", kind).TriggerParams));
            Assert.Equal(StreamOnlineChecker.InformOnChange.GoingOnline, StreamOnlineChecker.GetTriggerType(new Dictionary<string, string>()));
        }

        string serve(string page) {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var prefix = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
            l.Stop();
            http = new HttpListener();
            http.Prefixes.Add(prefix);
            http.Start();
            Task.Run(() => {
                try {
                    while (true) {
                        var c = http.GetContext();
                        var bytes = Encoding.UTF8.GetBytes(page);
                        c.Response.ContentType = "text/html";
                        c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        c.Response.Close();
                    }
                } catch (Exception) { }
            });
            return prefix + "live";
        }
    }
}
