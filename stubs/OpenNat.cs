// Stand-in for Open.NAT (not served here; needs a UPnP router these machines lack): discovery finds no device and ends when the given CancellationTokenSource cancels.
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Open.Nat
{
    public enum PortMapper { Pmp = 1, Upnp = 2 }

    public enum Protocol { Tcp, Udp }

    public class Mapping
    {
        public Protocol Protocol { get; }
        public int PrivatePort { get; }
        public int PublicPort { get; }
        public string Description { get; }

        public Mapping(Protocol protocol, int privatePort, int publicPort, string description = null)
        {
            Protocol = protocol;
            PrivatePort = privatePort;
            PublicPort = publicPort;
            Description = description;
        }

        public bool IsExpired() { return false; }
    }

    public abstract class NatDevice
    {
        public abstract Task<IEnumerable<Mapping>> GetAllMappingsAsync();
        public abstract Task CreatePortMapAsync(Mapping mapping);
        public abstract Task DeletePortMapAsync(Mapping mapping);
        public abstract Task<IPAddress> GetExternalIPAsync();
    }

    public class NatDiscoverer
    {
        public async Task<NatDevice> DiscoverDeviceAsync(PortMapper portMapper, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(Timeout.Infinite, cancellationTokenSource.Token);
            return null;
        }
    }
}
