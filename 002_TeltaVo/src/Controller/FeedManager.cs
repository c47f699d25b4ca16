/*
 * Keeps the program's list of feeds, checks them for new entries and shows them as a Windows Forms
 * menu. The feeds live in the settings object. Assigning Settings starts or stops a low-priority
 * background thread that waits SecondsBetweenChecks between rounds of getAllNewLinks and raises
 * NewLinksArrived, and it also decides whether that event shows a user message. Adding, removing
 * and listing feeds share one lock, and every removal passes the remaining feed URIs to
 * FeedChecker so it can drop attached tasks. createToolStripMenu builds the management items plus
 * one submenu per feed and rebuilds or reuses them on hover, on refresh and after the edit dialog,
 * running feed checks on worker tasks and applying the results on the main window's thread;
 * entries the player switches to are marked as seen, and settings are saved on exit.
 */
using LansaRio.Net;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Feeds;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Model.Settings;
using TeltaVo.Model.Tasks;
using TeltaVo.Plugins.EventSources;
using TeltaVo.Plugins.LinkProvider;
using TeltaVo.View;
using TeltaVo.View.Controls;
using TeltaVo.View.Dialogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static TeltaVo.Model.Feed;

namespace TeltaVo.Controller
{
    public class FeedManager : IDisposable
    {
        /// <summary>
        /// Name of the youtube-dl provider plugin. createFeedFromUri tries that plugin after all
        /// others and stores this name in the feeds it resolves.
        /// </summary>
        public static string GenericProviderName = YoutubeDLFeed_LinkProvider.PluginName;

        #region Settings

        /// <summary>
        /// Backing field; code in this class reads it through the Settings property.
        /// </summary>
        private FeedManagerSettings settings;

        public FeedManagerSettings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                // The new object replaces the old one entirely, so the feed list and every flag
                // checked below come from it from now on.
                settings = value;

                // startBackgroundThread stops any running checker first, so reassigning Settings
                // with CheckPeriodically still set restarts the thread instead of starting a
                // second one.
                if (settings.CheckPeriodically)
                {
                    startBackgroundThread();
                }
                else
                {
                    stopBackgroundThread();
                }

                // The handler is removed before it may be added again, so repeated assignments
                // never subscribe it twice and clearing InformAboutNewLinks silences the user
                // message.
                NewLinksArrived -= FeedManager_NewLinksArrived;
                if (settings.InformAboutNewLinks)
                {
                    NewLinksArrived += FeedManager_NewLinksArrived;
                }
            }
        }

        /// <summary>
        /// Raised when new Links are found in one or more Feeds
        /// </summary>
        public event Action<Dictionary<Feed, List<FeedEntry>>> NewLinksArrived;

        #endregion Settings

        /// <summary>
        /// Guards edits to AllFeeds, the copy made in Feeds, the checks in AddFeed and getAllLinks,
        /// and the stop sequence in stopBackgroundThread. Monitor locks are reentrant, so the
        /// nested locking in RemoveFeed(int) and getAllLinks does not block the same thread.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// Finds a provider plugin that can read the address and returns an unsaved Feed naming
        /// that provider, or null when none returns a link list. Each probe asks for up to 10 links
        /// and only checks that the result is not null.
        /// </summary>
        public static Feed createFeedFromUri(string address, string name = "new Feed")
        {
            List<LinkListProviderPlugin> allProviders = PluginFactory.getInstance().getPluginsOfType<LinkListProviderPlugin>();

            //address with www at begin sometimes need the full uri (the http[s]://)
            if (address.StartsWith("www."))
            {
                address = "http://" + address;
            }

            //Remap url if possible
            List<URLRemapper> remapers = PluginFactory.getInstance().getPluginsOfType<URLRemapper>();
            // Remappers are tried in the order the plugin factory returns them, and only the first
            // non-null result is applied, so later remappers never see the address.
            foreach (var remaper in remapers)
            {
                string resMap = remaper.remap(address);
                if (resMap != null)
                {
                    address = resMap;
                    break;
                }
            }


            //extract youtube-dl plugin

            int ytdIndex = allProviders.FindIndex(pro => pro.Name == GenericProviderName);
            // The youtube-dl provider has to be registered: when no plugin has
            // GenericProviderName, FindIndex gives -1 and the list indexer throws
            // ArgumentOutOfRangeException.
            var ytd = allProviders[ytdIndex];
            // Taking it out of the list keeps it out of the loop below, so it is only asked after
            // every other provider has failed.
            allProviders.RemoveAt(ytdIndex);

            //extract generic plugin and move it to end of inspected plugin list
            var genericPlugin = allProviders.Find(p => p.ProtocolName == "Generic");
            // Moving the provider whose protocol is "Generic" to the end gives every more specific
            // provider the first chance at the address.
            allProviders.Remove(genericPlugin); //remove from list
            allProviders.Add(genericPlugin); //readd as last entry



            foreach (var prov in allProviders)
            {
                // Each provider is probed through a new instance built from its settings, not
                // through the registered plugin object.
                var tmpFeed = PluginFactory.getNewInstanceOf(prov.Settings) as LinkListProviderPlugin;
                var tmp = tmpFeed.provideLinkList(address, 10, false);
                if (tmp != null)
                {
                    // The feed stores the provider's Name, not its ProtocolName, and the first
                    // provider that answers wins even if later ones could also read the address.
                    return new Feed(name, address, prov.Name, 18000);
                }
            }

            //try to resolve with youtube-dl
            var feedUrls = ytd.provideLinkList(address, 10, false);
            if (feedUrls != null)
            {
                return new Feed(name, address, GenericProviderName, 18000);
            }

            // getFeedFromUri turns this null into a MissingLinkListProviderException.
            return null;
        }

        /// <summary>
        /// Gets all Feeds
        /// </summary>
        public IReadOnlyList<Feed> Feeds
        {
            // Returns a fresh copy taken under the lock, so callers can loop over it while feeds
            // are added or removed. The Feed objects themselves are shared, and each access makes
            // a new copy, so code that reads Feeds.Count and Feeds[i] in a loop copies the list on
            // every access.
            get
            {
                lock (locker)
                {
                    return new List<Feed>(Settings.AllFeeds);
                }
            }
        }

        /// <summary>
        /// creates new feedmanager with default settings if settingsfile does not exists
        /// </summary>
        public FeedManager()
        {
            // Assigning through the property can already start the checker thread here, before
            // stopCheckingPeriodically exists; the thread's first step waits for program
            // initialization, and only after that does it touch the event.
            Settings = FeedManagerSettings.loadSettings();
            stopCheckingPeriodically = new ManualResetEvent(false);
            // The player manager is only looked up once the program is initialized, so the
            // PlayerChangedEntry subscription is made in that handler rather than here.
            MainController.ProgramInitialized += MainController_ProgrameInitialied;
            MainController.Exiting += MainController_Exiting;

        }

        private void MainController_ProgrameInitialied()
        {
            // Unsubscribing first makes the handler run only once even if the event is raised
            // again.
            MainController.ProgramInitialized -= MainController_ProgrameInitialied;

            MainController.getInstance().playerManager.PlayerChangedEntry += PlayerManager_PlayerChangedEntry;
        }
        private void PlayerManager_PlayerChangedEntry(object sender, PlaylistEntry e)
        {
            // Every entry the player switches to is matched against the cached links of all feeds.
            registerResolvedURL(e.URL);
        }

        /// <summary>
        /// Marks every cached link whose URL equals the given string exactly as seen, in every
        /// feed, and recomputes the new-entry count only for feeds that had a match. Feeds without
        /// cached links are skipped, and a URL that matches nothing changes nothing.
        /// </summary>
        public void registerResolvedURL(string url)
        {
            foreach (var f in Feeds)
            {
                var links = f.CachedLinks;
                bool refreshNewCount = false;
                if (links != null)
                {
                    foreach (var l in links)
                    {
                        if (l.URL == url)
                        {
                            l.setSeen();
                            refreshNewCount = true;
                        }
                    }
                }

                if (refreshNewCount)
                {
                    // Once per feed, after all of its matches are marked, rather than once per
                    // matching link.
                    f.updateNewFeedCount();
                }
            }
        }

        #region Background Fetcher

        /// <summary>
        /// Null whenever no checker runs; set by startBackgroundThread and cleared by the thread
        /// itself or by stopBackgroundThread.
        /// </summary>
        Thread BackgroundCheckerThread;
        /// <summary>
        /// Signalling this event wakes the checker out of its wait at once instead of after the
        /// full interval.
        /// </summary>
        ManualResetEvent stopCheckingPeriodically;
        /// <summary>
        /// Ends the checker loop, and is also polled by getAllLinks so a check of all feeds can
        /// stop between feeds.
        /// </summary>
        bool stopCheckingPeriodicallyThread = false;

        /// <summary>
        /// IsBackground means the thread does not keep the process alive at exit, and lowest
        /// priority keeps feed checks behind the UI.
        /// </summary>
        private void startBackgroundThread()
        {
            if (BackgroundCheckerThread != null)
            {
                stopBackgroundThread();
            }

            BackgroundCheckerThread = new Thread(BackgroundChecking);
            BackgroundCheckerThread.IsBackground = true;
            BackgroundCheckerThread.Priority = ThreadPriority.Lowest;
            BackgroundCheckerThread.Name = "FeedManager feed checker";
            BackgroundCheckerThread.Start();
        }

        /// <summary>
        /// Each round waits SecondsBetweenChecks seconds, or less if stopped, and then checks every
        /// feed. With 300 seconds, WaitOne gets 300000 ms. Settings is read again each round, so a
        /// new interval applies from the next wait. The first check runs only after a full
        /// interval, not when the thread starts.
        /// </summary>
        private void BackgroundChecking()
        {
            MainController.WaitTillProgrameInitialized();
            MainController.writeDebug(this, "feed checker background thread started");

            while (!stopCheckingPeriodicallyThread)
            {
                // WaitOne returns true only when the stop event was set, so a stop request ends
                // the loop without one more check.
                if (stopCheckingPeriodically.WaitOne(Settings.SecondsBetweenChecks * 1000))
                {
                    break;
                }
                // A false result from refreshAllFeeds also ends the thread.
                if (!refreshAllFeeds())
                {
                    break;
                }
            }

            // Clearing the field lets a later startBackgroundThread call skip stopping a thread
            // that has already ended.
            BackgroundCheckerThread = null;
            MainController.writeDebug(this, "feed checker background thread stopped");
        }


        /// <summary>
        /// Sets the flag and the event, gives the thread up to 2000 ms to finish its current round,
        /// aborts it if it is still running, and then resets the flag and the event so a new thread
        /// starts from a clean state. Nothing happens when no thread is recorded.
        /// </summary>
        private void stopBackgroundThread()
        {
            lock (locker)
            {
                if (BackgroundCheckerThread != null)
                {
                    stopCheckingPeriodicallyThread = true;
                    stopCheckingPeriodically.Set();
                    try
                    {
                        if (!BackgroundCheckerThread.Join(2000))
                        {
                            BackgroundCheckerThread.Abort();
                        }
                    }catch(NullReferenceException)
                    {
                        //thread was already "closed"
                    }
                    BackgroundCheckerThread = null;
                    // The reset has to come after the join; resetting earlier could let the old
                    // thread keep looping.
                    stopCheckingPeriodicallyThread = false;
                    stopCheckingPeriodically.Reset();
                }
            }
        }

        #endregion Background Fetcher

        /// <summary>
        /// Settings are saved once, when the program exits; Dispose does not save them.
        /// </summary>
        private void MainController_Exiting()
        {
            MainController.Exiting -= MainController_Exiting;
            Settings.saveSettings();
        }

        #region Managment

        /// <summary>
        /// Used by the edit dialogs. Assigning through the property restarts or stops the checker
        /// and rewires the user message, tasks of feeds no longer in the new list are pruned, and
        /// the result is written to disk at once.
        /// </summary>
        public void setSettings(FeedManagerSettings newSettings)
        {
            Settings = newSettings;
            RemoveObsoleteTasks();
            Settings.saveSettings();
        }


        public void AddFeed(Feed newFeed)
        {
            // Without a full license only one feed is allowed: when a feed already exists, the
            // user gets a message and the new feed is dropped without being added.
            if (!MainController.licenseManagment.HasFullLicense && Settings.AllFeeds.Count > 0)
            {
                MainController.getInstance().informUser(new Model.Message(
                "Missing full license",
                "You need a full license to create more than one feed." +
                "<br>Click here to get a full license",
                Model.Message.MessageType.Info,
                new OpenLink("https://product.example/license/"),
                15,
                null));
                return;
            }

            lock (locker)
            {
                // The feed joins the list before its first check, so it stays in the list even if
                // that check throws.
                Settings.AllFeeds.Add(newFeed);
                // Forwards the feed's own new-link reports into NewLinksArrived.
                newFeed.newLinksReceived += NewFeed_newLinksReceived;
                try
                {
                    // The first check runs while the lock is held, so Feeds and the other locked
                    // members wait until it returns; any exception is only written to the debug
                    // log.
                    newFeed.checkFeed(true, false);
                }
                catch (Exception e)
                {
                    MainController.writeDebug(this, String.Format("Error while checking feed '{0}' url: '{1}' provider: '{2}' Error was: {3}",
                        newFeed.Name, newFeed.Uri, newFeed.ProviderPluginName, e.Message));
                }
            }
        }

        /// <summary>
        /// Wraps one feed's result in a one-entry dictionary so subscribers get the same shape as
        /// the result of a check of all feeds.
        /// </summary>
        private void NewFeed_newLinksReceived(Feed feed, List<FeedEntry> newLinks)
        {
            if (NewLinksArrived != null)
            {
                NewLinksArrived(new Dictionary<Feed, List<FeedEntry>>() { { feed, newLinks } });
            }
        }

        /// <summary>
        /// Same as createFeedFromUri with the default name, except that failure throws instead of
        /// returning null.
        /// </summary>
        public static Feed getFeedFromUri(string uri)
        {
            Feed feed = createFeedFromUri(uri, "new Feed");

            if (feed == null)
            {
                throw new MissingLinkListProviderException(uri);
            }

            return feed;
        }

        /// <summary>
        /// Unsubscribes the feed so a removed feed no longer raises NewLinksArrived, then prunes
        /// the tasks whose feed is gone. Removing a feed that is not in the list only repeats the
        /// pruning.
        /// </summary>
        public void RemoveFeed(Feed feed)
        {
            lock (locker)
            {
                Settings.AllFeeds.Remove(feed);
                feed.newLinksReceived -= NewFeed_newLinksReceived;
                RemoveObsoleteTasks();
            }
        }
        /// <summary>
        /// The index is a position in AllFeeds; an index outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveFeed(int feedindex)
        {
            lock (locker)
            {
                var feed = Settings.AllFeeds[feedindex];
                RemoveFeed(feed);
            }
        }

        public void RemoveAllFeeds()
        {
            lock (locker)
            {
                // Every feed is unsubscribed before the list is cleared, so none of them can raise
                // NewLinksArrived afterwards.
                foreach(var f in Settings.AllFeeds)
                {
                    f.newLinksReceived -= NewFeed_newLinksReceived;
                }
                Settings.AllFeeds.Clear();
                RemoveObsoleteTasks();
            }
        }

        private void RemoveObsoleteTasks()
        {
            // Passes the URIs of the remaining feeds, so tasks are matched to feeds by URI, the
            // same key GetAllTasksForFeed uses in the context menu.
            FeedChecker.RemoveUnnecessaryTasks(Settings.AllFeeds.Select(f => f.Uri).ToList());
        }

        #endregion Managment

        #region FeedChecking

        /// <summary>
        /// returns new links, ignores cache
        /// </summary>
        /// <returns></returns>
        public Dictionary<Feed, List<FeedEntry>> getAllNewLinks(Feed feedToCheck = null)
        {
            // Only feeds whose check returns a non-empty list get an entry, so when nothing is new
            // the caller gets an empty dictionary. Checking all feeds loops over the Feeds copy
            // without holding the lock.
            Dictionary<Feed, List<FeedEntry>> result = new Dictionary<Feed, List<FeedEntry>>();
            if (feedToCheck == null)
            {
                {
                    foreach (var feed in Feeds)
                    {
                        var tmp = feed.checkFeed(false, true);
                        if (tmp != null && tmp.Count > 0)
                        {
                            result.Add(feed, tmp);
                        }
                    }
                }
            }
            else
            {
                var newLinks = feedToCheck.checkFeed(false, true);

                if (newLinks != null && newLinks.Count > 0)
                {
                    result.Add(feedToCheck, newLinks);
                }
            }
            return result;
        }

        /// <summary>
        /// returns all links, ignores cache
        /// </summary>
        /// <returns></returns>
        public Dictionary<Feed, List<FeedEntry>> getAllLinks(Feed feedToCheck = null)
        {
            // Unlike getAllNewLinks, every checked feed gets an entry even when its list is empty,
            // and the result is also raised through NewLinksArrived. When the checker's stop flag
            // is set between two feeds, this returns null and raises nothing.
            Dictionary<Feed, List<FeedEntry>> result = new Dictionary<Feed, List<FeedEntry>>();
            if (feedToCheck == null)
            {
                // The lock is held for all checks, so adding or removing feeds waits until every
                // feed has been checked.
                lock (locker)
                {
                    foreach (var feed in Feeds)
                    {
                        if (stopCheckingPeriodicallyThread)
                        {
                            return null;
                        }
                        result.Add(feed, feed.checkAndReturn(false, true));
                    }
                }
            }
            else
            {
                var links = feedToCheck.checkAndReturn(false, true);
                result.Add(feedToCheck, links);
            }

            // With at least one feed, the event is raised even if every list is empty.
            if (result.Count > 0)
            {
                if (NewLinksArrived != null)
                {
                    NewLinksArrived(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one line per feed with the link count and then the feed name; for two feeds A
        /// with 3 links and B with 1 the text is "\n(3) A\n(1) B".
        /// </summary>
        private void FeedManager_NewLinksArrived(Dictionary<Feed, List<FeedEntry>> feedsAndLinks)
        {
            var sb = new StringBuilder();
            foreach (var f in feedsAndLinks.Keys)
            {
                sb.AppendFormat("\n({0}) {1}", feedsAndLinks[f].Count, f.Name);
            }
            MainController.getInstance().informUser(new Model.Message("New links available in following feeds:", sb.ToString(), Model.Message.MessageType.Info, null, 20, null));
        }

        #endregion FeedChecking

        #region MenuCreation

        /// <summary>
        /// Attaches the feedlist to the given menu and adds the "Edit feeds" and "Refresh all feeds" item
        /// </summary>
        /// <param name="mainMenu">the menu, into wich the items will be added</param>
        /// <param name="startDirectly">if set to true, the teltavo will start the link directly, instead opening the normal dialog</param>
        public void createToolStripMenu(ToolStripMenuItem mainMenu, bool startDirectly)
        {
            // Disabled hint that takes the place of the feed items while no feed exists; the same
            // object is added and removed each time, so it never appears twice.
            ToolStripMenuItem noFeedsNotification = new ToolStripMenuItemEx("Add feeds by clicking on Edit feeds");
            noFeedsNotification.Enabled = false;

            //insert or update all Feedmenuitems
            Action<bool> refreshFeeMenuItems = null;
            // Declared as null first so the lambda can pass itself to createFeedMenuItem, whose
            // context menu rebuilds the whole menu after edits and removals.
            refreshFeeMenuItems = new Action<bool>((forceRefresh) =>
            {
                // Feed items start after the management items. If no item is named "-", 3 is used,
                // the count of items added below: Edit feeds at 0, Refresh all feeds at 1, the
                // divider at 2 and the first feed at 3.
                int startIndex = 3;
                for (int i = 0; i < mainMenu.DropDownItems.Count; i++)
                {
                    if (mainMenu.DropDownItems[i].Name == "-")
                    {
                        startIndex = i;
                        break;
                    }
                }
                //full refresh if there are no feeds to avoid weird errors

                if (Feeds.Count == 0)
                {
                    // Removes every item from startIndex to the end, so the management items stay
                    // and all old feed items go.
                    for (int i = mainMenu.DropDownItems.Count - 1; i > startIndex - 1; i--)
                    {
                        mainMenu.DropDownItems.RemoveAt(i);
                    }
                    if ((!mainMenu.DropDownItems.Contains(noFeedsNotification)))
                    {
                        mainMenu.DropDownItems.Add(noFeedsNotification);
                    }
                    return;
                }
                else
                {
                    // Removing an item the collection does not contain changes nothing, so this is
                    // harmless when the hint is not shown.
                    mainMenu.DropDownItems.Remove(noFeedsNotification);
                }

                //dynamically update and insert Feed items
                for (int i = 0; i < Feeds.Count; i++)
                {
                    var curFeed = Feeds[i];
                    // Items past startIndex are the feed items already present. With 5 items and
                    // startIndex 3 there are 2, so feeds 0 and 1 reuse items and feed 2 is
                    // appended.
                    if (mainMenu.DropDownItems.Count - startIndex <= i)
                    {
                        //the menuitem does not exists and has to be appended
                        mainMenu.DropDownItems.Add(createFeedMenuItem(i, curFeed, refreshFeeMenuItems, startDirectly, forceRefresh && curFeed.Active));
                    }
                    else
                    {
                        // Items are reused by position, not by feed, so after a removal an item
                        // can show a different feed; Text, Tag and badge are therefore all
                        // rewritten here.
                        var feedTSMI = mainMenu.DropDownItems[i + startIndex] as ToolStripMenuItem;

                        feedTSMI.Text = curFeed.Name;
                        feedTSMI.Tag = curFeed;

                        if (curFeed.NewEntriesCount > 0)
                        {
                            feedTSMI.Image = getImageFromInt(curFeed.NewEntriesCount);
                        }
                        else
                        {
                            feedTSMI.Image = null;
                        }
                        // A forced refresh only rechecks active feeds; inactive ones are rebuilt
                        // from their cached links.
                        refreshFeedItems(curFeed, feedTSMI, startDirectly, forceRefresh && curFeed.Active);
                    }
                }
                {
                    //remove unnecessary feed menu items
                    int entriesToRemove = mainMenu.DropDownItems.Count - Feeds.Count - startIndex;
                    for (int i = 0; i < entriesToRemove; i++)
                    {
                        mainMenu.DropDownItems.RemoveAt(mainMenu.DropDownItems.Count - 1);
                    }
                }
            });


            ToolStripMenuItem editFeeds = new ToolStripMenuItemEx("Edit feeds");
            editFeeds.Image = Properties.Resources.Settings;
            editFeeds.Click += (s, eve) =>
            {
                using FeedSettingsDialog opt = new FeedSettingsDialog(MainController.getInstance().feedManager.Settings.getDeepCopy());
                opt.TopMost = TeltaVo.Model.MainSettings.getCurrent().WindowSettings.AlwaysOnTop;
                if (opt.ShowDialog() == DialogResult.OK)
                {
                    MainController.getInstance().feedManager.setSettings(opt.Result);
                    refreshFeeMenuItems(false);
                }
            };

            ToolStripMenuItem refreshFeeds = new ToolStripMenuItemEx("Refresh all feeds");
            refreshFeeds.Image = Properties.Resources.Reload;
            refreshFeeds.Click += (s, eve) =>
            {
                refreshFeeMenuItems(true);
            };

            mainMenu.DropDownItems.Add(editFeeds);
            mainMenu.DropDownItems.Add(refreshFeeds);
            mainMenu.DropDownItems.Add("-");



            //Only close menu if it is not the refresh item which was clicked
            mainMenu.DropDown.Closing += (s, e) =>
            {
                // Clicking Refresh all feeds would normally close the drop-down; cancelling the
                // close keeps it open while the feeds reload.
                if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && refreshFeeds.Selected)
                {
                    e.Cancel = true;
                }

            };

            // When CheckOnStartup is set, a forced refresh runs once the program is initialized,
            // queued with BeginInvoke onto the main window's thread because the menu items belong
            // to it.
            if (Settings.CheckOnStartup)
            {
                MainController.ProgramInitialized += () =>
                {
                    MainWindow.WindowInstance.BeginInvoke(new Action(() =>
                    {
                        refreshFeeMenuItems(true);
                    }));

                };
            }

            // Each time the pointer enters the menu, the feed items are rebuilt from cached data
            // without a new check.
            mainMenu.MouseEnter += (object sender, EventArgs e) =>
                {
                    refreshFeeMenuItems(false);
                };
        }

        /// <summary>
        /// creates a menu item for one feed
        /// </summary>
        /// <param name="feed"></param>
        /// <returns></returns>
        public ToolStripMenuItem createFeedMenuItem(int feedIndex, Feed feed, Action<bool> refreshFeedMenuItems, bool startDirectly, bool forceRefresh)
        {
            // Builds one feed's submenu: a right click opens the feed's context menu, the entry
            // items are either loaded by a new check or built from the cache, and a count badge is
            // drawn when there are new entries.
            ToolStripMenuItem feedMenuItem = new ToolStripMenuItemEx(feed.Name);
            feedMenuItem.Tag = feed;


            feedMenuItem.MouseDown += (object sender, MouseEventArgs e) =>
            {
                // Only the right button opens the context menu; other buttons fall through to the
                // default behavior of the submenu.
                if (e.Button != MouseButtons.Right)
                {
                    return;
                }
                ToolStripMenuItem cur_tsmi = sender as ToolStripMenuItem;
                // The Tag is read at click time because the menu refresh reuses items for other
                // feeds by position; the captured feed is used only when the Tag holds no Feed.
                Feed curFeed = cur_tsmi.Tag as Feed ?? feed;
                feed = cur_tsmi.Tag as Feed;

                ContextMenu cm = new ContextMenu();
                cm.MenuItems.Add(new MenuItem("refresh", (s, ev) =>
                {
                    refreshAllFeedEntries(cur_tsmi, startDirectly, true);
                }));
                cm.MenuItems.Add(new MenuItem("edit", (s, ev) =>
                {
                    using FeedSettingsDialog opt = new FeedSettingsDialog(MainController.getInstance().feedManager.Settings.getDeepCopy());
                    // The index comes from the item's current position in the menu, so the dialog
                    // preselects the feed this item shows now.
                    opt.PreselectedIndex = getFeedIndex(cur_tsmi);
                    opt.TopMost = TeltaVo.Model.MainSettings.getCurrent().WindowSettings.AlwaysOnTop;
                    if (opt.ShowDialog() == DialogResult.OK)
                    {
                        MainController.getInstance().feedManager.setSettings(opt.Result);
                        refreshFeedMenuItems(false);
                    }
                }));

                if (MainController.licenseManagment.HasFullLicense)
                {
                    // Collects the cached URLs, reverses them unless ReverseEntryOrder is set, and
                    // keeps only the first MaxLinkCount. With 5 cached links, no reversal flag and
                    // MaxLinkCount 3, the favourite holds the last three cached links, last one
                    // first. Nothing is queued when no links are cached.
                    cm.MenuItems.Add(new MenuItem("create favourite", (s, ev) =>
                    {
                        var urls = new List<string>();
                        var links = curFeed.CachedLinks;
                        if (links == null)
                        {
                            return;
                        }
                        foreach (var f in links)
                        {
                            urls.Add(f.URL);
                        }

                        if (!curFeed.ReverseEntryOrder)
                        {
                            urls.Reverse();
                        }

                        if (urls.Count > curFeed.MaxLinkCount)
                        {
                            urls.RemoveRange(curFeed.MaxLinkCount, urls.Count - curFeed.MaxLinkCount);
                        }



                        var cc = new ResolveAndFavourite(curFeed.Name, urls);
                        MainController.getInstance().commandQueue.enqueueCommand(cc);

                    }));
                }

                //only display it when it makes sense
                if (curFeed.CachedLinks != null && curFeed.CachedLinks.Count > 0)
                {
                    cm.MenuItems.Add(new MenuItem("mark entries as unseen", (s, ev) =>
                    {
                        var c = new SetFeedEntriesSeenStatus(curFeed, false);
                        // Waits up to 2000 ms for the command so that the rebuild that follows
                        // shows the changed status.
                        MainController.getInstance().commandQueue.executeBlocking(c, 2000);
                        refreshFeedMenuItems(false);
                    }));
                }


                cm.MenuItems.Add(new MenuItem("send feed", (s, ev) =>
                {
                    var com = new Commands.Connections.SendFeed_withGUI(null, null, curFeed);
                    MainController.getInstance().commandQueue.enqueueCommand(com);
                }));

                // Without a full license the submenu only holds an explanation text and offers no
                // actions.
                var attachTaskMenu = new MenuItem("attach task");
                if (!MainController.licenseManagment.HasFullLicense)
                {
                    attachTaskMenu.MenuItems.Add("A full license is necessary to attach tasks");
                }
                else
                {


                    // Builds a click handler for one converter name; null means a plain download,
                    // any other value is passed to the task wrapper as the converter. Cancelling
                    // the folder dialog creates no task.
                    Func<string, EventHandler> directorySelectedLamb = (cp) =>
                    {
                        return new EventHandler((o, eve) =>
                        {

                            FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
                            if (cp == null)
                            {
                                folderBrowser.Description = "Select destination for the downloaded feed entries";
                            }
                            else
                            {
                                folderBrowser.Description = "Select destination for the converted feed entries";
                            }

                            if (folderBrowser.ShowDialog() != DialogResult.OK)
                            {
                                return;
                            }

                            string destination = folderBrowser.SelectedPath;

                            var taskC = new Commands.Tasks.AddTask(FeedChecker.GetDownloadTaskwrapper(curFeed, destination, true, true, 3, true, cp), true);
                            MainController.getInstance().commandQueue.enqueueCommand(taskC);
                        });
                    };


                    MenuItem downloadMenu = new MenuItem("download new entries");
                    downloadMenu.MenuItems.Add(new MenuItem("download", directorySelectedLamb(null)));

                    MenuItem convertMenu = new MenuItem("convert");

                    // One menu item per converter settings name, each bound through the factory
                    // above to its own name.
                    foreach (var conv in MainController.getInstance().converterManager.getConverterSettingsNames(false))
                    {
                        convertMenu.MenuItems.Add(new MenuItem(conv, directorySelectedLamb(conv)));
                    }
                    downloadMenu.MenuItems.Add(convertMenu);

                    attachTaskMenu.MenuItems.Add(downloadMenu);
                }


                cm.MenuItems.Add(attachTaskMenu);

                //remove attached task items
                {
                    // Tasks are looked up by the feed's URI, the same key RemoveObsoleteTasks
                    // uses.
                    var allTasksWithFeed = FeedChecker.GetAllTasksForFeed(curFeed.Uri);
                    if (allTasksWithFeed.Count > 0)
                    {
                        MenuItem removeAttachedTasks = new MenuItem("remove attached task");

                        foreach (var tw in allTasksWithFeed)
                        {
                            var miTask = new MenuItem(tw.Name, (se, ev) =>
                            {
                                // Each item removes the task it was built for; the foreach
                                // variable is a new variable in each iteration, so every lambda
                                // keeps its own wrapper.
                                MainController.getInstance().commandQueue.enqueueCommand(new Commands.Tasks.RemoveTask(tw, true));
                            });

                            removeAttachedTasks.MenuItems.Add(miTask);
                        }

                        cm.MenuItems.Add(removeAttachedTasks);
                    }
                }

                cm.MenuItems.Add(new MenuItem("remove", (s, ev) =>
                {
                    // The index is read from the menu at click time, and the command is given up
                    // to 2000 ms before the menu is rebuilt.
                    var com = new Commands.Feeds.RemoveFeed(getFeedIndex(cur_tsmi));
                    MainController.getInstance().commandQueue.executeBlocking(com, 2000);
                    // The rebuild may remove this item, so the open menus are closed first; Mono
                    // fails on every later paint and click of a drop-down whose item was removed.
                    (cur_tsmi.OwnerItem as ToolStripDropDownItem)?.HideDropDown();
                    refreshFeedMenuItems(false);
                }));

                // The menu is shown at the cursor, converted into the main window's client
                // coordinates; without a main window nothing is shown.
                if (MainWindow.WindowInstance != null)
                {
                    cm.Show(MainWindow.WindowInstance, MainWindow.WindowInstance.PointToClient(Cursor.Position));
                }

            };

            // A forced refresh fills the submenu asynchronously behind a "checking..."
            // placeholder; otherwise the entries come from the cache at once.
            if (forceRefresh)
            {
                refreshAllFeedEntries(feedMenuItem, startDirectly, true);
            }
            else
            {
                feedMenuItem.DropDownItems.AddRange(createFeedItems(feed, startDirectly).ToArray());
            }






            if (feed.NewEntriesCount > 0)
            {
                feedMenuItem.Image = getImageFromInt(feed.NewEntriesCount);
            }

            return feedMenuItem;
        }

        /// <summary>
        /// Checks the Feed, updates the number of new links and clears and updates the entry menu
        /// </summary>
        /// <param name="feedItem"></param>
        private void refreshAllFeedEntries(ToolStripMenuItem feedItem, bool startDirectly, bool forceRefresh)
        {
            // Clears the entries, adds a "checking..." placeholder, runs checkFeed on a
            // thread-pool task and then switches back to the main window's thread to update the
            // badge and either replace the placeholder with the entries or turn it into an error
            // text. The feed is read from the item's Tag, so callers must set it first.
            feedItem.DropDownItems.Clear();
            Feed feed = feedItem.Tag as Feed;

            ToolStripItem newItem = feedItem.DropDownItems.Add("checking...");
            feedItem.DropDownItems.Add(newItem);
            Task.Run(() =>
            {
                bool errorOccured = false;
                try
                {
                    // Failures are only logged; the flag decides what the menu shows afterwards.
                    feed.checkFeed(forceRefresh, false);
                }
                catch (Exception e)
                {
                    errorOccured = true;
                    MainController.writeDebug(this, String.Format("Error while checking feed '{0}' url: '{1}' provider: '{2}' Error was: {3}",
                        feed.Name, feed.Uri, feed.ProviderPluginName, e.Message));
                }

                // Invoke blocks the worker until the menu is updated, and requires
                // MainWindow.WindowInstance to be set.
                MainWindow.WindowInstance.Invoke(new Action(() =>
                {
                    //Refresh new Image
                    if (feed.NewEntriesCount != 0)
                    {
                        feedItem.Image = getImageFromInt(feed.NewEntriesCount);
                    }
                    else
                    {
                        feedItem.Image = null;
                    }

                    if (errorOccured)
                    {
                        // On error the old entries are not restored; the submenu only shows this
                        // text until the next refresh.
                        newItem.Text = "Could not receive feed data";
                        return;
                    }

                    feedItem.DropDownItems.Remove(newItem);
                    feedItem.DropDownItems.AddRange(createFeedItems(feed, startDirectly).ToArray());
                }));
            });
        }

        /// <summary>
        /// Returns the item's offset from the divider position, or -1 when it is not in its
        /// parent's items. With the default start of 3, an item at index 5 gives 2, the third feed.
        /// The result is the list index RemoveFeed and the edit dialog expect.
        /// </summary>
        private static int getFeedIndex(ToolStripMenuItem feedTSMI)
        {
            var owner = feedTSMI.GetCurrentParent();
            int startIndex = 3; //Default for the two feed-management item and divider
            for (int i = 0; i < owner.Items.Count; i++)
            {
                if (owner.Items[i].Name == "-")
                {
                    startIndex = i;
                }
                if (owner.Items[i] == feedTSMI)
                {
                    return i - startIndex;
                }
            }
            return -1;
        }

        /// <summary>
        /// creates the menuitems for all entries of the given feed
        /// </summary>
        /// <param name="feed"></param>
        /// <returns></returns>
        private List<ToolStripMenuItem> createFeedItems(Feed feed, bool startDirectly)
        {
            // A null cache gives one "no links found" item, while an empty cache gives an empty
            // list and so an empty submenu.
            List<ToolStripMenuItem> result = new List<ToolStripMenuItem>();
            if (feed.CachedLinks == null)
            {
                return new List<ToolStripMenuItem>() { new ToolStripMenuItemEx("no links found") };
            }
            foreach (var curLink in feed.CachedLinks)
            {
                result.Add(createFeedItem(curLink, startDirectly));
            }
            return result;
        }


        #endregion MenuCreation

        #region MenuRefreshing

        /// <summary>
        /// checks the feed and refreshs the Items, uses cached links if no time has elapsed
        /// </summary>
        public bool refreshAllFeeds()
        {
            {
                var result = getAllNewLinks();
                if (result == null)
                {
                    return false; //return, feed checker was stopped
                }

                if (result.Count > 0 && NewLinksArrived != null)
                {
                    NewLinksArrived(result);
                }

                return true;
            }
        }

        /// <summary>
        /// updates the entry items of a feed menu item, rebuilds them if forced or nothing is cached
        /// </summary>
        /// <param name="feed"></param>
        /// <param name="tsmi"></param>
        private void refreshFeedItems(Feed feed, ToolStripMenuItem tsmi, bool startDirectly, bool forceUpdate)
        {
            // Forced updates and feeds without cached links get a full asynchronous rebuild;
            // otherwise the existing entry items are reused by position.
            if (forceUpdate || feed.CachedLinks == null)
            {
                // refreshAllFeedEntries reads the feed from the Tag, so it is set before the call.
                tsmi.Tag = feed;
                refreshAllFeedEntries(tsmi, startDirectly, forceUpdate);
                return;
            }

            //update menu items
            for (int i = 0; i < feed.CachedLinks.Count; i++)
            {
                var curEntry = feed.CachedLinks[i];
                // With 4 items and 6 links the first 4 are rewritten and 2 are added; with 6 items
                // and 4 links the last 2 are removed below.
                if (tsmi.DropDownItems.Count - 1 < i)
                {
                    tsmi.DropDownItems.Add(createFeedItem(curEntry, startDirectly));
                }
                else
                {
                    refreshFeedItem(curEntry, tsmi.DropDownItems[i] as ToolStripMenuItem);
                }
            }

            //remove unnecessary feed menu items
            int entriesToRemove = tsmi.DropDownItems.Count - feed.CachedLinks.Count;
            for (int i = 0; i < entriesToRemove; i++)
            {
                tsmi.DropDownItems.RemoveAt(tsmi.DropDownItems.Count - 1);
            }
        }

        /// <summary>
        /// Points a reused item at another entry and redraws its text and icon. The preview URL can
        /// only be set on ToolStripMenuItemEx items; plain items keep their old one.
        /// </summary>
        private void refreshFeedItem(FeedEntry entry, ToolStripMenuItem tsmi)
        {
            tsmi.Tag = entry;
            tsmi.Text = entry.Name;
            tsmi.Image = getImageForEntry(entry);

            if (tsmi is ToolStripMenuItemEx)
            {
                (tsmi as ToolStripMenuItemEx).StreamPreviewURL = entry.URL;
            }
        }

        /// <summary>
        /// returns the "new" or "watched image" if the entry is new or watched. otherweise returns null
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private Image getImageForEntry(FeedEntry entry)
        {
            // The check for Watched comes second, so a watched entry shows the watched icon even
            // if it is also new.
            Image result = null;
            if (entry.IsNew)
            {
                result = View.Tools.getCharImage('N', Color.White);
            }
            if (entry.Watched)
            {
                result = Properties.Resources.Watched;
            }
            return result;
        }

        /// <summary>
        /// Creates the toostripmenuitems
        /// </summary>
        /// <param name="link"></param>
        /// <returns></returns>
        private ToolStripMenuItem createFeedItem(FeedEntry link, bool startDirectly)
        {
            // Builds one entry item: a middle click resolves the URL, a right click opens the
            // entry's context menu, and a left click plays the entry or only resolves it,
            // depending on the settings. Every handler reads the entry from the Tag at event time.
            ToolStripMenuItem feedItem = new ToolStripMenuItemEx(link.Name)
            {
                StreamPreviewURL = link.URL
            };
            feedItem.Tag = link;

            feedItem.Image = getImageForEntry(link);
            feedItem.MouseDown += (object s, MouseEventArgs eve) =>
            {
                ToolStripMenuItem tsmi = s as ToolStripMenuItem;

                FeedEntry curLink = tsmi.Tag as FeedEntry;

                if (curLink == null)
                {
                    return;
                }

                //Middle mouse button resolves url first
                if (eve.Button == MouseButtons.Middle)
                {
                    var com = new ResolveURL(curLink.URL);
                    MainController.getInstance().commandQueue.enqueueCommand(com);
                }
                if (eve.Button == MouseButtons.Right)
                {
                    // Redraws this item from curLink once its seen status has changed.
                    Action refreshItem = () =>
                    {
                        refreshFeedItem(curLink, feedItem);
                    };

                    ContextMenu cm = new ContextMenu();
                    cm.MenuItems.Add(new MenuItem(curLink.Watched ? "mark unseen" : "mark seen", (se, ev) =>
                    {
                        var com = new SetFeedEntriesSeenStatus(curLink, !curLink.Watched);
                        // The handler unsubscribes itself so it runs only once, and Invoke runs
                        // the redraw on the main window's thread, which owns the item.
                        EventHandler<object> finishedHandler = null;
                        finishedHandler = (sender, e) =>
                        {
                            com.Finished -= finishedHandler;
                            //when commmand is finished, refresh visual view
                            MainWindow.WindowInstance.Invoke(refreshItem);
                        };
                        com.Finished += finishedHandler;
                        MainController.getInstance().commandQueue.enqueueCommand(com);
                    }));
                    cm.MenuItems.Add(new MenuItem("copy url to clipboard", (se, ev) =>
                    {
                        MainWindow.WindowInstance.setClipboardText(curLink.URL);
                    }));
                    cm.MenuItems.Add(new MenuItem("open link in browser", (se, ev) =>
                    {
                        LansaRio.Net.Tools.openLinkInBrowser(curLink.URL);
                    }));
                    cm.MenuItems.Add(new MenuItem("create favourite", (se, ev) =>
                    {
                        var cmd = new ResolveAndFavourite(curLink.URL);
                        MainController.getInstance().commandQueue.enqueueCommand(cmd);
                    }));

                    if (MainWindow.WindowInstance != null)
                    {
                        cm.Show(MainWindow.WindowInstance, MainWindow.WindowInstance.PointToClient(Cursor.Position));
                    }
                }
            };


            feedItem.Click += new EventHandler((s, eve) =>
            {
                FeedEntry curLink = (s as ToolStripMenuItem).Tag as FeedEntry;
                if (curLink == null)
                {
                    return;
                }

                ICommand c = null;
                // Either the caller's flag or the global StartDirectly setting is enough to play
                // the entry at once.
                if (startDirectly || MainSettings.getCurrent().WindowSettings.StartDirectly)
                {
                    c = new ResolveAndPlay(curLink.URL);
                }
                else
                {
                    c = new ResolveURL(curLink.URL);
                }

                MainController.getInstance().commandQueue.enqueueCommand(c);
            });

            return feedItem;
        }

        /// <summary>
        /// Draws the count in bold 11-point Calibri onto a 16 by 16 white bitmap, moving single
        /// digits 3 pixels right so they look centred; 7 is drawn at (3, -1) and 12 at (0, -1). The
        /// caller gets the bitmap, and the menu item it is assigned to keeps it.
        /// </summary>
        private Image getImageFromInt(int count)
        {
            Bitmap bitmap = new Bitmap(16, 16);

            #region Init Graphics as png Image

            Graphics grafik = Graphics.FromImage(bitmap);
            grafik.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            grafik.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
            grafik.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            grafik.Clear(Color.White);

            #endregion Init Graphics as png Image

            string numberToDraw = count.ToString();

            grafik.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            using (Font font = new System.Drawing.Font("Calibri", 11, FontStyle.Bold))
            {
                grafik.DrawString(numberToDraw, font, Brushes.Black, count < 10 ? 3 : 0, -1);

            }

            grafik.Flush();
            grafik.Dispose();

            return bitmap;
        }

        public static ToolStripMenuItemEx GetFeedCreationItem(string url, string itemName, string feedName)
        {
            // The feed is resolved only when the item is clicked, by the AddFeed command on the
            // command queue, not when the item is created.
            return new ToolStripMenuItemEx(itemName, null, (s, e) =>
            {
                var cmd = new Commands.Feeds.AddFeed(url, feedName);
                MainController.getInstance().commandQueue.enqueueCommand(cmd);
            });
        }

        #endregion MenuRefreshing

        #region IDisposable Support

        public void Dispose()
        {
            // Undoes the subscription made after initialization and stops the checker; settings
            // are not saved here.
            MainController.getInstance().playerManager.PlayerChangedEntry -= PlayerManager_PlayerChangedEntry;
            stopBackgroundThread();
        }
        #endregion
    }
}
