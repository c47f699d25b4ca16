using TeltaVo.Controller.Commands;
using TeltaVo.Model;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Plays the entry in the given player, or in the main/selected player when none is given.
    /// </summary>
    public class PlayStream : ICommand
    {
        public string Name { get { return "PlayStream"; } }

        public PlaylistEntry Entry { get; private set; }
        public int SegmentsToBuffer { get; private set; }
        public PlayerPlugin Player { get; private set; }

        public PlayStream(PlaylistEntry entry, int segmentsToBuffer = 1, PlayerPlugin player = null)
        {
            this.Entry = entry;
            this.SegmentsToBuffer = segmentsToBuffer;
            this.Player = player;
        }

        public void execute()
        {
            MainController.getInstance().playlistController.startPlaylist(Entry, SegmentsToBuffer, Player);
        }
    }
}
