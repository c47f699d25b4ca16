using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace LansaRio.GUI {
    public enum TaskbarPosition { Unknown = -1, Left, Top, Right, Bottom }

    /// <summary>
    /// The Windows taskbar, read through SHAppBarMessage.
    /// </summary>
    public static class Taskbar_Windows {

        [StructLayout(LayoutKind.Sequential)]
        struct APPBARDATA { public int cbSize; public IntPtr hWnd; public uint uCallbackMessage; public uint uEdge; public NativeMethods.RECT rc; public IntPtr lParam; }

        [DllImport("shell32.dll")]
        static extern IntPtr SHAppBarMessage(uint message, ref APPBARDATA data);

        [DllImport("user32.dll")]
        static extern IntPtr FindWindow(string className, string windowName);

        static APPBARDATA query(uint message) {
            var data = new APPBARDATA { cbSize = Marshal.SizeOf(typeof(APPBARDATA)), hWnd = FindWindow("Shell_TrayWnd", null) };
            data.lParam = SHAppBarMessage(message, ref data);
            return data;
        }

        static int State { get { return query(4).lParam.ToInt32(); } }

        public static bool AutoHide { get { return (State & 1) != 0; } }

        public static bool AlwaysOnTop { get { return (State & 2) != 0; } }

        /// <summary>
        /// Where the taskbar window is right now (mostly off screen while auto-hidden).
        /// </summary>
        public static Rectangle CurrentBounds { get { return WindowHelper.GetWindowRectangle(FindWindow("Shell_TrayWnd", null)); } }

        /// <summary>
        /// Where the taskbar is shown on the display.
        /// </summary>
        public static Rectangle DisplayBounds { get { var r = query(5).rc; return Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom); } }

        public static TaskbarPosition Position {
            get { var d = query(5); return d.lParam == IntPtr.Zero ? TaskbarPosition.Unknown : (TaskbarPosition)d.uEdge; }
        }
    }
}
