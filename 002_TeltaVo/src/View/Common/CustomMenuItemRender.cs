/*
 * Paints WinForms menus and context menus in one of two palettes, chosen per instance by
 * UsingDarkmode: the dark colours from WindowSettings, or system colours in light mode. Each
 * override handles one part of a menu item: background, border, image, arrow, separator, text or
 * check mark. Most of them set colours or pre-fill an area, then hand off to the
 * ToolStripSystemRenderer base, which still draws the glyph or text. Background and separator
 * painting branch on LansaRio.Common.RunningInMono, filling rectangles there instead of clearing
 * the whole Graphics. The grid editing controls attach a new instance to each popup menu they
 * show.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using LansaRio;
using TeltaVo.Model;

namespace TeltaVo.View.Common
{
    public class CustomMenuItemRender : ToolStripSystemRenderer
    {
        /// <summary>
        /// When true, every override uses the WindowSettings dark colours; when false, light mode
        /// uses system colours or leaves the work to the base renderer.
        /// </summary>
        public bool UsingDarkmode { get; set; }
        public CustomMenuItemRender(bool usingDarkmode = false)
        {
            UsingDarkmode = usingDarkmode;
        }

        /// <summary>
        /// Chooses a fill colour from the mode, the strip kind and the selection state, then paints
        /// it. Light-mode top-level strips are handed entirely to the base renderer.
        /// </summary>
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // Starting value is the dark dropdown colour; in dark mode it stays for unselected
            // items of a dropdown, such as an idle entry in a context menu.
            var bColor = WindowSettings.DisabledColor_Dark;
            if (UsingDarkmode)
            {
                if (!e.ToolStrip.IsDropDown)
                {
                    bColor = WindowSettings.BackgroundColor_Dark;
                }

                // Checked after the top-level test, so a selected item takes the button colour
                // even on a top-level strip.
                if (e.Item.Selected)
                {
                    bColor = WindowSettings.BackgroundColorButton_Dark;
                }

                // After this fill, control still falls through to the Mono or Clear painting below
                // with the same colour.
                using (var brush = new SolidBrush(bColor))
                {
                    e.Graphics.FillRectangle(brush, e.Item.Bounds);
                }
            }
            else
            {
                if (!e.ToolStrip.IsDropDown)
                {
                    base.OnRenderMenuItemBackground(e);
                    return;
                }
                // Light dropdown items get the caption highlight when selected and the plain
                // control colour otherwise.
                bColor = System.Drawing.SystemColors.ActiveCaption;
                if (e.ToolStrip.IsDropDown && !e.Item.Selected)
                {
                    bColor = System.Drawing.SystemColors.Control;
                }
            }


            // With RunningInMono set, only the first item of the parent strip clears the whole
            // surface; every other item fills a rectangle instead.
            if (LansaRio.Common.RunningInMono)
            {
                if (e.Item.GetCurrentParent().Items[0] == e.Item)
                {
                    e.Graphics.Clear(bColor);
                    return;
                }
                using (var brush = new SolidBrush(bColor))
                {
                    // Drawn from 0,0 with the item's own width and height, that is, in item-local
                    // coordinates rather than at Item.Bounds.
                    e.Graphics.FillRectangle(brush, 0, 0, e.Item.Bounds.Width, e.Item.Bounds.Height);
                }
                return;
            }


            // Clear floods the entire Graphics handed to this item with the chosen colour.
            e.Graphics.Clear(bColor);
        }

        /// <summary>
        /// In dark mode, top-level strips get no border at all, and dropdowns get two nested
        /// outlines.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            if (UsingDarkmode)
            {
                if (!e.ToolStrip.IsDropDown)
                    return;
                var rectangle = e.AffectedBounds;
                // The inner frame starts at 1,1 and is 3 pixels smaller each way; for a 100x50
                // strip it is 97x47, so its outline runs from 1,1 to 98,48 in the button colour.
                rectangle = new Rectangle(1, 1, rectangle.Width - (1 + 2), rectangle.Height - (1 + 2));
                using (var pen = new Pen(WindowSettings.BackgroundColorButton_Dark))
                    e.Graphics.DrawRectangle(pen, rectangle);
                // The outer frame covers the outermost pixel ring in the background colour, e.g.
                // 0,0 to 99,49 for a 100x50 strip.
                var rectangle2 = new Rectangle(0, 0, e.AffectedBounds.Width - 1, e.AffectedBounds.Height - 1);
                using (var pen = new Pen(WindowSettings.BackgroundColor_Dark))
                    e.Graphics.DrawRectangle(pen, rectangle2);
            }
            else
            {
                base.OnRenderToolStripBorder(e);
            }
        }

        /// <summary>
        /// Once the base has drawn the image, unselected items get it drawn again in the same place
        /// with white remapped to the menu background. In dark mode black is also remapped to the
        /// foreground colour, so the icons blend into the menu.
        /// </summary>
        protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
        {
            base.OnRenderItemImage(e);
            var imageRectangle = e.ImageRectangle;
            var image = e.Image;
            // Selected items, items with no image and items with an empty image rectangle keep
            // only the base drawing.
            if (imageRectangle != Rectangle.Empty && image != null && !e.Item.Selected)
            {
                var colorTable = new List<ColorMap>();
                var colorMap = new ColorMap();
                colorMap.OldColor = Color.White;
                if (UsingDarkmode)
                {
                    colorMap.NewColor = WindowSettings.DisabledColor_Dark;
                }
                else
                {
                    colorMap.NewColor = SystemColors.Control;
                }
                colorTable.Add(colorMap);
                if (UsingDarkmode)
                {
                    var colorMap2 = new ColorMap();
                    colorMap2.OldColor = Color.Black;
                    colorMap2.NewColor = WindowSettings.ForegroundColor_Dark;
                    colorTable.Add(colorMap2);
                }
                var attr = new ImageAttributes();
                attr.SetRemapTable(colorTable.ToArray());
                // The source rectangle starts at the image's top-left and has the destination's
                // size, so a larger image is cropped rather than scaled.
                e.Graphics.DrawImage(e.Image, imageRectangle, 0, 0, imageRectangle.Width, imageRectangle.Height, GraphicsUnit.Pixel, attr);
            }
        }

        /// <summary>
        /// Sets ArrowColor only for menu items; any other item's arrow keeps its incoming colour.
        /// The base then draws the arrow in whatever colour is set.
        /// </summary>
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            if (e.Item is ToolStripMenuItem)
            {
                if (UsingDarkmode)
                {
                    e.ArrowColor = WindowSettings.ForegroundColor_Dark;
                }
                else
                {
                    if (e.Item.Selected)
                    {
                        e.ArrowColor = SystemColors.ActiveCaptionText;
                    }
                    else
                    {
                        e.ArrowColor = SystemColors.ControlText;
                    }
                }
            }
            base.OnRenderArrow(e);
        }

        /// <summary>
        /// In dark mode the separator area is pre-filled, and the base then draws the separator
        /// line on top of it.
        /// </summary>
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            if (UsingDarkmode)
            {
                // As with backgrounds, Mono fills the item's bounds, while the other path clears
                // the whole surface.
                if (LansaRio.Common.RunningInMono)
                {
                    using (var brush = new SolidBrush(WindowSettings.DisabledColor_Dark))
                    {
                        e.Graphics.FillRectangle(brush, e.Item.Bounds);
                    }
                }
                else
                {
                    e.Graphics.Clear(WindowSettings.DisabledColor_Dark);
                }
            }
            base.OnRenderSeparator(e);
        }

        /// <summary>
        /// Dark mode uses the foreground colour for every item. Light mode uses caption text only
        /// for selected dropdown items and ControlText everywhere else.
        /// </summary>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // A null item returns before the base call, so no text is drawn.
            if (e.Item == null)
            {
                return;
            }
            if (UsingDarkmode)
            {
                if (e.Item.Selected)
                {
                    e.TextColor = WindowSettings.ForegroundColor_Dark;
                }
                else
                {
                    e.TextColor = WindowSettings.ForegroundColor_Dark;
                }
            }
            else
            {
                if (!e.ToolStrip.IsDropDown)
                {
                    e.TextColor = SystemColors.ControlText;
                }
                else
                {
                    if (e.Item.Selected)
                    {
                        e.TextColor = SystemColors.ActiveCaptionText;
                    }
                    else
                    {
                        e.TextColor = SystemColors.ControlText;
                    }
                }
            }
            base.OnRenderItemText(e);
        }

        /// <summary>
        /// The base check mark is drawn first. A tick made of two one-pixel polylines, one row
        /// apart, is then drawn over it to give a two-pixel stroke.
        /// </summary>
        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            base.OnRenderItemCheck(e);
            var mItem = e.Item as ToolStripMenuItem;
            if (mItem != null)
            {
                // Selected items get a 19x19 white square at 3,1 with a black tick; these
                // coordinates are fixed and not taken from the image rectangle.
                if (mItem.Selected)
                {
                    System.Drawing.Pen blackPen = System.Drawing.Pens.Black;
                    System.Drawing.Brush whiteBrush = System.Drawing.Brushes.White;

                    System.Drawing.Graphics g = e.Graphics;
                    g.FillRectangle(whiteBrush, new Rectangle(3, 1, 19, 19));
                    g.DrawLines(blackPen, new Point[] { new Point(10, 9), new Point(12, 11), new Point(16, 7) });
                    g.DrawLines(blackPen, new Point[] { new Point(10, 10), new Point(12, 12), new Point(16, 8) });
                }
                else
                {
                    // Unselected items get the extra tick only in dark mode, drawn in the
                    // foreground colour so it shows on the dark background; light mode keeps just
                    // the base mark.
                    if (UsingDarkmode)
                    {
                        var blackPen = new System.Drawing.Pen(WindowSettings.ForegroundColor_Dark);
                        System.Drawing.Graphics g = e.Graphics;
                        g.DrawLines(blackPen, new Point[] { new Point(10, 9), new Point(12, 11), new Point(16, 7) });
                        g.DrawLines(blackPen, new Point[] { new Point(10, 10), new Point(12, 12), new Point(16, 8) });
                        blackPen.Dispose();
                    }
                }
            }
        }
    }
}
