using TeltaVo.Model;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Plugin that adds its own entries to the application menus.
    /// </summary>
    public interface GuiIntegrated : Plugin
    {
        /// <summary>
        /// Gui integrated Controllers can get their menu items in a menustrip for every playlist entry
        /// which is selected
        /// </summary>
        /// <param name="selectedEntries"></param>
        /// <returns></returns>
        System.Windows.Forms.ToolStripMenuItem[] getPlaylistMenuItems(PlaylistEntry[] selectedEntries);

        /// <summary>
        /// Gui integrated plugins can provide singular menu items for the main menustrip and for the taskstrip
        /// </summary>
        /// <returns></returns>
        System.Windows.Forms.ToolStripMenuItem getMainMenustripItem();
        /// <summary>
        /// Items for the taskbar icon menu; several can be returned, unlike the single main menu
        /// item.
        /// </summary>
        System.Windows.Forms.ToolStripMenuItem[] getTaskbarIconMenustripItem();
    }
}
