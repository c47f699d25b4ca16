using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LansaRio.GUI {
    /// <summary>
    /// A double-buffered <see cref="TreeView"/>, which does not flicker while updating.
    /// </summary>
    public class FlickerFreeTreeView : TreeView {

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public FlickerFreeTreeView() {
            DoubleBuffered = true;
        }

        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            // TVM_SETEXTENDEDSTYLE with TVS_EX_DOUBLEBUFFER
            if (!Common.RunningOnLinux)
                SendMessage(Handle, 0x112C, (IntPtr)4, (IntPtr)4);
        }
    }
}
