using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace TeltaVo.Plugins
{
    /// <summary>
    /// Slave connection to MPC-HC / MPC-BE: the player is started with "/slave ReceiverHandle",
    /// reports its window with CMD_CONNECT and takes commands as WM_COPYDATA messages (MPC's
    /// MpcApi). Must be created on a thread with a message loop.
    /// </summary>
    public class MpcHcRemote : NativeWindow, IDisposable
    {
        private const int WM_COPYDATA = 0x004A;
        private const uint CMD_CONNECT = 0x50000000;
        private const uint CMD_OPENFILE = 0xA0000000;
        private const uint CMD_STOP = 0xA0000001;
        private const uint CMD_OPENFILE_DUB = 0xA0000006;
        private const uint CMD_GETCURRENTPOSITION = 0xA0003004;
        private const uint CMD_CLOSEAPP = 0xA0004006;
        private const uint CMD_OSDSHOWMESSAGE = 0xA0005000;
        private const int OSD_MSG_MAX = 128;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public UIntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Raised when the player has reported its window
        /// </summary>
        public event EventHandler EstablishedConnection;

        private IntPtr playerHandle = IntPtr.Zero;

        /// <summary>
        /// Handle of the window that receives the player's messages
        /// </summary>
        public int ReceiverHandle
        {
            get { return Handle.ToInt32(); }
        }

        public MpcHcRemote()
        {
            CreateHandle(new CreateParams { Caption = "" });
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                if ((uint)cds.dwData.ToUInt64() == CMD_CONNECT)
                {
                    string param = Marshal.PtrToStringUni(cds.lpData, cds.cbData / 2).TrimEnd('\0');
                    playerHandle = new IntPtr(long.Parse(param));
                    if (EstablishedConnection != null)
                        EstablishedConnection(this, EventArgs.Empty);
                }
                m.Result = new IntPtr(1);
                return;
            }
            base.WndProc(ref m);
        }

        private void send(uint command, byte[] data)
        {
            if (playerHandle == IntPtr.Zero)
                return;
            GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                COPYDATASTRUCT cds = new COPYDATASTRUCT { dwData = new UIntPtr(command), cbData = data.Length, lpData = pin.AddrOfPinnedObject() };
                SendMessage(playerHandle, WM_COPYDATA, Handle, ref cds);
            }
            finally
            {
                pin.Free();
            }
        }

        private void send(uint command, string param = "")
        {
            send(command, Encoding.Unicode.GetBytes(param + "\0"));
        }

        public void OpenFile(string url)
        {
            send(CMD_OPENFILE, url);
        }

        /// <summary>
        /// Opens "videoUrl|audioUrl" (MPC-BE)
        /// </summary>
        public void OpenFileWithAudio(string urls)
        {
            send(CMD_OPENFILE_DUB, urls);
        }

        public void StopPlayback()
        {
            send(CMD_STOP);
        }

        public void CloseApplication()
        {
            send(CMD_CLOSEAPP);
        }

        public void AskForPosition()
        {
            send(CMD_GETCURRENTPOSITION);
        }

        /// <summary>
        /// Shows the text in the player's OSD (top left) for duration milliseconds
        /// </summary>
        public void ShowOsdText(string text, int duration)
        {
            // MPC_OSDDATA: int position, int duration, WCHAR text[OSD_MSG_MAX]
            byte[] data = new byte[8 + OSD_MSG_MAX * 2];
            BitConverter.GetBytes(1).CopyTo(data, 0);
            BitConverter.GetBytes(duration).CopyTo(data, 4);
            if (text.Length >= OSD_MSG_MAX)
                text = text.Substring(0, OSD_MSG_MAX - 1);
            Encoding.Unicode.GetBytes(text).CopyTo(data, 8);
            send(CMD_OSDSHOWMESSAGE, data);
        }

        public void Dispose()
        {
            DestroyHandle();
        }
    }
}
