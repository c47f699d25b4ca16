/*
 * Extends the combo box with owner-drawn, variable-height rows that may be plain objects or
 * ComboboxItem entries, where category entries act as bold headings that cannot stay selected.
 * MeasureItem and DrawItem size and paint every row; in dark mode OnPaint also paints the closed
 * control itself and reuses the same DrawItem handler for the edit area. SelectedIndexChanged
 * steps over categories, using _lastSelectedIndex to keep the direction of travel, and only real
 * items raise SelectedItemChanged. While the list is open, painting a newly highlighted row calls
 * showInfoPopup, which raises HoveredItemChanged; closing the list clears _lastHoveredIndex and
 * hides the popup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TeltaVo.Model;

namespace TeltaVo.View.Controls
{
    public class EnhancedCombobox : ComboBox
    {
        public event EventHandler<ComboboxItem> SelectedItemChanged;
        public event EventHandler<ComboboxItem> HoveredItemChanged;

        private const int separatorHeight = 3;
        private const int verticalItemPadding = 4;

        private bool _darkmode;
        /// <summary>
        /// Switching dark mode on turns on UserPaint so the OnPaint override draws the closed
        /// control; switching it off hands painting back to the system. Invalidate repaints with
        /// the new colors at once.
        /// </summary>
        public bool UseDarkmode
        {
            get
            {
                return _darkmode;
            }
            set
            {
                if (value)
                {
                    this.FlatStyle = FlatStyle.Flat;
                    SetStyle(ControlStyles.UserPaint, true);
                }
                else
                {
                    this.FlatStyle = FlatStyle.Standard;
                    SetStyle(ControlStyles.UserPaint, false);
                }
                _darkmode = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Index of the last non-category item that was selected, or -1 before any;
        /// SelectedIndexChanged uses it to tell whether the user moved up or down.
        /// </summary>
        private int _lastSelectedIndex = -1;
        /// <summary>
        /// Index of the row whose popup was last shown during the current drop-down session, -1
        /// when none; keeps the popup from reopening on every repaint of the same row.
        /// </summary>
        private int _lastHoveredIndex = -1;

        public EnhancedCombobox()
        {
            this.DrawItem += EnhancedCombobox_DrawItem;
            this.MeasureItem += EnhancedCombobox_MeasureItem;
            this.SelectedIndexChanged += EnhancedCombobox_SelectedIndexChanged;
            this.DropDownClosed += EnhancedCombobox_DropDownClosed;

            // OwnerDrawVariable makes MeasureItem fire for each item, so each row gets its own
            // height, and leaves painting to DrawItem.
            this.DrawMode = DrawMode.OwnerDrawVariable;
            DoubleBuffered = true;
        }

        public void AddItems(List<ComboboxItem> items)
        {
            // Items are appended in list order after any already present; a null list throws at
            // ToArray.
            this.Items.AddRange(items.ToArray());
        }

        private void EnhancedCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboboxItem selectedItem = SelectedItem as ComboboxItem;
            if (selectedItem == null)
                return;

            // A category cannot stay selected, so the selection moves one step further in the
            // direction the user was moving. Example: last selection 5, now 4 (a category), gives
            // 3; with no prior selection it goes to the item below. Setting SelectedIndex raises
            // this handler again, so a run of categories is crossed one step at a time while
            // _lastSelectedIndex stays unchanged.
            if (selectedItem.IsCategory)
            {
                int nextIndex = SelectedIndex + 1;
                if (_lastSelectedIndex > -1)
                {
                    if (_lastSelectedIndex > SelectedIndex)
                        nextIndex = SelectedIndex - 1;
                    else
                        nextIndex = SelectedIndex + 1;
                }
                // Clamp at the ends: a category at index 0 reached while moving up yields -1,
                // which becomes 1, the row below it; an index past the end falls back to the last
                // index.
                if (nextIndex < 0)
                    nextIndex = 1;
                if (nextIndex >= Items.Count)
                    nextIndex = Items.Count - 1;

                SelectedIndex = nextIndex;
                return;
            }

            // Only real items reach listeners and update _lastSelectedIndex, so the direction
            // check above always compares against a selectable item.
            if (SelectedItemChanged != null)
                SelectedItemChanged(this, selectedItem);
            _lastSelectedIndex = SelectedIndex;
        }

        private void EnhancedCombobox_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // The size measured here must match what DrawItem later paints, so the font and
            // padding choices mirror it.
            ComboboxItem item = Items[e.Index] as ComboboxItem;
            if (item == null)
            {
                //for normal default items, e.g. DataRowItem
                Size textSize = TextRenderer.MeasureText(Items[e.Index].ToString(), this.Font);
                e.ItemWidth = textSize.Width;
                e.ItemHeight = textSize.Height;
                return;
            }

            Font fontToUse = this.Font;
            if (item.IsCategory)
            {
                // Categories are measured with the same 12-point bold font DrawItem uses for them.
                fontToUse = new Font(fontToUse.FontFamily.Name, 12, FontStyle.Bold);
            }
            Size size = TextRenderer.MeasureText(item.ToString(), fontToUse);
            e.ItemHeight = size.Height;
            if (!item.IsCategory)
            {
                // Only real items get 4 extra pixels: a 15-pixel text height gives a 19-pixel row,
                // while a category row keeps its text height.
                e.ItemHeight += verticalItemPadding;
            }
            e.ItemWidth = size.Width;
        }

        private void EnhancedCombobox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // A negative index means there is no row to draw, for instance when OnPaint passes a
            // SelectedIndex of -1, and Items cannot be indexed with it.
            if (e.Index < 0)
            {
                return;
            }
            //IsSelected also true, if in EditArea!
            bool selected = (e.State & DrawItemState.Selected) != 0;
            bool inEditArea = (e.State & DrawItemState.ComboBoxEdit) != 0;

            ComboboxItem item = Items[e.Index] as ComboboxItem;
            // Objects that are not ComboboxItem are painted with plain colors and text taken from
            // DisplayMember, with no indent, category styling or popup.
            if (item == null)
            {
                //for normal default items, e.g. DataRowItem
                using (SolidBrush br = new SolidBrush(getBackgroundColor(selected, inEditArea)))
                {
                    e.Graphics.FillRectangle(br, e.Bounds);
                }
                string name = "";
                object item2 = Items[e.Index];
                if (string.IsNullOrEmpty(this.DisplayMember))
                {
                    name = item2.ToString();
                }
                else
                {
                    //by example DataRowItem has DataMember "name"
                    Type type = item2.GetType();
                    // Reflection reads the property named by DisplayMember; if no such property
                    // exists, GetProperty yields null and the resulting exception falls back to
                    // ToString. A null property value is shown as empty text.
                    try
                    {
                        var value = type.GetProperty(this.DisplayMember).GetValue(item2, null);
                        name = value == null ? "" : value.ToString();
                    }
                    catch (Exception)
                    {
                        //fallback
                        name = item2.ToString();
                    }
                }

                using (SolidBrush fr = new SolidBrush(getForegroundColor(selected)))
                {
                    e.Graphics.DrawString(name, this.Font, fr, e.Bounds, StringFormat.GenericDefault);
                }
                return;
            }

            //normal painting, including ComboboxItem items
            Color bgColor = getBackgroundColor(selected, false);
            if (item.IsCategory && !inEditArea)
            {
                using (SolidBrush br = new SolidBrush(bgColor))
                {
                    e.Graphics.FillRectangle(br, e.Bounds);
                }
            }
            else if (inEditArea)
            //draw selected text at 0,0 - fit height
            {
                //YES, this is required
                bgColor = getBackgroundColor(selected, true);
                using (SolidBrush br = new SolidBrush(bgColor))
                {
                    // The edit area is filled from y = 1 instead of the row's own Y, so the fill
                    // starts near the control's top regardless of where OnPaint placed the text
                    // line.
                    e.Graphics.FillRectangle(br, new Rectangle(e.Bounds.X, 1, e.Bounds.Width, e.Bounds.Height));
                }
            }
            else
            {
                using (SolidBrush br = new SolidBrush(bgColor))
                {
                    e.Graphics.FillRectangle(br, e.Bounds);
                }
            }


            Font fontToUse = this.Font;
            if (item.IsCategory)
            {
                fontToUse = new Font(fontToUse.FontFamily.Name, 12, FontStyle.Bold);
            }

            string name2 = item.Name;
            // Non-category rows in the open list are indented by three spaces beneath their
            // category; the edit area shows the bare name.
            if (!item.IsCategory && !inEditArea)
            {
                name2 = "   " + name2;
            }
            // List rows are drawn 2 pixels lower inside their bounds; the edit area uses its
            // bounds as given.
            Rectangle bounds = new Rectangle(e.Bounds.X, e.Bounds.Y + 2, e.Bounds.Width, e.Bounds.Height);
            if (inEditArea)
            {
                bounds = e.Bounds;
            }
            //selected = hovered
            if (selected)
            {
                // In dark mode the text color is the same whether or not the row is highlighted;
                // only light mode switches between white and black.
                if (UseDarkmode)
                {
                    using (Brush fr = new SolidBrush(WindowSettings.ForegroundColor_Dark))
                    {
                        e.Graphics.DrawString(name2, fontToUse, fr, bounds, StringFormat.GenericDefault);
                    }
                }
                else
                {
                    e.Graphics.DrawString(name2, fontToUse, Brushes.White, bounds, StringFormat.GenericDefault);
                }
            }
            else
            {
                if (UseDarkmode)
                {
                    using (Brush fr = new SolidBrush(WindowSettings.ForegroundColor_Dark))
                    {
                        e.Graphics.DrawString(name2, fontToUse, fr, bounds, StringFormat.GenericDefault);
                    }
                }
                else
                {
                    e.Graphics.DrawString(name2, fontToUse, Brushes.Black, bounds, StringFormat.GenericDefault);
                }
            }

            // DrawItem reports Selected for the highlighted list row, so a row highlighted by the
            // pointer opens its popup; comparing with _lastHoveredIndex limits this to once per
            // newly highlighted row.
            if (!inEditArea)
            {//not in EditArea
                //Show info dialog only if dropdown is opened, we know, that we are text selected
                if (selected && _lastHoveredIndex != e.Index)
                {
                    showInfoPopup(item, e);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // UserPaint is turned on only in dark mode, so otherwise the base painting applies.
            if (!UseDarkmode)
            {
                base.OnPaint(e);
                return;
            }
            if (this.Enabled)
            {
                e.Graphics.Clear(WindowSettings.BackgroundColorButton_Dark);
            }
            else
            {
                e.Graphics.Clear(WindowSettings.BackgroundColor_Dark);
            }

            // Centers one line of text vertically: a 24-pixel control with a 15-pixel font gives y
            // = 4 after integer division.
            int y = (Height - this.Font.Height) / 2;
            Rectangle rect = new Rectangle(2, y, Width, Height);

            // The edit area is painted by DrawItem through a synthetic event: ComboBoxEdit when
            // enabled, Disabled otherwise, so a disabled control is drawn as an unhighlighted list
            // row. With SelectedIndex -1, DrawItem returns at once and only the frame and arrow
            // box appear.
            DrawItemEventArgs paintEvent = new DrawItemEventArgs(e.Graphics, this.Font, rect, SelectedIndex, this.Enabled ? DrawItemState.ComboBoxEdit : DrawItemState.Disabled);

            // Draw the text
            EnhancedCombobox_DrawItem(this, paintEvent);
            //draw a border	
            using (Pen p = new Pen(this.Enabled ? WindowSettings.ForegroundColor_Dark : WindowSettings.BackgroundColorButton_Dark))
            {
                e.Graphics.DrawRectangle(p, new Rectangle(0, 0, Width - 1, Height - 1));
            }
            // Draw the box
            using (SolidBrush sb = new SolidBrush(this.Enabled ? WindowSettings.ForegroundColor_Dark : WindowSettings.BackgroundColorButton_Dark))
            {
                // A 17-pixel-wide strip on the right holds the drop-down arrow; the lines below
                // form a small triangle around Height / 2 near the middle of that strip.
                e.Graphics.FillRectangle(sb, new Rectangle(Width - 17, 0, 17, Height - 1));
            }
            using (Pen p = new Pen(WindowSettings.DisabledColor_Dark))
            {
                e.Graphics.DrawLines(p, new Point[] { new Point(Width - 11, Height / 2 - 1), new Point(Width - 7, Height / 2 - 1), new Point(Width - 8, Height / 2), new Point(Width - 10, Height / 2), new Point(Width - 9, Height / 2 + 1) }); //small triangle
            }
        }


        /// <summary>
        /// Determines the background color for the drawn data row.
        /// Selection color for a selected and enabled control.
        /// Fallbacks to more restrictive colors.
        /// </summary>
        /// <param name="selected">The current row is selected</param>
        /// <param name="inEditArea">the current call draws the "header" (selected text) or the items of the opened dropdown</param>
        /// <returns></returns>
        private Color getBackgroundColor(bool selected, bool inEditArea)
        {
            // In dark mode the edit area and a highlighted row share the button color; light mode
            // ignores inEditArea.
            if (UseDarkmode)
            {
                if (Enabled)
                {
                    if (inEditArea)
                    {
                        return WindowSettings.BackgroundColorButton_Dark;
                    }
                    if (selected)
                    {
                        return WindowSettings.BackgroundColorButton_Dark;
                    }
                    else
                        return WindowSettings.BackgroundColor_Dark;
                }
                else
                    return WindowSettings.BackgroundColor_Dark;
            }
            else
            {
                if (Enabled)
                {
                    if (selected)
                        return SystemColors.ActiveCaption;
                    else
                        return SystemColors.Window;
                }
                else
                    return SystemColors.Control;
            }
        }

        /// <summary>
        /// Determines the text color for the drawn data row.
        /// Fallbacks to more restrictive colors.
        /// </summary>
        /// <param name="selected"></param>
        /// <returns></returns>
        private Color getForegroundColor(bool selected)
        {
            // Used only for rows that are not ComboboxItem; DrawItem picks the text colors for
            // ComboboxItem rows inline.
            if (UseDarkmode)
            {
                if (Enabled)
                {
                    if (selected)
                        return WindowSettings.ForegroundColorButton_Dark;
                    else
                        return WindowSettings.ForegroundColor_Dark;
                }
                else
                    return WindowSettings.BackgroundColorButton_Dark;
            }
            else
            {
                if (Enabled)
                {
                    if (selected)
                        return SystemColors.ActiveCaptionText;
                    else
                        return SystemColors.ControlText;
                }
                else
                    return SystemColors.ControlDark;
            }
        }

        private void showInfoPopup(ComboboxItem comboBoxItem, DrawItemEventArgs e)
        {
            // Without a Description no popup opens, but HoveredItemChanged still fires and the
            // index is still recorded.
            if (comboBoxItem.Description != null)
            {
                int infoWidth = 300;

                //set to right side
                Point infoTopRightPoint = new Point(this.Width + 1, e.Bounds.Y);
                var comboScreenPoint = this.PointToScreen(infoTopRightPoint);
                // The popup goes just right of the control at the row's Y. If its 300-pixel width
                // would reach within 10 pixels of the working area's right edge, it moves left: x
                // = Width + 1 - 300 - Width - 10 = -309, so 309 pixels left of the control's left
                // edge.
                if (comboScreenPoint.X + infoWidth > Screen.GetWorkingArea(comboScreenPoint).Right - 10)
                {
                    //place left side
                    infoTopRightPoint = new Point(this.Width + 1 - infoWidth - this.Width - 10, e.Bounds.Y);
                }

                // The description is inserted into the HTML as is, wrapped in a div fixed at the
                // popup width.
                string html = "<div style=\"width:" + infoWidth + "px;\">" + comboBoxItem.Description + "</div>";
                Rectangle parentFormBounds = this.FindForm().DesktopBounds;
                Rectangle controlBounds = new Rectangle(this.Bounds.Location, new Size(DropDownWidth, DropDownHeight));
                // The popup area is the 300-pixel width plus 10, by 300 pixels high.
                Size dimension = new Size(infoWidth + 10, 300);//300
                Tools.showAndAutohidePopup(html, this, infoTopRightPoint, dimension, parentFormBounds, controlBoundingbox: controlBounds);
            }
            if (HoveredItemChanged != null)
                HoveredItemChanged(this, comboBoxItem);
            _lastHoveredIndex = e.Index;
        }

        private void EnhancedCombobox_DropDownClosed(object sender, EventArgs e)
        {
            // Resetting lets the next drop-down show the popup again for the row that was last
            // hovered.
            _lastHoveredIndex = -1;
            Tools.hideInfoPopup();
        }
    }
}
