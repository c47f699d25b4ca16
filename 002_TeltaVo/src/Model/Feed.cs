/*
 * Tracks one link feed. A provider plugin, found by name through the plugin factory, fetches up to
 * MaxLinkCount links. checkFeed compares them with the cached list to mark new entries, carry over
 * watched flags and raise newLinksReceived. IsCheckNecessary gates fetching by the time since
 * LastTimeChecked, so checkAndReturn can be called repeatedly without refetching each time.
 * FeedEntry is the cached item, and both classes convert to and from JObject so the cache persists
 * with the feed.
 */
using LansaRio.Serialization;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Model
{
    public class Feed
    {
        public class FeedEntry : IEquatable<FeedEntry>
        {
            public string URL { get; private set; }
            public string Name { get; private set; }
            public bool IsNew { get; set; }
            public bool Watched { get; set; }

            public FeedEntry(string url, string name, bool watched = false, bool isNew = false)
            {
                URL = url;
                Name = name;
                Watched = watched;
                IsNew = isNew;
            }

            /// <summary>
            /// Marks the FeedEntry as seen and as not new
            /// </summary>
            public void setSeen()
            {
                IsNew = false;
                Watched = true;
            }

            /// <summary>
            /// Equality uses only Name and URL; List.Contains in checkFeed relies on it to decide
            /// whether an entry is new.
            /// </summary>
            public bool Equals(FeedEntry other)
            {
                return (other.Name == this.Name && other.URL == this.URL);
            }

            /// <summary>
            /// IsNew is never read back, so every loaded entry starts as not new; Watched defaults
            /// to false when the key is absent.
            /// </summary>
            public static FeedEntry fromJObject(JObject jObj)
            {
                string name = jObj["Name"].ToString();
                string url = jObj["URL"].ToString();
                bool watched = false;
                if (jObj["Watched"] != null)
                {
                    watched = jObj["Watched"].ToObject<bool>();
                }

                return new FeedEntry(url, name, watched, false);
            }

            /// <summary>
            /// Watched is written only when true, and IsNew only on request, matching what
            /// fromJObject accepts.
            /// </summary>
            public Newtonsoft.Json.Linq.JObject getJObject(bool includeIfNew = false)
            {
                JObject j = new JObject();
                j.Add("Name", JToken.FromObject(Name));
                j.Add("URL", JToken.FromObject(URL));
                if (Watched)
                {
                    j.Add("Watched", JToken.FromObject(Watched));
                }
                if (includeIfNew)
                {
                    j.Add("IsNew", IsNew);
                }
                return j;
            }
        }

        /// <summary>
        /// Raised by checkFeed with only the entries that were absent from the previous cache.
        /// </summary>
        public event Action<Feed, List<FeedEntry>> newLinksReceived;

        public bool Active { get; set; }
        public string Name { get; set; }
        public string ProviderPluginName { get; set; }
        public int SecondsBetweenChecks { get; set; }
        public int MaxLinkCount { get; set; }
        public string Uri { get; set; }
        public bool ReverseEntryOrder { get; set; }
        public List<FeedEntry> CachedLinks { get; set; }
        public DateTime LastTimeChecked { get; set; }
        public int NewEntriesCount { get; private set; }

        public string Protocol
        {
            get
            {
                // Returns readable text instead of throwing when the named plugin is not loaded.
                var plugin = getLinkListProviderPlugin();
                if (plugin == null)
                {
                    return "missing plugin: " + ProviderPluginName;
                }
                else
                {
                    return plugin.ProtocolName;
                }
            }
        }


        public bool IsCheckNecessary
        {
            get
            {
                // A feed with no cache is always due. Otherwise it becomes due once the interval
                // has passed: checked at 10:00 with 18000 seconds, it is due after 15:00.
                if (this.CachedLinks != null)
                {
                    return this.LastTimeChecked.AddSeconds(this.SecondsBetweenChecks) < DateTime.Now;
                }
                else
                {
                    return true;
                }
            }
        }

        public Feed()
        {
            // Used by fromJObject; MaxLinkCount 100 and ReverseEntryOrder false remain only when
            // the stored JSON lacks those keys.
            MaxLinkCount = 100;
            ReverseEntryOrder = false;
        }

        public Feed(string name, string uri, string providerPluginName, int secondsBetweenChecks = 18000)
        {
            // New feeds start active, keep at most 15 links and by default check every 18000
            // seconds.
            Active = true;
            Name = name;
            Uri = uri;
            ReverseEntryOrder = false;
            ProviderPluginName = providerPluginName;
            MaxLinkCount = 15;
            SecondsBetweenChecks = secondsBetweenChecks;
        }

        /// <summary>
        /// returns the type of plugin this link is of
        /// </summary>
        /// <returns></returns>
        public Controller.LinkListProviderPlugin getLinkListProviderPlugin()
        {
            // The first plugin whose Name matches is returned; null when none matches.
            var plugins = Controller.PluginFactory.getInstance().getPluginsOfType<Controller.LinkListProviderPlugin>();
            foreach (var plugin in plugins)
            {
                if (plugin.Name == this.ProviderPluginName)
                {
                    return plugin;
                }
            }
            return null;
        }

        /// <summary>
        /// fetches the latest links via appropriate plugin, or returns cached links, if they're no old and forceUpdate is false
        /// <para>returns null if there was an error</para>
        /// </summary>
        /// <param name="forceUpdate"></param>
        /// <returns>Returns Null on error</returns>
        private List<FeedEntry> getLinkList(bool forceUpdate = false)
        {
            try
            {
                if (!this.IsCheckNecessary && !forceUpdate)
                {
                    // When no check is due and none is forced, a copy of the cache is returned
                    // rather than the list itself.
                    return CachedLinks.ToList();
                }
                var clPlugin = getLinkListProviderPlugin();
                if (clPlugin == null)
                {
                    throw new Exception("Missing provider: '" + this.ProviderPluginName + "'");
                }
                // A fresh plugin instance is created from the registered plugin's settings for
                // each fetch.
                Controller.LinkListProviderPlugin p = (Controller.LinkListProviderPlugin)Controller.PluginFactory.getNewInstanceOf(clPlugin.Settings);
                // The timestamp is set before fetching, so a failed or null fetch still counts as
                // a check and the next automatic one waits a full interval.
                LastTimeChecked = DateTime.Now;
                var list = p.provideLinkList(this.Uri, this.MaxLinkCount, this.ReverseEntryOrder);
                if (list == null)
                {
                    return null;
                }
                // Fetched entries start unwatched and not new; checkFeed sets these flags
                // afterwards.
                return list.Select(link => new FeedEntry(link.URL, link.Name)).ToList();
            }
            catch (Exception e)
            {
                // Every failure, including a missing plugin, is reported to the user and turned
                // into a null result.
                Controller.MainController.getInstance().informUser(new Message("Error while getting feedentries", "Following error occured while checking feed " + Name + e.Message, Message.MessageType.Error));
                return null;
            }
        }

        /// <summary>
        /// checks the site and fetches the current links and saves them in CachedLinks
        /// (make shure to check IsCheckNecessary before calling this function if not wanting to force the update)
        /// </summary>
        /// <param name="forceUpdate"></param>
        /// <param name="preventEvents">prevent the newLinksReceived event call</param>
        /// <returns>returns the entries which are new when compared to the previous calls to checkFeed</returns>
        public List<FeedEntry> checkFeed(bool forceUpdate = false, bool preventEvents = false)
        {
            if (!this.IsCheckNecessary && !forceUpdate)
            {
                // Returns an empty list, not null, when no check is due; null is reserved for a
                // failed fetch.
                return new List<FeedEntry>();
            }

            var linkList = getLinkList(forceUpdate);
            if (linkList == null)
            {
                // On failure the cache is kept, and the count reflects the IsNew flags still on
                // it.
                if (this.CachedLinks != null)
                {
                    NewEntriesCount = CachedLinks.Count(entry => entry.IsNew);
                    return null;
                }
                else
                {
                    NewEntriesCount = 0;
                    return null;
                }
            }
            else
            {
                NewEntriesCount = linkList.Count;
            }
            if (this.CachedLinks != null)
            {
                // An entry counts as new when no cached entry has the same Name and URL; on the
                // first fetch every entry is new. Example: cache {A, B} and fetch {B, C} give
                // NewEntriesCount 1, with C marked new.
                int cnt = 0;
                foreach (FeedEntry entry in linkList)
                {
                    if (!this.CachedLinks.Contains(entry))
                    {
                        cnt++;
                        entry.IsNew = true;
                    }
                }
                NewEntriesCount = cnt;
            }
            else
            {
                foreach (FeedEntry entry in linkList)
                {
                    entry.IsNew = true;
                }
            }

            // The old entries are copied out because the cache is cleared below; without this
            // snapshot their Watched flags could not be carried over.
            var oldEntries = new List<FeedEntry>();
            if (CachedLinks != null)
            {
                oldEntries = this.CachedLinks.Select(en => en).ToList();
            }

            if (this.CachedLinks == null)
            {
                this.CachedLinks = new List<FeedEntry>();
            }

            // Uses the same test as the IsNew marking, against the cache before it is replaced; in
            // the example newLinks is [C].
            var newLinks = new List<FeedEntry>();
            foreach (var entry in linkList)
            {
                if (!CachedLinks.Contains(entry))
                {
                    newLinks.Add(entry);
                }
            }

            this.CachedLinks.Clear();

            // The cache becomes the fetched list in fetch order, with Watched copied from the
            // matching old entry. In the example B keeps its watched flag and A, absent from the
            // fetch, is dropped.
            foreach (FeedEntry entry in linkList)
            {
                if (oldEntries != null)
                {
                    foreach (var oe in oldEntries)
                    {
                        if (oe.Equals(entry))
                        {
                            entry.Watched = oe.Watched;
                        }
                    }
                }

                this.CachedLinks.Add(entry);
            }


            // The event fires only when something is new, events are not suppressed and a handler
            // is attached.
            if (newLinks.Count > 0 && !preventEvents)
            {
                if (newLinksReceived != null)
                {
                    newLinksReceived(this, newLinks);
                }
            }

            return newLinks;
        }

        /// <summary>
        /// performs a check if necessary of forceUpdate is true
        /// </summary>
        /// <param name="forceUpdate"></param>
        /// <returns></returns>
        public List<FeedEntry> checkAndReturn(bool forceUpdate = false, bool preventEvents = false)
        {
            if (this.IsCheckNecessary || forceUpdate)
            {
                this.checkFeed(forceUpdate, preventEvents);
            }
            // Returns the cache itself rather than a copy; it stays null if no fetch has ever
            // succeeded.
            return this.CachedLinks;
        }

        public void setAllEntriesStati(bool seenStatus)
        {
            // Does nothing when no links have been cached.
            if (CachedLinks != null)
            {
                foreach (var entry in CachedLinks)
                {
                    entry.Watched = seenStatus;
                }
            }
        }

        public void updateNewFeedCount()
        {
            if (CachedLinks != null)
            {
                // Recomputes the count from the IsNew flags now on the cache; with no cache the
                // count is left unchanged.
                NewEntriesCount = CachedLinks.Count(f => f.IsNew);
            }
        }

        public static Feed fromJObject(JObject jObj)
        {
            Feed f = new Feed();
            // Name, Active, Uri, ProviderPluginName, LastTimeChecked and SecondsBetweenChecks are
            // required and throw when missing. CachedLinks, ReverseEntryOrder and MaxLinkCount
            // fall back to the parameterless constructor's values.
            f.Name = jObj["Name"].ToString();
            f.Active = jObj["Active"].ToObject<bool>();
            f.Uri = jObj["Uri"].ToString();
            f.ProviderPluginName = jObj["ProviderPluginName"].ToString();

            // A feed stored without a cache keeps CachedLinks null, so IsCheckNecessary reports it
            // due at once.
            if (jObj["CachedLinks"] != null)
            {
                var cl = jObj["CachedLinks"] as JArray;
                f.CachedLinks = new List<FeedEntry>();

                foreach (var subroot in cl)
                {
                    f.CachedLinks.Add(FeedEntry.fromJObject(subroot as JObject));
                }
            }
            if (jObj["ReverseEntryOrder"] != null)
            {
                f.ReverseEntryOrder = jObj["ReverseEntryOrder"].ToObject<bool>();
            }
            f.LastTimeChecked = jObj["LastTimeChecked"].ToObject<DateTime>();
            f.SecondsBetweenChecks = jObj["SecondsBetweenChecks"].ToObject<int>();
            if (jObj["MaxLinkCount"] != null)
            {
                f.MaxLinkCount = jObj["MaxLinkCount"].ToObject<int>();
            }
            return f;
        }

        public Newtonsoft.Json.Linq.JObject getJObject(bool includeIfNew = false)
        {
            JObject j = new JObject();
            j.Add("Name", JToken.FromObject(Name));
            j.Add("Active", JToken.FromObject(Active));
            j.Add("Uri", JToken.FromObject(Uri));
            j.Add("ProviderPluginName", JToken.FromObject(ProviderPluginName));
            // The cache is omitted when null, which fromJObject turns back into null.
            if (CachedLinks != null)
            {
                var cached = new JArray();
                foreach (var fe in CachedLinks)
                {
                    cached.Add(fe.getJObject(includeIfNew));
                }
                j.Add("CachedLinks", cached);
            }
            j.Add("ReverseEntryOrder", ReverseEntryOrder);
            j.Add("LastTimeChecked", JToken.FromObject(LastTimeChecked));
            j.Add("SecondsBetweenChecks", JToken.FromObject(SecondsBetweenChecks));
            j.Add("MaxLinkCount", JToken.FromObject(MaxLinkCount));
            return j;
        }

        public override string ToString()
        {
            return $"Feed: {Name}";
        }
    }
}
