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
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Download;
using TeltaVo.Controller.Commands.Favourites;
using TeltaVo.Controller.Commands.Feeds;
using TeltaVo.Controller.Commands.Playlist;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins.EventSources;
using TeltaVo.View;
using Xunit;

namespace TeltaVo.Tests {
    /// <summary>Favourites, feeds and the history through their commands and managers, on files and feeds the test makes.</summary>
    [Collection("MainController")]
    public class FavouriteFeedTests : IDisposable {
        readonly MainController main = MainController.getInstance();
        readonly BlockingCollection<Tuple<ICommand, Exception>> finished = new BlockingCollection<Tuple<ICommand, Exception>>();
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "FavFeed_" + Guid.NewGuid().ToString("N"))).FullName;
        readonly FavouriteFolder oldFavourites = MainSettings.getCurrent().Favourites;
        readonly ConcurrentDictionary<string, string> files = new ConcurrentDictionary<string, string>();
        HttpListener http;
        string prefix;

        public FavouriteFeedTests() {
            // MainWindow_Shown does this in the program: the managers wire their player, feed and task events.
            var initialized = (ManualResetEvent)typeof(MainController).GetField("waitTillInitialized", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            if (!initialized.WaitOne(0))
                typeof(MainController).GetMethod("SetProgrameInitialized", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            ProgramFixture.Settle();
            MainSettings.getCurrent().Favourites = new FavouriteFolder() { Name = "Favourites" };
            main.commandQueue.CommandExecutionFinished += finished.Add;
        }

        public void Dispose() {
            ProgramFixture.Settle(); // resolves still adding to the playlist
            run(new RemoveAllFeeds());
            run(new ClearPlaylist());
            main.commandQueue.CommandExecutionFinished -= finished.Add;
            MainSettings.getCurrent().Favourites = oldFavourites;
            MainSettings.getCurrent().WindowSettings.History.Clear();
            if (http != null) http.Close();
            Directory.Delete(dir, true);
        }

        Exception run(ICommand command) {
            main.commandQueue.enqueueCommand(command);
            return waitFor(command);
        }

        Exception waitFor(ICommand command) {
            Tuple<ICommand, Exception> done;
            do Assert.True(finished.TryTake(out done, 10000), command.Name + " did not finish"); while (done.Item1 != command);
            return done.Item2;
        }

        static void until(Func<bool> condition, string what) {
            // the program changes its lists on other threads while they are read here
            Func<bool> holds = () => { try { return condition(); } catch (InvalidOperationException) { return false; } };
            for (int i = 0; i < 200 && !holds(); i++) Thread.Sleep(50);
            Assert.True(holds(), what);
        }

        string file(string name) {
            string p = Path.Combine(dir, name);
            File.WriteAllBytes(p, new byte[] { 0, 0, 0, 0 });
            return p;
        }

        PlaylistEntry entry(string name) {
            string url = "http://127.0.0.1:1/" + name;
            return new PlaylistEntry(name, url, new StreamInformation(url, name, "test", new List<QualityEntry> { new QualityEntry(url, protocol: "http", extension: "mp4") }));
        }

        /// <summary>Serves the texts in files under a local prefix; returns the url of the given name.</summary>
        string serve(string name) {
            if (http == null) {
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                prefix = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
                l.Stop();
                http = new HttpListener();
                http.Prefixes.Add(prefix);
                http.Start();
                Task.Run(() => {
                    try {
                        while (true) {
                            var c = http.GetContext();
                            string body;
                            c.Response.StatusCode = files.TryGetValue(c.Request.Url.AbsolutePath.TrimStart('/'), out body) ? 200 : 404;
                            byte[] b = Encoding.UTF8.GetBytes(body ?? "");
                            c.Response.OutputStream.Write(b, 0, b.Length);
                            c.Response.Close();
                        }
                    } catch (Exception) { }
                });
            }
            return prefix + name;
        }

        string rss(params string[] titles) {
            return "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>t</title><link>" + prefix + "</link><description>d</description>"
                + string.Concat(titles.Select(t => "<item><title>" + t + "</title><link>" + prefix + t + ".mp4</link></item>")) + "</channel></rss>";
        }

        static void playerChangedEntry(PlaylistEntry e) {
            var pm = MainController.getInstance().playerManager;
            var handler = (EventHandler<PlaylistEntry>)typeof(PlayerManager).GetField("PlayerChangedEntry", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pm);
            handler(pm, e);
        }

        [Fact]
        public void AddFavourite_FromMenuAndJson_FreeVersionRefusesThirdTopLevel() {
            var settings = MainSettings.getCurrent();
            var profile = new PlayerProfile("fav profile", PlayerProfile.getDefaultPlayerProfile().Settings);
            settings.PlayerProfiles.Add(profile);
            settings.WindowSettings.DirectlyAddPlayerProfileToFavourite = true;
            try {
                var a = entry("a");
                Assert.Null(run(new ClearPlaylist()));
                Assert.Null(run(new AddPlaylistEntries(new[] { a, entry("b") })));
                Assert.Null(run(new AddFavourite() { Entry = a })); // as the Favourites menu does
                var json = (JSON_Parsable)CommandFactory_JSON.getCommandFromJSON(JObject.Parse("{\"type\":\"AddFavourite\",\"parameter\":{\"index\":1,\"PlayerProfileName\":\"fav profile\"}}"));
                Assert.Null(run((ICommand)json));
                settings.Favourites.SubFolders.Add(new FavouriteFolder() { Name = "folders do not count" });

                Assert.IsType<MissingFullLicenseException>(run(new AddFavourite() { Entry = a }));
                Assert.Equal(new[] { ("a", a.URL, (string)null), ("b", "http://127.0.0.1:1/b", "fav profile") },
                    settings.Favourites.Favourites.Select(f => (f.Name, f.Address, f.Player == null ? null : f.Player.Name)));
            } finally {
                settings.PlayerProfiles.Remove(profile);
                settings.WindowSettings.DirectlyAddPlayerProfileToFavourite = false;
            }
        }

        [Fact]
        public void ResolveAndFavourite_MakesFavourite_ResolveFavouriteLoadsFolder() {
            string one = file("one.mp4"), two = file("two.mp4");
            var make = new ResolveAndFavourite(one);
            main.commandQueue.enqueueCommand(make); // as the star button does
            until(() => MainSettings.getCurrent().Favourites.Favourites.Count == 1, "favourite from url");
            Assert.Equal(one, MainSettings.getCurrent().Favourites.Favourites[0].Address);

            var folder = new FavouriteFolder() { Name = "list" };
            folder.Favourites.Add(new Favourite() { Name = "two", Address = two });
            Assert.Null(run(new InsertFavourite(folder)));
            // JSON path [0,0] = first subfolder, its first favourite; a folder loads all its favourites
            Assert.Same(folder.Favourites[0], FavouriteFolder.getFavouriteViaPath(new[] { 0, 0 }, MainSettings.getCurrent().Favourites));
            var open = new ResolveFavourite(folder);
            Tuple<IFavourite, Playlist> result = null;
            open.Finished += (s, r) => result = r.Item1;
            Assert.Null(run(open));
            until(() => main.playlistController.CurrentPlaylist.Entries.Any(e => e.URL == two), "folder loaded into playlist");
            Assert.Same(folder, result.Item1);
        }

        [Fact]
        public void SeenStatus_ByHandAndWhenPlayed_ForFavouritesAndFeedEntries() {
            var folder = new FavouriteFolder() { Name = "f" };
            var inner = new FavouriteFolder() { Name = "inner" };
            inner.Favourites.Add(new Favourite() { Name = "x", Address = "http://127.0.0.1:1/x" });
            folder.SubFolders.Add(inner);
            folder.Favourites.Add(new Favourite() { Name = "y", Address = "http://127.0.0.1:1/y" });
            MainSettings.getCurrent().Favourites.SubFolders.Add(folder);
            Assert.Null(run(new SetFavouritesSeenStatus(folder, true)));
            Assert.All(folder.getAllInnerFavourites(), f => Assert.True(f.Watched));
            Assert.Null(run(new SetFavouritesSeenStatus(inner.Favourites[0], false)));
            Assert.False(inner.Favourites[0].Watched);

            var feed = new Feed("n", "http://127.0.0.1:1/feed", "none") { CachedLinks = new List<Feed.FeedEntry> { new Feed.FeedEntry("http://127.0.0.1:1/x", "x", isNew: true), new Feed.FeedEntry("http://127.0.0.1:1/z", "z", isNew: true) } };
            main.feedManager.Settings.AllFeeds.Add(feed);
            feed.updateNewFeedCount();
            playerChangedEntry(entry("x")); // the player started x
            Assert.True(inner.Favourites[0].Watched);
            Assert.Equal((true, false, 1), (feed.CachedLinks[0].Watched, feed.CachedLinks[0].IsNew, feed.NewEntriesCount));
            Assert.Null(run(new SetFeedEntriesSeenStatus(feed, true)));
            Assert.True(feed.CachedLinks[1].Watched);
            Assert.Null(run(new SetFeedEntriesSeenStatus(feed.CachedLinks[0], false)));
            Assert.Equal(new[] { false, true }, feed.CachedLinks.Select(e => e.Watched));
        }

        [Fact]
        public void FavouriteEdits_ExchangeInsertRemove_AndExportImportRoundTrip() {
            var all = new FavouriteFolder() { Name = "Favourites" };
            var target = new FavouriteFolder() { Name = "target" };
            Favourite a = new Favourite() { Name = "a", Address = "http://a.test/", Watched = true, Quality = "720p" }, b = new Favourite() { Name = "b", Address = "http://b.test/" };
            all.Favourites.AddRange(new[] { a, b });
            // as FavouritesDialog does on its copy
            Assert.Null(run(new InsertFavourite(target, all)));
            Assert.Null(run(new ExchangeFavourite(all, b, all, 0)));
            Assert.Equal(new[] { b, a }, all.Favourites);
            Assert.Null(run(new ExchangeFavourite(all, a, target)));
            var moved = new FavouriteFolder() { Name = "moved" };
            all.SubFolders.Add(moved);
            Assert.Null(run((ICommand)Activator.CreateInstance(typeof(ExchangeFavourite).Assembly.GetType("TeltaVo.Controller.Commands.Favourites.ExchangeFavouriteFolder"), all, moved, target))); // internal
            Assert.Equal(new object[] { target, b, moved, a }, new object[] { all.SubFolders.Single(), all.Favourites.Single(), target.SubFolders.Single(), target.Favourites.Single() });

            string path = Path.Combine(dir, "fav.json");
            Assert.Null(run(new ExportFavouriteFile(path, all)));
            Assert.Null(run(new ExportFavouriteFile(path + "1", a)));
            var into = new FavouriteFolder() { Name = "into" };
            Assert.Null(run(new ImportFavouriteFolder(path, into)));
            Assert.Null(run(new ImportFavouriteFolder(path + "1", into)));
            Assert.Equal(all.toJSON(), into.SubFolders.Single().toJSON());
            Assert.Equal(a.toJSON(), into.Favourites.Single().toJSON());

            var live = MainSettings.getCurrent().Favourites;
            live.SubFolders.Add(into);
            Assert.Null(run(new RemoveFavourite(into.Favourites[0]))); // the menu's "remove" on the stored favourites
            Assert.Null(run(new RemoveFavourite(into.SubFolders[0])));
            Assert.Empty(into.Favourites.Concat<IFavourite>(into.SubFolders));
        }

        [Fact]
        public void Feeds_SubscribeRefreshRemove_AsMenusAndJsonDo() {
            string url = serve("feed.rss");
            files["feed.rss"] = rss("one", "two");
            files["feed.atom"] = "<?xml version=\"1.0\"?><feed xmlns=\"http://www.w3.org/2005/Atom\"><title>a</title><id>urn:a</id><updated>2024-01-01T00:00:00Z</updated>"
                + "<entry><title>three</title><id>urn:3</id><updated>2024-01-01T00:00:00Z</updated><link href=\"" + prefix + "three.mp4\"/></entry></feed>";
            var atom = FeedManager.createFeedFromUri(serve("feed.atom"), "atom");
            Assert.Equal("atom/rss", atom.Protocol);
            Assert.Equal(new[] { "three" }, atom.checkAndReturn().Select(e => e.Name));

            var events = new List<string>();
            using (var handler = new JSON_Handler()) {
                handler.jsonOutput += (s, e) => { lock (events) events.Add(e); };
                Assert.NotNull(run(new AddFeed(serve("missing.rss"), "none"))); // no feed there: the add fails
                Assert.Null(run(new AddFeed(url, "rss")));
                until(() => main.feedManager.Feeds.Count == 1 && main.feedManager.Feeds[0].CachedLinks != null, "feed added and checked");
                var feed = main.feedManager.Feeds[0];
                Assert.Equal((true, 2), (feed.CachedLinks.All(e => e.IsNew), feed.NewEntriesCount));
                Assert.Null(run(new AddFeed(atom))); // free version: one feed only
                Assert.Single(main.feedManager.Feeds);

                // a task attached to the feed runs through FeedChecker and the task manager to DownloadFeedEntries
                main.taskManager.AddTask(FeedChecker.GetDownloadTaskwrapper(feed, dir, true, true, 3, true, null), true);
                var started = new BlockingCollection<ICommand>();
                Action<ICommand> onEnqueued = c => { if (c is DownloadFeedEntries) started.Add(c); };
                main.commandQueue.CommandEnqueued += onEnqueued;
                feed.SecondsBetweenChecks = -1; // always due
                files["feed.rss"] = rss("one", "two", "new");
                lock (events) events.Clear();
                Assert.Null(run(CommandFactory_JSON.getCommandFromJSON(JObject.Parse("{\"type\":\"RefreshAllFeeds\"}"))));

                Assert.Equal(new[] { "new" }, feed.CachedLinks.Where(e => e.IsNew).Select(e => e.Name));
                string refreshed;
                lock (events) refreshed = events.Last(e => e.Contains("\"feeds_refreshed\""));
                Assert.Equal(3, JObject.Parse(refreshed)["event"]["content"][0]["CachedLinks"].Count());
                ICommand download;
                Assert.True(started.TryTake(out download, 10000), "feed task did not start");
                main.commandQueue.CommandEnqueued -= onEnqueued;
                Assert.Same(feed, ((DownloadFeedEntries)download).FeedToDownloadFrom);
                Assert.IsType<MissingFullLicenseException>(waitFor(download));

                Assert.Single(FeedChecker.GetAllTasksForFeed(feed.Uri));
                Assert.Null(run(new RemoveFeed(0)));
                Assert.Empty(main.feedManager.Feeds);
                Assert.Empty(FeedChecker.GetAllTasksForFeed(feed.Uri));
            }
        }

        [Fact]
        public void FeedCheck_DetectsOnlyNewEntries_KeepsSeenStatus() {
            string url = serve("f.rss");
            files["f.rss"] = rss("a", "b");
            var feed = FeedManager.createFeedFromUri(url);
            Assert.Equal(new[] { "a", "b" }, feed.checkFeed().Select(e => e.Name));
            feed.CachedLinks[0].setSeen();
            Assert.Empty(feed.checkFeed(false)); // not due yet
            feed.SecondsBetweenChecks = -1; // always due
            Assert.Empty(feed.checkFeed());
            Assert.Empty(feed.checkFeed(true)); // a forced check finds nothing new either
            files["f.rss"] = rss("c", "a", "b");
            Assert.Equal(new[] { "c" }, feed.checkFeed().Select(e => e.Name));
            Assert.Equal((1, true), (feed.NewEntriesCount, feed.CachedLinks.Single(e => e.Name == "a").Watched));
            files.TryRemove("f.rss", out _);
            Assert.Null(feed.checkFeed());
            Assert.Equal(3, feed.CachedLinks.Count);
        }

        [Fact]
        public void History_ResolvedLinks_FreeVersionListsLastThree_ClearEmpties() {
            var ws = MainSettings.getCurrent().WindowSettings;
            bool keep = ws.KeepInHistory;
            ws.KeepInHistory = true;
            string first = file("h1.mp4"), last = file("h4.mp4");
            Assert.Null(run(new ResolveURL(first)));
            until(() => ws.History.Contains(first), "resolved link in history");
            ws.KeepInHistory = keep;
            foreach (var u in new[] { "http://127.0.0.1:1/2", "http://127.0.0.1:1/3", last }) ws.addToHistory(u);

            var items = (ToolStripItem[])typeof(MainWindow).GetMethod("getHistoryTSMI_Items", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MainWindow.WindowInstance, new object[] { false });
            Assert.Equal(new[] { "clear history", "", "http://127.0.0.1:1/2", "http://127.0.0.1:1/3", last }, items.Select(i => i.Text));
            var enqueued = new List<ICommand>();
            Action<ICommand> onEnqueued = enqueued.Add;
            main.commandQueue.CommandEnqueued += onEnqueued;
            items[4].PerformClick();
            main.commandQueue.CommandEnqueued -= onEnqueued;
            Assert.Equal(last, Assert.Single(enqueued.OfType<ResolveURL>()).URL);
            until(() => main.playlistController.CurrentPlaylist.Entries.Any(e => e.URL == last), "history entry loaded");
            items[0].PerformClick();
            Assert.Empty(ws.History);
        }
    }

}
