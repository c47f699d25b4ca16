using r = LansaRio.Properties.Resources;
using System.Drawing;

namespace LansaRio.GUI
{
    /// <summary>
    /// <para>Class to use to add taskbar tray or taskbar integration to a .NET app.</para>
    /// </summary>
    public static class Taskbar
    {
        /// <summary>
        /// Indicates if the Taskbar is always on top
        /// </summary>
        public static bool AlwaysOnTop
        {
            get
            {
                // On Linux a fixed value is returned instead of querying the system: always on
                // top.
                if (Common.RunningOnLinux)
                {
                    return true;
                }
                return Taskbar_Windows.AlwaysOnTop;
            }
        }

        /// <summary>
        /// Indicates if the taskbar is auto-hided
        /// </summary>
        public static bool AutoHide
        {
            get
            {
                // On Linux the taskbar is reported as not auto-hidden.
                if (Common.RunningOnLinux)
                {
                    return false;
                }
                return Taskbar_Windows.AutoHide;
            }
        }

        /// <summary>
        /// Gets the rectangle representing the bounds of the Taskbar on the current display
        /// </summary>
        public static Rectangle CurrentBounds
        {
            get
            {
                if (Common.RunningOnLinux)
                {
                    // On Linux this is an empty, all-zero Rectangle, which callers should treat as
                    // no information.
                    return new Rectangle();
                }
                return Taskbar_Windows.CurrentBounds;
            }
        }

        /// <summary>
        /// Gets the rectangle representing the bounds of the Taskbar on the primary display
        /// </summary>
        public static Rectangle DisplayBounds
        {
            get
            {
                if (Common.RunningOnLinux)
                {
                    // On Linux this is also an empty, all-zero Rectangle.
                    return new Rectangle();
                }
                return Taskbar_Windows.DisplayBounds;
            }
        }

        /// <summary>
        /// <see cref="TaskbarPosition"/> of the current Taskbar
        /// </summary>
        public static TaskbarPosition Position
        {
            get
            {
                if (Common.RunningOnLinux)
                {
                    // On Linux the position is Unknown, so callers must handle it alongside the
                    // real positions.
                    return TaskbarPosition.Unknown;
                }
                return Taskbar_Windows.Position;
            }
        }
    }
}
