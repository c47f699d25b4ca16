/*
 * Keeps an ordered list of playlist entries behind a lock object and raises PlaylistChanged after
 * each add, remove, move or clear. Entries are wired in by registerEntry when added and unwired by
 * unregisterEntry when removed or when the playlist is disposed. Unwiring also disposes the
 * entry's stream job. Position, status, buffering and quality events of the entries are passed on
 * through the playlist's own events.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Model
{
    [Serializable]
    public class Playlist : IDisposable
    {
        /// <summary>
        /// Guards entries. Monitor locks are reentrant, so IndexOf(string) and Clear can call other
        /// locking members while holding it.
        /// </summary>
        private object locker = new object();
        public enum PlaylistChange { Add, Remove, Exchange, Clear, StatusChange, PlayingPosition };
        public event Action<PlaylistChange> PlaylistChanged;
        public event EventHandler<PlaylistEntry.Status> EntryChanged;
        public event EventHandler<Int32> EntryPlayingPositionChanged;
        public event Action<PlaylistEntry> EntryBufferdCompletly;
        public event Action<PlaylistEntry> SelectedQualityChanged;

        public string Name { get; set; }
        public IReadOnlyList<PlaylistEntry> Entries { get { return entries; } }
        private List<PlaylistEntry> entries { get; set; }

        public Playlist(string name = null)
        {
            this.Name = name;
            entries = new List<PlaylistEntry>();
        }

        public Int32 IndexOf(PlaylistEntry pe)
        {
            lock (locker)
            {
                return entries.IndexOf(pe);
            }
        }

        public JObject get_SimpleJSON_Object()
        {
            return new JObject
            {
                ["Name"] = Name,
                ["Entries"] = new JArray(Entries.Select(e => e.getSimpleJSON()).ToArray()),
            };
        }

        /// <summary>
        /// Returns the index of the first entry whose stream information resolves to streamName. It
        /// returns -1 for a null or empty name or when nothing matches, and entries without stream
        /// information are skipped.
        /// </summary>
        public Int32 IndexOf(string streamName)
        {
            if (String.IsNullOrEmpty(streamName))
            {
                return -1;
            }

            lock (locker)
            {
                foreach (PlaylistEntry pe in this.Entries)
                {
                    if (pe.StreamInformation != null && pe.StreamInformation.ResolvedURL == streamName)
                    {
                        return this.IndexOf(pe);
                    }
                }
            }

            return -1;
        }

        public void Add(PlaylistEntry pe)
        {
            if (pe == null)
            {
                throw new ArgumentNullException();
            }
            lock (locker)
            {
                this.entries.Add(pe);
            }

            // Wiring happens outside the lock and before the event, so handlers already see the
            // new entry hooked up.
            registerEntry(pe);

            if (PlaylistChanged != null)
            {
                PlaylistChanged(PlaylistChange.Add);
            }
        }

        /// <summary>
        /// One Add notification covers the whole range, even an empty one.
        /// </summary>
        public void AddRange(IEnumerable<PlaylistEntry> pe)
        {
            lock (locker)
            {
                this.entries.AddRange(pe);
            }

            foreach (PlaylistEntry entry in pe)
            {
                registerEntry(entry);
            }

            if (PlaylistChanged != null)
            {
                PlaylistChanged(PlaylistChange.Add);
            }
        }

        public void Clear()
        {
            lock (locker)
            {
                // Walking backwards keeps the indexes still to visit stable. inform is false
                // because this method already holds the lock and sends one Clear notification at
                // the end instead of a Remove per entry.
                for (int i = this.entries.Count - 1; i > -1; i--)
                {
                    this.Remove(i, false);
                }
            }
            if (PlaylistChanged != null)
            {
                PlaylistChanged(PlaylistChange.Clear);
            }
        }

        public void Remove(Int32 index, bool inform = true)
        {
            Remove(entries[index], inform);
        }

        public void Remove(PlaylistEntry entry, bool inform = true)
        {
            bool removed = false;

            //Remove
            if (inform)
            {
                lock (locker)
                {
                    removed = entries.Remove(entry);
                }
            }
            else
            {
                removed = entries.Remove(entry);
            }

            // An entry that was not in the list is neither unwired nor announced, so removing the
            // same entry twice does nothing the second time.
            if (removed)
            {
                unregisterEntry(entry);

                if (inform && this.PlaylistChanged != null)
                {
                    this.PlaylistChanged(PlaylistChange.Remove);
                }
            }
        }

        /// <summary>
        /// Removes the entries whose URL is not an absolute URI.
        /// </summary>
        public void removeInvalidPlaylistEntries()
        {
            List<PlaylistEntry> invalid;
            lock (locker)
            {
                invalid = entries.Where(e => !Uri.TryCreate(e.URL, UriKind.Absolute, out _)).ToList();
            }
            // The invalid entries were collected under the lock. Each is removed through Remove,
            // which takes the lock itself and raises one Remove notification per entry.
            foreach (PlaylistEntry pe in invalid)
            {
                Remove(pe);
            }
        }

        /// <summary>
        /// Attaches the delegates currently on the playlist's position, status and buffering events
        /// straight to the entry, so a handler added to the playlist later is not attached to
        /// entries registered earlier. Quality changes go through entry_SelectedQualityChanged,
        /// which turns the entry's (sender, quality) signature into the playlist's entry-only one.
        /// </summary>
        public void registerEntry(PlaylistEntry entry)
        {
            //add our events
            entry.CurPositionChanged += this.EntryPlayingPositionChanged;
            entry.StatusChanged += this.EntryChanged;
            entry.FinishedBuffering += this.EntryBufferdCompletly;
            entry.SelectedQualityChanged += entry_SelectedQualityChanged;
        }

        void entry_SelectedQualityChanged(object entry, QualityEntry obj)
        {
            if (SelectedQualityChanged != null)
            {
                SelectedQualityChanged(entry as PlaylistEntry);
            }
        }

        public void unregisterEntry(PlaylistEntry entry)
        {
            entry.CurPositionChanged -= this.EntryPlayingPositionChanged;
            entry.StatusChanged -= this.EntryChanged;
            entry.FinishedBuffering -= this.EntryBufferdCompletly;
            entry.SelectedQualityChanged -= entry_SelectedQualityChanged;
            // The stream job of a removed entry is disposed here, but the entry keeps its
            // reference to it.
            if (entry.streamJob != null)
            {
                entry.streamJob.Dispose();
            }
        }

        /// <summary>
        /// newIndex counts positions after the entry has been taken out. For [A,B,C], Exchange(0,
        /// 2) removes A to get [B,C] and inserts it at 2, giving [B,C,A].
        /// </summary>
        public void Exchange(Int32 oldIndex, Int32 newIndex)
        {
            lock (locker)
            {
                PlaylistEntry pe = entries[oldIndex];
                entries.RemoveAt(oldIndex);
                entries.Insert(newIndex, pe);
            }
            if (this.PlaylistChanged != null)
            {
                this.PlaylistChanged(PlaylistChange.Exchange);
            }
        }

        /// <summary>
        /// With no entry the first one is returned. Otherwise the method returns the entry after
        /// it, or null when the entry is last or not in the list.
        /// </summary>
        public PlaylistEntry getNext(PlaylistEntry entry = null)
        {
            if (entry == null)
            {
                if (entries.Count > 0)
                {
                    return entries[0];
                }
                return null;
            }
            else
            {
                lock (locker)
                {
                    int i = entries.IndexOf(entry);
                    if (i >= 0 && entries.Count - 1 > i)
                    {
                        return this.Entries[i + 1];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Mirror of getNext: with no entry it gives the last one. Otherwise it returns the entry
        /// before it, or null for the first entry or one not in the list.
        /// </summary>
        public PlaylistEntry getPrevious(PlaylistEntry entry = null)
        {
            if (entry == null)
            {
                if (entries.Count > 0)
                {
                    return entries.Last();
                }
                return null;
            }
            else
            {
                lock (locker)
                {
                    int i = entries.IndexOf(entry);
                    if (i > 0 && entries.Count - 1 >= i)
                    {
                        return this.Entries[i - 1];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unwires every entry and disposes its stream job, but leaves the entries in the list.
        /// </summary>
        public void Dispose()
        {
            foreach (PlaylistEntry pe in Entries)
            {
                this.unregisterEntry(pe);
            }
        }
    }
}
