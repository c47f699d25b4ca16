/*
 * Keeps the watched flag of favourites in step with playback and builds nested context menus from
 * favourite folders. The constructor waits for program initialization before subscribing to the
 * player manager, and that handler unhooks itself so it runs only once. Whenever the player
 * switches entry, every favourite whose address equals the entry's URL is marked watched.
 * getFavouriteToolstripMenu later shows that flag as an icon.
 */
using TeltaVo.Model;
using TeltaVo.View;
using TeltaVo.View.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;


namespace TeltaVo.Controller
{
    public class FavouriteManager : IDisposable
    {

        public FavouriteManager()
        {
           MainController.ProgramInitialized += MainController_ProgrameInitialied;
        }

        void MainController_ProgrameInitialied()
        {
            MainController.ProgramInitialized -= MainController_ProgrameInitialied;
            MainController.getInstance().playerManager.PlayerChangedEntry += PlayerManager_PlayerChangedEntry;
        }

        void PlayerManager_PlayerChangedEntry(object sender, PlaylistEntry e)
        {
            foreach (Favourite f in MainSettings.getCurrent().Favourites.getAllInnerFavourites())
            {
                if (f.Address == e.URL)
                {
                    f.Watched = true;
                }
            }
        }

        /// <summary>
        /// Recursively builds one menu item per folder, with subfolder items first and then
        /// favourite items. Each item is wired to the optional click and hover callbacks with the
        /// favourite or folder it stands for. A folder gets the watched icon only when every
        /// favourite is watched and every subfolder item carries an image. An empty folder leaves
        /// watchedAll true, so it is marked as well.
        /// </summary>
        public ToolStripMenuItem getFavouriteToolstripMenu(FavouriteFolder ff, Action<IFavourite, MouseEventArgs> click = null, Action<IFavourite> hover = null)
        {

            ToolStripMenuItem ffMI = new ToolStripMenuItemEx(ff.Name);
            int maxWidth = 0;
            bool watchedAll = true;

            foreach (var f in ff.Favourites)
            {
                // This is the widest favourite name in the default font. It is applied only to
                // favourite items, not to subfolder items.
                int w = TextRenderer.MeasureText(f.Name, SystemFonts.DefaultFont).Width;
                if (maxWidth < w)
                {
                    maxWidth = w;
                }
            }

            foreach (FavouriteFolder folder in ff.SubFolders)
            {
                var fmi = getFavouriteToolstripMenu(folder,click,hover);
                watchedAll &= fmi.Image != null;
                if (click != null)
                {
                    // Each foreach iteration has its own folder variable, so every handler passes
                    // the folder it was created for.
                    fmi.MouseDown += (s,eve)=>click(folder,eve);
                }
                if (hover != null)
                {
                    fmi.MouseHover += (s,eve)=>hover(folder);
                }
                ffMI.DropDownItems.Add(fmi);
            }

            foreach (Favourite fav in ff.Favourites)
            {
                ToolStripItem fmi = new ToolStripMenuItemEx(fav.Name) {StreamPreviewURL = fav.Address };
                fmi.Size = new Size(maxWidth, fmi.Size.Height);
                if (fav.Watched)
                {
                    fmi.Image = Properties.Resources.Watched;
                }
                watchedAll &= fav.Watched;

                if (click != null)
                {
                    fmi.MouseDown += (s, eve) => click(fav, eve);
                }

                if (hover != null)
                {
                    fmi.MouseHover += (s, eve) => hover(fav);
                }
                
                ffMI.DropDownItems.Add(fmi);
            }

            if (watchedAll)
            {
                ffMI.Image = Properties.Resources.Watched;
            }
            
            

            return ffMI;
        }

        public void Dispose()
        {
            MainController.getInstance().playerManager.PlayerChangedEntry -= PlayerManager_PlayerChangedEntry;
        }
    }
}
