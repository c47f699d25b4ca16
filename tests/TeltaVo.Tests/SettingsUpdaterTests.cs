using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using LansaRio.Updater;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins.Player;
using TeltaVo.Plugins.URLResolver;
using TeltaVo.View;
using TeltaVo.View.Components;
using Xunit;

namespace TeltaVo.Tests {
    /// <summary>A plugin outside the program's assembly, as an external plugin DLL brings one.</summary>
    public class ExternalTestPlugin : Plugin {
        public string Name => "External test plugin";
        public PluginSettings Settings => null;
        public void initialize(PluginSettings settings) { }
        public void Dispose() { }
    }

    [Collection("MainController")]
    public class SettingsUpdaterTests {
        readonly ProgramFixture fixture;
        public SettingsUpdaterTests(ProgramFixture fixture) { this.fixture = fixture; }

        static readonly Type program = typeof(MainController).Assembly.GetType("TeltaVo.Program");
        static MainSettings settings => MainSettings.getCurrent();
        /// <summary>A zip archive holding new.txt with the text "new".</summary>
        static readonly byte[] zip = Convert.FromBase64String("UEsDBAoAAAAAAGaFjV1FRONrAwAAAAMAAAAHAAAAbmV3LnR4dG5ld1BLAQIeAwoAAAAAAGaFjV1FRONrAwAAAAMAAAAHAAAAAAAAAAAAAACkgQAAAABuZXcudHh0UEsFBgAAAAABAAEANQAAACgAAAAAAA==");

        /// <summary>Runs action on the WinForms loop of this thread until done() or 10 s pass.</summary>
        static void pump(Func<bool> done) {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 10000) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        }

        [Fact]
        public void ChangeSettings_FromPipeJson_ChangesWindowAndPluginSettings() {
            var mpv = (MPVSettings)settings.getPluginSettingsFor(typeof(MPV));
            var old = (settings.WindowSettings.StartDirectly, mpv.CloseOnFinish, settings.WindowSettings.MaxEntryCountHistory);
            var queue = MainController.getInstance().commandQueue;
            var finished = new BlockingCollection<Tuple<ICommand, Exception>>();
            queue.CommandExecutionFinished += finished.Add;
            try {
                using (var handler = new JSON_Handler())
                    handler.handle_JSON_input("{\"command\":{\"type\":\"ChangeSettings\",\"parameter\":{\"settings\":{\"WindowSettings.StartDirectly\":" + (!old.Item1).ToString().ToLower()
                        + ",\"PluginSettings.MPV Player.CloseOnFinish\":" + (!old.Item2).ToString().ToLower() + ",\"WindowSettings.MaxEntryCountHistory\":" + (old.Item3 + 1) + "}}}}");
                Assert.True(finished.TryTake(out var done, 5000));
                Assert.Null(done.Item2);
                Assert.Equal((!old.Item1, !old.Item2, old.Item3 + 1), (settings.WindowSettings.StartDirectly, mpv.CloseOnFinish, settings.WindowSettings.MaxEntryCountHistory));
            } finally {
                queue.CommandExecutionFinished -= finished.Add;
                (settings.WindowSettings.StartDirectly, mpv.CloseOnFinish, settings.WindowSettings.MaxEntryCountHistory) = old;
            }
        }

        [Theory]
        [InlineData("StartDirectly")]
        [InlineData("Unknown.StartDirectly")]
        [InlineData("SearchSettings.Sub.DarkMode")]
        [InlineData("PluginSettings.No such plugin.IsActivated")]
        [InlineData("WindowSettings.NoSuchProperty")]
        public void SetSetting_BadPath_IsRefused(string path) {
            Assert.Throws<InvalidSettingsPathException>(() => settings.setSetting(path, true));
        }

        [Fact]
        public void DownloadSettingsPage_Proxy_IsAppliedToProgramRequests() {
            var download = settings.DownloadSettings;
            var old = (download.ProxyHost, download.ProxyPort);
            try {
                using (var page = new DownloadSettings_GUI(download)) {
                    T find<T>(string name) where T : Control => (T)page.Controls.Find(name, true).Single();
                    find<CheckBox>("cb_useProxy").Checked = true;
                    find<TextBox>("tb_proxy").Text = "127.0.0.1";
                    find<TextBox>("tb_port").Text = "3128";
                    Assert.Equal(("127.0.0.1", "3128"), (download.ProxyHost, download.ProxyPort));
                    Assert.Equal(new Uri("http://127.0.0.1:3128/"), WebRequest.DefaultWebProxy.GetProxy(new Uri("http://media.test/")));

                    find<CheckBox>("cb_useProxy").Checked = false;
                    Assert.Equal("", download.ProxyHost);
                    Assert.Null(WebRequest.DefaultWebProxy);
                }
            } finally {
                (download.ProxyHost, download.ProxyPort) = old;
                program.GetMethod("applyProxySettings").Invoke(null, new object[] { null });
            }
        }

        [Fact]
        public void PluginDrop_InFreeVersion_IsRefused() {
            var enqueued = new ConcurrentBag<ICommand>();
            var queue = MainController.getInstance().commandQueue;
            queue.CommandEnqueued += enqueued.Add;
            Form shown = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"); shown?.Close(); };
            try {
                timer.Start();
                TeltaVo.View.Tools.HandleFileDrop(new[] { Path.Combine(Path.GetTempPath(), "some.pluginupdate") });
            } finally { timer.Dispose(); queue.CommandEnqueued -= enqueued.Add; }
            Assert.NotNull(shown);
            Assert.Empty(enqueued);
        }

        [Fact]
        public void PendingPluginUpdate_IsExtractedAtStart_ExternalTypesSkippedInFreeVersion() {
            Directory.CreateDirectory(PluginFactory.PluginPath);
            var update = Path.Combine(PluginFactory.PluginPath, "test.pluginupdate");
            var extracted = Path.Combine(PluginFactory.PluginPath, "new.txt");
            try {
                File.WriteAllBytes(update, zip);
                PluginFactory.applyPendingUpdates();
                Assert.Equal("new", File.ReadAllText(extracted));
                Assert.False(File.Exists(update));
            } finally { File.Delete(update); File.Delete(extracted); }

            Assert.Contains(typeof(MPV), PluginFactory.getAllPluginTypes());
            Assert.DoesNotContain(typeof(ExternalTestPlugin), PluginFactory.getAllPluginTypes());
        }

        [Fact]
        public void ShowLog_AppendsLiveLogLines() {
            var window = (MainWindow)typeof(ProgramFixture).GetField("window", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fixture);
            MainController.writeDebug("SettingsUpdaterTests", "before the log is shown");
            typeof(MainWindow).GetMethod("tsmi_ShowLog_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { null, EventArgs.Empty });
            var dialog = Application.OpenForms.OfType<TeltaVo.View.Common.ShowLongTextDialog>().Single();
            var text = dialog.Controls.OfType<TextBox>().Single();
            MainController.writeDebug("SettingsUpdaterTests", "live line");
            pump(() => text.Text.Contains("live line"));
            dialog.Close();
            Assert.Contains("before the log is shown", text.Text);
            Assert.Contains("live line", text.Text);
        }

        [Fact]
        public void UpdateCheck_OffersOnlyANewerVersion() {
            var file = Path.GetTempFileName();
            try {
                bool? check(string version) {
                    File.WriteAllText(file, "{\"current version\":\"" + version + "\",\"url\":\"http://127.0.0.1:1/update.zip\",\"changelog\":\"c\"}");
                    bool? found = null;
                    program.GetMethod("checkForUpdate_main").Invoke(null, new object[] { false, file, new Func<bool, bool>(f => { found = f; return false; }) });
                    return found;
                }
                Assert.True(check("9.0.0.0"));
                Assert.False(check(Properties.Resources.Version));
                Assert.False(check("0.7.9.9"));
            } finally { File.Delete(file); }
        }

        [Fact]
        public void Update_IsExtracted_AndTheScriptCopiesItAndRestarts() {
            var zipFile = Path.GetTempFileName();
            try {
                File.WriteAllBytes(zipFile, zip);
                var done = new TaskCompletionSource<Exception>();
                Updater.downloadUpdate(zipFile, null, done.SetResult);
                Assert.Null(done.Task.Result);
                Assert.Equal("new", File.ReadAllText(Path.Combine(Updater.UpdateFolder, "new.txt")));

                Updater.createExchangeScript_Unix("/opt/app/TeltaVo.exe", new[] { "/opt/app/old.dll" }, "xterm", "-e");
                var script = File.ReadAllLines(Updater.UpdaterScriptFile);
                Assert.Contains("while ps -p " + Process.GetCurrentProcess().Id + " > /dev/null; do sleep 2; done;", script);
                Assert.Contains("\\cp -r  \"" + Updater.UpdateFolder + "/.\" \"" + Updater.StartupPath + "/\"", script);
                Assert.Contains("rm -f \"/opt/app/old.dll\"", script);
                Assert.Contains("xterm -e mono \"/opt/app/TeltaVo.exe\"", script);
            } finally {
                File.Delete(zipFile);
                foreach (var f in new[] { Updater.UpdaterScriptFile, Updater.UpdateFilePath }) { File.Delete(f); File.Delete(f.Substring(0, f.IndexOf("_TeltaVo_Update"))); }
                if (Directory.Exists(Updater.UpdateFolder)) Directory.Delete(Updater.UpdateFolder, true);
            }
        }

        [Fact]
        public void ToolUpdateCheck_AsksGitHubThroughTheProxy() {
            var youtubeDL = (Youtube_DLSettings)settings.getPluginSettingsFor(typeof(Youtube_DL));
            var download = settings.DownloadSettings;
            var old = (youtubeDL.ExecutablePath, youtubeDL.KeepUpToDate, download.ProxyHost, download.ProxyPort);
            var fake = Path.GetTempFileName();
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            try {
                File.WriteAllText(fake, "#!/bin/sh\necho 2020.01.01\n");
                Process.Start("chmod", "+x " + fake).WaitForExit();
                (youtubeDL.ExecutablePath, youtubeDL.KeepUpToDate) = (fake, true);
                proxy.Start();
                (download.ProxyHost, download.ProxyPort) = ("127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port.ToString());
                program.GetMethod("applyProxySettings").Invoke(null, new object[] { settings });
                var request = Task.Run(() => { using (var c = proxy.AcceptTcpClient()) return new StreamReader(c.GetStream()).ReadLine(); });

                Assert.Throws<MissingInternetConnectionException>(() => youtubeDL.isUpdateAvailable());
                Assert.Equal("CONNECT api.github.com:443 HTTP/1.1", request.Result);
                // the program's own check goes on without an update
                proxy.Stop();
                Assert.False(settings.checkPluginUpdates());
            } finally {
                proxy.Stop();
                File.Delete(fake);
                (youtubeDL.ExecutablePath, youtubeDL.KeepUpToDate, download.ProxyHost, download.ProxyPort) = old;
                program.GetMethod("applyProxySettings").Invoke(null, new object[] { null });
            }
        }
    }
}
