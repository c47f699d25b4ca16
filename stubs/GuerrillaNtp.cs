// Replacement for GuerrillaNtp's NtpClient (not served here): a small SNTP client stand-in written from its caller.
using System;
using System.Net;
using System.Net.Sockets;

namespace GuerrillaNtp
{
    public class NtpPacket
    {
        public TimeSpan CorrectionOffset { get; internal set; }
    }

    public class NtpClient : IDisposable
    {
        private readonly UdpClient udp;
        private readonly string host;
        private readonly int port;

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(1);

        public NtpClient(string host, int port)
        {
            this.host = host;
            this.port = port;
            udp = new UdpClient();
        }

        private static DateTime read(byte[] b, int o)
        {
            ulong sec = (ulong)b[o] << 24 | (ulong)b[o + 1] << 16 | (ulong)b[o + 2] << 8 | b[o + 3];
            ulong frac = (ulong)b[o + 4] << 24 | (ulong)b[o + 5] << 16 | (ulong)b[o + 6] << 8 | b[o + 7];
            return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks((long)(sec * TimeSpan.TicksPerSecond + (frac * TimeSpan.TicksPerSecond >> 32)));
        }

        public NtpPacket Query()
        {
            udp.Client.ReceiveTimeout = (int)Timeout.TotalMilliseconds;
            var req = new byte[48];
            req[0] = 0x23; // version 4, client mode
            udp.Connect(host, port);
            var t1 = DateTime.UtcNow;
            udp.Send(req, req.Length);
            IPEndPoint ep = null;
            var res = udp.Receive(ref ep);
            var t4 = DateTime.UtcNow;
            if (res.Length < 48) throw new InvalidOperationException("Short NTP reply");
            var t2 = read(res, 32);
            var t3 = read(res, 40);
            return new NtpPacket { CorrectionOffset = new TimeSpan(((t2 - t1) + (t3 - t4)).Ticks / 2) };
        }

        public void Dispose() { udp.Close(); }
    }
}
