/*
 * Hands the stored old and new indexes to the current playlist's Exchange method when executed.
 * The indexes are captured at construction and not checked here, so they must still be valid when
 * the command runs.
 */
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Playlist
{
    public class ExchangePlaylistEntries : PlaylistModification_Command, ICommand
    {
        int OldIndex, NewIndex;

        public ExchangePlaylistEntries(int oldIndex, int newIndex)
        {
            this.OldIndex = oldIndex;
            this.NewIndex = newIndex;
        }

        public void execute()
        {
            MainController.getInstance().playlistController.CurrentPlaylist.Exchange(OldIndex,NewIndex);
        }

        public string Name
        {
            get { return "ExchangePlaylistEntries"; }
        }
    }
}
