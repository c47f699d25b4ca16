using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LansaRio.Devices {
    public static class ScreenDevices {

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct DISPLAY_DEVICE {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceKey;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        /// <summary>
        /// Friendly names of all monitors, in the order of <see cref="Screen.AllScreens"/>.
        /// </summary>
        public static List<string> GetAllMonitorsFriendlyNames() {
            return Screen.AllScreens.Select(DeviceFriendlyName).ToList();
        }

        /// <summary>
        /// Name of the monitor (Windows: its model, Linux: its resolution) followed by the device name of the screen, e.g. "Generic PnP Monitor (\\.\DISPLAY1)".
        /// </summary>
        public static string DeviceFriendlyName(Screen screen) {
            string name = screen.Bounds.Width + "x" + screen.Bounds.Height;
            if (!Common.RunningOnLinux) {
                var dd = new DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE)) };
                if (EnumDisplayDevices(screen.DeviceName, 0, ref dd, 0))
                    name = dd.DeviceString;
            }
            return name + " (" + screen.DeviceName.Trim('\0') + ")";
        }
    }
}
