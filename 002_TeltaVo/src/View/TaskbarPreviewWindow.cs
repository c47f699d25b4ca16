/*
 * Shows a borderless, topmost popup beside the app's taskbar icon that lists the user's widgets in
 * a scrolling panel, with buttons to hide, add and edit them. A single instance is kept in a
 * static field. ShowPopup builds it on the main window's UI thread, and ClosePopup routes through
 * Dismiss, which saves widget settings, unhooks the global input hook and closes the form. The
 * global hook watches the cursor: once the cursor has entered and then left, the popup closes,
 * unless a click inside has set stayOpen. Edit mode lays a Change_Overlay over the widget list to
 * catch drag, drop and remove clicks. Reorders change WidgetSettings.Instance.ListOfSettings first
 * and are then mirrored in the panel's child order, where the info label stays at index 0.
 */
using Gma.System.MouseKeyHook;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TheArtOfDev.HtmlRenderer.WinForms;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Common;
using TeltaVo.View.Components.Widgets;
using TeltaVo.View.Controls;

namespace TeltaVo.View
{
    public class TaskbarPreviewWindow : Form
    {
		/// <summary>
		/// Extra width added to the window the first time the widget list outgrows the maximum
		/// height, so the vertical scrollbar does not cover the widgets; removeWidget takes it off
		/// again when _sliderWidthAdded is set.
		/// </summary>
		public const int VERTICAL_SLIDER_WIDTH = 10;
        /// <summary>
        /// Each widget's width is the window width minus this value, and minus
        /// VERTICAL_SLIDER_WIDTH as well once the list scrolls.
        /// </summary>
        public const int WIDGET_WIDTH_OFFSET = 15;
        /// <summary>
        /// Height restored by removeWidget when the last widget goes; it matches the designer's
        /// ClientSize height of 45.
        /// </summary>
        public const int DEFAULT_WINDOW_HEIGHT = 45;
        /// <summary>
        /// Base height the window shrinks to before its first widget is added; addWidget then grows
        /// it by that widget's full height.
        /// </summary>
        public const int EMPTY_WINDOW_HEIGHT = 30;
        /// <summary>
        /// Band in pixels at the top and bottom of the widget list; dragging inside it starts
        /// autoscrolling.
        /// </summary>
        private const int BOTTOM_TOP_OFFSET = 50;
        /// <summary>
        /// The autoscroll loop sleeps this many milliseconds between steps.
        /// </summary>
        private const int AUTOSCROLLING_TIMEOUT = 200;
        /// <summary>
        /// Wheel delta applied on each autoscroll step; 120 is one wheel notch, so this is half a
        /// notch.
        /// </summary>
        private const int AUTOSCROLLING_DISTANCE = 60;


        /// <summary>
        /// Read by the background autoscroll loop and written on the UI thread, hence volatile;
        /// true means no loop is running or the running loop should end.
        /// </summary>
        private volatile bool _stopAutoscrolling = true;
        /// <summary>
        /// Records that the window was widened for the scrollbar, so removeWidget narrows it at
        /// most once.
        /// </summary>
        private bool _sliderWidthAdded = false;

        /// <summary>
        /// Pins the popup: Dismiss refuses a non-forced close while this is true. It is set by a
        /// click inside the window or by a repeat ShowPopup call.
        /// </summary>
        private bool stayOpen = false;
        /// <summary>
        /// Becomes true the first time the hook sees the cursor inside. The auto-close in the
        /// mouse-move handler waits for it, so a popup opened while the cursor is still on the
        /// taskbar stays open until the cursor has visited it.
        /// </summary>
        private bool MouseEntered = false;
        /// <summary>
        /// Per-instance global input hook created in the constructor and disposed in Dismiss.
        /// </summary>
        private IKeyboardMouseEvents m_GlobalHook;
        /// <summary>
        /// Last container under the cursor in edit mode; Co_MouseMove compares against it to skip
        /// redundant hover redraws.
        /// </summary>
        private WidgetContainer selectedWidgetContainer = null;
        /// <summary>
        /// Container picked up by a left press on the overlay; it is null whenever no drag is in
        /// progress.
        /// </summary>
        private WidgetContainer draggedContainer = null;
        /// <summary>
        /// Exists only while WidgetReorderingActive is true; b_Close_Click removes and disposes it.
        /// </summary>
        private Change_Overlay co = null;
        private HTMLWindow _infoWindow = null;
        private bool _useDarkmode;

        private System.ComponentModel.IContainer components = null;
        private Button b_close;
        private FlatButton b_add;
        private SplitContainer splitContainer1;
        private FlowLayoutPanel flp_widgets;
        private FlowLayoutPanel flowLayoutPanel2;
        private ToolTip toolTip1;
        private TableLayoutPanel tableLayoutPanel1;
        private FlatButton b_settings;
        private Label l_InfoText;

        /// <summary>
        /// Guards the check and the scheduling in ShowPopup and ClosePopup. Assigning and clearing
        /// instance happen later, inside the posted callbacks.
        /// </summary>
        private static object locker = new object();
        private static TaskbarPreviewWindow instance = null;

        /// <summary>
        /// True only when an instance exists, its WindowState is Normal and it is visible; a
        /// minimized or maximized form counts as hidden.
        /// </summary>
        public static bool PopupVisible
        {
            get
            {
                if (instance == null) return false;
                if (instance.WindowState != FormWindowState.Normal)
                {
                    return false;
                }
                if (instance.Visible)
                {
                    return true;
                }
                return false;
            }
        }



        /// <summary>
        /// The close is not forced, so while the cursor is over the popup the toggle leaves it
        /// open.
        /// </summary>
        public static void ToggleVisbility()
        {
            if (PopupVisible)
            {
                ClosePopup();
            }
            else
            {
                ShowPopup();
            }
        }

        public static bool StayOpen
        {
            get
            {
                if (instance == null) return false;
                return instance.stayOpen;
            }
        }


        /// <summary>
        /// A second call on an existing popup does not show it again; it pins the popup instead, so
        /// non-forced closes stop working. Creation is posted to the main window's UI thread. If
        /// that window has no handle yet, nothing happens.
        /// </summary>
        public static void ShowPopup()
        {
            lock (locker)
            {
                if (instance != null)
                {
                    instance.stayOpen = true;
                    return;
                }
                if (MainWindow.WindowInstance.IsHandleCreated)
                {
                    MainWindow.WindowInstance.BeginInvoke(new Action(() =>
                    {
                        instance = new TaskbarPreviewWindow();
                        // The theme is applied before Show, so the first display already uses the
                        // saved setting.
                        instance.UseDarkmode = MainSettings.getCurrent().WindowSettings.UseDarkThemeForTaskbarPreviewWindow;
                        instance.Show();
                    }));
                }
            }
        }

        /// <summary>
        /// Invalidate repaints the form after the UseDarkmode setter has recoloured its controls.
        /// </summary>
        public static void SetDarkmode(bool useDarkmode)
        {
            if (instance != null)
            {
                instance.UseDarkmode = useDarkmode;
                instance.Invalidate();
            }
        }


        /// <summary>
        /// Finds the working area of the screen holding the taskbar icon rectangle. It takes the
        /// primary screen when that area contains the icon, otherwise the first screen whose bounds
        /// contain it, otherwise it keeps the primary area. The window starts left-aligned with the
        /// icon and with its bottom edge on the icon's top edge.
        /// </summary>
        private static Point getWindowLocation(Size windowSize)
        {
            var usableScreen = Screen.PrimaryScreen.WorkingArea;
            var mouseLocaztion = MainWindow.WindowInstance.TaskbarIconRect;
            if (!usableScreen.Contains(mouseLocaztion))
            {
                foreach (var screen in Screen.AllScreens)
                {
                    if (screen.Bounds.Contains(mouseLocaztion))
                    {
                        usableScreen = screen.WorkingArea;
                        break;
                    }
                }
            }
            int x = mouseLocaztion.Left;
            int y = mouseLocaztion.Top - windowSize.Height;

            // Keeps the right edge on screen. Example: icon at x 1800, window width 279, working
            // area right 1920 gives 1800 + 279 = 2079 > 1920, so x becomes 1641.
            if (x + windowSize.Width > usableScreen.Right)
            {
                x = usableScreen.Right - windowSize.Width;
            }
            // If the window would start above the working area, as with a taskbar at the top, it
            // goes below the icon instead. Example: icon top 0, height 300 gives y = -300, which
            // is clamped to 0; with a working-area top of 40, 0 < 40, so y becomes the icon's
            // bottom.
            if (y < 0)
            {
                y = 0;
            }
            if (y < usableScreen.Top)
            {
                y = mouseLocaztion.Bottom;
            }


            // This happens only when the right-edge clamp pushed the whole window to the left of
            // the icon's left edge, meaning the icon sits at or beyond the working area's right
            // edge; the window then moves right by the icon's width.
            if (x + windowSize.Width <= mouseLocaztion.Left)
            {
                x = x + mouseLocaztion.Width;
            }
            return new Point(x, y);
        }

        /// <summary>
        /// A non-forced close is ignored while the cursor is inside. Dismiss runs on the popup's UI
        /// thread, and instance is cleared only when Dismiss reports that it closed, which it does
        /// when forced or when not pinned. Exceptions from a disposed form or one without a handle
        /// are swallowed.
        /// </summary>
        public static void ClosePopup(bool forceClose = false)
        {
            lock (locker)
            {
                if (instance != null)
                {
                    try
                    {
                        if (!forceClose && TaskbarPreviewWindow.IsMouseInside) return;
                        if (instance.IsHandleCreated)
                        {
                            instance.BeginInvoke(new Action(() =>
                            {
                                if (instance != null)
                                {
                                    if (instance.Dismiss(forceClose))
                                    {
                                        instance = null;
                                    }
                                }
                            }));
                        }
                        return;
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                    catch (System.InvalidOperationException)
                    {
                        return;
                    }
                    catch (NullReferenceException)
                    {
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Restyles only on a real change. It recolours the close button, the lower panel, the
        /// table, the form, both flat buttons and every WidgetContainer that wraps a widget; new
        /// widgets pick the mode up in addWidget.
        /// </summary>
        public bool UseDarkmode
        {
            get
            {
                return _useDarkmode;
            }
            set
            {
                if (_useDarkmode != value)
                {
                    if (value)
                    {
                        b_close.FlatStyle = FlatStyle.Flat;
                        b_close.UseVisualStyleBackColor = true;
                        b_close.BackColor = WindowSettings.BackgroundColor_Dark;
                        b_close.ForeColor = WindowSettings.ForegroundColor_Dark;
                        splitContainer1.Panel2.BackColor = WindowSettings.BackgroundColor_Dark;
                        tableLayoutPanel1.BackColor = WindowSettings.BackgroundColor_Dark;
                        BackColor = WindowSettings.BackgroundColor_Dark;
                        ForeColor = WindowSettings.ForegroundColor_Dark;
                    }
                    else
                    {
                        splitContainer1.Panel2.BackColor = SystemColors.Control;
                        tableLayoutPanel1.BackColor = SystemColors.Control;
                        BackColor = SystemColors.Control;
                        ForeColor = SystemColors.ControlText;
                        b_close.FlatStyle = FlatStyle.System;
                    }
                    b_add.UseDarkmode = value;
                    b_settings.UseDarkmode = value;
                    // change widget windows
                    foreach (Control c in flp_widgets.Controls)
                    {
                        WidgetContainer wc = c as WidgetContainer;
                        if (wc != null && wc.EncapsulatedWidget != null)
                        {
                            wc.Darkmode = value;
                        }
                    }
                }
                this._useDarkmode = value;
            }
        }




        /// <summary>
        /// the sum of all used widgets' height
        /// </summary>
        public int SummedWidgetHeight
        {
            // Adds up the widgets' heights including margins via getCompleteHeight; the info label
            // is skipped because it is not a WidgetContainer.
            get
            {
                int result = 0;
                foreach (Control c in flp_widgets.Controls)
                {
                    if (c is WidgetContainer)
                    {
                        result += getCompleteHeight(c as UserControl);
                    }
                }
                return result;
            }
        }


        /// <summary>
        /// InitializeComponent must run first because setAddButtonState reads b_add. Hook handlers
        /// are attached later, in Load and Activated.
        /// </summary>
        public TaskbarPreviewWindow()
        {
            InitializeComponent();
            m_GlobalHook = Hook.GlobalEvents();
            setAddButtonState();
        }

        /// <summary>
        /// Removing before adding means repeated activations leave exactly one KeyDown subscription
        /// on the hook.
        /// </summary>
        private void TaskbarPreviewWindow_Activated(object sender, EventArgs e)
        {
            if (!flp_widgets.Focused)
            {
                flp_widgets.Focus();
            }
            m_GlobalHook.KeyDown -= this.TaskbarPreviewWindow_KeyDown;
            m_GlobalHook.KeyDown += this.TaskbarPreviewWindow_KeyDown;
        }

        /// <summary>
        /// Pulls focus back to the list so the arrow keys, which TaskbarPreviewWindow_KeyDown only
        /// handles while the form holds focus, and the wheel keep scrolling it.
        /// </summary>
        private void flp_widgets_Scroll(object sender, ScrollEventArgs e)
        {
            if (!flp_widgets.Focused)
            {
                flp_widgets.Focus();
            }
        }




		/// <summary>
		/// The form is top-level, so Bounds is in screen coordinates, the same space as
		/// Cursor.Position.
		/// </summary>
		public static bool IsMouseInside
        {
            get
            {
                if (instance == null)
                    return false;
                return instance.Bounds.Contains(Cursor.Position);
            }
        }


        /// <summary>
        /// The popup appears without taking focus from the active application.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

		/// <summary>
		/// Builds a new list on each call, in display order, excluding the info label.
		/// </summary>
		public List<WidgetContainer> WidgetContainers
        {
            get
            {
                var controlCollection = this.flp_widgets.Controls;
				var result = new List<WidgetContainer>();
                foreach (Control c in controlCollection)
                {
                    if (c is WidgetContainer)
                    {
                        result.Add(c as WidgetContainer);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// True from the settings-button click until the finish click.
        /// </summary>
        public bool WidgetReorderingActive { get; private set; }

        #region Button events

        /// <summary>
        /// Has two roles. In edit mode it undoes everything b_settings_Click set up: button text
        /// and font, disabled buttons, overlay handlers, wheel forwarding, the overlay itself and
        /// hover highlights. Otherwise it drops the key hook handler and force-closes the popup.
        /// </summary>
        private void b_Close_Click(object sender, EventArgs e)
        {
            if (_infoWindow != null)
            {
                _infoWindow.Close();
                _infoWindow = null;
            }
            selectedWidgetContainer = null;
            if (WidgetReorderingActive)
            {
                // WIDGET REORDERING IS ACTIVE, so we deactivate it!
                b_close.Text = "hide";
                b_close.Font = b_add.Font;
                b_add.Enabled = true;
                b_settings.Enabled = true;
                co.MouseMove -= this.Co_MouseMove;
                co.MouseDown -= this.Co_MouseDown;
                co.MouseUp -= this.Co_MouseUp;
                this.splitContainer1.Panel1.MouseWheel -= this.Panel1_MouseWheel;
                this.splitContainer1.Panel1.Controls.Remove(co);
                co.Dispose();
                co = null;
                foreach (var c in this.WidgetContainers)
                {
                    c.hideMouseOver();
                }
                WidgetReorderingActive = false;
                flp_widgets.Focus();
            }
            else
            {
                m_GlobalHook.KeyDown -= this.TaskbarPreviewWindow_KeyDown;
                TaskbarPreviewWindow.ClosePopup(true);
            }
        }

        #endregion Button events

        /// <summary>
        /// Populates and positions the window, then starts watching the cursor for auto-close. The
        /// one-shot MouseDown watcher is only needed while the popup is not yet pinned.
        /// </summary>
        private void TaskbarPreviewWindow_Load(object sender, EventArgs e)
        {
            this.refreshWidgets();
            this.m_GlobalHook.MouseMove += new MouseEventHandler(m_GlobalHook_MouseMove);
            if (!this.stayOpen)
            {
                this.m_GlobalHook.MouseDown += new MouseEventHandler(m_GlobalHook_MouseDown);
            }
        }

        /// <summary>
        /// The global hook reports keys pressed anywhere, so they count only while this form holds
        /// focus. Up and Down scroll by one wheel notch; Escape force-closes.
        /// </summary>
        private void TaskbarPreviewWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (!this.ContainsFocus)
            {
                return;
            }
            if (e.KeyData == Keys.Down)
            {
                e.Handled = true;
                this.scroll_widgetPanel(false, 120);
                return;

            }
            if (e.KeyData == Keys.Up)
            {
                e.Handled = true;
                this.scroll_widgetPanel(true, 120);
                return;
            }
            if (e.KeyData == Keys.Escape)
            {
                e.Handled = true;
                ClosePopup(true);
            }
        }

        /// <summary>
        /// One-shot handler that unsubscribes on the first global click. A click inside pins the
        /// popup; a click outside only unhooks and leaves closing to the mouse-move handler. A new
        /// delegate for the same method and target removes the earlier one, because delegates
        /// compare by target and method.
        /// </summary>
        private void m_GlobalHook_MouseDown(object sender, MouseEventArgs e)
        {
            if (IsMouseInside)
            {
                this.stayOpen = true;
                this.m_GlobalHook.MouseDown -= new MouseEventHandler(m_GlobalHook_MouseDown);
                return;
            }
            this.m_GlobalHook.MouseDown -= new MouseEventHandler(m_GlobalHook_MouseDown);
        }

        /// <summary>
        /// Marks that the cursor has entered. Over a disabled add button without a full license it
        /// shows why adding is blocked; anywhere else except the settings button it hides that
        /// tooltip.
        /// </summary>
        private void m_GlobalHook_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                var isInside = IsMouseInside;
                if (isInside)
                {
                    this.MouseEntered = true;
                    var buttonAdd = new Rectangle(b_add.PointToScreen(Point.Empty), b_add.Size);
                    var buttonConfig = new Rectangle(b_settings.PointToScreen(Point.Empty), b_settings.Size);
                    if (buttonAdd.Contains(e.Location))
                    {
                        if (!this.b_add.Enabled && !MainController.licenseManagment.HasFullLicense)
                        {
                            var text = "Only a single widget can be added in free version";
                            toolTip1.ToolTipIcon = ToolTipIcon.Info;
                            toolTip1.Show(text, b_add, b_add.Width / 2, b_add.Height / 2);
                            toolTip1.ToolTipIcon = ToolTipIcon.None;
                        }
                    }
                    else if (!buttonConfig.Contains(e.Location))
                    {
                        toolTip1.Hide(this);
                    }
                }
                // A pinned popup skips the auto-close check below.
                if (stayOpen)
                {
                    if (MainController.licenseManagment.HasFullLicense)
                    {
                        this.m_GlobalHook.MouseMoveExt -= this.m_GlobalHook_MouseMove;
                    }
                    return;
                }
                // The cursor has left after having been inside. The close is posted and is not
                // forced, so it still gives way if the cursor is back inside or the popup was
                // pinned meanwhile.
                if (!isInside && this.MouseEntered && this.IsHandleCreated)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        ClosePopup(false);
                    }));
                }
            }
            catch (ObjectDisposedException)
            {
                // windows is not opened, so nothing to do
            }
            catch (InvalidOperationException)
            {
                // handle is not created
            }
        }

        /// <summary>
        /// Posting the removal makes it run after the current message has been handled.
        /// </summary>
        private void Widget_RemoveMe(object sender, EventArgs e)
        {
            WidgetContainer widget = (WidgetContainer)sender;
            this.BeginInvoke(new Action(() =>
            {
                this.removeWidget(widget);
            }));
        }

        #region Menu events
        /// <summary>
        /// Opens the add menu with its right edge aligned to the button's right edge: above the
        /// button, or below it when the test finds too little room above. Example: menu height 200,
        /// button height 17 and a computed Y of 100 give 100 - 217 &lt; 0, so the menu opens below.
        /// </summary>
        private void b_add_Click(object sender, EventArgs e)
        {
            Button sendingButton = (Button)sender;
            ContextMenuStrip cms = createAddWidgetContextMenuStrip();
            System.Drawing.Point loc = new System.Drawing.Point();
            if (sendingButton.PointToScreen(sendingButton.Location).Y - (cms.Height + sendingButton.Height) < 0)
            {
                loc = new System.Drawing.Point(0 - cms.Width + sendingButton.Width, sendingButton.Height);
            }
            else
            {
                loc = new System.Drawing.Point(0 - cms.Width + sendingButton.Width, 0 - cms.Height);
            }
            loc = sendingButton.PointToScreen(loc);
            cms.Show(loc);
        }

        /// <summary>
        /// Enters edit mode. The overlay spans the list width minus a scrollbar width, so the
        /// scrollbar stays clickable. Its height is the sum of all children's heights, the info
        /// label included. Wheel events on the panel are forwarded to the list.
        /// </summary>
        private void b_settings_Click(object sender, EventArgs e)
        {
            // order is: Change_Overlay within SplitterPanel1 of SplitContainer in TaskbarPreviewWindow
            // Change_Overlay is opened above the FlowLayoutPanel of the SplitterPanel1
            // so we add the Change_Overlay form to the SplitterPanel
            co = new Change_Overlay();
            this.splitContainer1.Panel1.Controls.Add(co);
            co.BringToFront();
            co.Width = flp_widgets.Width - SystemInformation.VerticalScrollBarWidth;
            int height = 0;
            foreach (var c in flp_widgets.Controls)
            {
                height += (c as Control).Height;
            }
            co.Height = height;
            co.MouseMove += new MouseEventHandler(Co_MouseMove);
            co.MouseDown += new MouseEventHandler(Co_MouseDown);
            co.MouseUp += new MouseEventHandler(Co_MouseUp);
            this.splitContainer1.Panel1.MouseWheel += this.Panel1_MouseWheel;
            b_close.Text = "finish";
            b_close.Font = new Font(b_close.Font.Name, b_close.Font.Size, FontStyle.Bold);
            b_add.Enabled = false;
            b_settings.Enabled = false;
            WidgetReorderingActive = true;

            // The keys "remove" and "add" are the img src names used in the info window's HTML.
            var resources = new Dictionary<string, Image>()
            {
                {"remove", Properties.Resources.Remove },
                {"add", Properties.Resources.add },
            };
            var rs = new HTTPResourceServer(resources);
            // The window's CSS class follows the notification dark setting. The content is rebuilt
            // from UseDarkmode at the end of this method and replaces what Show received.
            var htmlWindowBg = MainSettings.getCurrent().WindowSettings.UseDarkThemeNotifications;
            var windowClass = MainSettings.getCurrent().WindowSettings.UseDarkThemeNotifications ? "htmltooltip_dark" : "htmltooltip";
            _infoWindow = new HTMLWindow(this, rs, windowClass, HTMLWindow.OpeningAnimation.None);
            string content = getContentForInfoWindow(htmlWindowBg);


            // The info window is 300 wide. It starts at the popup's bottom-left, or to the right
            // when the popup is within 300 px of the screen's left edge. Example: X 100, width 279
            // gives start X 100 - 1 + 279 + 300 = 678.
            int width = 300;
            var startLocation = new Point(this.Location.X - 1, this.Bottom);
            if (this.Location.X < 300)
            {
                startLocation = new Point(Location.X - 1 + this.Width + width, this.Bottom);
            }


            // The "changeTheme" link toggles the popup's theme, re-renders the info text for the
            // new state and stores the choice in the settings.
            _infoWindow.Show(this, startLocation, content, new Size(width, 300), true, null, new Action<string>((href) =>
            {
                if (href == "changeTheme")
                {
                    SetDarkmode(!this.UseDarkmode);

                    _infoWindow.HTMLText = string.Format("<div class=\"{0}\">{1}</div>", _infoWindow.CssClass, getContentForInfoWindow(UseDarkmode));
                    MainSettings.getCurrent().WindowSettings.UseDarkThemeForTaskbarPreviewWindow = UseDarkmode;
                }
            }));
            _infoWindow.HTMLText = string.Format("<div class=\"{0}\">{1}</div>", _infoWindow.CssClass, getContentForInfoWindow(UseDarkmode));
        }

        /// <summary>
        /// Controls.Count includes the info label, so a count above 2 means at least two widgets
        /// and the drag hint makes sense, and a count above 1 means at least one widget can be
        /// removed. The link offers the opposite of the current theme, while useDark picks the link
        /// colours.
        /// </summary>
        private string getContentForInfoWindow(bool useDark)
        {
            string content = "";
            string titel = "<h3 style=\"text-align:center;\">Edit mode active</h3>";
            content += titel;
            string infoText = "";
            if (flp_widgets.Controls.Count > 2)
            {
                infoText += "<div align=\"justify\"  style=\"text-align: center\">Drag and drop a widget to change its position.<br>";
                if (!MainController.licenseManagment.HasFullLicense)
                {
                    infoText += "<b style=\"color:red;\">You need a full license to add more than one widget!</b><br>";
                }
            }
            else
            {
                infoText += "<div align=\"justify\"  style=\"text-align: center\">Add more widgets by clicking on <img style=\"border: 1px solid darkgray;\" src=\"add\"> after closing edit mode.<br>";
                if (!MainController.licenseManagment.HasFullLicense)
                {
                    infoText += "<b style=\"color:red;\">You need a full license to add more than one widget!</b><br>";
                }
            }
            if (flp_widgets.Controls.Count > 1)
            {
                infoText += "Click the <img style=\"border: 1px solid darkgray;\" src=\"remove\">button to remove a widget.<br>";
            }
            infoText += "Click on the finish button to close the edit mode.</div><br>";
            content += infoText;
            var text = this.UseDarkmode ? "bright" : "dark";
            string linkCSS = "style=\"text-decoration: none;color:black;corner-radius: 2px;padding:2px 6px 2px 6px;font: 14px;";
            if (useDark)
            {
                linkCSS += "background-color:lightgray;color:black;";
            }
            else
            {
                linkCSS += "background-color:black;color:lightgray;";
            }
            linkCSS += "\"";
            content += "<br>";
            content += "<table style=\"width:100%;\"><tr>";
            content += "<td style=\"text-align: center\"><a " + linkCSS + " href=\"changeTheme\">Change to " + text + " theme</a></td>";
            content += "</tr></table>";
            return content;
        }

        /// <summary>
        /// needed to use Change_Overlay
        /// </summary>
        /// <param name="s"></param>
        /// <param name="eve"></param>
		private void Panel1_MouseWheel(object s, MouseEventArgs eve)
        {
            // OnMouseWheel is protected, so it is called through reflection; this scrolls the list
            // as if the wheel had turned over it, because the overlay covers it and receives the
            // wheel events.
            this.flp_widgets.GetType().GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(flp_widgets, new object[] { eve });
        }


        /// <summary>
        /// Any button other than left only refocuses the list. Overlay coordinates go straight into
        /// flp_widgets.GetChildAtPoint, so the two are treated as sharing an origin.
        /// </summary>
        private void Co_MouseDown(object sender, MouseEventArgs mea)
        {
            if (mea.Button != MouseButtons.Left)
            {
                flp_widgets.Focus();
                return;
            }
            WidgetContainer container = flp_widgets.GetChildAtPoint(mea.Location) as WidgetContainer;
            if (container != null)
            {
                // A press on a widget's close button removes that widget immediately; anywhere
                // else on the widget starts a drag.
                if (container.mouseHitCloseButton(mea.Location))
                {
                    removeWidget(container);
                }
                else
                {
                    this.Cursor = Cursors.SizeAll;
                    this.draggedContainer = container;
                }
                container.showMouseOver(mea.Location, (container as WidgetContainer), (container as WidgetContainer));
                flp_widgets.Focus();
            }
        }

        /// <summary>
        /// With no widget under the cursor the method returns early, so a running autoscroll loop
        /// keeps going.
        /// </summary>
        private void Co_MouseMove(object sender, MouseEventArgs mea)
        {
            Point p = mea.Location;
            WidgetContainer container = flp_widgets.GetChildAtPoint(p) as WidgetContainer;

            if (container == null)
            {
                return;
            }
            if (draggedContainer != null)
            {
                this.Cursor = Cursors.SizeAll;
                bool mouseAtUpperBorder = mea.Y < BOTTOM_TOP_OFFSET;
                bool mouseAtLowerBorder = mea.Y > flp_widgets.Height - BOTTOM_TOP_OFFSET;
                // Only one loop runs at a time: the flag check starts a loop only when none is
                // active.
                if (mouseAtLowerBorder || mouseAtUpperBorder)
                {
                    if (_stopAutoscrolling)
                    {
                        _stopAutoscrolling = false;
                        // The loop captures the edge flags once, so its direction stays fixed
                        // until a move away from both edges sets _stopAutoscrolling. Every 200 ms
                        // it marshals a 60-unit scroll to the UI thread. The inner Invoke from
                        // scroll_widgetPanel then runs inline, since it is already on that thread.
                        Task.Run(() =>
                        {
                            while (!_stopAutoscrolling)
                            {
                                Thread.Sleep(AUTOSCROLLING_TIMEOUT);
                                this.Invoke(new Action(() =>
                                {
                                    if (mouseAtUpperBorder)
                                    {
                                        scroll_widgetPanel(true, AUTOSCROLLING_DISTANCE);
                                    }

                                    if (mouseAtLowerBorder)
                                    {
                                        scroll_widgetPanel(false, AUTOSCROLLING_DISTANCE);
                                    }
                                }));
                            }
                        });
                    }
                }
                else
                {
                    _stopAutoscrolling = true;
                }

            }
            else
            {
                // When nothing is dragged, the loop is stopped and the cursor becomes a hand over
                // a close button.
                _stopAutoscrolling = true;
                // hitCloseButton?
                if (container.mouseHitCloseButton(p))
                {
                    this.Cursor = Cursors.Hand;
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }
            }


            // Hover highlights are redrawn only when the container under the cursor changes.
            if (selectedWidgetContainer == container)
            {
                return;
            }
            selectedWidgetContainer = container;
            foreach (var c in WidgetContainers)
            {
                c.showMouseOver(p, container, draggedContainer);
            }
        }

        /// <summary>
        /// Ends a drag. Dropping outside any widget cancels it, and dropping on the dragged widget
        /// itself just clears the drag. Otherwise the left half of the target swaps the two widgets
        /// and the right half moves the dragged one.
        /// </summary>
        private void Co_MouseUp(object sender, MouseEventArgs mea)
        {
            if (mea.Button != MouseButtons.Left || draggedContainer == null)
            {
                return;
            }
            // if no dragged, nothing to do here
            if (draggedContainer != null)
            {
                this.Cursor = Cursors.Default;
                WidgetContainer container = flp_widgets.GetChildAtPoint(mea.Location) as WidgetContainer;
                // container != null -> so we are not dropping the dragged controll somewhere outside?
                // container != draggedContainer -> dragged container is dropped onto another container?
                if (container == null || container != draggedContainer)
                {
                    if (container != null)
                    {
                        container.showMouseOver(mea.Location, container, null);
                        // Example: target width 260 and drop X 100 < 130 lead to a swap; drop X
                        // 200 leads to moveWidgetHere.
                        if (mea.Location.X < container.Width / 2)
                        {
                            this.exchangeWidgets(container, draggedContainer);
                        }
                        else
                        {
                            this.moveWidgetHere(container, draggedContainer);
                        }
                    }
                    draggedContainer = null;
                    foreach (var c in WidgetContainers)
                    {
                        c.showMouseOver(mea.Location, container, draggedContainer);
                    }
                    flp_widgets.Focus();
                    return;
                }
                draggedContainer = null;
                container.showMouseOver(mea.Location, container, null);
                flp_widgets.Focus();
            }
        }

        /// <summary>
        /// this function is called by the context menu for adding of a new widget -> INSTANTIATION of the selected widget
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mi_Click(object sender, EventArgs e)
        {
            // it is expected that the tag points to the widget name:
            addWidgetContainer((sender as ToolStripMenuItem).Tag.ToString());
            // Re-evaluated after each add, so without a full license the add button can turn off
            // once a widget exists.
            setAddButtonState();
        }
        #endregion Menu events

        private void setAddButtonState()
        {
            // when license invalid add button is deactivated if there are one or more widgets.
            this.b_add.Enabled = MainController.licenseManagment.HasFullLicense || WidgetFactory.getUsedWidgets().Count < 1;
        }

        /// <summary>
        /// extends given heigth with margin
        /// </summary>
        /// <param name="control">the UserControl the height is based on</param>
        /// <returns></returns>
        public int getCompleteHeight(UserControl control)
        {
            // Example: height 100 with top and bottom margins of 3 gives 106.
            return control.Height + control.Margin.Top + control.Margin.Bottom;
        }

        private void setCorrectLocation()
        {
            // The size comes from this form but the location is set on the static instance.
            TaskbarPreviewWindow.instance.Location = getWindowLocation(this.Size);
        }

        /// <summary>
        /// A positive delta scrolls up and a negative one scrolls down. The protected OnMouseWheel
        /// is invoked through reflection with a synthetic event. The Invoke lets the autoscroll
        /// task call this from a worker thread.
        /// </summary>
        private void scroll_widgetPanel(bool up, int distance = 120)
        {
            this.Invoke(new Action(() =>
            {
                int distanceToMove = -distance;
                if (up)
                {
                    distanceToMove = distance;
                }
                var methodNotGenericForm = flp_widgets.GetType().GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance);
                MouseEventArgs mea =
                        new MouseEventArgs(
                            MouseButtons.None,
                            0,
                            Left + 1,
                            Right + 1,
                            distanceToMove
                        );
                methodNotGenericForm.Invoke(flp_widgets, new object[] { mea });
            }));
        }

        /// <summary>
        /// Adds one item per available widget; the label drops the "Widget_" prefix and Tag keeps
        /// the full name for mi_Click. MouseEnter builds the HTML text into a variable shared by
        /// all items, and MouseHover shows whatever text was built last. Preview images are served
        /// by widget name.
        /// </summary>
        private ContextMenuStrip createAddWidgetContextMenuStrip()
        {
            var x = new ContextMenuStrip();
            string selectedTooltipText = null;
            var tooltip = new HtmlToolTip();
            tooltip.MaximumSize = new Size(280, 600);
            var iconsDict = new Dictionary<string, Image>();
            foreach (Widget w in WidgetFactory.AvailableWidgets)
            {
                ToolStripMenuItem tsmi = new ToolStripMenuItem(w.Name.Replace("Widget_", ""), null, this.mi_Click);
                tsmi.Tag = w.Name;
                if (w.PreviewImage != null)
                {
                    iconsDict.Add(w.Name, w.PreviewImage);
                }
                // Each item's handlers capture their own widget for the tooltip text.
                var widget = w;
                tsmi.MouseEnter += new EventHandler((object sender, EventArgs e) =>
                {
                    selectedTooltipText = "<b style=\"margin-top:2px;margin-bottom:4px;\">" + widget.Name.Replace("Widget_", "") + "</b><br>" +
                    widget.Description;
                    if (widget.PreviewImage != null)
                    {
                        selectedTooltipText += "<br><br><span style=\"margin-bottom:1px;\">Preview:</span>";
                        selectedTooltipText += "<img style=\"border: 1px solid darkgray;\" src=\"" + widget.Name + "\" />";
                    }
                });
                tsmi.MouseLeave += new EventHandler((object sender, EventArgs e) =>
                {
                    tooltip.Hide(x);
                });
                tsmi.MouseHover += new EventHandler((object sender, EventArgs e) =>
                {
                    // The tooltip goes to the left of the menu by its maximum width of 280. If
                    // that would cross the working area's left edge, the offset becomes the menu's
                    // screen X. Example: menu at X 100 gives 100 - 280 < 0, so offsetX is 100.
                    var offsetX = -tooltip.MaximumSize.Width;

                    Point menuLeft = x.PointToScreen(new Point(x.Left, x.Top));
                    if (menuLeft.X - tooltip.MaximumSize.Width < Screen.GetWorkingArea(x).Left)
                    {
                        offsetX = menuLeft.X;
                    }
                    if (UseDarkmode)
                        tooltip.TooltipCssClass = "htmltooltip_dark";

                    tooltip.Show(selectedTooltipText, x, offsetX, 0);
                });
                x.Items.Add(tsmi);
            } // </foreach (Widget w in ...)>
            // Assigned after the loop, once every preview image is in the dictionary.
            tooltip.ResourceServer = new HTTPResourceServer(iconsDict);
            x.Renderer = new CustomMenuItemRender(this.UseDarkmode);
            return x;
        }
		#region manage Widgets

        /// <summary>
        /// creates container for widget and treats as added
        /// </summary>
        /// <param name="widget">the widget to add</param>
        private void addWidget(WidgetContainer widget)
        {
            // For the first widget, the info label is hidden and the height drops to the empty
            // base before the widget's height is added.
            if (WidgetContainers.Count == 0)
            {
                this.l_InfoText.Visible = false;
                this.Height = EMPTY_WINDOW_HEIGHT;
            }

            // Settings below 100 or above the primary working-area height fall back to that
            // height. Example: a setting of 50 on a 1040-high area gives 1040.
            var previewMaxHeight = MainSettings.getCurrent().WindowSettings.PreviewWindow_MaxHeight;
            var screenHeight = Screen.PrimaryScreen.WorkingArea.Height;
            if (previewMaxHeight < 100 || previewMaxHeight > screenHeight)
            {
                previewMaxHeight = screenHeight;
            }
            // The fit test uses widget.Height, while growth adds margins too. On the first
            // overflow the window widens for the scrollbar and is capped; later overflows only
            // narrow the widget. Example: height 330, widget 106, cap 400: 436 > 400 and 330 <
            // 400, so the window widens and its height becomes 400.
            if (this.Height + widget.Height <= previewMaxHeight)
            {
                this.Height += getCompleteHeight(widget);
                widget.Width = this.Width - TaskbarPreviewWindow.WIDGET_WIDTH_OFFSET;
            }
            else if (this.Height < previewMaxHeight)
            {
                this.Width += TaskbarPreviewWindow.VERTICAL_SLIDER_WIDTH;
                _sliderWidthAdded = true;
                widget.Width = this.Width - TaskbarPreviewWindow.WIDGET_WIDTH_OFFSET - TaskbarPreviewWindow.VERTICAL_SLIDER_WIDTH;
                this.Height = previewMaxHeight;
            }
            else
            {
                widget.Width = this.Width - TaskbarPreviewWindow.WIDGET_WIDTH_OFFSET - TaskbarPreviewWindow.VERTICAL_SLIDER_WIDTH;
                this.Height = previewMaxHeight;
            }

            widget.Darkmode = UseDarkmode;
            // Height has changed, so the window is repositioned to keep it anchored to the icon.
            flp_widgets.Controls.Add(widget);
            flp_widgets.ScrollControlIntoView(widget);
            setCorrectLocation();
        }

        /// <summary>
        /// wrapps the widget into a container controll and adds it
        /// </summary>
        /// <param name="widget">the widget to add</param>
        private void addWidget(Widget widget)
        {
            // The cast needs the Widget to be a UserControl.
            this.addWidget(new WidgetContainer((UserControl)widget));
        }

        /// <summary>
        /// this is called from code to recreate widget containers from a Widget_... class
        /// </summary>
        private void refreshWidgets()
        {
            // Without a full license, only the first used widget is shown.
            this.SuspendLayout();
            Location = getWindowLocation(this.Size);
            foreach (Widget w in WidgetFactory.getUsedWidgets())
            {
                this.addWidget(w);
                if (!MainController.licenseManagment.HasFullLicense)
                {
                    break;
                }
            }
            this.ResumeLayout();
        }

        private void removeWidget(WidgetContainer widget)
        {
            // Runs the widget's cleanup callback if it provides one. When the last widget goes,
            // the label and default height return. Otherwise unused panel space is cut off and any
            // scrollbar widening is undone. Example: panel 400, widgets 300 gives a height 100
            // lower. The settings entry is removed from the list, and saving happens in Dismiss.
            flp_widgets.Controls.Remove(widget);
            if (widget.EncapsulatedWidget is CleanupWidget)
            {
                Action callback = ((CleanupWidget)widget.EncapsulatedWidget).RemovalCallback;
                if (callback != null)
                {
                    callback();
                }
            }

            if (WidgetContainers.Count == 0)
            {
                this.l_InfoText.Visible = true;
                this.Height = DEFAULT_WINDOW_HEIGHT;
            }
            else
            {
                int summedWidgetHeight = this.SummedWidgetHeight;
                int panelHeight = splitContainer1.Panel1.Height;
                //check if scrollbar shown -> e.g. FilteredWordsWidget -> shrink window width
                if (panelHeight - summedWidgetHeight > 0)
                {
                    this.Height -= (panelHeight - summedWidgetHeight);
                    if (_sliderWidthAdded)
                    {
                        this.Width -= TaskbarPreviewWindow.VERTICAL_SLIDER_WIDTH;
                        _sliderWidthAdded = false;
                    }
                }
            }
            setCorrectLocation();
            WidgetSettings.Instance.ListOfSettings.Remove((WidgetSettingsParent)widget.EncapsulatedWidget.Settings);
        }

        private void addWidgetContainer(String widgetName)
        {
            // Settings are registered before the container is added, so reordering can find the
            // new widget's entry in ListOfSettings.
            WidgetContainer container = WidgetFactory.getWidgetInContainer(widgetName);
            WidgetSettings.Instance.registerWidget((WidgetSettingsParent)container.EncapsulatedWidget.Settings, -1);
            addWidget(container);
            (container.EncapsulatedWidget as Widget).showInitialSetup();
        }

        /// <summary>
        /// Co_MouseUp passes the drop target as wcMoving and the dragged widget as wcDroppedOn. The
        /// dragged entry is taken out and reinserted at the target's index. Example: [A,B,C,D] with
        /// A dropped on C: newIndex 2, oldIndex 0; removing A gives [B,C,D] and inserting at 2
        /// gives [B,C,A,D].
        /// </summary>
        private void moveWidgetHere(WidgetContainer wcMoving, WidgetContainer wcDroppedOn)
        {
            if (wcMoving == wcDroppedOn)
            {
                return;
            }
            WidgetSettingsParent widgetSettingsMoving = wcMoving.EncapsulatedWidget.Settings as WidgetSettingsParent;
            WidgetSettingsParent widgetSettingsDroppedOn = wcDroppedOn.EncapsulatedWidget.Settings as WidgetSettingsParent;

            int newIndex = WidgetSettings.Instance.ListOfSettings.IndexOf(widgetSettingsMoving);
            int oldIndex = WidgetSettings.Instance.ListOfSettings.IndexOf(widgetSettingsDroppedOn);

            moveWidgetAbove(newIndex, oldIndex);
        }

        private void moveWidgetAbove(int newIndex, int oldIndex)
        {
            WidgetSettingsParent moveSetting = WidgetSettings.Instance.ListOfSettings[oldIndex];
            WidgetSettings.Instance.ListOfSettings.Remove(moveSetting);
            WidgetSettings.Instance.ListOfSettings.Insert(newIndex, moveSetting);

            // clean flp_widgets and reinsert in order of WidgetSettings
            List<WidgetContainer> containers = new List<WidgetContainer>();
            foreach (Control ctrl in flp_widgets.Controls)
            {
                if (ctrl is WidgetContainer)
                {
                    containers.Add(ctrl as WidgetContainer);
                }
            }
            // Child index i + 1 skips the info label at index 0, so the list's order matches the
            // settings order.
            for (int i = 0; i < WidgetSettings.Instance.ListOfSettings.Count; i++)
            {
                WidgetSettingsParent settings = WidgetSettings.Instance.ListOfSettings[i];
                WidgetContainer wc = containers.Find(w => (object)w.EncapsulatedWidget.Settings == (object)settings);
                flp_widgets.Controls.SetChildIndex(wc, i + 1);
            }
        }

        private void exchangeWidgets(WidgetContainer wcMoving, WidgetContainer wcDroppedOn)
        {
            if (wcMoving == wcDroppedOn)
            {
                return;
            }
            WidgetSettingsParent widgetSettingsMoving = (WidgetSettingsParent)wcMoving.EncapsulatedWidget.Settings;
            WidgetSettingsParent widgetSettingsDroppedOn = (WidgetSettingsParent)wcDroppedOn.EncapsulatedWidget.Settings;

            int i1 = WidgetSettings.Instance.ListOfSettings.IndexOf(widgetSettingsMoving);
            int i2 = WidgetSettings.Instance.ListOfSettings.IndexOf(widgetSettingsDroppedOn);

            exchangeWidgets(i1, i2);
        }

        /// <summary>
        /// Swaps the two settings entries, then the matching children, each shifted by 1 for the
        /// label.
        /// </summary>
        private void exchangeWidgets(int index0, int index1)
        {
            // 1. solve WidgetSettings settings
            WidgetSettingsParent _1 = WidgetSettings.Instance.ListOfSettings[index0];
            WidgetSettings.Instance.ListOfSettings[index0] = WidgetSettings.Instance.ListOfSettings[index1];
            WidgetSettings.Instance.ListOfSettings[index1] = _1;

            // 2. solve actual children within flp_widgets
            // element 0 is the info label
            int i1 = index0 + 1;
            int i2 = index1 + 1;
            Control c0 = flp_widgets.Controls[i1];
            Control c1 = flp_widgets.Controls[i2];
            // SetChildIndex shifts the others, so the order matters. Example: [L,A,B,C] swapping 0
            // and 2: A moves to 3 giving [L,B,C,A], then C moves to 1 giving [L,C,B,A].
            flp_widgets.Controls.SetChildIndex(c0, i2);
            flp_widgets.Controls.SetChildIndex(c1, i1);
        }
        #endregion

        /// <summary>
        /// Called when clicked outside the TaskbarPreviewWindow, it tries to close itself.
        /// </summary>
        /// <param name="force"></param>
        private bool Dismiss(bool force = false)
        {
            // A pinned popup refuses a non-forced close and has no side effects. Otherwise it
            // saves the settings, unhooks and disposes the hook, closes and disposes the form and
            // closes the info window. Each failure is logged rather than thrown, so it returns
            // true and the caller clears instance.
            if (!force && this.stayOpen)
            {
                return false;
            }
            WidgetSettings.Instance.save();
            this.m_GlobalHook.MouseMoveExt -= new EventHandler<MouseEventExtArgs>(m_GlobalHook_MouseMove);
            this.m_GlobalHook.MouseDown -= new MouseEventHandler(m_GlobalHook_MouseDown);
            try
            {
                this.m_GlobalHook.Dispose();
            }
            catch (Exception e)
            {
                MainController.writeDebug(this, "Error while disposing GlobalGook for taskbar preview window, error was: " + e.Message);
            }
            try
            {
                TaskbarPreviewWindow.instance.Close();
                TaskbarPreviewWindow.instance.Dispose();
            }
            catch (Exception e)
            {
                MainController.writeDebug(this, "Error while disposing instance of taskbar preview window, error was: " + e.Message);
            }
            if(_infoWindow != null)
            {
                try
                {
                    _infoWindow.Close();
                }
                catch (Exception e)
                {
                    MainController.writeDebug(this, "Error while closing info window of taskbar preview window, error was: " + e.Message);
                }
                _infoWindow = null;
            }

            return true;
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns toolTip1, so disposing it also disposes the tooltip.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a horizontal split. The fixed lower panel holds the close button and a 48 px
        /// column with the add and settings buttons. The upper panel holds the top-down,
        /// non-wrapping, autoscrolling widget list, whose first child is the info label; that is
        /// the index offset of 1 used during reordering. The form has no border, stays on top and
        /// is hidden from the taskbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskbarPreviewWindow));
            this.b_close = new Button();
            this.b_add = new FlatButton();
            this.splitContainer1 = new SplitContainer();
            this.flp_widgets = new FlowLayoutPanel();
            this.l_InfoText = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.flowLayoutPanel2 = new FlowLayoutPanel();
            this.b_settings = new FlatButton();
            this.toolTip1 = new ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.flp_widgets.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // b_close
            // 
            this.b_close.Location = new Point(0, 0);
            this.b_close.Margin = new Padding(0);
            this.b_close.Name = "b_close";
            this.b_close.Size = new Size(231, 25);
            this.b_close.TabIndex = 1;
            this.b_close.Text = "hide";
            this.b_close.UseVisualStyleBackColor = true;
            this.b_close.Click += new EventHandler(this.b_Close_Click);
            // 
            // b_add
            // 
            this.b_add.Cursor = Cursors.Hand;
            this.b_add.UseDarkmode = false;
            this.b_add.FlatAppearance.BorderSize = 0;
            this.b_add.FlatStyle = FlatStyle.Flat;
            this.b_add.Image = Properties.Resources.add;
            this.b_add.Location = new Point(3, 3);
            this.b_add.Name = "b_add";
            this.b_add.Size = new Size(17, 17);
            this.b_add.TabIndex = 31;
            this.toolTip1.SetToolTip(this.b_add, "Add a new widget");
            this.b_add.UseVisualStyleBackColor = true;
            this.b_add.Click += new EventHandler(this.b_add_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel2;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.flp_widgets);
            this.splitContainer1.Panel1MinSize = 1;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.Size = new Size(279, 45);
            this.splitContainer1.SplitterDistance = 16;
            this.splitContainer1.TabIndex = 32;
            // 
            // flp_widgets
            // 
            this.flp_widgets.AutoScroll = true;
            this.flp_widgets.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flp_widgets.Controls.Add(this.l_InfoText);
            this.flp_widgets.Dock = DockStyle.Fill;
            this.flp_widgets.FlowDirection = FlowDirection.TopDown;
            this.flp_widgets.Location = new Point(0, 0);
            this.flp_widgets.Margin = new Padding(3, 0, 0, 3);
            this.flp_widgets.Name = "flp_widgets";
            this.flp_widgets.Size = new Size(279, 16);
            this.flp_widgets.TabIndex = 0;
            this.flp_widgets.WrapContents = false;
            this.flp_widgets.Scroll += new ScrollEventHandler(this.flp_widgets_Scroll);
            // 
            // l_InfoText
            // 
            this.l_InfoText.AutoSize = true;
            this.l_InfoText.Location = new Point(3, 0);
            this.l_InfoText.Name = "l_InfoText";
            this.l_InfoText.Padding = new Padding(0, 2, 0, 0);
            this.l_InfoText.Size = new Size(181, 15);
            this.l_InfoText.TabIndex = 0;
            this.l_InfoText.Text = "Click on the + button to add a widget";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48F));
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.b_close, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(279, 25);
            this.tableLayoutPanel1.TabIndex = 34;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.b_add);
            this.flowLayoutPanel2.Controls.Add(this.b_settings);
            this.flowLayoutPanel2.Dock = DockStyle.Fill;
            this.flowLayoutPanel2.WrapContents = false;
            this.flowLayoutPanel2.Location = new Point(231, 0);
            this.flowLayoutPanel2.Margin = new Padding(0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new Size(48, 25);
            this.flowLayoutPanel2.TabIndex = 32;
            // 
            // b_settings
            // 
            this.b_settings.Cursor = Cursors.Hand;
            this.b_settings.UseDarkmode = false;
            this.b_settings.FlatAppearance.BorderSize = 0;
            this.b_settings.FlatStyle = FlatStyle.Flat;
            this.b_settings.Image = Properties.Resources.Settings;
            this.b_settings.Location = new Point(26, 3);
            this.b_settings.Name = "b_settings";
            this.b_settings.Size = new Size(17, 17);
            this.b_settings.TabIndex = 32;
            this.toolTip1.SetToolTip(this.b_settings, "Reorder or remove widgets");
            this.b_settings.UseVisualStyleBackColor = true;
            this.b_settings.Click += new EventHandler(this.b_settings_Click);
            // 
            // toolTip1
            // 
            this.toolTip1.AutomaticDelay = 250;
            this.toolTip1.ShowAlways = true;
            // 
            // TaskbarPreviewWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(279, 45);
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TaskbarPreviewWindow";
            this.ShowInTaskbar = false;
            this.Text = "TaskbarPreviewWindow";
            this.TopMost = true;
            this.Activated += new EventHandler(this.TaskbarPreviewWindow_Activated);
            this.Load += new EventHandler(this.TaskbarPreviewWindow_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.flp_widgets.ResumeLayout(false);
            this.flp_widgets.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
