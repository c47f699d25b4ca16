using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Plugins.StreamProvider;
using System;
using System.Threading;

namespace TeltaVo.Controller.Commands
{
    /// <summary>
    /// Buffers the entry, serves it over HTTP and starts the player on it. execute blocks until the
    /// player closes or turns to another entry; a failing stream job is thrown from it.
    /// </summary>
    public class OpenStream : ICommand
    {
        public string Name { get { return "OpenStream"; } }

        public PlaylistEntry Entry { get; private set; }
        public PlayerPlugin Player { get; private set; }
        public int SegmentsToBuffer { get; private set; }

        public OpenStream(PlaylistEntry entry, PlayerPlugin player, int segmentsToBuffer)
        {
            this.Entry = entry;
            this.Player = player;
            this.SegmentsToBuffer = segmentsToBuffer;
        }

        public void execute()
        {
            Entry.createStreamJob();
            StreamJob job = Entry.streamJob;
            if (job == null)
                throw new UnableToCreateStreamJobException("No stream could be loaded for '" + Entry.FriendlyName + "'");
            // A quality that delivers nothing is reported so startPlaylist can try another one.
            try { job.waitForSegments(SegmentsToBuffer); }
            catch (Exception ex) { job.Dispose(); throw new QualityNotAvailableException(ex.Message); }

            addProvider(job.MainStreamBuffer);
            if (job.UsingSeperateAudioStream)
                addProvider(job.AudioStreamBuffer);

            PlayerManager pm = MainController.getInstance().playerManager;
            Exception failure = null;
            var ended = new ManualResetEventSlim(false);
            Action<Exception> failed = ex => { failure = ex; ended.Set(); };
            Action<PlayerPlugin> removed = pp => { if (pp == Player) ended.Set(); };
            EventHandler<PlaylistEntry> changed = (s, e) => { if (s == Player.RemoteControl && e != Entry) ended.Set(); };
            job.JobFailed += failed;
            pm.PlayerRemoved += removed;
            pm.PlayerChangedEntry += changed;
            try
            {
                if (pm.startPlayer(Entry, null, Player) == null)
                    throw new PlayerException();
                ended.Wait();
            }
            finally
            {
                job.JobFailed -= failed;
                pm.PlayerRemoved -= removed;
                pm.PlayerChangedEntry -= changed;
            }
            if (failure != null)
                throw failure;
        }

        void addProvider(StreamBuffer buffer)
        {
            var provider = new HTTP_StreamProvider(buffer, 0, false, null);
            buffer.addStreamDestination(provider, true);
            provider.waitTillReadyToConnect();
        }
    }
}
