// Replacement for SharpTox.Core (not served here): a thin P/Invoke wrapper over Debian's libtoxcore (libtoxcore.so.2), with the members its caller uses.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SharpTox.Core
{
    public enum ToxKeyType { Public, Secret }
    public enum ToxConnectionStatus { None, Tcp, Udp }
    public enum ToxUserStatus { None, Away, Busy }
    public enum ToxFileKind { Data, Avatar }
    public enum ToxFileControl { Resume, Pause, Cancel }
    public enum ToxErrorBootstrap { Ok, Null, BadHost, BadPort }
    public enum ToxErrorGetPort { Ok, NotBound }
    public enum ToxErrorFileControl { Ok, FriendNotFound, FriendNotConnected, NotFound, NotPaused, Denied, AlreadyPaused, SendQ }
    public enum ToxErrorFileSend { Ok, Null, FriendNotFound, FriendNotConnected, NameTooLong, TooMany }
    public enum ToxErrorFileSendChunk { Ok, Null, FriendNotFound, FriendNotConnected, NotFound, NotTransferring, InvalidLength, SendQ, WrongPosition }
    public enum ToxErrorFriendAdd { Ok, Null, TooLong, NoMessage, OwnKey, AlreadySent, BadChecksum, SetNewNospam, Malloc }
    public enum ToxErrorFriendCustomPacket { Ok, Null, FriendNotFound, FriendNotConnected, Invalid, Empty, TooLong, SendQ }

    public class ToxKey
    {
        internal readonly byte[] Bytes;
        public ToxKeyType KeyType { get; }
        internal ToxKey(ToxKeyType type, byte[] bytes) { KeyType = type; Bytes = bytes; }
        public ToxKey(ToxKeyType type, string key) : this(type, ToxId.FromHex(key)) { }
        public string GetString() { return ToxId.ToHex(Bytes); }
        public override string ToString() { return GetString(); }
    }

    public class ToxId
    {
        internal readonly byte[] Bytes;
        internal ToxId(byte[] bytes) { Bytes = bytes; }
        public ToxId(string id) : this(FromHex(id)) { }
        public override string ToString() { return ToHex(Bytes); }
        internal static byte[] FromHex(string s) { return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray(); }
        internal static string ToHex(byte[] b) { return BitConverter.ToString(b).Replace("-", ""); }
    }

    public class ToxNode
    {
        public ToxNode(string address, int port, ToxKey publicKey) { Address = address; Port = port; PublicKey = publicKey; }
        public string Address { get; }
        public int Port { get; }
        public ToxKey PublicKey { get; }
    }

    public class ToxOptions
    {
        public ToxOptions(bool ipv6Enabled, bool udpEnabled) { Ipv6Enabled = ipv6Enabled; UdpEnabled = udpEnabled; }
        public bool Ipv6Enabled { get; }
        public bool UdpEnabled { get; }
    }

    public class ToxFileInfo
    {
        public int Number { get; internal set; }
    }

    public static class ToxEventArgs
    {
        public class ConnectionStatusEventArgs : EventArgs { public ToxConnectionStatus Status { get; internal set; } }
        public class FriendConnectionStatusEventArgs : EventArgs { public int FriendNumber { get; internal set; } public ToxConnectionStatus Status { get; internal set; } }
        public class FriendRequestEventArgs : EventArgs { public ToxKey PublicKey { get; internal set; } public string Message { get; internal set; } }
        public class StatusEventArgs : EventArgs { public int FriendNumber { get; internal set; } public ToxUserStatus Status { get; internal set; } }
        public class NameChangeEventArgs : EventArgs { public int FriendNumber { get; internal set; } public string Name { get; internal set; } }
        public class FriendMessageEventArgs : EventArgs { public int FriendNumber { get; internal set; } public string Message { get; internal set; } }
        public class FriendPacketEventArgs : EventArgs { public int FriendNumber { get; internal set; } public byte[] Data { get; internal set; } }
        public class FileSendRequestEventArgs : EventArgs { public int FriendNumber { get; internal set; } public int FileNumber { get; internal set; } public ToxFileKind FileKind { get; internal set; } public long FileSize { get; internal set; } public string FileName { get; internal set; } }
        public class FileChunkEventArgs : EventArgs { public int FriendNumber { get; internal set; } public int FileNumber { get; internal set; } public long Position { get; internal set; } public byte[] Data { get; internal set; } }
        public class FileRequestChunkEventArgs : EventArgs { public int FriendNumber { get; internal set; } public int FileNumber { get; internal set; } public long Position { get; internal set; } public int Length { get; internal set; } }
        public class FileControlEventArgs : EventArgs { public int FriendNumber { get; internal set; } public int FileNumber { get; internal set; } public ToxFileControl Control { get; internal set; } }
    }

    public class Tox : IDisposable
    {
        private const string Lib = "libtoxcore.so.2";
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void ConnCb(IntPtr t, int status, IntPtr u);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void FriendIntCb(IntPtr t, uint friend, int value, IntPtr u);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void FriendDataCb(IntPtr t, uint friend, IntPtr data, UIntPtr len, IntPtr u);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void RequestCb(IntPtr t, IntPtr key, IntPtr msg, UIntPtr len, IntPtr u);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void MessageCb(IntPtr t, uint friend, int type, IntPtr msg, UIntPtr len, IntPtr u);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void FileRecvCb(IntPtr t, uint friend, uint file, uint kind, ulong size, IntPtr name, UIntPtr len, IntPtr u);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void FileChunkCb(IntPtr t, uint friend, uint file, ulong pos, IntPtr data, UIntPtr len, IntPtr u);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void ChunkRequestCb(IntPtr t, uint friend, uint file, ulong pos, UIntPtr len, IntPtr u);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void FileControlCb(IntPtr t, uint friend, uint file, int control, IntPtr u);

        [DllImport(Lib)] private static extern IntPtr tox_options_new(out int err);
        [DllImport(Lib)] private static extern void tox_options_free(IntPtr o);
        [DllImport(Lib)] private static extern void tox_options_set_ipv6_enabled(IntPtr o, [MarshalAs(UnmanagedType.I1)] bool v);
        [DllImport(Lib)] private static extern void tox_options_set_udp_enabled(IntPtr o, [MarshalAs(UnmanagedType.I1)] bool v);
        [DllImport(Lib)] private static extern void tox_options_set_local_discovery_enabled(IntPtr o, [MarshalAs(UnmanagedType.I1)] bool v);
        [DllImport(Lib)] private static extern void tox_self_get_dht_id(IntPtr t, byte[] k);
        [DllImport(Lib)] private static extern ushort tox_self_get_udp_port(IntPtr t, out ToxErrorGetPort err);
        [DllImport(Lib)] private static extern void tox_options_set_savedata_type(IntPtr o, int type);
        [DllImport(Lib)] private static extern void tox_options_set_savedata_data(IntPtr o, IntPtr data, UIntPtr len);
        [DllImport(Lib)] private static extern IntPtr tox_new(IntPtr o, out int err);
        [DllImport(Lib)] private static extern void tox_kill(IntPtr t);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_bootstrap(IntPtr t, string host, ushort port, byte[] key, out ToxErrorBootstrap err);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_add_tcp_relay(IntPtr t, string host, ushort port, byte[] key, out ToxErrorBootstrap err);
        [DllImport(Lib)] private static extern int tox_self_get_connection_status(IntPtr t);
        [DllImport(Lib)] private static extern uint tox_iteration_interval(IntPtr t);
        [DllImport(Lib)] private static extern void tox_iterate(IntPtr t, IntPtr u);
        [DllImport(Lib)] private static extern void tox_self_get_address(IntPtr t, byte[] a);
        [DllImport(Lib)] private static extern void tox_self_get_secret_key(IntPtr t, byte[] k);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_self_set_name(IntPtr t, byte[] n, UIntPtr len, out int err);
        [DllImport(Lib)] private static extern UIntPtr tox_self_get_name_size(IntPtr t);
        [DllImport(Lib)] private static extern void tox_self_get_name(IntPtr t, byte[] n);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_self_set_status_message(IntPtr t, byte[] n, UIntPtr len, out int err);
        [DllImport(Lib)] private static extern UIntPtr tox_self_get_status_message_size(IntPtr t);
        [DllImport(Lib)] private static extern void tox_self_get_status_message(IntPtr t, byte[] n);
        [DllImport(Lib)] private static extern uint tox_friend_add(IntPtr t, byte[] address, byte[] msg, UIntPtr len, out ToxErrorFriendAdd err);
        [DllImport(Lib)] private static extern uint tox_friend_add_norequest(IntPtr t, byte[] key, out ToxErrorFriendAdd err);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_friend_delete(IntPtr t, uint friend, out int err);
        [DllImport(Lib)] private static extern uint tox_friend_by_public_key(IntPtr t, byte[] key, out int err);
        [DllImport(Lib)] private static extern UIntPtr tox_self_get_friend_list_size(IntPtr t);
        [DllImport(Lib)] private static extern void tox_self_get_friend_list(IntPtr t, uint[] list);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_friend_get_public_key(IntPtr t, uint friend, byte[] key, out int err);
        [DllImport(Lib)] private static extern UIntPtr tox_friend_get_name_size(IntPtr t, uint friend, out int err);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_friend_get_name(IntPtr t, uint friend, byte[] n, out int err);
        [DllImport(Lib)] private static extern UIntPtr tox_friend_get_status_message_size(IntPtr t, uint friend, out int err);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_friend_get_status_message(IntPtr t, uint friend, byte[] n, out int err);
        [DllImport(Lib)] private static extern int tox_friend_get_status(IntPtr t, uint friend, out int err);
        [DllImport(Lib)] private static extern int tox_friend_get_connection_status(IntPtr t, uint friend, out int err);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_friend_send_lossless_packet(IntPtr t, uint friend, byte[] data, UIntPtr len, out ToxErrorFriendCustomPacket err);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_file_control(IntPtr t, uint friend, uint file, ToxFileControl c, out ToxErrorFileControl err);
        [DllImport(Lib)] private static extern uint tox_file_send(IntPtr t, uint friend, uint kind, ulong size, IntPtr fileId, byte[] name, UIntPtr len, out ToxErrorFileSend err);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] private static extern bool tox_file_send_chunk(IntPtr t, uint friend, uint file, ulong pos, byte[] data, UIntPtr len, out ToxErrorFileSendChunk err);
        [DllImport(Lib)] private static extern void tox_callback_self_connection_status(IntPtr t, ConnCb cb);
        [DllImport(Lib)] private static extern void tox_callback_friend_connection_status(IntPtr t, FriendIntCb cb);
        [DllImport(Lib)] private static extern void tox_callback_friend_status(IntPtr t, FriendIntCb cb);
        [DllImport(Lib)] private static extern void tox_callback_friend_name(IntPtr t, FriendDataCb cb);
        [DllImport(Lib)] private static extern void tox_callback_friend_request(IntPtr t, RequestCb cb);
        [DllImport(Lib)] private static extern void tox_callback_friend_message(IntPtr t, MessageCb cb);
        [DllImport(Lib)] private static extern void tox_callback_friend_lossless_packet(IntPtr t, FriendDataCb cb);
        [DllImport(Lib)] private static extern void tox_callback_friend_lossy_packet(IntPtr t, FriendDataCb cb);
        [DllImport(Lib)] private static extern void tox_callback_file_recv(IntPtr t, FileRecvCb cb);
        [DllImport(Lib)] private static extern void tox_callback_file_recv_chunk(IntPtr t, FileChunkCb cb);
        [DllImport(Lib)] private static extern void tox_callback_file_chunk_request(IntPtr t, ChunkRequestCb cb);
        [DllImport(Lib)] private static extern void tox_callback_file_recv_control(IntPtr t, FileControlCb cb);

        public event EventHandler<ToxEventArgs.ConnectionStatusEventArgs> OnConnectionStatusChanged;
        public event EventHandler<ToxEventArgs.FriendConnectionStatusEventArgs> OnFriendConnectionStatusChanged;
        public event EventHandler<ToxEventArgs.FriendRequestEventArgs> OnFriendRequestReceived;
        public event EventHandler<ToxEventArgs.StatusEventArgs> OnFriendStatusChanged;
        public event EventHandler<ToxEventArgs.NameChangeEventArgs> OnFriendNameChanged;
        public event EventHandler<ToxEventArgs.FriendMessageEventArgs> OnFriendMessageReceived;
        public event EventHandler<ToxEventArgs.FriendPacketEventArgs> OnFriendLosslessPacketReceived;
        public event EventHandler<ToxEventArgs.FriendPacketEventArgs> OnFriendLossyPacketReceived;
        public event EventHandler<ToxEventArgs.FileSendRequestEventArgs> OnFileSendRequestReceived;
        public event EventHandler<ToxEventArgs.FileChunkEventArgs> OnFileChunkReceived;
        public event EventHandler<ToxEventArgs.FileRequestChunkEventArgs> OnFileChunkRequested;
        public event EventHandler<ToxEventArgs.FileControlEventArgs> OnFileControlReceived;

        private IntPtr tox;
        private readonly object sync = new object();
        private readonly Delegate[] callbacks;
        private Thread loop;
        private volatile bool running, killOnExit;

        private static byte[] bytes(IntPtr p, UIntPtr len)
        {
            var b = new byte[(int)len];
            if (b.Length > 0) Marshal.Copy(p, b, 0, b.Length);
            return b;
        }

        private static string utf8(IntPtr p, UIntPtr len) { return Encoding.UTF8.GetString(bytes(p, len)); }

        public Tox(ToxOptions options, ToxKey secretKey)
        {
            int err;
            IntPtr opt = tox_options_new(out err), key = IntPtr.Zero;
            try {
                tox_options_set_ipv6_enabled(opt, options.Ipv6Enabled);
                tox_options_set_udp_enabled(opt, options.UdpEnabled);
                tox_options_set_local_discovery_enabled(opt, false); // no LAN broadcasts: runs here only reach the bootstrap node they are given
                if (secretKey != null) {
                    key = Marshal.AllocHGlobal(secretKey.Bytes.Length);
                    Marshal.Copy(secretKey.Bytes, 0, key, secretKey.Bytes.Length);
                    tox_options_set_savedata_type(opt, 2); // TOX_SAVEDATA_TYPE_SECRET_KEY
                    tox_options_set_savedata_data(opt, key, (UIntPtr)secretKey.Bytes.Length);
                }
                tox = tox_new(opt, out err);
            } finally {
                tox_options_free(opt);
                if (key != IntPtr.Zero) Marshal.FreeHGlobal(key);
            }
            if (tox == IntPtr.Zero) throw new Exception("Could not create tox instance, error " + err);

            ConnCb conn = (t, s, u) => OnConnectionStatusChanged?.Invoke(this, new ToxEventArgs.ConnectionStatusEventArgs { Status = (ToxConnectionStatus)s });
            FriendIntCb friendConn = (t, f, s, u) => OnFriendConnectionStatusChanged?.Invoke(this, new ToxEventArgs.FriendConnectionStatusEventArgs { FriendNumber = (int)f, Status = (ToxConnectionStatus)s });
            FriendIntCb status = (t, f, s, u) => OnFriendStatusChanged?.Invoke(this, new ToxEventArgs.StatusEventArgs { FriendNumber = (int)f, Status = (ToxUserStatus)s });
            FriendDataCb name = (t, f, d, l, u) => OnFriendNameChanged?.Invoke(this, new ToxEventArgs.NameChangeEventArgs { FriendNumber = (int)f, Name = utf8(d, l) });
            RequestCb request = (t, k, m, l, u) => OnFriendRequestReceived?.Invoke(this, new ToxEventArgs.FriendRequestEventArgs { PublicKey = new ToxKey(ToxKeyType.Public, bytes(k, (UIntPtr)32)), Message = utf8(m, l) });
            MessageCb message = (t, f, ty, m, l, u) => OnFriendMessageReceived?.Invoke(this, new ToxEventArgs.FriendMessageEventArgs { FriendNumber = (int)f, Message = utf8(m, l) });
            FriendDataCb lossless = (t, f, d, l, u) => OnFriendLosslessPacketReceived?.Invoke(this, new ToxEventArgs.FriendPacketEventArgs { FriendNumber = (int)f, Data = bytes(d, l) });
            FriendDataCb lossy = (t, f, d, l, u) => OnFriendLossyPacketReceived?.Invoke(this, new ToxEventArgs.FriendPacketEventArgs { FriendNumber = (int)f, Data = bytes(d, l) });
            FileRecvCb recv = (t, f, n, k, s, d, l, u) => OnFileSendRequestReceived?.Invoke(this, new ToxEventArgs.FileSendRequestEventArgs { FriendNumber = (int)f, FileNumber = (int)n, FileKind = (ToxFileKind)k, FileSize = (long)s, FileName = utf8(d, l) });
            FileChunkCb chunk = (t, f, n, p, d, l, u) => OnFileChunkReceived?.Invoke(this, new ToxEventArgs.FileChunkEventArgs { FriendNumber = (int)f, FileNumber = (int)n, Position = (long)p, Data = bytes(d, l) });
            ChunkRequestCb chunkRequest = (t, f, n, p, l, u) => OnFileChunkRequested?.Invoke(this, new ToxEventArgs.FileRequestChunkEventArgs { FriendNumber = (int)f, FileNumber = (int)n, Position = (long)p, Length = (int)l });
            FileControlCb control = (t, f, n, c, u) => OnFileControlReceived?.Invoke(this, new ToxEventArgs.FileControlEventArgs { FriendNumber = (int)f, FileNumber = (int)n, Control = (ToxFileControl)c });
            callbacks = new Delegate[] { conn, friendConn, status, name, request, message, lossless, lossy, recv, chunk, chunkRequest, control };
            tox_callback_self_connection_status(tox, conn);
            tox_callback_friend_connection_status(tox, friendConn);
            tox_callback_friend_status(tox, status);
            tox_callback_friend_name(tox, name);
            tox_callback_friend_request(tox, request);
            tox_callback_friend_message(tox, message);
            tox_callback_friend_lossless_packet(tox, lossless);
            tox_callback_friend_lossy_packet(tox, lossy);
            tox_callback_file_recv(tox, recv);
            tox_callback_file_recv_chunk(tox, chunk);
            tox_callback_file_chunk_request(tox, chunkRequest);
            tox_callback_file_recv_control(tox, control);
        }

        public bool IsConnected { get { lock (sync) return tox_self_get_connection_status(tox) != 0; } }

        public ToxId Id { get { var a = new byte[38]; lock (sync) tox_self_get_address(tox, a); return new ToxId(a); } }

        public ToxKey DhtId { get { var k = new byte[32]; lock (sync) tox_self_get_dht_id(tox, k); return new ToxKey(ToxKeyType.Public, k); } }

        public int GetUdpPort(out ToxErrorGetPort error) { lock (sync) return tox_self_get_udp_port(tox, out error); }

        public ToxKey GetPrivateKey() { var k = new byte[32]; lock (sync) tox_self_get_secret_key(tox, k); return new ToxKey(ToxKeyType.Secret, k); }

        public string Name {
            get { lock (sync) { var b = new byte[(int)tox_self_get_name_size(tox)]; tox_self_get_name(tox, b); return Encoding.UTF8.GetString(b); } }
            set { var b = Encoding.UTF8.GetBytes(value ?? ""); int e; lock (sync) tox_self_set_name(tox, b, (UIntPtr)b.Length, out e); }
        }

        public string StatusMessage {
            get { lock (sync) { var b = new byte[(int)tox_self_get_status_message_size(tox)]; tox_self_get_status_message(tox, b); return Encoding.UTF8.GetString(b); } }
            set { var b = Encoding.UTF8.GetBytes(value ?? ""); int e; lock (sync) tox_self_set_status_message(tox, b, (UIntPtr)b.Length, out e); }
        }

        public int[] Friends { get { lock (sync) { var l = new uint[(int)tox_self_get_friend_list_size(tox)]; tox_self_get_friend_list(tox, l); return l.Select(f => (int)f).ToArray(); } } }

        public bool Bootstrap(ToxNode node, out ToxErrorBootstrap error) { lock (sync) return tox_bootstrap(tox, node.Address, (ushort)node.Port, node.PublicKey.Bytes, out error); }

        public bool AddTcpRelay(ToxNode node) { ToxErrorBootstrap e; lock (sync) return tox_add_tcp_relay(tox, node.Address, (ushort)node.Port, node.PublicKey.Bytes, out e); }

        public int AddFriend(ToxId id, string message, out ToxErrorFriendAdd error)
        {
            var m = Encoding.UTF8.GetBytes(message);
            lock (sync) return (int)tox_friend_add(tox, id.Bytes, m, (UIntPtr)m.Length, out error);
        }

        public int AddFriendNoRequest(ToxKey publicKey, out ToxErrorFriendAdd error) { lock (sync) return (int)tox_friend_add_norequest(tox, publicKey.Bytes, out error); }

        public int AddFriendNoRequest(ToxKey publicKey) { ToxErrorFriendAdd e; return AddFriendNoRequest(publicKey, out e); }

        public bool DeleteFriend(int friendNumber) { int e; lock (sync) return tox_friend_delete(tox, (uint)friendNumber, out e); }

        public int GetFriendByPublicKey(ToxKey publicKey) { int e; lock (sync) return (int)tox_friend_by_public_key(tox, publicKey.Bytes, out e); }

        public ToxKey GetFriendPublicKey(int friendNumber) { var k = new byte[32]; int e; lock (sync) tox_friend_get_public_key(tox, (uint)friendNumber, k, out e); return new ToxKey(ToxKeyType.Public, k); }

        public string GetFriendName(int friendNumber)
        {
            int e;
            lock (sync) { var b = new byte[(int)tox_friend_get_name_size(tox, (uint)friendNumber, out e)]; tox_friend_get_name(tox, (uint)friendNumber, b, out e); return Encoding.UTF8.GetString(b); }
        }

        public string GetFriendStatusMessage(int friendNumber)
        {
            int e;
            lock (sync) { var b = new byte[(int)tox_friend_get_status_message_size(tox, (uint)friendNumber, out e)]; tox_friend_get_status_message(tox, (uint)friendNumber, b, out e); return Encoding.UTF8.GetString(b); }
        }

        public ToxUserStatus GetFriendStatus(int friendNumber) { int e; lock (sync) return (ToxUserStatus)tox_friend_get_status(tox, (uint)friendNumber, out e); }

        public ToxConnectionStatus GetFriendConnectionStatus(int friendNumber) { int e; lock (sync) return (ToxConnectionStatus)tox_friend_get_connection_status(tox, (uint)friendNumber, out e); }

        public bool FriendSendLosslessPacket(int friendNumber, byte[] data, out ToxErrorFriendCustomPacket error) { lock (sync) return tox_friend_send_lossless_packet(tox, (uint)friendNumber, data, (UIntPtr)data.Length, out error); }

        public ToxFileInfo FileSend(int friendNumber, ToxFileKind kind, long fileSize, string fileName, out ToxErrorFileSend error)
        {
            var n = Encoding.UTF8.GetBytes(fileName);
            lock (sync) return new ToxFileInfo { Number = (int)tox_file_send(tox, (uint)friendNumber, (uint)kind, (ulong)fileSize, IntPtr.Zero, n, (UIntPtr)n.Length, out error) };
        }

        public bool FileControl(int friendNumber, int fileNumber, ToxFileControl control, out ToxErrorFileControl error) { lock (sync) return tox_file_control(tox, (uint)friendNumber, (uint)fileNumber, control, out error); }

        public bool FileSendChunk(int friendNumber, int fileNumber, long position, byte[] data, out ToxErrorFileSendChunk error) { lock (sync) return tox_file_send_chunk(tox, (uint)friendNumber, (uint)fileNumber, (ulong)position, data, (UIntPtr)data.Length, out error); }

        public bool FileSendChunk(int friendNumber, int fileNumber, long position, byte[] data) { ToxErrorFileSendChunk e; return FileSendChunk(friendNumber, fileNumber, position, data, out e); }

        public void Start()
        {
            if (running) return;
            running = true;
            loop = new Thread(() => {
                while (running) {
                    uint wait;
                    lock (sync) { tox_iterate(tox, IntPtr.Zero); wait = tox_iteration_interval(tox); }
                    Thread.Sleep((int)wait);
                }
                if (killOnExit) kill();
            }) { IsBackground = true, Name = "Tox loop" };
            loop.Start();
        }

        public void Dispose()
        {
            running = false;
            if (loop == Thread.CurrentThread) { killOnExit = true; return; }
            loop?.Join();
            kill();
        }

        private void kill()
        {
            lock (sync) {
                if (tox != IntPtr.Zero) tox_kill(tox);
                tox = IntPtr.Zero;
            }
            GC.KeepAlive(callbacks);
        }
    }
}
