using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Plugins.UserInterfaces;
using Xunit;

namespace TeltaVo.Tests {
    [Collection("MainController")]
    public class InterfaceTests : IDisposable {
        readonly CommandQueue queue = MainController.getInstance().commandQueue;
        readonly BlockingCollection<ICommand> enqueued = new BlockingCollection<ICommand>();

        public InterfaceTests() { queue.CommandEnqueued += enqueued.Add; }
        public void Dispose() { queue.CommandEnqueued -= enqueued.Add; ProgramFixture.Settle(); }

        T nextEnqueued<T>() {
            ICommand c;
            do Assert.True(enqueued.TryTake(out c, 5000), typeof(T).Name + " not enqueued"); while (!(c is T));
            return (T)c;
        }

        static string readUntil(Func<string> readLine, string part) {
            var end = DateTime.Now.AddSeconds(10);
            string line;
            do line = readLine(); while (line != null && !line.Contains(part) && DateTime.Now < end);
            Assert.Contains(part, line);
            return line;
        }

        [Fact]
        public void UnixSocket_CarriesQueriesCommandsAndEventsAsLines() {
            var settings = new NamedPipe_Interface_Settings { DefaultPipename = "Test_" + Guid.NewGuid().ToString("N") };
            // started as its settings page does
            var pipe = (NamedPipe_Interface)MainController.getInstance().interfaceManager.startInterface(NamedPipe_Interface.PLUGIN_NAME, settings);
            try {
                object client = null;
                for (int i = 0; client == null; i++)
                    try { client = typeof(LansaRio.Common).GetMethod("getUnixClient").Invoke(null, new object[] { pipe.Pipename }); }
                    catch (Exception) when (i < 50) { Thread.Sleep(100); }
                using (var stream = (Stream)client.GetType().GetMethod("GetStream").Invoke(client, null))
                using (var reader = new StreamReader(stream))
                using (var writer = new StreamWriter(stream) { AutoFlush = true }) {
                    writer.WriteLine("{\"query\":{\"id\":\"q7\",\"type\":\"GetFeeds\"}}");
                    Assert.Equal("{\"query_result\":{\"id\":\"q7\",\"status\":\"success\",\"result\":[]}}", readUntil(reader.ReadLine, "query_result"));

                    writer.WriteLine("{\"command\":{\"type\":\"InformUser\",\"parameter\":{\"title\":\"From socket\",\"content\":\"x\"}}}");
                    nextEnqueued<Controller.Commands.GUI.InformUser>();
                    var message = JObject.Parse(readUntil(reader.ReadLine, "From socket"))["event"];
                    Assert.Equal("message", (string)message["type"]);

                    writer.WriteLine("not json");
                    Assert.StartsWith("{\"exception\":", readUntil(reader.ReadLine, "exception"));
                }
            } finally { pipe.end(); }
        }

        [Fact]
        public void HttpRemote_HelperRelaysBetweenHttpAndPipe_AndServesProviders() {
            // The tests run from a shadow copy that holds only the test assembly; the helper is built beside it.
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var f in new[] { "HTTPRemoteControll.exe", "Newtonsoft.Json.dll" })
                if (!File.Exists(Path.Combine(MainController.StartupPath, f)))
                    File.Copy(Path.Combine(bin, f), Path.Combine(MainController.StartupPath, f));
            var manager = MainController.getInstance().interfaceManager;
            var settings = new HTTP_RemoteControll_Settings { DefaultPort = new Random().Next(30000, 40000), CustomHTMLRoot = Path.Combine(bin, "RemoteHTTP") };
            var remote = (HTTP_RemoteControll)manager.startInterface(HTTP_RemoteControll.PLUGIN_NAME, settings);
            var file = Path.GetTempFileName();
            try {
                var baseUrl = "http://127.0.0.1:" + remote.Adress.Split(':').Last() + "/";
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) }) {
                    HttpResponseMessage page = null;
                    for (int i = 0; page == null; i++)
                        try { page = http.GetAsync(baseUrl).Result; }
                        catch (AggregateException) when (i < 100) { Thread.Sleep(100); }
                    Assert.Contains("<html", page.Content.ReadAsStringAsync().Result);

                    var sent = http.PostAsync(baseUrl + "send", new StringContent("{\"query\":{\"id\":\"h1\",\"type\":\"GetFeeds\"}}")).Result;
                    Assert.Equal(System.Net.HttpStatusCode.NoContent, sent.StatusCode);
                    int from = 0;
                    string events() {
                        var lines = http.GetStringAsync(baseUrl + "events?from=" + from).Result.Split('\n');
                        from = int.Parse(lines[0]);
                        return string.Join("\n", lines.Skip(1));
                    }
                    readUntil(events, "{\"query_result\":{\"id\":\"h1\",\"status\":\"success\"");

                    File.WriteAllText(file, "served once");
                    new ServeFileViaHTTP_RemoteControl(baseUrl + "dl/a.txt", file, "a.txt", removeFileAfterServe: true).execute();
                    readUntil(events, "provider_added");
                    Assert.Equal("served once", http.GetStringAsync(baseUrl + "dl/a.txt").Result);
                    Thread.Sleep(500);
                    Assert.False(File.Exists(file));
                }
            } finally {
                remote.end();
                File.Delete(file);
            }
            Assert.Null(manager.getRunningHTTP_Remotecontroll());
        }

        [Fact]
        public void Hotkey_TriggersItsAction_DuplicateIsReported() {
            var hotkeys = new GlobalHotkeys();
            hotkeys.initialize(new GlobalHotkeys_Settings { ToggleMuteAllPlayer_Combination = "ControlKey + M", CloseAllPlayer_Combination = "" });
            hotkeys.refreshHotkeys();
            // as the key hook reports them
            hotkeys.handleKeyDown(this, new KeyEventArgs(Keys.ControlKey | Keys.Control));
            hotkeys.handleKeyDown(this, new KeyEventArgs(Keys.M | Keys.Control));
            var mute = nextEnqueued<ToggleMutePlayer>();
            Assert.True(mute.Toggle);

            var messages = new List<string>();
            Action<Model.Message> onMessage = m => messages.Add(m.Content);
            MainController.getInstance().MessageCreated += onMessage;
            hotkeys.refreshHotkeys(new GlobalHotkeys_Settings { ToggleMuteAllPlayer_Combination = "F9", CloseAllPlayer_Combination = "F9" });
            MainController.getInstance().MessageCreated -= onMessage;
            Assert.Contains("Key combination 'F9' used multiple times.", messages);
        }

        [Fact]
        public void Drop_LinesFilesAndSingleLink_BecomeResolveCommands() {
            void drop(string format, object data) { View.Tools.HandleDrop(new DragEventArgs(new DataObject(format, data), 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link)); }

            drop(DataFormats.Text, "http://127.0.0.1:1/a\r\n\r\nhttp://127.0.0.1:1/b\n");
            Assert.Equal(new[] { "http://127.0.0.1:1/a", "http://127.0.0.1:1/b" }, nextEnqueued<ResolveURLs>().URL_Resolver.Select(t => t.Item1));

            drop(DataFormats.FileDrop, new[] { "/nowhere/clip.MP4", "/nowhere/notes.doc" });
            Assert.Equal(new[] { Tuple.Create("/nowhere/clip.MP4", "Local files") }, nextEnqueued<ResolveURLs>().URL_Resolver);

            drop(DataFormats.Text, "http://127.0.0.1:1/c");
            Assert.Equal("http://127.0.0.1:1/c", nextEnqueued<ResolveURL>().URL);
        }
    }
}
