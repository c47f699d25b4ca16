/*
 * A one-row input strip where the user types a URL or search query. The input is handed to the
 * controller's command queue as a resolve, resolve-and-play, resolve-to-favourite or search
 * command. The grid runs in virtual mode, so the text lives in _currentText and flows through
 * CellValueNeeded and CellValuePushed, while the editing TextBox's key presses go to handleKey.
 * The resolver manager pushes its running task list into Tasks, which repaints the text cell as a
 * row of coloured progress segments and reveals the arrow column. Clicking that column, or
 * pressing Down, opens an HTML pop-up listing the tasks; hovering a link there starts a delayed
 * stream-info popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using LansaRio;
using HTMLRendererCore;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Controller.Commands.Search;
using static TeltaVo.Controller.ResolverManager;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Properties;
using TeltaVo.View.Common;
using TheArtOfDev.HtmlRenderer.Core;
using Message = TeltaVo.Model.Message;

namespace TeltaVo.View.Components
{
    public partial class ResolverView : UserControl
    {
        /// <summary>
        /// Snapshot of the resolver manager's tasks. It is replaced as a whole by the Tasks setter
        /// and read by painting and the drop-down builder. It stays null until the first list
        /// arrives.
        /// </summary>
        private List<ResolvingTask> _tasks;
        /// <summary>
        /// Guards swapping _tasks against the per-segment loop in CellPainting reading it at the
        /// same time.
        /// </summary>
        private object _tasklocker = new object();

        /// <summary>
        /// Pop-up window that renders the task list as HTML. It stays null in the designer, which
        /// DropDownVisible relies on.
        /// </summary>
        private HTMLWindow _dropDownWin;
        /// <summary>
        /// Feeds the pop-up its HTML and the named 'cancel' image. Its Html is rewritten when tasks
        /// change while the pop-up is open.
        /// </summary>
        private HTTPResourceServer _rserver;

        /// <summary>
        /// Arrow bitmaps for the drop-down cell in light and dark colours. The close variants are
        /// the same arrows flipped vertically, so they point up.
        /// </summary>
        private Bitmap _dropdownImage, _closeImage, _dropdownImage_dark, _closeImage_dark;

        /// <summary>
        /// Text of the URL cell; in virtual mode the grid keeps no value of its own.
        /// </summary>
        private string _currentText;

        private bool _useDarkmode;

        /// <summary>
        /// Drawn in gray, or in the dark foreground colour, while the URL cell is empty.
        /// </summary>
        private string _hint = "Enter URL or search query here...";


        /// <summary>
        /// Setting the current value again does nothing. Otherwise the three buttons and the style
        /// of the single URL cell switch palettes. It indexes Rows[0], so it needs the row added in
        /// the constructor.
        /// </summary>
        public bool UseDarkmode
        {
            get { return _useDarkmode; }
            set
            {
                if (_useDarkmode == value)
                    return;
                b_resolve.UseDarkmode = value;
                b_search.UseDarkmode = value;
                b_resolveTofavourite.UseDarkmode = value;
                if (value)
                {
                    dgv_URL.Rows[0].Cells[0].Style.BackColor = WindowSettings.BackgroundColor_Dark;
                    dgv_URL.Rows[0].Cells[0].Style.ForeColor = WindowSettings.ForegroundColor_Dark;
                    dgv_URL.Rows[0].Cells[0].Style.SelectionForeColor = WindowSettings.ForegroundColor_Dark;
                }
                else
                {
                    dgv_URL.Rows[0].Cells[0].Style.BackColor = SystemColors.Window;
                    dgv_URL.Rows[0].Cells[0].Style.ForeColor = SystemColors.ControlText;
                    dgv_URL.Rows[0].Cells[0].Style.SelectionForeColor = SystemColors.ControlText;
                }
                _useDarkmode = value;
            }
        }

        /// <summary>
        /// Height in pixels given to the drop-down window and to the HTML builder; resolve sets it
        /// to 400.
        /// </summary>
        public int MaxDropdownHeight { get; set; }

        /// <summary>
        /// The setter reruns the TextChanged handler with a null sender, so the button states
        /// follow the new text. The null sender keeps the handler from writing CurrentText back,
        /// which would recurse.
        /// </summary>
        public string CurrentText
        {
            get { return _currentText; }
            set
            {
                _currentText = value;
                dgv_URL_TextChanged(null, null);
            }
        }

        /// <summary>
        /// The list is copied under the lock, so later edits to the caller's list don't show up
        /// here. A null value is ignored and the previous list kept. The UI work is posted with
        /// BeginInvoke so the setter can be called off the UI thread.
        /// </summary>
        public List<ResolvingTask> Tasks
        {
            get { return _tasks; }
            set
            {
                if (value == null)
                    return;
                lock (_tasklocker)
                {
                    _tasks = new List<ResolvingTask>(value);
                }
                BeginInvoke(new Action(() =>
                                           {
                                               // The arrow column shows only while at least one
                                               // task exists, and its visibility is written only
                                               // when it changes.
                                               bool visible = dgv_URL.Columns[1].Visible;
                                               bool shouldBeVisible = _tasks.Count > 0;
                                               if (visible != shouldBeVisible)
                                                   dgv_URL.Columns[1].Visible = shouldBeVisible;
                                               dgv_URL.Invalidate();
                                               // Resetting RowCount keeps the virtual grid at its
                                               // single row.
                                               dgv_URL.RowCount = 1;
                                               // An open drop-down is refreshed in place, or closed
                                               // once the list becomes empty.
                                               if (_dropDownWin.Visible)
                                               {
                                                   if (_tasks.Count == 0)
                                                   {
                                                       _dropDownWin.Hide();
                                                   }
                                                   else
                                                   {
                                                       _rserver.Html = getResolverTasksHTML(_tasks, MaxDropdownHeight);
                                                   }
                                               }
                                           }));
            }
        }

        /// <summary>
        /// The getter reflects the button's visibility, and the designer leaves it unchanged.
        /// Without a full license and with more than one stored favourite (e.g. Count 2), the
        /// button is disabled and given an explaining tooltip before the visibility is applied.
        /// </summary>
        public bool ShowFavouriteButton
        {
            get { return b_resolveTofavourite.Visible; }
            set
            {
                if (DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                    return;
                bool hasFreeVersion = !MainController.licenseManagment.HasFullLicense;
                bool alreadyHasMaximumFavourites = MainSettings.getCurrent().Favourites.Favourites.Count > 1;

                if (hasFreeVersion && alreadyHasMaximumFavourites)
                {
                    b_resolveTofavourite.Enabled = false;
                    toolTip1.SetToolTip(b_resolveTofavourite, "You need a full license to add more favourites");
                }


                b_resolveTofavourite.Visible = value;
            }
        }

        /// <summary>
        /// Returns false while the window doesn't exist, as in the designer.
        /// </summary>
        public bool DropDownVisible
        {
            get
            {
                if (_dropDownWin == null)
                    return false;
                return _dropDownWin.Visible;
            }
        }


        /// <summary>
        /// The single row and the hidden arrow column are set up before the design-time check, so
        /// the designer still shows the input. At run time the pop-up, its resource server and the
        /// arrow images are created. The control then subscribes to task-list changes and to both
        /// completion events, which share one handler.
        /// </summary>
        public ResolverView()
        {
            InitializeComponent();
            dgv_URL.Columns[1].Visible = false;
            dgv_URL.Rows.Add();
            if (DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;
            _rserver = new HTTPResourceServer(new Dictionary<string, Image> {{"cancel", Resources.Remove}}, null);
            _dropDownWin = new HTMLWindow(this, _rserver, "", HTMLWindow.OpeningAnimation.ExpandFromTop);
            _dropDownWin.LinkHovered += _win_LinkHovered;
            _dropDownWin.ShrinkToContentHorizontally = false;
            createImages();


            MainController.getInstance().resolverManager.RunningResolvingTasks_Changed += ResolvingTasks_Changed;
            MainController.getInstance().resolverManager.FinishedResolving += resolverManager_FinishedResolving;
            MainController.getInstance().resolverManager.FinishedResolving_List += resolverManager_FinishedResolving;
        }

        /// <summary>
        /// Blank or whitespace input is dropped. Otherwise the command is ResolveAndPlay when the
        /// settings ask to start directly, and ResolveURL when they don't.
        /// </summary>
        private void resolve(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return;
            MaxDropdownHeight = 400;

            ICommand cmd = null;
            if (MainSettings.getCurrent().WindowSettings.StartDirectly)
                cmd = new ResolveAndPlay(url, null, null, false, null);
            else
                cmd = new ResolveURL(url, null, null, false, false);
            MainController.getInstance().commandQueue.enqueueCommand(cmd);
        }

        #region Getting dropdown content

        /// <summary>
        /// Builds the four images once at run time. The close images are clones, so flipping them
        /// leaves the down arrows untouched.
        /// </summary>
        private void createImages()
        {
            _dropdownImage = createArrow(Color.White, Color.Black);
            _closeImage = (Bitmap) _dropdownImage.Clone();
            _closeImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            _dropdownImage_dark = createArrow(WindowSettings.BackgroundColor_Dark, WindowSettings.ForegroundColor_Dark);
            _closeImage_dark = (Bitmap) _dropdownImage_dark.Clone();
            _closeImage_dark.RotateFlip(RotateFlipType.Rotate180FlipX);
        }

        /// <summary>
        /// Draws a 22x22 bitmap to match the arrow column width. It fills the background and draws
        /// a light gray separator on the left edge from y 2 to 20. On top comes a two-pixel chevron
        /// from (2,6) down to (10,14) and back up to (18,6); the caller owns the result.
        /// </summary>
        private Bitmap createArrow(Color backgroundColor, Color arrowColor)
        {
            Bitmap img = new Bitmap(22, 22);
            Graphics g = Graphics.FromImage(img);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (SolidBrush barb = new SolidBrush(backgroundColor))
            {
                g.FillRectangle(barb, new RectangleF(0, 0, img.Width, img.Height));
            }
            g.DrawLine(Pens.LightGray, 0, 2, 0, 20);
            using (Pen p = new Pen(arrowColor))
            {
                int yTop = 6;
                int yBottom = 14;
                g.DrawLine(p, 2, yTop, 10, yBottom);
                g.DrawLine(p, 2, yTop + 1, 10, yBottom + 1);
                g.DrawLine(p, 10, yBottom, 18, yTop);
                g.DrawLine(p, 10, yBottom + 1, 18, yTop + 1);
            }
            g.Dispose();
            return img;
        }

        #endregion

        #region key handler

        /// <summary>
        /// Return resolves the current text and moves focus to the resolve button; with Shift it
        /// opens the search instead. Down opens the task drop-down only while the arrow cell is
        /// visible, which the Tasks setter allows only when tasks exist.
        /// </summary>
        private void handleKey(Keys key, bool shiftPressed)
        {
            //Enter
            if (key == Keys.Return)
            {
                if (shiftPressed)
                    b_search_Click(null, null);
                else
                {
                    resolve(CurrentText);
                    b_resolve.Focus();
                }
            }
            //Down
            if (key == Keys.Down && dgv_URL.Rows[0].Cells[1].Visible)
            {
                showResolvingTasks();
            }
        }

        #endregion

        #region Methods to show or hide the dropdown

        /// <summary>
        /// A window that is already open is left alone. Deactivate is detached before attaching, so
        /// repeated openings keep exactly one subscription. The window is placed below the grid at
        /// the control's Left, as wide as the grid and MaxDropdownHeight tall. It is then
        /// activated, so moving focus away fires _win_Deactivated; the invalidate swaps in the up
        /// arrow.
        /// </summary>
        private void showResolvingTasks()
        {
            if (_dropDownWin.Visible)
                return;
            _dropDownWin.RessourceServer = _rserver;
            _dropDownWin.Deactivate -= _win_Deactivated;
            _dropDownWin.Deactivate += _win_Deactivated;

            string html = getResolverTasksHTML(_tasks, MaxDropdownHeight);
            _dropDownWin.Show(ParentForm, PointToScreen(new Point(Left, dgv_URL.Bottom)), html,
                              new Size(dgv_URL.Width, MaxDropdownHeight));
            _dropDownWin.Activate();
            dgv_URL.Invalidate();
        }

        /// <summary>
        /// Acts only when the pop-up is open; the repaint brings back the down arrow.
        /// </summary>
        private void hideResolvingTasks()
        {
            if (DropDownVisible)
            {
                _dropDownWin.Hide();
                dgv_URL.Invalidate();
            }
        }

        #endregion

        #region events named resolver

        /// <summary>
        /// Shared handler for both completion events. Errors and successes become user messages,
        /// then the strip is refreshed.
        /// </summary>
        private void resolverManager_FinishedResolving(ResolverToken token, Playlist result, IFavourite favourite,
                                                       Exception ex)
        {
            if (ex != null)
            {
                string message = "Error was: " + ex.Message;
                // An aggregate shows a generic message and writes each inner exception's message
                // to the debug log instead.
                if (ex is AggregateException)
                {
                    AggregateException aggException = ex as AggregateException;
                    message = "Multiple errors occured, check log for further info";
                    foreach (Exception aggregatedException in aggException.InnerExceptions)
                    {
                        MainController.writeDebug(this, "Error occured while resolving: " + aggregatedException.Message);
                    }
                }
                // Stays empty when the token is null or unnamed, so the title then carries no
                // name.
                string tokenName = "";
                if (token != null && !string.IsNullOrWhiteSpace(token.FriendlyName))
                    tokenName = "'" + token.FriendlyName + "'";

                List<MessageOption> msgOptions = null;
                // Checked after the aggregate case, so a stream-unavailable exception always shows
                // its own message with its attached options. Its error codes go back to the
                // resolver manager only when there are any.
                if (ex is StreamNotAvailableException)
                {
                    message = ex.Message;
                    StreamNotAvailableException snae = (StreamNotAvailableException) ex;
                    msgOptions = snae.AttachedOptions;
                    if (snae.ErrorCodes.Count > 0)
                    {
                        MainController.getInstance().resolverManager.HandleResolvingErrors(snae.ErrorCodes);
                    }
                }
                MainController.getInstance().informUser(new Message("Error occured while resolving " + tokenName,
                                                                    message,
                                                                    Message.MessageType.Error, null, null, msgOptions));
            }
            else
            {
                // A null token is called 'url'. A token named Radio with AddToPlaylist set yields
                // "'Radio' has been resolved and added to playlist".
                string name = "'" + (token == null ? "url" : token.FriendlyName) + "'";
                string message = name + " has been resolved";
                if (token != null && token.AddToPlaylist)
                    message += " and added to playlist";
                // No success message is sent when a favourite came back.
                if (favourite == null)
                    MainController.getInstance().informUser(new Message("Successfull resolving",
                                                                        message,
                                                                        Message.MessageType.Info));
            }
            // Self-assignment reruns the Tasks setter: the list is copied again and the arrow
            // column and any open drop-down refresh on the UI thread. A null list skips all of
            // this.
            Tasks = Tasks;
        }

        #endregion

        #region UI event handler

        /// <summary>
        /// The resolver manager pushes each new task list here.
        /// </summary>
        private void ResolvingTasks_Changed(List<ResolvingTask> obj)
        {
            Tasks = obj;
        }

        private void b_resolve_Click(object sender, EventArgs e)
        {
            resolve(CurrentText);
        }

        /// <summary>
        /// Uses the same license limit as ShowFavouriteButton: a free license with more than one
        /// favourite gets a message box and nothing is queued. Otherwise the current text is
        /// resolved into a favourite for the selected player profile.
        /// </summary>
        private void b_resolveTofavourite_Click(object sender, EventArgs e)
        {
            bool hasFreeVersion = !MainController.licenseManagment.HasFullLicense;
            bool alreadyHasMaximumFavourites = MainSettings.getCurrent().Favourites.Favourites.Count > 1;

            if (hasFreeVersion && alreadyHasMaximumFavourites)
            {
                MessageBox.Show("Only one favourite can be added in the free version!");
                return;
            }

            ICommand cmd = null;
            cmd = new ResolveAndFavourite(CurrentText, MainController.getInstance().playerManager.SelectedPlayerProfile);
            MainController.getInstance().commandQueue.enqueueCommand(cmd);
        }

        /// <summary>
        /// Opens the search UI with the current text; Shift+Return also lands here.
        /// </summary>
        private void b_search_Click(object sender, EventArgs e)
        {
            ICommand cmd = new Search_showGUI(CurrentText);
            MainController.getInstance().commandQueue.enqueueCommand(cmd);
        }

        /// <summary>
        /// Called by the editing TextBox on each keystroke (sender is the box) and by the
        /// CurrentText setter (sender null). With a box, its text is copied into CurrentText, whose
        /// setter calls back here with null, so the enable checks run twice per keystroke. Resolve
        /// is enabled for any non-empty text; the favourite button also needs the license limit not
        /// to block it.
        /// </summary>
        private void dgv_URL_TextChanged(object sender, EventArgs e)
        {
            DataGridViewTextBoxEditingControl tb = sender as DataGridViewTextBoxEditingControl;
            if (tb != null)
                CurrentText = tb.Text;


            if (DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;
            b_resolve.Enabled = CurrentText.Length > 0;
            bool hasFreeVersion = !MainController.licenseManagment.HasFullLicense;
            bool alreadyHasMaximumFavourites = MainSettings.getCurrent().Favourites.Favourites.Count > 1;

            bool BlockAddFavourites = hasFreeVersion && alreadyHasMaximumFavourites;

            b_resolveTofavourite.Enabled = CurrentText.Length > 0 && !BlockAddFavourites;
        }

        private void dgv_URL_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Skipped under Mono; CellMouseMove still sets the control's Cursor either way.
            if (LansaRio.Common.RunningInMono)
                return;
            if (e.ColumnIndex == 0)
            {
                Cursor.Current = Cursors.IBeam;
            }
            if (e.ColumnIndex == 1)
            {
                Cursor.Current = Cursors.Hand;
            }
        }

        /// <summary>
        /// Both columns are drawn here and marked Handled, so the grid paints nothing itself. The
        /// exception is a URL cell whose value is null, which falls through to default painting.
        /// </summary>
        private void dgv_URL_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            Rectangle cellArea = e.CellBounds;
            if (e.ColumnIndex == 1)
            {
                //paint dropdown button
                try
                {
                    // The arrow points down while the pop-up is closed and up while it is open.
                    Bitmap img = UseDarkmode ? _dropdownImage_dark : _dropdownImage;
                    if (DropDownVisible)
                        img = UseDarkmode ? _closeImage_dark : _closeImage;
                    e.Graphics.DrawImage(img, cellArea.Left, cellArea.Top);
                }
                catch (ArgumentException)
                {
                }
                e.Handled = true;
            }
            else if (e.ColumnIndex == 0)
            {
                //Draw on own image to prevent flickering
                Bitmap img = new Bitmap(e.CellBounds.Width, e.CellBounds.Height);
                Graphics g = Graphics.FromImage(img);
                //clear what already is here
                Brush backBrush = null;
                // The background goes first, so segments and text land on a cleared buffer.
                backBrush = new SolidBrush(e.CellStyle.BackColor);
                g.FillRectangle(backBrush, 0, 0,
                                cellArea.Width, cellArea.Height);

                backBrush.Dispose();

                //Paint progress bars
                if (_tasks != null && _tasks.Count > 0)
                {
                    // The lock stops the list from being replaced in the middle of the loop.
                    lock (_tasklocker)
                    {
                        // The cell width is split evenly across tasks. 300 px and 4 tasks give 75
                        // px segments at 0, 75, 150 and 225. With 7 tasks the unit is about 42.86,
                        // so widths round up to 43 and neighbours overlap by a pixel rather than
                        // leaving gaps.
                        float progressUnit = e.CellBounds.Width/(float) _tasks.Count;
                        for (int i = 0; i < _tasks.Count; i++)
                        {
                            ResolvingTask t = _tasks[i];
                            int left = (int) (i*progressUnit);
                            int width = (int) Math.Ceiling(progressUnit);
                            // A zero width arises only from a zero-width cell; one pixel is drawn
                            // instead.
                            if (width == 0) width = 1;
                            Rectangle progressRec = new Rectangle(left, 0, width, e.CellBounds.Height);
                            Brush backgroundBrush = null;
                            if (UseDarkmode)
                                backgroundBrush = new SolidBrush(WindowSettings.BackgroundColor_Dark);

                            Brush b = UseDarkmode ? backgroundBrush : Brushes.White;
                            // Later checks win, so Failed shows red even if Running or Finished is
                            // also set. A task in none of these states keeps the background
                            // colour.
                            if (t.Running)
                            {
                                Color c = Color.FromArgb(179, 98, 0);
                                b = UseDarkmode
                                        ? new SolidBrush(c)
                                        : Brushes.Orange;
                            }
                            if (t.Finished)
                                b = UseDarkmode ? Brushes.DarkGreen : Brushes.LightGreen;
                            if (t.Failed)
                                b = UseDarkmode ? Brushes.DarkRed : Brushes.Red;
                            g.FillRectangle(b, progressRec);
                            // Stock Brushes are shared objects, so only the brush made for the
                            // dark background is disposed.
                            if (UseDarkmode)
                                backgroundBrush.Dispose();
                        }
                    }
                }

                //draw text
                var cell = dgv_URL.Rows[e.RowIndex].Cells[e.ColumnIndex];
                // With no value, the buffer is thrown away and Handled stays false.
                if(cell.Value == null)
                {
                    g.Dispose();
                    img.Dispose();
                    return;
                }
                string input = cell.Value.ToString();
                // Value and hint both start 2 px in and 5 px down (2 plus the offset of 3).
                int yoffset = 3;
                if (!String.IsNullOrEmpty(input))
                {

                    // Selected cells use the selection fore colour, which the dark mode setter
                    // also sets for this cell.
                    using (
                        SolidBrush textBrush = (e.State.HasFlag(DataGridViewElementStates.Selected))
                                                   ? new SolidBrush(e.CellStyle.SelectionForeColor)
                                                   : new SolidBrush(e.CellStyle.ForeColor))
                    {
                        g.DrawString(input, dgv_URL.Font, textBrush, new PointF(2, 2 + yoffset));
                    }
                }
                else
                {
                    //paint a hint
                    Brush hintBrush = Brushes.Gray;
                    if (UseDarkmode)
                        hintBrush = new SolidBrush(WindowSettings.ForegroundColor_Dark);
                    // The hint uses the control's Font, while the value uses the grid's Font.
                    g.DrawString(_hint, Font, hintBrush, new PointF(2, 2 + yoffset));
                    if (UseDarkmode)
                        hintBrush.Dispose();
                }
                try
                {
                    // The finished buffer is copied in one call, so the cell never shows a
                    // half-drawn state.
                    e.Graphics.DrawImage(img, cellArea.Left, cellArea.Top);
                }
                catch (ArgumentException)
                {

                }
                g.Dispose();
                img.Dispose();
                e.Handled = true;
            }
        }

        /// <summary>
        /// In virtual mode the URL cell always reads CurrentText; the arrow column gets no value.
        /// </summary>
        void dgv_URL_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.ColumnIndex == 0)
                e.Value = CurrentText;
        }

        /// <summary>
        /// Committed edits go back through CurrentText, so a null becomes empty text and the
        /// buttons update.
        /// </summary>
        private void dgv_URL_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            CurrentText = e.Value == null ? "" : e.Value.ToString();
        }

        /// <summary>
        /// The grid can hand over the same editing box again, so handlers are detached before
        /// attaching to avoid duplicates. AcceptsReturn keeps Return in the box, where
        /// PreviewKeyDown turns it into resolve or search.
        /// </summary>
        private void dgv_URL_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            TextBox tb = e.Control as TextBox;
            if (tb != null)
            {
                tb.AcceptsReturn = true;
                tb.TextChanged -= dgv_URL_TextChanged;
                tb.PreviewKeyDown -= TxtBox_PreviewKeyDown;

                tb.TextChanged += dgv_URL_TextChanged;
                tb.PreviewKeyDown += TxtBox_PreviewKeyDown;
            }
        }

        /// <summary>
        /// Resets the cursor that CellMouseMove set.
        /// </summary>
        private void dgv_URL_MouseLeave(object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
        }

        private void TxtBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            handleKey(e.KeyCode, e.Shift);
        }

        private void dgv_URL_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                Cursor = Cursors.IBeam;
            }
            if (e.ColumnIndex == 1)
            {
                Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// A click on the URL cell starts editing with its text selected. A click on the arrow
        /// toggles the drop-down.
        /// </summary>
        private void dgv_URL_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0 && !dgv_URL.IsCurrentCellInEditMode)
            {
                dgv_URL.BeginEdit(true);
                return;
            }
            if (e.ColumnIndex == 1)
            {
                Cursor = Cursors.Hand;
                if (DropDownVisible)
                    hideResolvingTasks();
                else
                    showResolvingTasks();
            }
        }

        #endregion

        #region dropdown event handler
        /// <summary>
        /// URL of the hovered link whose popup is pending or shown. It is null when the pointer
        /// isn't on a link or after the popup closed. It filters repeated hovers and stale delayed
        /// popups.
        /// </summary>
        private string lastOpenedStreamUrl;
        /// <summary>
        /// Closing on deactivation makes the pop-up vanish like a drop-down once focus moves
        /// elsewhere.
        /// </summary>
        private void _win_Deactivated(object sender, EventArgs e)
        {
            hideResolvingTasks();
            dgv_URL.Invalidate();
        }

        /// <summary>
        /// Elements without a url attribute clear the pending URL. Hovering the same URL again does
        /// nothing.
        /// </summary>
        private void _win_LinkHovered(object sender, HTML_Element e)
        {
            if(e == null || e.Attributes == null || 
                !e.Attributes.ContainsKey("url"))
            {
                lastOpenedStreamUrl = null;
                return;
            }

            string streamURL = e.Attributes["url"];
            if (lastOpenedStreamUrl == streamURL)
            { 
                return;
            }
            lastOpenedStreamUrl = streamURL;

            Point location;
            // If half the working area is wider than this control, X comes from the default popup
            // position converted to client coordinates, with Y 0. Otherwise the popup goes to X
            // 45, 10 px below the cursor's screen Y.
            if ((Screen.GetWorkingArea(_dropDownWin).Width / 2) > Width)
            {
                var newLocation = Tools.GetDefaultPopupPosition(this);
                newLocation = PointToClient(new Point(newLocation.X, 0));
                location = new Point(newLocation.X, 0);
            } else
            {
                //Using context location as window location in case it doesn't fit right
                var newLocation = Cursor.Position;
                var distanceToNotOverlapParent = 10;
                var newTop = newLocation.Y + distanceToNotOverlapParent;
                location = new Point(45, newTop);
            }

            // After 100 ms on a background task, the popup is shown only if the same URL is still
            // pending, so sweeping across rows opens at most the last one. Closing it clears the
            // pending URL so the link can open it again. The pop-up's bounds are passed as its
            // valid area.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(100);
                //Avoid multiple popups (mouse moved very fast over multiple rows)
                if (lastOpenedStreamUrl != streamURL)
                    return;
                Console.WriteLine("  show url: "  + lastOpenedStreamUrl);
                Tools.showAndAutohideStreamInfoPopup(streamURL, this,
                    location,
                    tooltipClosedCallback: () =>
                    {
                        lastOpenedStreamUrl = null;
                    },
                    tooltipValidRectangle: _dropDownWin.Bounds);
            });
        }
        #endregion

        #region Building dropdown content

        /// <summary>
        /// The row is orange while pending, red once failed and green once finished, with finished
        /// taking precedence; dark mode uses darker shades. The url goes into the anchor's url
        /// attribute, which _win_LinkHovered reads back, and is also the visible text.
        /// </summary>
        private string getResolverTaskRowHTML(string url, string ConvertId, bool finished, bool failed, int totalWidth,
                                              string id)
        {
            string color = UseDarkmode ? "#b36200" : "orange";
            if (failed)
                color = UseDarkmode ? "darkred" : "red";
            if (finished)
                color = UseDarkmode ? "darkgreen" : "lightgreen";

            int imageWidth = 18; //16+2padding
            string foregroundColor = UseDarkmode ? "lightgray" : "black";
            string s = $@"
      <tr >
       <td style=""width:100%;background-color:{color};padding-left:2px;text-overflow:clip;overflow:hidden;white-space:nowrap;"">
            <a url=""{url}"" style=""color:{foregroundColor};cursor:default;"">{url}</a>
       </td>
      </tr>";
            return s;
        }

        /// <summary>
        /// Builds a fixed-layout table with one row per task in list order. The font is the system
        /// default at one pixel less than its height, e.g. 12px for a height of 13.
        /// </summary>
        private string getResolverTasksHTML(List<ResolvingTask> tasks, int maxHeight)
        {
            StringBuilder sb = new StringBuilder(4096);
            int maxRows = 20;
            int addedRows = tasks.Count;
            // Rows are taken as 22 px each. When they reach the max height (19 rows give 418 ≥
            // 400), the grid width is used; otherwise a scrollbar width is added.
            int width = (22 * addedRows >= maxHeight)
                            ? dgv_URL.Width
                            : dgv_URL.Width + SystemInformation.VerticalScrollBarWidth;
            sb.Append(
                $"<table style=\"table-layout:fixed;border:1px solid;border-color:black;font: {SystemFonts.DefaultFont.Height-1}px '{SystemFonts.DefaultFont.Name}';\" cellspacing=\"0\" cellpadding=\"0\">");
            int id = 0;
            foreach (ResolvingTask task in tasks)
            {
                // The row id is the task's position as text, and the token is passed in its string
                // form.
                sb.Append(getResolverTaskRowHTML(task.URL, task.Token.ToString(), task.Finished, task.Failed, width,
                                                   "" + id));
                id++;
            }

            sb.Append("</table>");
            return sb.ToString();
        }

        #endregion

        #region embedded context menu
        /// <summary>
        /// A right click builds a new menu each time from the current clipboard text. With text
        /// present, resolving it is always offered. Play and favourite need a full license; without
        /// one, a disabled hint item appears instead. The menu opens 10 px up and left of the
        /// cursor whether or not it has items.
        /// </summary>
        private void dgv_URL_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var cms = new ContextMenuStrip();
                cms.Renderer = new CustomMenuItemRender(MainSettings.getCurrent().WindowSettings.UseDarkThemeForMainWindow);
                var hasFullLicense = MainController.licenseManagment.HasFullLicense;
                var clipbaordContent = Clipboard.GetText();

                if (!String.IsNullOrWhiteSpace(clipbaordContent))
                {
                    var itemResolveURL = new Controls.ToolStripMenuItemEx("resolve and add clipboard content", Resources.add, (s, eve) =>
                    {
                        // Each action first copies the clipboard text into CurrentText, so the
                        // cell and buttons show what is being resolved.
                        CurrentText = clipbaordContent;
                        resolve(CurrentText);
                    });
                    cms.Items.Add(itemResolveURL);

                    if (hasFullLicense)
                    {
                        var itemResolveAndPlay = new Controls.ToolStripMenuItemEx("resolve and play clipboard content", Resources.Status_Play, (s, eve) =>
                        {
                            CurrentText = clipbaordContent;
                            //Start the play
                            var resolvingPlayCommand = new TeltaVo.Controller.Commands.ResolveAndPlay(CurrentText, null, null, false, null);
                            MainController.getInstance().commandQueue.enqueueCommand(resolvingPlayCommand);
                        });
                        cms.Items.Add(itemResolveAndPlay);

                        var itemResolveAndFavourite = new Controls.ToolStripMenuItemEx("resolve and create favourite clipboard content", Resources.bookmark, (s, eve) =>
                        {
                            CurrentText = clipbaordContent;
                            // Unlike the button handler, no player profile is passed here.
                            var resFavCMD = new ResolveAndFavourite(CurrentText, null);
                            MainController.getInstance().commandQueue.enqueueCommand(resFavCMD);
                        });
                        cms.Items.Add(itemResolveAndFavourite);

                    } else
                    {
                        var menuItem = new Controls.ToolStripMenuItemEx("Get a full license for more options") { Enabled = false };
                        cms.Items.Add(menuItem);
                    }
                }
                var position = Cursor.Position;
                position.Offset(-10, -10);
                cms.Show(position, ToolStripDropDownDirection.BelowRight);
            }
        }
        #endregion
    }
}
