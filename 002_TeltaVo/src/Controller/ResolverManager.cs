/*
 * Turns URLs into playlists by trying URL resolver plugins on background tasks and hands the
 * results to listeners and the playlist command queue. Single URLs go through resolveURL, and
 * favourite folders or URL lists go through resolveURLs. Each ResolvingTask calls the static
 * ResolveURL, applies the favourite's quality and names its token, then raises its own event. The
 * manager keeps in-flight tasks in a shared list, guarded by a lock on that list, and drops tasks
 * from it when they finish. resolveURLsOnly is a separate blocking path that waits for every task
 * and returns one merged playlist without touching the shared list.
 */
using LansaRio;
using LansaRio.TaskHelper;
using Newtonsoft.Json.Linq;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TeltaVo.Controller {

    public class ResolverManager {

        /// <summary>
        /// Passed by reference through the whole resolve, so FriendlyName is overwritten later with
        /// the resolved name, or with the failed URLs in the batch path. AddToPlaylist is only read
        /// by the single-URL path.
        /// </summary>
        public class ResolverToken {
            public string URL;
            public String FriendlyName;
            public bool AddToPlaylist = true;

            public ResolverToken(string url, String name, bool addToPlaylist = true) {
                this.URL = url;
                this.FriendlyName = name;
                this.AddToPlaylist = addToPlaylist;
            }
        }

        public delegate void FinishedResolvingTask_Delegate(ResolverToken token, Playlist result, ResolvingTask task, IFavourite ifavourite, Exception ex);

        public class ResolvingTask {

            /// <summary>
            /// A task made with startDirectly false stays in the Created state until someone calls
            /// Start on it.
            /// </summary>
            public Task UnderlyingTask;

            public String URL { get; set; }
            public String URLResolver { get; set; }
            public IFavourite Favourite { get; set; }

            public ResolverToken Token { get; private set; }

            /// <summary>
            /// A task that threw after Result was set, for example while applying quality, counts
            /// as Failed and not Finished, even though Result is non-null.
            /// </summary>
            public bool Finished { get { return Result != null && OccuredException == null; } }
            public bool Failed { get { return OccuredException != null; } }

            /// <summary>
            /// Any state other than the three end states counts as running, so an unstarted task in
            /// the Created state also reports true.
            /// </summary>
            public bool Running
            {
                get
                {
                    if (UnderlyingTask == null) {
                        return false;
                    }
                    if (UnderlyingTask.Status == TaskStatus.Faulted
                        || UnderlyingTask.Status == TaskStatus.Canceled
                        || UnderlyingTask.Status == TaskStatus.RanToCompletion) {
                        return false;
                    } else {
                        return true;
                    }
                }
            }

            public Playlist Result { get; private set; }

            public Exception OccuredException { get; private set; }

            public event FinishedResolvingTask_Delegate FinishedResolving;

            /// <summary>
            /// The manager passes startDirectly false so it can subscribe to FinishedResolving
            /// before the task can run; with true, a fast resolve could raise the event before
            /// anyone listens.
            /// </summary>
            public ResolvingTask(string url, string urlResolver, ResolverToken token, IFavourite favourite = null, bool startDirectly = true) {
                this.URL = url;
                this.URLResolver = urlResolver;
                this.Token = token;
                this.Favourite = favourite;
                if (startDirectly) {
                    this.UnderlyingTask = Task.Run(() => {
                        this.resolve();
                    });
                } else {
                    this.UnderlyingTask = new Task(() => {
                        this.resolve();
                    });
                }
            }

            /// <summary>
            /// The Favourite key is only present when a favourite is attached.
            /// </summary>
            public JObject getSimpleJSON() {
                var json = new JObject();
                json["URL"] = this.URL;
                json["URLResolver"] = this.URLResolver;
                if (this.Favourite != null) {
                    json["Favourite"] = this.Favourite.Name;
                }
                return json;
            }

            private void resolve() {
                // Only set when unnamed, because a thread's name can be set once; pool threads
                // that already got a name from an earlier task keep it.
                if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "ResolvingTask: " + this.URL;
                try {
                    this.Result = ResolveURL(this.URL, this.URLResolver);

                    if (this.Favourite != null) {
                        String quality = null;
                        // A folder takes the quality of its first favourite; an empty folder makes
                        // First throw, and the catch below reports that as the task's failure.
                        if (this.Favourite is FavouriteFolder) {
                            quality = ((FavouriteFolder)this.Favourite).Favourites.First().Quality;
                        }
                        if (this.Favourite is Favourite) {
                            quality = ((Favourite)this.Favourite).Quality;
                        }
                        foreach (var entry in this.Result.Entries) {
                            entry.StreamInformation.setSelectedQualityByName(quality);
                        }
                    }

                    var FriendlyName = this.Result.Name;
                    // Blank names fall back to the single entry's name, or to "Playlist" for more
                    // than one entry; with zero entries the blank name is kept.
                    if (string.IsNullOrWhiteSpace(FriendlyName)) {
                        if (this.Result.Entries.Count == 1) {
                            FriendlyName = this.Result.Entries.First().FriendlyName;
                        }
                        if (this.Result.Entries.Count > 1) {
                            FriendlyName = "Playlist";
                        }
                    }
                    this.Token.FriendlyName = FriendlyName;

                    if (this.FinishedResolving != null) {
                        this.FinishedResolving(this.Token, this.Result, this, this.Favourite, null);
                    }
                } catch (Exception ex) {
                    this.OccuredException = ex;
                    if (this.FinishedResolving != null) {
                        this.FinishedResolving(this.Token, this.Result, this, this.Favourite, ex);
                    }
                }
            }

            /// <summary>
            /// Never returns null: either some plugin gives a playlist or an exception is thrown.
            /// </summary>
            public static Playlist ResolveURL(String url, string resolverName = null) {
                if (string.IsNullOrWhiteSpace(url)) {
                    throw new MissingURLResolverException("Empty URL given");
                }

                Playlist finalResult = null;

                var pluginListToUse = new List<URLResolverPlugin>();
                // With no resolver name every registered plugin is tried in list order; with a
                // name, only that one plugin instance is used.
                if (string.IsNullOrEmpty(resolverName)) {
                    pluginListToUse = PluginFactory.getInstance().URLResolverPlugins;
                } else {
                    pluginListToUse.Add((URLResolverPlugin)PluginFactory.getInstance().getPluginInstance(resolverName));
                }

                MainController.writeDebug("ResolverManager", "Resolving url: " + url);
                foreach (URLResolverPlugin resolver in pluginListToUse) {
                    try {
                        finalResult = resolver.resolveURL(url);
                        if (finalResult != null) {
                            break;
                        }
                    } catch (StreamNotAvailableException) {
                        throw;
                    } catch (Exception ex) {
                        MainController.writeDebug("ResolverManager", "Error while resolving '" + url + "' with '" + resolver.Name + "'. Error was: " + ex.Message);
                    }
                }
                if (finalResult == null) {
                    throw new MissingURLResolverException("No matching plugin found to resolve given URL '" + url + "'");
                }
                MainController.writeDebug("ResolverManager", "Finished resolving url " + url);
                return finalResult;
            }
        }

        /// <summary>
        /// Shared between caller threads and task threads, so it is only read or changed while
        /// locked; it also serves as the lock object.
        /// </summary>
        List<ResolvingTask> resolvingTasks = new List<ResolvingTask>();

        public delegate void FinishedResolving_Delegate(ResolverToken token, Playlist result, IFavourite ifavourite, Exception ex);

        public event Action<List<ResolvingTask>> RunningResolvingTasks_Changed;

        public event FinishedResolving_Delegate FinishedResolving;
        /// <summary>
        /// Raised once per batch from resolveURLs, while FinishedResolving is raised once per
        /// single-URL task.
        /// </summary>
        public event FinishedResolving_Delegate FinishedResolving_List;

        public List<ResolvingTask> RunningResolvingTasks
        {
            get
            {
                lock (resolvingTasks) {
                    // Returns a copy so listeners can iterate it while tasks are added or removed.
                    return new List<ResolvingTask>(resolvingTasks);
                }
            }
        }

        /// <summary>
        /// The task is started only once it is added and subscribed under the lock.
        /// temp_FinishedResolving takes the same lock, so it cannot run before the task has been
        /// registered.
        /// </summary>
        public void resolveURL(String url, String urlResolve = null, IFavourite fav = null, ResolverToken token = null) {
            lock (resolvingTasks) {
                var rt = new ResolvingTask(url, urlResolve, token, fav, false);
                this.resolvingTasks.Add(rt);
                rt.FinishedResolving += temp_FinishedResolving;
                rt.UnderlyingTask.Start();
                if (this.RunningResolvingTasks_Changed != null) {
                    this.RunningResolvingTasks_Changed(this.RunningResolvingTasks);
                }
            }
        }

        /// <summary>
        /// Blocking and static: tasks start at once, bypass the shared list and raise no manager
        /// events. Default wait is 600000 ms, which is ten minutes.
        /// </summary>
        public static Playlist resolveURLsOnly(List<Tuple<string, string>> urlsAndResolver, int maxTimeToWait = 600000) {
            if (urlsAndResolver.Count == 0) {
                return new Playlist(null);
            }
            var tasks = new List<ResolvingTask>();
            for (int i = 0; i < urlsAndResolver.Count; ++i) {
                Tuple<String, String> tup = urlsAndResolver[i];
                ResolvingTask rt = new ResolvingTask(tup.Item1, tup.Item2, new ResolverToken(tup.Item1, tup.Item1));
                tasks.Add(rt);
            }
            // On timeout the tasks keep running; only the wait is abandoned.
            if (!Task.WaitAll(tasks.Select(rt => rt.UnderlyingTask).ToArray(), maxTimeToWait)) {
                throw new TimeoutException("Resolving the list of urls took over the max time of " + maxTimeToWait + " milliseconds");
            }

            Playlist list = new Playlist(null);
            //Add to playlist
            foreach (var rt in tasks) {
                // Tasks that failed before producing a result are skipped silently, so the
                // returned playlist can be shorter than the input.
                if (rt.Result != null) {
                    list.AddRange(rt.Result.Entries);
                }
            }
            return list;
        }

        public void resolveURLs(List<Tuple<string, string>> urlsAndResolver, IFavourite fav = null, ResolverToken token = null) {
            lock (resolvingTasks) {
                if (urlsAndResolver.Count == 0) {
                    return;
                }
                var tasks = new List<Task>();
                var listedTasks = new List<ResolvingTask>();
                // For a folder, index i picks Favourites[i], so the list must be in the folder's
                // order; ResolveIFavourite builds it that way.
                for (int i = 0; i < urlsAndResolver.Count; ++i) {
                    Tuple<String, String> tup = urlsAndResolver[i];
                    ResolvingTask rt = null;
                    if (fav is FavouriteFolder) {
                        rt = new ResolvingTask(tup.Item1, tup.Item2, token, ((FavouriteFolder)fav).Favourites[i], false);
                    } else {
                        rt = new ResolvingTask(tup.Item1, tup.Item2, token, fav, false);
                    }
                    // These tasks do not get temp_FinishedResolving, so the manager's
                    // FinishedResolving never fires for them; each one only triggers a refresh of
                    // the running-task list.
                    rt.FinishedResolving += (e1, e2, e3, e4, e5) => {
                        if (this.RunningResolvingTasks_Changed != null) {
                            this.RunningResolvingTasks_Changed(this.RunningResolvingTasks);
                        }
                    };
                    this.resolvingTasks.Add(rt);
                    listedTasks.Add(rt);
                    tasks.Add(rt.UnderlyingTask);
                }

                var resetevent = new AutoResetEvent(false);
                var taskqueue = new TaskQueue(tasks);
                // Runs once the whole queue is done: the batch's tasks leave the shared list
                // together, and successful entries are merged in input order.
                taskqueue.AllTasksFinished += (List<Task> finishedTasks) => {
                    lock (this.resolvingTasks) {
                        this.resolvingTasks.RemoveAll((rt) => {
                            return listedTasks.Contains(rt);
                        });
                    }
                    if (this.RunningResolvingTasks_Changed != null) {
                        this.RunningResolvingTasks_Changed(this.RunningResolvingTasks);
                    }
                    // The name is read before the failure branch below can overwrite FriendlyName.
                    Playlist list = new Playlist(token.FriendlyName);
                    foreach (var le in listedTasks) {
                        if (!le.Failed) {
                            list.AddRange(le.Result.Entries);
                        }
                    }
                    if (this.FinishedResolving_List != null) {
                        AggregateException exceptions = null;
                        var enti = new List<Exception>();
                        var failedURLs = new List<string>();
                        foreach (var le in listedTasks) {
                            if (le.OccuredException != null) {
                                enti.Add(le.OccuredException);
                                failedURLs.Add(le.URL);
                            }
                        }
                        if (enti.Count > 0) {
                            // Null when nothing failed, so listeners can test for null instead of
                            // checking an empty aggregate. The token then names the links that failed.
                            exceptions = new AggregateException(enti);
                            token.FriendlyName = string.Join(", ", failedURLs);
                        }
                        this.FinishedResolving_List(token, list, fav, exceptions);
                        if (this.RunningResolvingTasks_Changed != null) {
                            this.RunningResolvingTasks_Changed(this.RunningResolvingTasks);
                        }
                    }
                    // Only favourite batches are queued for the playlist, and only when something
                    // resolved; AddToPlaylist is not consulted on this path.
                    if (fav != null && list.Entries.Count > 0) {
                        MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Playlist.AddPlaylistEntries(list.Entries));
                    }
                };

                if (this.RunningResolvingTasks_Changed != null) {
                    this.RunningResolvingTasks_Changed(this.RunningResolvingTasks);
                }
                // The queue, not the constructor, starts the tasks, using the parallelism from the
                // resolver settings and 60000.
                taskqueue.startTasksAsync(MainSettings.getCurrent().ResolverSettings.ParallelResolingTasks, 60000);
            }
        }

        public void HandleResolvingErrors(List<int> errorCodes) {
            // Only a 429 error code triggers the configured command; all other codes are ignored.
            if (errorCodes.Contains(429)) {
                var command = MainSettings.getCurrent().ResolverSettings.CommandFor429Error;
                if (string.IsNullOrWhiteSpace(command)) {
                    return;
                }
                // The setting is one command line, split here into the program and its arguments.
                var commandSplitted = LansaRio.Common.splitCMDLineIntoCMDandArguments(command);
                var cmd = commandSplitted.Item1;
                var args = commandSplitted.Item2;
                try {
                    LansaRio.Common.executeNonBlocking(cmd, args, true);
                } catch (Exception ex) {
                    // Opening the settings window is marshalled onto the main window's thread
                    // through Invoke.
                    Action action = () => {
                        MainWindow.WindowInstance.Invoke(new Action(() => {
                            SettingsWindow sw = new SettingsWindow("URL Resolver");
                            sw.ShowDialog();
                        }));
                    };
                    var options = new List<MessageOption>() { new MessageOption("Show settings", action, "Show settings", MessageOption.OptionType.Recomended) };
                    MainController.getInstance().informUser(new Message("Error while executing system command", "Failed to execute the command that was set in the resolver settings for a 429 error: " + ex.Message + " \nClick here to change settings", Message.MessageType.Error, options: options));
                }
            }
        }

        public void ResolveIFavourite(IFavourite favourite, ResolverToken token = null) {
            // Without a token, the favourite's name serves as both URL and name of the default
            // token.
            if (token == null) token = new ResolverToken(favourite.Name, favourite.Name);
            // A Favourite resolves as one URL and a FavouriteFolder as a batch; any other
            // IFavourite does nothing.
            if (favourite is Favourite) {
                var fav = (Favourite)favourite;
                this.resolveURL(fav.Address, fav.ResolverName, fav, token);
            }
            if (favourite is FavouriteFolder) {
                var favF = (FavouriteFolder)favourite;
                var list = favF.Favourites.Select(fav => {
                    return new Tuple<string, string>(fav.Address, fav.ResolverName);
                }).ToList();
                this.resolveURLs(list, favF, token);
            }
        }

        /// <summary>
        /// Runs on the task's worker thread. Everything, including the listener calls, happens
        /// under the lock, so listeners must not wait on another thread that needs the same lock.
        /// The nested lock taken by RunningResolvingTasks is fine because Monitor is re-entrant.
        /// </summary>
        private void temp_FinishedResolving(ResolverToken token, Playlist result, ResolvingTask task, IFavourite ifavourite, Exception ex) {
            lock (this.resolvingTasks) {
                // Unsubscribing drops the manager's reference from the task, so the task can be
                // collected once it leaves the list.
                task.FinishedResolving -= this.temp_FinishedResolving;
                this.resolvingTasks.Remove(task);
                if (this.FinishedResolving != null) {
                    this.FinishedResolving(token, result, ifavourite, ex);
                }
                if (this.RunningResolvingTasks_Changed != null) {
                    this.RunningResolvingTasks_Changed(this.RunningResolvingTasks);
                }
                // A failed task whose Result was already set still has its entries queued here.
                if (task.Result != null && token.AddToPlaylist) {
                    MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Playlist.AddPlaylistEntries(task.Result.Entries));
                }
            }
        }
    }
}
