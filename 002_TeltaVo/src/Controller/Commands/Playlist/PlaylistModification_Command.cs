namespace TeltaVo.Controller.Commands.Playlist
{
    /// <summary>
    /// Base of the commands that change the playlist's entries.
    /// </summary>
    public abstract class PlaylistModification_Command
    {
    }
}
