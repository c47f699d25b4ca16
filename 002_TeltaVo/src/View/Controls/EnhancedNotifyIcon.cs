/*
 * Wraps a WinForms NotifyIcon, passing its properties, balloon-tip methods and click, mouse and
 * balloon events straight through, and adds hover events the tray icon lacks. On the first
 * MouseMove after the cursor arrives, the icon's screen rectangle is fetched and stretched 30
 * pixels upward. On Windows that rectangle comes from Shell_NotifyIconGetRect, using the window
 * handle and id read by reflection from NotifyIcon's private fields; on Linux it comes from the
 * icon's private window control. A thread-pool task then polls the cursor every 50 ms to raise
 * MouseStays and then MouseLeave. The stopping flag and waitForMouseMove, both set in Dispose, are
 * the only state shared with that task, and they end it without further events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.View.Controls
{
    public class EnhancedNotifyIcon : Component
    {
        /// <summary>
        /// The wrapped icon; every property and forwarded event goes through it, and Dispose
        /// disposes it, so this component owns whatever icon it is given.
        /// </summary>
        public NotifyIcon EncapsulatingNotifyIcon;

        /// <summary>
        /// Set only in Dispose; the polling task reads it to suppress MouseLeave and to keep
        /// looping until it sees the termination signal.
        /// </summary>
        private bool stopping;

        /// <summary>
        /// Creates its own NotifyIcon, which the other constructor wires up and Dispose later
        /// disposes.
        /// </summary>
        public EnhancedNotifyIcon() : this(new NotifyIcon())
        {
        }

        #region Stubs

        /// <summary>
        /// Fills iconLocation with the screen rectangle of the tray icon identified by the window
        /// handle and id in the identifier.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = true)]
        static extern int Shell_NotifyIconGetRect([In] ref NOTIFYICONIDENTIFIER identifier, out RECT iconLocation);

        /// <summary>
        /// Laid out sequentially to match the Win32 identifier struct; GetIconRect fills only
        /// cbSize, hWnd and uID.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct NOTIFYICONIDENTIFIER
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uID;
            public Guid guidItem;
        }

        /// <summary>
        /// Edge coordinates as the shell returns them; GetIconRect turns right and bottom into
        /// width and height.
        /// </summary>
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Looked up once per type through reflection on NotifyIcon's non-public instance fields;
        /// GetField returns null when the running framework's NotifyIcon has no field by that name,
        /// which GetHandle and GetId check before use.
        /// </summary>
        static FieldInfo windowField = typeof(NotifyIcon).GetField("window", BindingFlags.NonPublic | BindingFlags.Instance);
        static FieldInfo idField = typeof(NotifyIcon).GetField("id", BindingFlags.NonPublic | BindingFlags.Instance);
        
        /// <summary>
        /// Gives the icon's screen rectangle; the hover logic calls it once per entry to build the
        /// zone the cursor must stay inside.
        /// </summary>
        public Rectangle GetIconRect()
        {
            var notifyIcon = EncapsulatingNotifyIcon;
            // Mono keeps the tray icon in a small form of its own
            if (LansaRio.Common.RunningOnLinux)
            {
                // The private window field holds a Control here, so its client area is mapped to
                // screen coordinates directly rather than asking the shell.
                var w = (Control)windowField.GetValue(notifyIcon);
                return w.RectangleToScreen(w.ClientRectangle);
            }
            RECT location = new RECT();
            NOTIFYICONIDENTIFIER nid = new NOTIFYICONIDENTIFIER();
            // The shell API requires cbSize to hold the struct's byte size, which Marshal.SizeOf
            // computes from the sequential layout.
            nid.cbSize = Marshal.SizeOf(nid);
            nid.hWnd = GetHandle(notifyIcon);
            nid.uID = GetId(notifyIcon);
            Shell_NotifyIconGetRect(ref nid, out location);
            // For left 1000, top 1040, right 1024 and bottom 1064, the result is a 24 by 24
            // rectangle at (1000, 1040).
            return new Rectangle(location.left, location.top, location.right - location.left, location.bottom - location.top);
        }

        /// <summary>
        /// Reads the hidden NativeWindow the NotifyIcon uses for tray messages and returns its
        /// handle; throws InvalidOperationException if the field is absent or holds no
        /// NativeWindow.
        /// </summary>
        static IntPtr GetHandle(NotifyIcon icon)
        {
            if (windowField == null)
            {
                throw new InvalidOperationException("[Useful error message]");
            }
            var window = windowField.GetValue(icon) as NativeWindow;
            if (window == null)
            {
                throw new InvalidOperationException("[Useful error message]");
            }
            return window.Handle;
        }

        /// <summary>
        /// Reads the icon's private numeric id, which together with the window handle identifies it
        /// to the shell; throws InvalidOperationException if the field is absent.
        /// </summary>
        static int GetId(NotifyIcon icon)
        {
            if (idField == null)
            {
                throw new InvalidOperationException("[Useful error message]");
            }
            return (int)idField.GetValue(icon);
        }

        #endregion


        /// <summary>
        /// Unlike the forwarded events, these three pass this as sender and null event args;
        /// MouseStays and MouseLeave are raised on a thread-pool thread, so handlers that touch
        /// controls must marshal to the UI thread.
        /// </summary>
        public event EventHandler MouseEnter;
        public event EventHandler MouseLeave;
        public event EventHandler MouseStays;
        /// <summary>
        /// Set true on entry and cleared when the polling task finishes; it keeps a second polling
        /// task from starting while one runs.
        /// </summary>
        public bool IsMouseInside { get; private set; } = false;
        /// <summary>
        /// Hover time in milliseconds before MouseStays; the constructor sets 1000, and the task
        /// reads it on every 50 ms tick, so a change applies to a hover already in progress.
        /// </summary>
        public int MS_TillMouseStaysFired { get; set; }

        /// <summary>
        /// Signalled only in Dispose; the polling task waits on it as its 50 ms sleep, so setting
        /// it both ends the wait early and breaks the loop.
        /// </summary>
        private System.Threading.ManualResetEvent waitForMouseMove = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// Subscribes one forwarding handler per NotifyIcon event; Dispose removes exactly this
        /// set, so any event added here must be removed there too.
        /// </summary>
        public EnhancedNotifyIcon(NotifyIcon notifyIcon)
        {
            EncapsulatingNotifyIcon = notifyIcon;
            EncapsulatingNotifyIcon.BalloonTipClicked += EncapsulatingNotifyIcon_BalloonTipClicked;
            EncapsulatingNotifyIcon.BalloonTipClosed += EncapsulatingNotifyIcon_BalloonTipClosed;
            EncapsulatingNotifyIcon.BalloonTipShown += EncapsulatingNotifyIcon_BalloonTipShown;
            EncapsulatingNotifyIcon.Click += EncapsulatingNotifyIcon_Click;
            EncapsulatingNotifyIcon.DoubleClick += EncapsulatingNotifyIcon_DoubleClick;
            EncapsulatingNotifyIcon.MouseClick += EncapsulatingNotifyIcon_MouseClick;
            EncapsulatingNotifyIcon.MouseDoubleClick += EncapsulatingNotifyIcon_MouseDoubleClick;
            EncapsulatingNotifyIcon.MouseDown += EncapsulatingNotifyIcon_MouseDown;
            EncapsulatingNotifyIcon.MouseMove += EncapsulatingNotifyIcon_MouseMove;
            EncapsulatingNotifyIcon.MouseUp += EncapsulatingNotifyIcon_MouseUp;
            MS_TillMouseStaysFired = 1000;
        }

        /// <summary>
        /// Each forwarding handler re-raises with the NotifyIcon as sender and the original args,
        /// so subscribers see the same values as if they had subscribed to the wrapped icon.
        /// </summary>
        private void EncapsulatingNotifyIcon_MouseUp(object sender, MouseEventArgs e)
        {
            if (MouseUp != null)
                MouseUp(sender, e);
        }

        private void EncapsulatingNotifyIcon_MouseMove(object sender, MouseEventArgs e)
        {
            // Forwarded before any hover logic, so MouseMove subscribers see every move, including
            // those while the cursor is already inside.
            if (MouseMove != null)
                MouseMove(sender, e);

            // Under Mono hover tracking is skipped entirely, so MouseEnter, MouseStays and
            // MouseLeave never fire there.
            if (LansaRio.Common.RunningInMono)
                return;

            if (!IsMouseInside)
            {
                if (MouseEnter != null)
                    MouseEnter(this, null);
                var iconRect = GetIconRect();
                // The icon rect is widened 30 pixels upward: an icon at (1000, 1040) sized 24 by
                // 24 gives a zone at (1000, 1010) sized 24 by 54, so the cursor may drift above
                // the icon without counting as a leave.
                var expandedIconRec = new Rectangle(new Point(iconRect.Location.X, iconRect.Location.Y - 30), new Size(iconRect.Size.Width, iconRect.Size.Height + 30));
                // Set before the task starts, so the task's reset at its end is the last write.
                IsMouseInside = true;
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Counts hover time in 50 ms steps; -1 marks that MouseStays has already fired
                    // for this hover.
                    int ms_mouseIsInside = 0;
                    while (expandedIconRec.Contains(Cursor.Position) || stopping) //OR currently stopping, because then no further events may be fired
                    {
                        // WaitOne returns false after each 50 ms timeout and true only once
                        // Dispose has set the event.
                        if (waitForMouseMove.WaitOne(50)) //Terminated
                            break;
                        if (ms_mouseIsInside != -1)
                        {
                            ms_mouseIsInside += 50; // We actually want the mouse to hover for some time over the notify icon, before actually invoking the event, because otherwise the StatusDialog would get very annoying
                            // With the default 1000, the twentieth timeout brings the count to
                            // 1000 and fires MouseStays; a value of 50 or less fires on the first
                            // tick.
                            if (ms_mouseIsInside >= MS_TillMouseStaysFired)
                            {
                                if (MouseStays != null)
                                    MouseStays(this, null);
                                // The sentinel stops counting, so MouseStays fires at most once
                                // per hover however long the cursor stays.
                                ms_mouseIsInside = -1;
                            }
                        }
                    }
                    // Reached when the cursor leaves the zone or after the termination break; in
                    // the latter case stopping is true, so no MouseLeave is raised.
                    if (MouseLeave != null && !stopping) //When the cursor leaves the icon, we want a close animation of the currently shown banner - here on mouse leave
                        MouseLeave(this, null);
                    // Cleared last, so the next MouseMove after the task ends starts a fresh
                    // hover.
                    IsMouseInside = false;
                });
            }
        }

        private void EncapsulatingNotifyIcon_MouseDown(object sender, MouseEventArgs e)
        {
            if (MouseDown != null)
                MouseDown(sender, e);
        }

        private void EncapsulatingNotifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (MouseDoubleClick != null)
                MouseDoubleClick(sender, e);
        }

        private void EncapsulatingNotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (MouseClick != null)
                MouseClick(sender, e);
        }

        private void EncapsulatingNotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            if (DoubleClick != null)
                DoubleClick(sender, e);
        }

        private void EncapsulatingNotifyIcon_Click(object sender, EventArgs e)
        {
            if (Click != null)
                Click(sender, e);
        }

        private void EncapsulatingNotifyIcon_BalloonTipShown(object sender, EventArgs e)
        {
            if (BalloonTipShown != null)
                BalloonTipShown(sender, e);
        }

        private void EncapsulatingNotifyIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            if (BalloonTipClosed != null)
                BalloonTipClosed(sender, e);
        }

        private void EncapsulatingNotifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            if (BalloonTipClicked != null)
                BalloonTipClicked(sender, e);
        }

        /// <summary>
        /// These mirror the NotifyIcon events of the same names and are raised only through the
        /// forwarding handlers above.
        /// </summary>
        public event EventHandler BalloonTipClicked;

        public event EventHandler BalloonTipClosed;

        public event EventHandler BalloonTipShown;

        public event EventHandler Click;

        public event EventHandler DoubleClick;

        public event MouseEventHandler MouseClick;

        public event MouseEventHandler MouseDoubleClick;

        public event MouseEventHandler MouseDown;

        public event MouseEventHandler MouseMove;

        public event MouseEventHandler MouseUp;

        /// <summary>
        /// This and the following properties read and write the wrapped icon directly and hold no
        /// state of their own; the attributes repeat NotifyIcon's designer metadata.
        /// </summary>
        public ToolTipIcon BalloonTipIcon
        {
            get
            {
                return EncapsulatingNotifyIcon.BalloonTipIcon;
            }
            set
            {
                EncapsulatingNotifyIcon.BalloonTipIcon = value;
            }
        }

        [DefaultValue(""), Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor)), Localizable(true)]
        public string BalloonTipText
        {
            get
            {
                return EncapsulatingNotifyIcon.BalloonTipText;
            }
            set
            {
                EncapsulatingNotifyIcon.BalloonTipText = value;
            }
        }

        [Localizable(true), DefaultValue("")]
        public string BalloonTipTitle
        {
            get
            {
                return EncapsulatingNotifyIcon.BalloonTipTitle;
            }
            set
            {
                EncapsulatingNotifyIcon.BalloonTipTitle = value;
            }
        }

        [DefaultValue(""), Browsable(false)]
        public ContextMenu ContextMenu
        {
            get
            {
                return EncapsulatingNotifyIcon.ContextMenu;
            }
            set
            {
                EncapsulatingNotifyIcon.ContextMenu = value;
            }
        }

        [DefaultValue("")]
        public System.Windows.Forms.ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return EncapsulatingNotifyIcon.ContextMenuStrip;
            }
            set
            {
                EncapsulatingNotifyIcon.ContextMenuStrip = value;
            }
        }

        [Localizable(true), DefaultValue("")]
        public System.Drawing.Icon Icon
        {
            get
            {
                return EncapsulatingNotifyIcon.Icon;
            }
            set
            {
                EncapsulatingNotifyIcon.Icon = value;
            }
        }

        [Bindable(true), Localizable(false), DefaultValue(""), TypeConverter(typeof(StringConverter))]
        public object Tag
        {
            get
            {
                return EncapsulatingNotifyIcon.Tag;
            }
            set
            {
                EncapsulatingNotifyIcon.Tag = value;
            }
        }

        [DefaultValue(""), Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor)), Localizable(true)]
        public string Text
        {
            get
            {
                return EncapsulatingNotifyIcon.Text;
            }
            set
            {
                EncapsulatingNotifyIcon.Text = value;
            }
        }

        [Localizable(true), DefaultValue(false)]
        public bool Visible
        {
            get
            {
                return EncapsulatingNotifyIcon.Visible;
            }
            set
            {
                EncapsulatingNotifyIcon.Visible = value;
            }
        }

        public void ShowBalloonTip(int timeout)
        {
            EncapsulatingNotifyIcon.ShowBalloonTip(timeout);
        }

        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon)
        {
            EncapsulatingNotifyIcon.ShowBalloonTip(timeout, tipTitle, tipText, tipIcon);
        }

        /// <summary>
        /// Attaches onClickAction only for this balloon: RemoveAddedHandler is subscribed to both
        /// BalloonTipClosed and BalloonTipClicked after onClickAction, so a click runs
        /// onClickAction first and then removes all three subscriptions, while a close removes them
        /// without running it.
        /// </summary>
        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon, System.EventHandler onClickAction)
        {
            EncapsulatingNotifyIcon.BalloonTipClicked += onClickAction;
            EncapsulatingNotifyIcon.ShowBalloonTip(timeout, tipTitle, tipText, tipIcon);
            EventHandler RemoveAddedHandler = null; //We can only remove it in the event that is invoked last
            // Declared as null first so the anonymous method can refer to itself when
            // unsubscribing.
            RemoveAddedHandler = delegate (object s, EventArgs e)
            {
                EncapsulatingNotifyIcon.BalloonTipClicked -= onClickAction;
                EncapsulatingNotifyIcon.BalloonTipClosed -= RemoveAddedHandler; //Don't leak handlers!
                EncapsulatingNotifyIcon.BalloonTipClicked -= RemoveAddedHandler;
            };
            EncapsulatingNotifyIcon.BalloonTipClosed += RemoveAddedHandler;
            EncapsulatingNotifyIcon.BalloonTipClicked += RemoveAddedHandler;
        }

        /// <summary>
        /// stopping is set before the signal so that a polling task woken by Set already sees it
        /// and skips MouseLeave; the handler list mirrors the constructor's subscriptions before
        /// the wrapped icon is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            stopping = true; //to avert firing
            waitForMouseMove.Set();
            waitForMouseMove.Dispose();
            EncapsulatingNotifyIcon.BalloonTipClicked -= EncapsulatingNotifyIcon_BalloonTipClicked;
            EncapsulatingNotifyIcon.BalloonTipClosed -= EncapsulatingNotifyIcon_BalloonTipClosed;
            EncapsulatingNotifyIcon.BalloonTipShown -= EncapsulatingNotifyIcon_BalloonTipShown;
            EncapsulatingNotifyIcon.Click -= EncapsulatingNotifyIcon_Click;
            EncapsulatingNotifyIcon.DoubleClick -= EncapsulatingNotifyIcon_DoubleClick;
            EncapsulatingNotifyIcon.MouseClick -= EncapsulatingNotifyIcon_MouseClick;
            EncapsulatingNotifyIcon.MouseDoubleClick -= EncapsulatingNotifyIcon_MouseDoubleClick;
            EncapsulatingNotifyIcon.MouseDown -= EncapsulatingNotifyIcon_MouseDown;
            EncapsulatingNotifyIcon.MouseMove -= EncapsulatingNotifyIcon_MouseMove;
            EncapsulatingNotifyIcon.MouseUp -= EncapsulatingNotifyIcon_MouseUp;
            EncapsulatingNotifyIcon.Dispose();
        }
    }
}
