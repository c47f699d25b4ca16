// Stand-in for Gma.System.MouseKeyHook (not served here; system-wide hooks are a Windows facility): raises the events for input reaching this program's own windows, through an Application message filter.
using System;
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook
{
    public class MouseEventExtArgs : MouseEventArgs
    {
        public MouseEventExtArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta) { }
    }

    public interface IKeyboardMouseEvents : IDisposable
    {
        event KeyEventHandler KeyDown;
        event KeyEventHandler KeyUp;
        event MouseEventHandler MouseMove;
        event MouseEventHandler MouseDown;
        event EventHandler<MouseEventExtArgs> MouseMoveExt;
    }

    public static class Hook
    {
        public static IKeyboardMouseEvents GlobalEvents() { return new AppEvents(); }

        private class AppEvents : IKeyboardMouseEvents, IMessageFilter
        {
            public event KeyEventHandler KeyDown;
            public event KeyEventHandler KeyUp;
            public event MouseEventHandler MouseMove;
            public event MouseEventHandler MouseDown;
            public event EventHandler<MouseEventExtArgs> MouseMoveExt;

            public AppEvents() { Application.AddMessageFilter(this); }

            public bool PreFilterMessage(ref Message m)
            {
                var p = Cursor.Position;
                switch (m.Msg) {
                    case 0x100: case 0x104: // WM_KEYDOWN, WM_SYSKEYDOWN
                    case 0x101: case 0x105: // WM_KEYUP, WM_SYSKEYUP
                        var k = new KeyEventArgs((Keys)(m.WParam.ToInt64() & 0xFFFF) | Control.ModifierKeys);
                        ((m.Msg & 1) == 0 ? KeyDown : KeyUp)?.Invoke(this, k);
                        return k.Handled || k.SuppressKeyPress;
                    case 0x200: // WM_MOUSEMOVE
                        MouseMove?.Invoke(this, new MouseEventArgs(Control.MouseButtons, 0, p.X, p.Y, 0));
                        MouseMoveExt?.Invoke(this, new MouseEventExtArgs(Control.MouseButtons, 0, p.X, p.Y, 0));
                        break;
                    case 0x201: case 0x204: case 0x207: case 0x20B: // WM_LBUTTONDOWN, WM_RBUTTONDOWN, WM_MBUTTONDOWN, WM_XBUTTONDOWN
                        var b = m.Msg == 0x201 ? MouseButtons.Left : m.Msg == 0x204 ? MouseButtons.Right : m.Msg == 0x207 ? MouseButtons.Middle : MouseButtons.XButton1;
                        MouseDown?.Invoke(this, new MouseEventArgs(b, 1, p.X, p.Y, 0));
                        break;
                }
                return false;
            }

            public void Dispose() { Application.RemoveMessageFilter(this); }
        }
    }
}
