/*
 * Wraps Open.Nat UPnP port mapping and HtmlAgilityPack meta-tag scraping in blocking static
 * helpers. Each UPnP method first gets a router device from getUPNP_Device, which keeps the device
 * it finds in a static field. It then runs the async Open.Nat call on a pool task and waits at
 * most the timeout for it. Failures go to the writeToConsole callback, which defaults to
 * MainController.writeDebug, instead of being thrown. The HTML helpers turn meta elements into
 * dictionaries that map an attribute value to every content value seen for it, and
 * StreamInfoFactory reads these to describe streams.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.ServiceModel;
using LansaRio.Net;
using System.Threading.Tasks;
using Open.Nat;
using LansaRio;
using HtmlAgilityPack;

namespace TeltaVo.Controller.Tools
{
    public static class NetworkTools
    {
        /// <summary>
        /// Shared by every UPnP method here. It stays null until a discovery succeeds, so a failed
        /// discovery is retried on the next call.
        /// </summary>
        private static NatDevice natDevice = null;
        public static NatDevice getUPNP_Device(int timeout = 1000, Action<string> writeToConsole = null)
        {
            // Once a device has been found, later calls skip discovery and ignore both timeout and
            // writeToConsole.
            if (natDevice != null) {
                return natDevice;
            }
            if (writeToConsole == null) writeToConsole = (s) => MainController.writeDebug("NetworkTools.getUPNP_Device", s);

            NatDevice device = null;
            writeToConsole("try to find upnp device");
            // The same timeout is used three ways: for the cancellation source, the inner wait and
            // the outer wait. If the outer wait runs out first, this returns null while the task
            // may still finish and fill natDevice for a later call.
            Task.Run(() => {
                try {
                    NatDiscoverer disc = new NatDiscoverer();
                    var cts = new CancellationTokenSource(timeout);
                    var discoverTask = disc.DiscoverDeviceAsync(PortMapper.Upnp, cts);
                    if (!discoverTask.Wait(timeout)) {
                        writeToConsole("No upnp device found before timing out");
                        return;
                    }
                    device = discoverTask.Result;
                } catch (Exception e) {
                    writeToConsole("No upnp device found: " + e.Message);
                    return;
                }
                if (device == null) {
                    writeToConsole("No UPNP device found");
                } else {
                    writeToConsole("UPNP device found");
                }
                // A null result is stored too, which leaves the cache empty.
                natDevice = device;
            }).Wait(timeout);

            return device;
        }

        public static List<Mapping> getUPNP_Entries(int timeout = 1000, Action<string> writeToConsole = null)
        {
            if (writeToConsole == null) writeToConsole = (s) => MainController.writeDebug("NetworkTools.getUPNP_Entries", s);

            // Device discovery uses its own fixed 1000 ms limit and default logger, whatever
            // timeout this call was given.
            var device = getUPNP_Device(1000, null);
            if (device == null) {
                return null;
            }

            List<Mapping> mappings = null;
            Task.Run(() => {
                try {
                    // Reading task.Result blocks until the listing completes, whatever the inner
                    // wait returned. The outer Wait is what limits how long the caller is held.
                    var task = device.GetAllMappingsAsync();
                    task.Wait(timeout);
                    if (task.Result == null) {
                        return;
                    }
                    // Materialised into a List so the caller gets a plain collection that is
                    // independent of the task.
                    mappings = task.Result.ToList();
                } catch (Exception e) {
                    writeToConsole("Could not list UPnP entries: " + e.Message);
                }
            }).Wait(timeout);

            // Null means no device, a failed listing, or an outer wait that expired before the
            // task set the value.
            return mappings;
        }

        public static bool createUPNP_Entry(string entryName, int privatePort, int publicPort, bool useTCP_Protocol = true, int timeout = 1000, Action<string> writeToConsole = null)
        {
            if (writeToConsole == null) writeToConsole = (s) => MainController.writeDebug("NetworkTools.createUPNP_Entry", s);

            var device = getUPNP_Device(1000, null);
            if (device == null) {
                return false;
            }
            // If the mappings cannot be read, nothing is created and false is returned.
            var entries = getUPNP_Entries(timeout, writeToConsole);
            if (entries == null) {
                return false;
            }
            // A live mapping with the same private and public ports counts as already present,
            // whatever its protocol or name. For example, asking for 8080→8080 when an unexpired
            // 8080→8080 UDP entry exists returns true without adding a TCP entry.
            foreach (var e in entries) {
                if (e.PrivatePort == privatePort && e.PublicPort == publicPort && !e.IsExpired()) {
                    writeToConsole("UPNP Entry already set, everything is fine");
                    return true;
                }
            }
            // Written from the pool task. Only an inner timeout or an exception clears it.
            bool success = true;
            Task.Run(() => {
                try {
                    var addEntryTask = device.CreatePortMapAsync(new Mapping((useTCP_Protocol ? Protocol.Tcp : Protocol.Udp), privatePort, publicPort, entryName));
                    if (!addEntryTask.Wait(timeout)) {
                        writeToConsole("UPNP entry could not be set bfore timing out, maybe upnp is not activated in router");
                        success = false;
                    }
                } catch (Exception e) {
                    writeToConsole("UPNP entry could not be set: " + e.Message);
                    success = false;
                }
            }).Wait(timeout);

            return success;
        }

        public static void removeUPNP_Entry(int privatePort, int publicPort, bool useTCP_Protocol = true, int timeout = 1000, Action<string> writeToConsole = null)
        {
            if (writeToConsole == null) writeToConsole = (s) => MainController.writeDebug("NetworkTools.removeUPNP_Entry", s);

            writeToConsole("preparing to remove UPnP entry");
            var device = getUPNP_Device(1000, null);
            if (device == null) {
                return;
            }
            bool success = true;
            Task.Run(() => {
                // The mapping is identified by protocol and both ports. No description is passed
                // for removal.
                var task = device.DeletePortMapAsync(new Mapping((useTCP_Protocol ? Protocol.Tcp : Protocol.Udp), privatePort, publicPort));
                try {
                    if (!task.Wait(timeout)) {
                        writeToConsole("UPnP entry could not be removed");
                        success = false;
                    }
                } catch (Exception) {
                    writeToConsole("UPnP entry could not be removed");
                    success = false;
                }
            }).Wait(timeout);

            // Nothing is logged for success when no device was found, because the method has
            // already returned.
            if (success) {
                writeToConsole("UPnP-entry successfully removed");
            }
        }

        public static string getPublicIpAddress(int timeout = 1000, Action<string> writeToConsole = null)
        {
            // A missing device gives null before any logging, so the default logger is only set up
            // once a device exists.
            var device = getUPNP_Device(1000, null);
            if (device == null) return null;
            if (writeToConsole == null) writeToConsole = (s) => MainController.writeDebug("NetworkTools.getPublicIpAddress", s);
            string ipAddress = null;
            writeToConsole("getting global ip address");
            Task.Run(() => {
                var task = device.GetExternalIPAsync();
                try {
                    if (!task.Wait(timeout)) {
                        // A timeout is turned into an exception so the same catch below logs it
                        // and leaves ipAddress null.
                        throw new TimeoutException("Could not find public ip in given timeout");
                    }
                    // MapToIPv4 makes an IPv4-mapped IPv6 address print in dotted IPv4 form.
                    ipAddress = task.Result.MapToIPv4().ToString();
                } catch (Exception e) {
                    writeToConsole("Could not resolve global ip, error was: " + e.Message);
                }
            }).Wait(timeout);
            return ipAddress;
        }

        public static Dictionary<string, List<string>> GetOpenGraphInfo(string url, int timeout = 5000, string customUserAgent = null)
        {
            // Any fetch failure that yields null stops here, and a parse exception below also
            // gives null.
            string html = Common.getSite(url, timeout, customUserAgent, true);
            if (html == null) return null;

            HtmlDocument doc = new HtmlDocument();
            try
            {
                doc.LoadHtml(html);
            }
            catch (Exception)
            {
                return null;
            }
            return GetOpenGraphInfo(doc);
        }

        public static Dictionary<string, List<string>> GetOpenGraphInfo(HtmlDocument doc)
        {
            // XPath "//meta" matches meta elements anywhere in the document. HtmlAgilityPack's
            // SelectNodes returns null when nothing matches, which the collection overload turns
            // into null.
            return GetOpenGraphInfo(doc.DocumentNode.SelectNodes("//meta"));
        }

        /// <summary>
        /// Values are grouped by the meta "property" attribute in document order. For example, two
        /// og:image tags give {"og:image": [first, second]}. A document whose meta tags have no
        /// property/content pair gives an empty dictionary rather than null.
        /// </summary>
        public static Dictionary<string, List<string>> GetOpenGraphInfo(HtmlNodeCollection metaNodes)
        {
            if (metaNodes == null || metaNodes.Count <= 0) return null;
            Dictionary<String, List<string>> infos = new Dictionary<string, List<string>>();

            foreach (HtmlNode metaNode in metaNodes)
            {
                // Both attributes are required. Meta tags that only have name or itemprop are
                // skipped here.
                if (metaNode.Attributes.Contains("property") && metaNode.Attributes.Contains("content"))
                {
                    string key = metaNode.Attributes["property"].Value;
                    string value = metaNode.Attributes["content"].Value;
                    if (infos.ContainsKey(key))
                    {
                        infos[key].Add(value);
                    }
                    else
                    {
                        infos.Add(key, new List<string>() { value });
                    }
                }
            }
            return infos;
        }

        public static Dictionary<string, List<string>> GetMetaNodeInfo(HtmlDocument doc)
        {
            // Matches divs whose itemtype contains the schema.org VideoObject URL, so an itemtype
            // with a "https" prefix does not match.
            var divNode = doc.DocumentNode.SelectNodes("//div[contains(@itemtype, 'http://schema.org/VideoObject')]");
            if (divNode == null || divNode.Count <= 0) return null;

            // Nodes() yields the direct children of the matched divs, so only meta elements placed
            // immediately inside such a div are read.
            return GetMetaNodeInfo(divNode.Nodes());
        }

        /// <summary>
        /// The same grouping as GetOpenGraphInfo, but keyed by the itemprop attribute. Non-meta
        /// nodes are filtered out, with the tag name compared case-insensitively.
        /// </summary>
        public static Dictionary<string, List<string>> GetMetaNodeInfo(IEnumerable<HtmlNode> nodes)
        {
            // Count() enumerates the sequence once just to test for emptiness before the loop
            // enumerates it again.
            if (nodes == null || nodes.Count() <= 0) return null;
            Dictionary<String, List<string>> infos = new Dictionary<string, List<string>>();

            foreach (HtmlNode metaNode in nodes)
            {
                if (metaNode.Name.ToLower() != "meta") continue;
                if (metaNode.Attributes.Contains("itemprop") && metaNode.Attributes.Contains("content"))
                {
                    string key = metaNode.Attributes["itemprop"].Value;
                    string value = metaNode.Attributes["content"].Value;
                    if (infos.ContainsKey(key))
                    {
                        infos[key].Add(value);
                    }
                    else
                    {
                        infos.Add(key, new List<string>() { value });
                    }
                }
            }
            return infos;
        }

    }
}
