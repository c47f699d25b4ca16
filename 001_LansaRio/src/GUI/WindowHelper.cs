using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace LansaRio.GUI {
    /// <summary>
    /// Window handling of other programs: Win32 on Windows; on Linux xdotool/wmctrl with X window ids (a zero handle is ignored).
    /// </summary>
    public static class WindowHelper {

        public enum ShowWindowCommands { Hide = 0, Normal = 1, ShowMinimized = 2, Maximized = 3, ShowMaximized = 3, Show = 5, HideOverlapped = 12 }

        public static class OpenWindowGetter {
            /// <summary>
            /// Visible windows with a title, by handle.
            /// </summary>
            public static IDictionary<IntPtr, string> GetOpenWindows() {
                var result = new Dictionary<IntPtr, string>();
                if (Common.RunningOnLinux) {
                    var ids = NativeMethods.xdo("search --onlyvisible --name .");
                    var names = NativeMethods.xdo("search --onlyvisible --name . getwindowname %@");
                    for (int i = 0; i < ids.Count; i++)
                        result[new IntPtr(long.Parse(ids[i]))] = i < names.Count ? names[i] : "";
                    return result;
                }
                IntPtr shell = NativeMethods.GetShellWindow();
                NativeMethods.EnumWindows((h, l) => {
                    int len = NativeMethods.GetWindowTextLength(h);
                    if (h != shell && len > 0 && NativeMethods.IsWindowVisible(h)) {
                        var sb = new StringBuilder(len + 1);
                        NativeMethods.GetWindowText(h, sb, sb.Capacity);
                        result[h] = sb.ToString();
                    }
                    return true;
                }, IntPtr.Zero);
                return result;
            }
        }

        /// <summary>
        /// Offset of the client area from the window corner: side border width and top border plus caption height.
        /// </summary>
        public static Size BorderSize(Form form) {
            Point client = form.PointToScreen(Point.Empty);
            return new Size(client.X - form.Left, client.Y - form.Top);
        }

        public static Rectangle GetWindowRectangle(IntPtr hWnd) {
            if (Common.RunningOnLinux) {
                Control c = Control.FromHandle(hWnd);
                return c == null ? Rectangle.Empty : c.Bounds;
            }
            NativeMethods.RECT r;
            NativeMethods.GetWindowRect(hWnd, out r);
            return Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
        }

        /// <summary>
        /// Main window of a process; on Linux, where Mono reports none, its first X window.
        /// </summary>
        public static IntPtr getMainWindowHandle(System.Diagnostics.Process p) {
            if (!Common.RunningOnLinux) return p.MainWindowHandle;
            var ids = NativeMethods.xdo("search --pid " + p.Id);
            long id;
            return ids.Count > 0 && long.TryParse(ids[0], out id) ? new IntPtr(id) : IntPtr.Zero;
        }

        public static void setWindowTitle(IntPtr hWnd, string title) {
            if (!Common.RunningOnLinux) NativeMethods.SetWindowText(hWnd, title);
            else if (hWnd != IntPtr.Zero) NativeMethods.xdo("set_window --name \"" + title.Replace("\"", "\\\"") + "\" " + hWnd);
        }

        public static ShowWindowCommands getWindowState(IntPtr hWnd) {
            if (Common.RunningOnLinux) return ShowWindowCommands.Normal;
            if (!NativeMethods.IsWindowVisible(hWnd)) return ShowWindowCommands.Hide;
            var p = new NativeMethods.WINDOWPLACEMENT { length = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT)) };
            NativeMethods.GetWindowPlacement(hWnd, ref p);
            return (ShowWindowCommands)p.showCmd;
        }

        public static void setWindowState(IntPtr hWnd, ShowWindowCommands state) {
            if (!Common.RunningOnLinux) NativeMethods.ShowWindow(hWnd, (int)state);
            else if (hWnd != IntPtr.Zero)
                NativeMethods.xdo((state == ShowWindowCommands.Hide ? "windowunmap " : state == ShowWindowCommands.ShowMinimized ? "windowminimize " : "windowmap ") + hWnd);
        }

        public static void SetWindowTopmost(IntPtr hWnd, bool topmost) {
            if (!Common.RunningOnLinux) NativeMethods.SetWindowPos(hWnd, new IntPtr(topmost ? -1 : -2), 0, 0, 0, 0, 0x0003);
            else if (hWnd != IntPtr.Zero) NativeMethods.run("wmctrl", "-i -r " + hWnd + " -b " + (topmost ? "add" : "remove") + ",above");
        }
    }

    internal static class NativeMethods {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT { public int Left, Top, Right, Bottom; }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT { public int length, flags, showCmd; public Point min, max; public RECT normal; }

        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")] public static extern bool EnumWindows(EnumWindowsProc proc, IntPtr lParam);
        [DllImport("user32.dll")] public static extern IntPtr GetShellWindow();
        [DllImport("user32.dll")] public static extern bool IsWindowVisible(IntPtr hWnd);
        [DllImport("user32.dll")] public static extern int GetWindowTextLength(IntPtr hWnd);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int max);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern bool SetWindowText(IntPtr hWnd, string text);
        [DllImport("user32.dll")] public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);
        [DllImport("user32.dll")] public static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT placement);
        [DllImport("user32.dll")] public static extern bool ShowWindow(IntPtr hWnd, int cmd);
        [DllImport("user32.dll")] public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);
        [DllImport("user32.dll")] public static extern bool SetWindowPos(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, uint flags);

        /// <summary>
        /// Output lines of the program, or none if it is missing or fails.
        /// </summary>
        public static List<string> run(string cmd, string arguments) {
            try {
                var r = Common.executeBlocking(cmd, arguments, 3000);
                return r.Item1 == 0 ? r.Item2 : new List<string>();
            } catch (Exception) {
                return new List<string>();
            }
        }

        public static List<string> xdo(string arguments) { return run("xdotool", arguments); }
    }
}
