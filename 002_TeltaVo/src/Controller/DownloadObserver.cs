/*
 * Tracks the download progress of playlist entries and reports, once per second, how many bytes
 * each entry gained since the previous tick. The playlist's EntryChanged event registers an entry
 * with a zero baseline and starts the one-second timer when it is the first one. Each tick calls
 * GetDownloadedBytesSinceLastTime and sends its result through DownloadStatusChanged.
 * EntryBufferdCompletly drops an entry and stops the timer once none remain. The handlers and the
 * snapshot swap share the baseline dictionary under one lock object, and Dispose detaches from the
 * playlist and releases the timer.
 */
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Timers;

namespace TeltaVo.Controller
{
    public class DownloadObserver : IDisposable
    {
        public Playlist CurPlaylist
        {
            get;
            private set;
        }

        private object locker = new object();
        /// <summary>
        /// Byte counts from the previous tick, keyed by entry. Each snapshot replaces the whole
        /// dictionary, so afterwards it holds every entry that has a stream job.
        /// </summary>
        public Dictionary<PlaylistEntry, long> DownloadedBytes = new Dictionary<PlaylistEntry, long>();
        public Dictionary<PlaylistEntry, long> DownloadedBytesDelta = new Dictionary<PlaylistEntry, long>();

        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so DownloadStatusChanged handlers run off the
        /// UI thread.
        /// </summary>
        private Timer timer = new Timer(1000);
        public event Action<Dictionary<PlaylistEntry, long>> DownloadStatusChanged;

        public DownloadObserver(Playlist playlist)
        {
            CurPlaylist = playlist;
            playlist.EntryChanged += playlist_EntryChanged;
            playlist.EntryBufferdCompletly += playlist_EntryBufferdCompletly;
            timer.Elapsed += timer_Elapsed;
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dictionary<PlaylistEntry, long> delta = GetDownloadedBytesSinceLastTime();
            if(DownloadStatusChanged != null)
            {
                DownloadStatusChanged(delta);
            }
        }

        void playlist_EntryBufferdCompletly(PlaylistEntry entry)
        {
            lock (locker)
            {
                if (DownloadedBytes.ContainsKey(entry))
                {
                    DownloadedBytes.Remove(entry);
                }

                if (DownloadedBytes.Count == 0)
                {
                    timer.Stop();
                }
            }
        }

        void playlist_EntryChanged(object sender, PlaylistEntry.Status e)
        {
            PlaylistEntry pe = (PlaylistEntry)sender;

            lock (locker)
            {
                if (!DownloadedBytes.ContainsKey(pe))
                {
                    DownloadedBytes.Add(pe, 0);

                    // A count of one means the dictionary was empty before this add, so the timer
                    // starts only when tracking goes from no entries to one.
                    if (DownloadedBytes.Count == 1)
                    {
                        timer.Start();
                    }
                }
            }
        }

        public Dictionary<PlaylistEntry, long> GetDownloadedBytesSinceLastTime()
        {

            Dictionary<PlaylistEntry, long> delta = new Dictionary<PlaylistEntry, long>();
            Dictionary<PlaylistEntry, long> currentDownloads = new Dictionary<PlaylistEntry, long>();


            lock (CurPlaylist)
            {
                foreach (PlaylistEntry pe in CurPlaylist.Entries)
                {
                    if (pe.streamJob != null)
                    {
                        currentDownloads.Add(pe, pe.DownloadedBytes);
                    }
                }

            }

            lock (locker)
            {
                foreach (PlaylistEntry key in currentDownloads.Keys)
                {
                    // An entry with no baseline yet gets no delta on this tick but joins the
                    // baseline through the swap below. Example: a baseline of 0 and a current
                    // value of 300000 give 300000; a next reading of 450000 gives 150000.
                    if (DownloadedBytes.ContainsKey(key))
                    {
                        delta.Add(key, currentDownloads[key] - DownloadedBytes[key]);
                    }
                }

                DownloadedBytesDelta = delta;
                DownloadedBytes = currentDownloads;

                return delta;
            }


        }

        public void Dispose()
        {
            // The null check makes a second Dispose call do nothing.
            if (this.timer != null)
            {
                CurPlaylist.EntryChanged -= playlist_EntryChanged;
                CurPlaylist.EntryBufferdCompletly -= playlist_EntryBufferdCompletly;
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }

        


    }
}
