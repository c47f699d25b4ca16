using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Download;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Controller.Commands.Search;
using TeltaVo.Model.Search;
using TeltaVo.Plugins.Search;
using TeltaVo.View;
using TeltaVo.View.Search;
using TheArtOfDev.HtmlRenderer.Core.Entities;
using Xunit;

namespace TeltaVo.Tests {
    /// <summary>
    /// The providers' sites are out of reach: their requests go to a local server that answers in each site's shape.
    /// </summary>
    public class ProviderSites : IWebRequestCreate {
        static readonly HttpListener listener = new HttpListener();
        static readonly string local;
        public static readonly ConcurrentQueue<string> Requested = new ConcurrentQueue<string>();
        /// <summary>Answer for a requested site URL; null answers 500.</summary>
        public static Func<string, string> Answer = url => null;

        static ProviderSites() {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            local = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            listener.Prefixes.Add(local + "/");
            listener.Start();
            new Thread(() => {
                while (true) {
                    var c = listener.GetContext();
                    string url = "https:/" + c.Request.RawUrl;
                    Requested.Enqueue(url);
                    string body = Answer(url);
                    c.Response.StatusCode = body == null ? 500 : 200;
                    c.Response.ContentType = "text/html; charset=utf-8";
                    byte[] b = Encoding.UTF8.GetBytes(body ?? "");
                    c.Response.OutputStream.Write(b, 0, b.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
            foreach (var site in new[] { "https://www.youtube.com", "https://vimeo.com/", "https://api.dailymotion.com/", "https://api.twitch.tv/" })
                WebRequest.RegisterPrefix(site, new ProviderSites());
        }

        public static void Serve(Func<string, string> answer) {
            Answer = answer;
            while (Requested.TryDequeue(out _)) { }
        }

        public WebRequest Create(Uri uri) { return WebRequest.Create(local + "/" + uri.Host + uri.PathAndQuery); }

        public static string YoutubePage(params string[] items) {
            return "<html><script>var ytInitialData = {\"contents\":{\"twoColumnSearchResultsRenderer\":{\"primaryContents\":{\"sectionListRenderer\":{\"contents\":["
                + "{\"itemSectionRenderer\":{\"contents\":[" + string.Join(",", items) + "]}},{\"continuationItemRenderer\":{}}]}}}}};</script></html>";
        }

        public static string Video(string id, string length, string views) {
            return "{\"videoRenderer\":{\"videoId\":\"" + id + "\",\"title\":{\"runs\":[{\"text\":\"Title \"},{\"text\":\"" + id + "\"}]},\"ownerText\":{\"runs\":[{\"text\":\"Blender\"}]}"
                + (length == null ? "" : ",\"lengthText\":{\"simpleText\":\"" + length + "\"}") + (views == null ? "" : ",\"viewCountText\":" + views) + "}}";
        }
    }

    [Collection("MainController")]
    public class SearchTests : IDisposable {
        readonly CommandQueue queue = MainController.getInstance().commandQueue;
        readonly BlockingCollection<ICommand> enqueued = new BlockingCollection<ICommand>();

        public SearchTests() { queue.CommandEnqueued += enqueued.Add; }
        public void Dispose() {
            queue.CommandEnqueued -= enqueued.Add;
            ProgramFixture.Settle(); // the resolves the result actions started
            ProviderSites.Serve(url => null);
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f is SearchResultWindow || f is ListSearchWindow || f is QuickSearchDialog).ToList())
                f.Close();
        }

        /// <summary>Runs the main window's messages until done holds.</summary>
        static void pump(Func<bool> done, string what) {
            for (int i = 0; i < 500; i++, Thread.Sleep(20)) {
                if (done()) return;
                Application.DoEvents();
            }
            Assert.Fail(what);
        }

        T next<T>() where T : ICommand {
            ICommand c = null;
            pump(() => enqueued.TryTake(out c) && c is T, typeof(T).Name + " was not enqueued");
            return (T)c;
        }

        static object call(object o, string method, params object[] args) {
            return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(o, args);
        }

        static T field<T>(object o, string name) {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        static readonly string youtubeAnswer = ProviderSites.YoutubePage(
            ProviderSites.Video("vid1", "1:02:03", "{\"simpleText\":\"12,345 views\"}"),
            ProviderSites.Video("live1", null, "{\"runs\":[{\"text\":\"1,234\"},{\"text\":\" watching\"}]}"),
            "{\"playlistRenderer\":{\"playlistId\":\"PL1\",\"title\":{\"simpleText\":\"List\"},\"videoCount\":\"7\",\"thumbnails\":[{\"thumbnails\":[{\"url\":\"https://i.ytimg.com/pl.jpg?x=1\"}]}],\"shortBylineText\":{\"runs\":[{\"text\":\"Blender\"}]}}}",
            "{\"shelfRenderer\":{\"content\":{\"verticalListRenderer\":{\"items\":[" + ProviderSites.Video("vid1", "1:02:03", "{\"simpleText\":\"12,345 views\"}") + "," + ProviderSites.Video("vid2", "4:05", "{\"simpleText\":\"9 views\"}") + "]}}}}",
            ProviderSites.Video("noviews", "1:00", null));

        [Fact]
        public void Youtube_ParsesSearchPage_AndKeepsOnlyRequestedKinds() {
            ProviderSites.Serve(url => youtubeAnswer);
            var yt = new Search_YT();

            var all = yt.search(new SearchRequest("big buck"));
            Assert.Equal("https://www.youtube.com/results?search_query=big%20buck", Assert.Single(ProviderSites.Requested));
            Assert.Equal(new[] { "watch?v=vid1", "watch?v=live1", "playlist?list=PL1", "watch?v=vid2" }, all.Select(r => r.URL.Replace("https://www.youtube.com/", "")));
            Assert.Equal(("Title vid1", "Blender", 3723, 12345L, false), (all[0].Title, all[0].Creator, all[0].Duration.Value, all[0].WatchCount, all[0].IsLive));
            Assert.Equal((true, 1234L), (all[1].IsLive, all[1].WatchCount));
            Assert.Equal((true, 7, "https://i.ytimg.com/pl.jpg"), (all[2].IsPlaylist, all[2].PlaylistCount, all[2].ThumbnailURL));
            Assert.Equal(245, all[3].Duration);

            ProviderSites.Serve(url => youtubeAnswer);
            var live = yt.search(new SearchRequest("big buck", 10, true, false, false));
            Assert.EndsWith("&sp=EgJAAQ%253D%253D", Assert.Single(ProviderSites.Requested));
            Assert.Equal("https://www.youtube.com/watch?v=live1", Assert.Single(live).URL);

            ProviderSites.Serve(url => youtubeAnswer);
            var playlists = yt.search(new SearchRequest("big & buck", 10, false, false, true));
            Assert.Contains("search_query=big%20%26%20buck", Assert.Single(ProviderSites.Requested));
            Assert.Equal("https://www.youtube.com/playlist?list=PL1", Assert.Single(playlists).URL);

            ProviderSites.Serve(url => "<html>no data</html>");
            Assert.Throws<Exception>(() => yt.search(new SearchRequest("x")));
        }

        [Fact]
        public void Twitch_JoinsGameAndStreamSearch_SortsByViewers_AndPutsChannelVideosAfterItsLiveStream() {
            string stream(string name, int viewers, string platform = "live") {
                return "{\"game\":\"G " + name + "\",\"viewers\":" + viewers + ",\"broadcast_platform\":\"" + platform + "\",\"preview\":{\"medium\":\"https://p/" + name + ".jpg\"},"
                    + "\"channel\":{\"url\":\"https://www.twitch.tv/" + name + "\",\"display_name\":\"" + name + "\",\"status\":\"On air\"}}";
            }
            string video(int i) {
                return "{\"url\":\"https://www.twitch.tv/videos/" + i + "\",\"title\":\"V" + i + "\",\"channel\":{\"display_name\":\"Speedy\"},\"thumbnails\":{\"medium\":[{\"url\":\"https://t/" + i + "\"}]},\"length\":60,\"description\":\"\",\"views\":" + i + "}";
            }
            var answers = new Dictionary<string, string> {
                ["search/games?query=speedy"] = "{\"games\":[{\"name\":\"Game A\"},{\"name\":\"Game B\"},{\"name\":\"Game C\"}]}",
                ["streams?game=Game%20A"] = "{\"streams\":[" + stream("Speedy", 900) + "]}",
                ["streams?game=Game%20B"] = "{\"streams\":[" + stream("Rerunner", 500, "rerun") + "]}",
                ["search/streams?query=speedy"] = "{\"streams\":[" + stream("Speedy", 900) + "," + stream("Small", 50) + ",{\"game\":\"broken\"}]}",
                ["users?login=speedy"] = "{\"users\":[{\"_id\":\"42\"}]}",
                ["channels/42/videos?sort=time&limit=4"] = "{\"videos\":[" + video(1) + "," + video(2) + "," + video(3) + "," + video(4) + "]}",
            };
            ProviderSites.Serve(url => answers.TryGetValue(url.Replace("https://api.twitch.tv/kraken/", ""), out var a) ? a : null);

            var results = new Search_Twitch().search(new SearchRequest("speedy"));

            Assert.DoesNotContain(ProviderSites.Requested, u => u.Contains("Game%20C"));
            Assert.Equal(new[] { "twitch.tv/Speedy", "twitch.tv/videos/1", "twitch.tv/videos/2", "twitch.tv/videos/3", "twitch.tv/Rerunner", "twitch.tv/Small" }, results.Select(r => r.URL.Replace("https://www.", "")));
            Assert.Equal(("G Speedy", "On air", 900L, true), (results[0].Title, results[0].Description, results[0].WatchCount, results[0].IsLive));
            Assert.Equal("On air[RERUN]", results[4].Description);
            Assert.Equal((60, false), (results[1].Duration.Value, results[1].IsLive));
        }

        [Fact]
        public void Vimeo_ReadsClipsFromThePagesConfigLine_AndNullWithoutIt() {
            ProviderSites.Serve(url => "<html>\n<script>\n    vimeo.config = {\"api\":{\"initial_json\":{\"data\":["
                + "{\"type\":\"clip\",\"clip\":{\"name\":\"A clip\",\"link\":\"https://vimeo.com/123\",\"user\":{\"name\":\"Ann\"},\"pictures\":{\"sizes\":[{\"link\":\"https://i.vimeocdn.com/s.jpg\"},{\"link\":\"https://i.vimeocdn.com/l.jpg\"}]},\"duration\":61}},"
                + "{\"type\":\"channel\",\"channel\":{}}]}}};\n</script>\n</html>");
            var vimeo = new Search_Vimeo();

            var r = Assert.Single(vimeo.search(new SearchRequest("a clip")));
            Assert.Equal("https://vimeo.com/search/page:1?q=a%20clip", Assert.Single(ProviderSites.Requested));
            Assert.Equal(("https://vimeo.com/123", "A clip", "Ann", "https://i.vimeocdn.com/s.jpg", 61), (r.URL, r.Title, r.Creator, r.ThumbnailURL, r.Duration.Value));

            ProviderSites.Serve(url => "<html>changed layout</html>");
            Assert.Null(vimeo.search(new SearchRequest("a clip")));
        }

        [Fact]
        public void Dailymotion_ParsesApiAnswer_AndEmptyAnswerIsAnError() {
            string longText = new string('d', 104);
            ProviderSites.Serve(url => "{\"list\":[{\"id\":\"x7\",\"description\":\"" + longText + "\",\"title\":\"T\",\"thumbnail_360_url\":\"https://s/t.jpg\",\"owner.username\":\"dm\",\"duration\":30}]}");
            var dm = new Search_Dailymotion();

            var r = Assert.Single(dm.search(new SearchRequest("a b")));
            Assert.EndsWith("&limit=20&search=a+b", Assert.Single(ProviderSites.Requested));
            Assert.Equal(("https://www.dailymotion.com/video/x7", "T", "dm", 30, new string('d', 100) + "..."), (r.URL, r.Title, r.Creator, r.Duration.Value, r.Description));

            ProviderSites.Serve(url => "");
            Assert.Throws<WebException>(() => dm.search(new SearchRequest("a b")));
        }

        /// <summary>Youtube finds results, Twitch fails, Vimeo's page has changed, Dailymotion finds nothing.</summary>
        static string mixedAnswers(string url) {
            if (url.StartsWith("https://www.youtube.com/")) return youtubeAnswer;
            if (url.StartsWith("https://vimeo.com/")) return "<html>changed layout</html>";
            if (url.StartsWith("https://api.dailymotion.com/")) return "{\"list\":[]}";
            return null;
        }

        SearchResultWindow openedSearchWindow(string query) {
            SearchResultWindow window = null;
            pump(() => (window = MainController.getInstance().searchManager.SearchWindow) != null && window.Text == "Results for " + query
                && field<List<SearchResultWindow.ViewedResults>>(window, "_results").All(r => !r.results.Loading), "search window did not finish");
            return window;
        }

        [Fact]
        public void SearchButton_ShowsEachProvidersOutcome_AndResultActionsQueueTheirCommands() {
            ProviderSites.Serve(mixedAnswers);
            var resolverView = FindControl<TeltaVo.View.Components.ResolverView>(MainWindow.WindowInstance);
            resolverView.CurrentText = "big buck";
            call(resolverView, "b_search_Click", resolverView, EventArgs.Empty);

            Assert.Equal("big buck", next<Search_showGUI>().Request.QueryString);
            var window = openedSearchWindow("big buck");
            var rows = field<List<SearchResultWindow.ViewedResults>>(window, "_results").ToDictionary(r => r.results.Provider);
            Assert.Equal(new[] { "Dailymotion", "Twitch", "Vimeo", "Youtube" }, rows.Keys.OrderBy(k => k));
            Assert.NotNull(rows["Twitch"].exception);
            Assert.Empty(rows["Vimeo"].results);
            Assert.Empty(rows["Dailymotion"].results);
            // free version: one result a provider
            var top = Assert.Single(rows["Youtube"].results);
            Assert.Equal("https://www.youtube.com/watch?v=vid1", top.URL);
            // each finished provider redraws the page on the window's thread; the last redraw shows every row
            pump(() => window.Controls[0].Text.Contains("Twitch</b><b style=\"color:red;\"> (Error occured") && window.Controls[0].Text.Contains("<b>Youtube</b> (1 results)"), "error and result rows not shown");
            Assert.Contains("<b>Youtube</b> (1 results) <b style=\"color:red\">Get a full license", window.Controls[0].Text);

            int row = field<List<SearchResultWindow.ViewedResults>>(window, "_results").FindIndex(r => r.results.Provider == "Youtube");
            var link = new Dictionary<string, string> { ["row"] = row.ToString(), ["column"] = "0" };
            call(window, "htmlPanel1_LinkClicked", window, new HtmlLinkClickedEventArgs(top.URL, link, MouseButtons.Left));
            Assert.Equal(top.URL, next<ResolveURL>().URL);

            // hovered result, Enter plays
            call(window, "htmlPanel1_LinkHovered", window, new HTMLRendererCore.HTML_Element { Href = top.URL, Attributes = link });
            call(window, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal(top.URL, next<ResolveAndPlay>().URL);

            var menu = (ContextMenuStrip)window.GetType().GetMethod("createContextMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { top, row });
            var items = menu.Items.OfType<ToolStripMenuItem>().ToDictionary(i => i.Text);
            Assert.DoesNotContain("Add to favourites", items.Keys);
            Assert.Contains("Open in browser", items.Keys);
            Assert.Contains("Create feed for channel", items.Keys);
            Assert.Contains("When Blender streams live", items["Add task"].DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            items["Add to playlist"].PerformClick();
            Assert.Equal(top.URL, next<ResolveURL>().URL);
            items["Download video"].DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Download").PerformClick();
            Assert.Equal(top.URL, next<StartDownload_GUI>().URL);
        }

        static T FindControl<T>(Control c) where T : Control {
            foreach (Control child in c.Controls) {
                if (child is T t) return t;
                var found = FindControl<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        [Fact]
        public void QuickSearchDialog_SearchesAtItsLocation() {
            ProviderSites.Serve(mixedAnswers);
            queue.enqueueCommand(new Search_showQuicksearchGUI(new System.Drawing.Point(40, 30)));
            QuickSearchDialog dialog = null;
            pump(() => (dialog = Application.OpenForms.OfType<QuickSearchDialog>().FirstOrDefault()) != null, "quick search dialog not shown");

            var panel = FindControl<SearchPanel>(dialog);
            panel.Text = "cats";
            var box = FindControl<TextBox>(panel);
            call(panel, "placeholderTextbox1_KeyDown", box, new KeyEventArgs(Keys.Enter));

            Assert.True(dialog.IsDisposed);
            var search = next<Search_showGUI>();
            Assert.Equal(("cats", new System.Drawing.Point(40, 30)), (search.Request.QueryString, search.Location));
            openedSearchWindow("cats");
        }

        [Fact]
        public void DroppedTitleList_FindsAStreamForEachTitle_AndResolvesThem() {
            ProviderSites.Serve(mixedAnswers);
            var before = Application.OpenForms.OfType<ListSearchWindow>().ToList();
            var lines = "first title\nhttp://127.0.0.1/already-a-link\n\nsecond title\nthird\nfourth\nfifth";
            MainWindow.WindowInstance.MainWindow_DragDrop(MainWindow.WindowInstance, new DragEventArgs(new DataObject(DataFormats.Text, lines), 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link));
            Assert.Equal(6, next<SearchList_showGUI>().Entries.Count);
            ListSearchWindow window = null;
            pump(() => (window = Application.OpenForms.OfType<ListSearchWindow>().Except(before).FirstOrDefault()) != null, "list search window not shown");

            Button button(string name) { return (Button)window.Controls.Find(name, true).Single(); }
            pump(() => button("b_search").Enabled, "titles not loaded");
            var grid = (DataGridView)window.Controls.Find("dgv_SearchResults", true).Single();
            Assert.Equal(5, grid.Rows.Count); // free version: five titles
            var providers = (ComboBox)window.Controls.Find("cb_SearchPlugin", true).Single();
            providers.SelectedIndex = providers.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf("Youtube");
            call(window, "b_search_Click", window, EventArgs.Empty);
            pump(() => button("b_ok").Enabled, "search did not finish");
            Assert.Equal(new[] { "first title", "http://127.0.0.1/already-a-link", "second title", "third", "fourth" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["SearchQuery"].Value));
            Assert.Equal("http://127.0.0.1/already-a-link", window.Result[1]);
            Assert.All(window.Result.Where((r, i) => i != 1), r => Assert.Equal("https://www.youtube.com/watch?v=vid1", r));
            Assert.DoesNotContain(ProviderSites.Requested, u => u.Contains("already-a-link"));

            call(window, "b_ok_Click", window, EventArgs.Empty);
            Assert.Equal(window.Result, next<ResolveURLs>().URL_Resolver.Select(u => u.Item1));
        }

        [Fact]
        public void RemoteSearch_AnswersWithItsId_AndSendsResultsAsEvent() {
            ProviderSites.Serve(mixedAnswers);
            var output = new BlockingCollection<string>();
            using (var handler = new JSON_Handler()) {
                handler.jsonOutput += (s, e) => output.Add(e);
                handler.handle_JSON_input("{\"query\":{\"type\":\"Search\",\"id\":\"q1\",\"parameter\":{\"query\":\"big buck\",\"providers\":[\"Search_YT\",\"Search_Twitch\"],\"searchId\":\"s1\"}}}");
                string answer = null, ev = null;
                while (answer == null || !answer.StartsWith("{\"query_result\""))
                    Assert.True(output.TryTake(out answer, 5000), "no query result");
                Assert.Equal("{\"query_result\":{\"id\":\"q1\",\"status\":\"" + JSON_Handler.QUERYSTATUS_SUCCESS + "\",\"result\":\"s1\"}}", answer);

                while (ev == null || !ev.Contains("\"type\":\"search_finished\""))
                    Assert.True(output.TryTake(out ev, 15000), "no search_finished event");
                var content = JObject.Parse(ev)["event"];
                Assert.Equal("search_finished", (string)content["type"]);
                Assert.Equal("s1", (string)content["content"]["SearchId"]);
                // Twitch failed and is left out; free version: one result a provider
                var list = Assert.Single(content["content"]["Result"]);
                Assert.Equal("Youtube", (string)list["Provider"]);
                Assert.Equal("https://www.youtube.com/watch?v=vid1", (string)Assert.Single(list["Content"])["URL"]);
            }
        }
    }
}
