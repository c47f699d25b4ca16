using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace LansaRio.GUI {
    public static class Tools {

        /// <summary>
        /// Item of a ComboBox showing a name for a value.
        /// </summary>
        public class ComboBoxProxy<T> {
            public T Value { get; }
            readonly string name;

            public ComboBoxProxy(string name, T value) {
                this.name = name;
                Value = value;
            }

            public override string ToString() { return name; }
        }

        [DllImport("shell32.dll")]
        static extern int SHQueryUserNotificationState(out int state);

        /// <summary>
        /// False while Windows suppresses notifications (full screen application, presentation, quiet time); always true on Linux.
        /// </summary>
        public static bool CheckIfNotificationsAllowed() {
            int state;
            return Common.RunningOnLinux || SHQueryUserNotificationState(out state) != 0 || state == 5;
        }

        public static WindowHelper.ShowWindowCommands getWindowState(IntPtr hWnd) {
            return WindowHelper.getWindowState(hWnd);
        }

        public static void setWindowState(IntPtr hWnd, WindowHelper.ShowWindowCommands state) {
            WindowHelper.setWindowState(hWnd, state);
        }

        public static Rectangle getWindowRect(IntPtr hWnd) {
            return WindowHelper.GetWindowRectangle(hWnd);
        }

        public static void MoveWindow(IntPtr hWnd, int x, int y, int width, int height) {
            if (!Common.RunningOnLinux) NativeMethods.MoveWindow(hWnd, x, y, width, height, true);
            else if (hWnd != IntPtr.Zero) NativeMethods.xdo("windowsize " + hWnd + " " + width + " " + height + " windowmove " + hWnd + " " + x + " " + y);
        }
    }
}
