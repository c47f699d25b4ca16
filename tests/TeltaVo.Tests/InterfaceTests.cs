using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Model;
using TeltaVo.Plugins.UserInterfaces;
using Xunit;

namespace TeltaVo.Tests {
    [Collection("MainController")]
    public class InterfaceTests : IDisposable {
        readonly CommandQueue queue = MainController.getInstance().commandQueue;
        readonly BlockingCollection<ICommand> enqueued = new BlockingCollection<ICommand>();

        public InterfaceTests() { queue.CommandEnqueued += enqueued.Add; }
        public void Dispose() { queue.CommandEnqueued -= enqueued.Add; }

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
                    writer.WriteLine("{\"query\":{\"id\":\"q8\",\"type\":\"NoSuchQuery\"}}");
                    Assert.Equal("Unknown query type 'NoSuchQuery'", (string)JObject.Parse(readUntil(reader.ReadLine, "query_result"))["query_result"]["result"]);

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
            hotkeys.handleKeyDown(this, new KeyEventArgs(Keys.M | Keys.Control)); // the same keys in the other order
            hotkeys.handleKeyDown(this, new KeyEventArgs(Keys.ControlKey | Keys.Control));
            Assert.True(nextEnqueued<ToggleMutePlayer>().Toggle);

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

        [Fact]
        public void TrayMenu_RightClickBuildsIt_ItemsRunTheirHandlers() {
            var window = View.MainWindow.WindowInstance;
            var settings = MainSettings.getCurrent();
            var ws = settings.WindowSettings;
            var (favourites, history, startDirectly) = (settings.Favourites, ws.History, ws.StartDirectly);
            var fav = new Favourite { Name = "tray fav", Address = "http://127.0.0.1:1/fav" };
            var folder = new FavouriteFolder { Name = "tray folder" };
            settings.Favourites = new FavouriteFolder { Name = "Favourites", SubFolders = { folder }, Favourites = { fav } };
            ws.History = new List<string> { "http://127.0.0.1:1/hist" };
            ws.StartDirectly = false;
            ToolStripItemCollection rightClick() {
                typeof(View.MainWindow).GetMethod("notifyIcon_MouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0) });
                return window.EnhancedNotifyIcon.ContextMenuStrip.Items;
            }
            void mouseDown(ToolStripItem item, MouseButtons button) { // its MouseDown handlers, as the shown menu raises them
                var events = (System.ComponentModel.EventHandlerList)typeof(System.ComponentModel.Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
                ((MouseEventHandler)events[typeof(ToolStripItem).GetField("MouseDownEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)])(item, new MouseEventArgs(button, 1, 0, 0, 0));
            }
            try {
                var items = rightClick();
                Assert.Equal(new[] { "tray folder", "tray fav", "", "History", "Feeds", "", "Hide main window", "Close" }, items.Cast<ToolStripItem>().Select(i => i.Text));
                // tray favourites start playback even without StartDirectly; a middle click only loads them
                mouseDown(items[1], MouseButtons.Left);
                Assert.Same(fav, nextEnqueued<ResolveAndPlay>().favourite);
                mouseDown(items[1], MouseButtons.Middle);
                Assert.Same(fav, nextEnqueued<ResolveFavourite>().ifavourite);
                ((ToolStripMenuItem)items[3]).DropDownItems[2].PerformClick();
                Assert.Equal("http://127.0.0.1:1/hist", nextEnqueued<ResolveAndPlay>().URL);
                Assert.Equal(new[] { "Edit feeds", "Refresh all feeds" }, ((ToolStripMenuItem)items[4]).DropDownItems.Cast<ToolStripItem>().Take(2).Select(i => i.Text));

                items[6].PerformClick();
                Assert.Equal(FormWindowState.Minimized, window.WindowState);
                items = rightClick();
                Assert.Equal("Open main window", items[6].Text);
                items[6].PerformClick();
                Assert.Equal(FormWindowState.Normal, window.WindowState);
            } finally {
                (settings.Favourites, ws.History, ws.StartDirectly) = (favourites, history, startDirectly);
            }
        }

        [Fact]
        public void NotificationOption_ClickedInPopupOrSentAsPopupoption_RunsItsCommand() {
            var notifications = View.MainWindow.WindowInstance.Notficationhandler;
            var popup = notifications.NotificationWindow;
            Model.Message show(string title) {
                var m = new Model.Message(title, "Want to go back?", Model.Message.MessageType.Info, null, 60, new List<MessageOption> {
                    new MessageOption("go back", new Controller.Commands.GUI.InformUser("back " + title), "go back", MessageOption.OptionType.Recomended),
                    new MessageOption("Don't show again", () => { }, "Don't show again") });
                MainController.getInstance().informUser(m);
                var end = DateTime.Now.AddSeconds(10);
                while (!(popup.Visible && popup.HTMLText.Contains(title)) && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
                Assert.Contains(title, popup.HTMLText);
                return m;
            }

            show("clicked");
            // the pointer on the option's link, clicked as the html panel gets it
            var panel = popup.Controls.OfType<TheArtOfDev.HtmlRenderer.WinForms.HtmlPanel>().Single();
            var link = Regex.Matches(popup.HTMLText, "<a id=\"(\\w+)\"[^>]*href=\"go back\"").Cast<Match>().Last().Groups[1].Value;
            var r = panel.GetElementRectangle(link).Value;
            var at = Point.Round(new PointF(r.X + 5 + panel.AutoScrollPosition.X, r.Y + r.Height / 2 + panel.AutoScrollPosition.Y));
            Cursor.Position = panel.PointToScreen(at);
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
            Assert.Equal("back clicked", nextEnqueued<Controller.Commands.GUI.InformUser>().Title);

            var m2 = show("answered");
            var output = new ConcurrentQueue<string>(); // program events arrive on other threads
            using (var handler = new JSON_Handler()) {
                handler.jsonOutput += (s, e) => output.Enqueue(e);
                handler.handle_JSON_input("{\"information\":{\"Popupoption\":{\"msgId\":" + m2.Id + ",\"optionName\":\"go back\"}}}");
            }
            Assert.Equal("back answered", nextEnqueued<Controller.Commands.GUI.InformUser>().Title);
            Assert.Contains("{\"event\":{\"type\":\"message_closed\",\"content\":{\"id\":\"" + m2.Id + "\"}}}", output);
        }
    }
}
