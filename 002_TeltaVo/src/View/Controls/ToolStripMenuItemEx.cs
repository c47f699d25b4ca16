using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Controls
{
    /// <summary>
    /// A ToolStripMenuItem that can show a stream preview or an info popup while hovered
    /// and raises Closed when its parent menu closes.
    /// </summary>
    public class ToolStripMenuItemEx : ToolStripMenuItem
    {
        public string StreamPreviewURL { get; set; }
        public string InfoHTML { get; set; }

        public event System.EventHandler Closed;

        public ToolStripMenuItemEx(string text) : base(text)
        {
        }

        /// <summary>
        /// Each time the item is placed in a dropdown menu, a Closed handler is hooked onto that
        /// menu; it unhooks itself when it runs, so it fires once per attach.
        /// </summary>
        protected override void OnParentChanged(System.Windows.Forms.ToolStrip oldParent, System.Windows.Forms.ToolStrip newParent)
        {
            base.OnParentChanged(oldParent, newParent);
            var menu = newParent as ToolStripDropDownMenu;
            if (menu != null)
                menu.Closed += menu_Closed;
        }

        /// <summary>
        /// Raises this item's Closed, then hides any popup this item may have opened, because
        /// closing the menu raises no mouse leave.
        /// </summary>
        void menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            (sender as ToolStripDropDownMenu).Closed -= menu_Closed;

            if (Closed != null)
                Closed(this, null);

            if (StreamPreviewURL != null || InfoHTML != null)
                Tools.hideInfoPopup();
        }

        /// <summary>
        /// Reset on mouse enter and set on mouse leave, so the delayed popup tasks can tell whether
        /// the cursor is still over the item.
        /// </summary>
        private System.Threading.ManualResetEventSlim waitForLeave = new System.Threading.ManualResetEventSlim();

        public ToolStripMenuItemEx(string text, Image image) : base(text, image)
        {
        }

        public ToolStripMenuItemEx(string text, Image image, System.EventHandler eventhandler) : base(text, image, eventhandler)
        {
        }

        /// <summary>
        /// Remembers the direction from before the first screen correction, so repeated openings
        /// don't flip away from a direction that was itself already corrected.
        /// </summary>
        System.Windows.Forms.ToolStripDropDownDirection? originalToolStripDropDownDirection = null;
        protected override void OnDropDownShow(System.EventArgs e)
        {
            base.OnDropDownShow(e);
            // The submenu would open on a different screen than its owner; it is turned to the
            // left, keeping the original above or below sense: Left becomes AboveLeft, anything
            // else becomes BelowLeft.
            if (!System.Windows.Forms.Screen.FromControl(Owner).Equals(System.Windows.Forms.Screen.FromPoint(DropDownLocation)))
            {
                if (!originalToolStripDropDownDirection.HasValue)
                    originalToolStripDropDownDirection = DropDownDirection;
                DropDownDirection = originalToolStripDropDownDirection.Value == System.Windows.Forms.ToolStripDropDownDirection.Left ? System.Windows.Forms.ToolStripDropDownDirection.AboveLeft : System.Windows.Forms.ToolStripDropDownDirection.BelowLeft;
            }
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            if (LansaRio.Common.RunningInMono)
                return;
            waitForLeave.Reset();
            if (StreamPreviewURL != null)
            {
                // Taken on the UI thread before the task starts, because the bounds walk reads
                // control state.
                var ownBounds = GetTreeBoundingBox();
                System.Threading.Tasks.Task.Run(() => 
                {
                    // The wait returns true only if the leave signal arrives within 100 ms, so the
                    // popup appears only after at least 100 ms of hovering.
                    if (waitForLeave.Wait(100)) //Mouse left the items bounds faster than within 100ms, cancel showing
                        return;
                    Tools.showAndAutohideStreamInfoPopup(StreamPreviewURL, MainWindow.WindowInstance, null, null, ownBounds, null, null, ownBounds); //Blocked rect is the union of all nested ower rects
                });
            }
            if (InfoHTML != null)
            {
                var ownBounds = GetTreeBoundingBox();
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (waitForLeave.Wait(100)) //Mouse left the items bounds faster than within 100ms, cancel showing
                        return;
                    Tools.showAndAutohidePopup(InfoHTML, MainWindow.WindowInstance, null, null, ownBounds, null, null, ownBounds); //Blocked rect is the union of all nested ower rects
                });
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            // Cancels any pending delayed popup as well as hiding one already shown.
            waitForLeave.Set();
            if (StreamPreviewURL != null || InfoHTML != null)
                Tools.hideInfoPopup();
        }

        //Returns the box spanning this item's rect and the rects of all owner items horizontally
        public Rectangle GetTreeBoundingBox()
        {
            // Only the left and right edges are widened: Y and Height stay this item's own. With
            // this item at X 200 to 300 and its owner at X 0 to 180, the result spans X 0 to 300
            // at this item's row.
            var outerBounds = GetGlobalBounds();
            var currItem = OwnerItem as ToolStripMenuItemEx;
            while (currItem != null)
            {
                var bounds = currItem.GetGlobalBounds();
                int left = bounds.Left < outerBounds.Left ? bounds.Left : outerBounds.Left, right = bounds.Right > outerBounds.Right ? bounds.Right : outerBounds.Right;
                outerBounds = new Rectangle(left, outerBounds.Y, right - left, outerBounds.Height);
                currItem = currItem.OwnerItem as ToolStripMenuItemEx;
            }
            return outerBounds;
        }

        //Returns the bounds of the current item wrt. the topmost clientarea, rather than the toolstrip
        public Rectangle GetGlobalBounds()
        {
            // Bounds are relative to the parent strip; adding the strip's Location moves them into
            // that strip's parent coordinates.
            var bounds = Bounds; 
            if (Parent != null)
                bounds.Offset(Parent.Location);
            return bounds;
        }
    }
}
