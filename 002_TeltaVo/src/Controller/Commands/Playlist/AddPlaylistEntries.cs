/*
 * Appends a fixed set of playlist entries to the main controller's current playlist when executed.
 * The single-entry constructor wraps its argument in a one-element array and reuses the sequence
 * constructor.
 */
using System.Collections.Generic;
using TeltaVo.Model;

namespace TeltaVo.Controller.Commands.Playlist
{
    public class AddPlaylistEntries : PlaylistModification_Command, ICommand
    {
        IEnumerable<PlaylistEntry> Entries;

        public AddPlaylistEntries(IEnumerable<PlaylistEntry> entries)
        {
            Entries = entries;
        }

        public AddPlaylistEntries(PlaylistEntry entry)
            : this(new PlaylistEntry[] { entry })
        {

        }

        public void execute()
        {
            MainController.getInstance().playlistController.CurrentPlaylist.AddRange(Entries);
        }

        public string Name
        {
            get { return "AddPlaylistEntries"; }
        }
    }
}
