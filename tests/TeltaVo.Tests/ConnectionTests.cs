using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.Connections;
using TeltaVo.Controller.Commands.GUI;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages;
using TeltaVo.Model.Contacts.Messages.ShareStreams;
using TeltaVo.Plugins.Connection;
using Xunit;

namespace TeltaVo.Tests {
    [Collection("MainController")]
    public class ConnectionTests {
        readonly ConnectionManager cm = MainController.getInstance().connectionManager;
        static bool started;

        public ConnectionTests() {
            // Program.Main starts the connection manager after the main window; the fixture does not.
            lock (typeof(ConnectionTests)) if (!started) { cm.init(MainSettings.getCurrent().ConnectionSettings); started = true; }
        }

        /// <summary>Closes the connections and waits till the manager has reported them closed, so no event reaches later tests.</summary>
        void close(Action disconnect, params ConnectionPlugin[] plugins) {
            var closed = new ConcurrentBag<ConnectionPlugin>();
            Action<ConnectionPlugin> onClosed = closed.Add;
            cm.ConnectionDisconnected += onClosed;
            disconnect();
            waitUntil(() => plugins.All(closed.Contains) && !plugins.Any(cm.getConnections().Contains), "connections not closed");
            Thread.Sleep(1000);
            cm.ConnectionDisconnected -= onClosed;
        }

        static void waitUntil(Func<bool> condition, string what) {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition(), what);
        }

        /// <summary>A listening NetworkConnection as "add connection -> Network connection, act as server" starts it.</summary>
        NetworkConnection listen(string name) {
            var server = (NetworkConnection)cm.startNewConnection(new NetworkConnectionSettings { ConnectionName = name });
            waitUntil(() => (server.ConnectionInfo ?? "").StartsWith("waiting"), "server does not listen");
            Thread.Sleep(300);
            return server;
        }

        [Fact]
        public void TwoNetworkConnections_CarryContactsRecommendationsFavouritesFeedsAndSegments() {
            var arrived = new BlockingCollection<Tuple<ConnectionPlugin, NetworkMessage>>();
            var enqueued = new BlockingCollection<ICommand>();
            Action<ConnectionPlugin, NetworkMessage> onArrived = (c, m) => arrived.Add(Tuple.Create(c, m));
            Action<ICommand> onEnqueued = enqueued.Add;
            cm.MessageArrived += onArrived;
            MainController.getInstance().commandQueue.CommandEnqueued += onEnqueued;
            var server = listen("server");
            // as a peer on the LAN: to this machine's own network address
            string lan = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))?.ToString() ?? "127.0.0.1";
            var client = (NetworkConnection)cm.startNewConnection(new NetworkConnectionSettings { ConnectionName = "client", IPAddress = lan, Port = server.NetworkConnectionSettings.Port });
            try {
                waitUntil(() => cm.getConnectionsAndContacts().TryGetValue(server, out var c) && c.Count == 1 && cm.getConnectionsAndContacts()[client].Count == 1, "no contact on both ends");
                Assert.Same(client, cm.getConnection("client"));
                string clientId = cm.getConnectionsAndContacts()[server][0].Id, serverId = cm.getConnectionsAndContacts()[client][0].Id;
                Assert.Null(cm.getContact("no such connection", clientId));
                T next<T>(ConnectionPlugin on) where T : NetworkMessage {
                    Tuple<ConnectionPlugin, NetworkMessage> a;
                    do Assert.True(arrived.TryTake(out a, 5000), typeof(T).Name + " did not arrive"); while (!(a.Item1 == on && a.Item2 is T));
                    return (T)a.Item2;
                }

                // the own state goes out as UpdateContact (as Mute does) and lands in the peer's contact list
                var updates = new BlockingCollection<Contact>();
                Action<ConnectionPlugin, Contact> onUpdate = (c, k) => { if (c == server) updates.Add(k); };
                cm.ContactUpdate += onUpdate;
                cm.Muted = false;
                Assert.Equal(clientId, next<UpdateContact>(server).Contact.Id);
                cm.ContactUpdate -= onUpdate;
                Assert.Equal("online", cm.getContact("server", clientId).Status.StatusMessage);

                // a recommendation becomes the receiver's notification with the stream's URL
                new SendMessage(client, new RecommendStream("http://127.0.0.1:9/clip.mp4", "clip", 0, "Watch this!") { ReceiverId = serverId }).execute();
                next<RecommendStream>(server);
                ICommand cmd;
                do Assert.True(enqueued.TryTake(out cmd, 5000), "no notification"); while (!(cmd is InformUser));
                var inform = (InformUser)cmd;
                Assert.Equal(cm.getContact(server, clientId).FriendlyName + " recommended clip", inform.Title);

                // favourite and feeds reach the other side whole
                new SendMessage(client, new SendFavourite(new Favourite { Name = "fav", Address = "http://127.0.0.1:9/a" }, "for you")).execute();
                var fav = (Favourite)next<SendFavourite>(server).Attached_Favourite;
                Assert.Equal(("fav", "http://127.0.0.1:9/a"), (fav.Name, fav.Address));
                new SendMessage(server, new SendFeed(new List<Feed> { new Feed("feed", "http://127.0.0.1:9/rss", "RSS") }, "")).execute();
                Assert.Equal("http://127.0.0.1:9/rss", next<SendFeed>(client).Attached_Feeds.Single().Uri);

                // past the licence check, the receiver's ContactStream_Provider asks for the share and puts segments in order
                var info = new Dictionary<string, object> { { "SenderId", clientId }, { "StreamInfo", new StreamInformation("http://127.0.0.1:9/clip.mp4", "clip", "test", new List<QualityEntry> { new QualityEntry("http://127.0.0.1:9/clip.mp4", protocol: "http", extension: "mp4") }) },
                    { "SegmentCount", 3L }, { "CompleteByteCount", 0L }, { "PorvidesHeader", false }, { "Connection", server }, { "StreamId", 7 }, { "Startindex", 0L } };
                var provider = Stream_Factory.getStreamSource("clip", "contact_stream://7", "contact_stream", info);
                var received = new List<MediaSegment>();
                provider.SegmentReceived += received.Add;
                var streaming = Task.Run(() => provider.startStreaming());
                Assert.Equal(7, next<ReadyToReceiveShare>(client).StreamId);
                foreach (var i in new[] { 0, 2, 1 }) { // each arrival is handled on its own worker, so they are sent apart
                    client.sendMessage(new MediaSegmentMessage(7, new MediaSegment(i, new[] { (byte)i, (byte)(i + 10) }, 1f, i == 2)));
                    Thread.Sleep(300);
                }
                waitUntil(() => received.Count == 3, "segments not received");
                Assert.Equal(new long[] { 0, 1, 2 }, received.Select(s => s.Index));
                Assert.Equal(new byte[] { 2, 12 }, received[2].Data);
                client.sendMessage(new CloseContactStream(7, true));
                Assert.True(streaming.Wait(5000), "share not closed");
            } finally {
                cm.MessageArrived -= onArrived;
                MainController.getInstance().commandQueue.CommandEnqueued -= onEnqueued;
                close(new Disconnect(client).execute, client, server);
            }
        }

        [Fact]
        public void ShareStream_SenderCarriesAFilesSegmentsToTheContactsProvider() {
            var data = new byte[2500000];
            new Random(3).NextBytes(data);
            string file = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllBytes(file, data);
            var server = listen("receiver");
            var client = (NetworkConnection)cm.startNewConnection(new NetworkConnectionSettings { ConnectionName = "sender", IPAddress = "127.0.0.1", Port = server.NetworkConnectionSettings.Port });
            var entry = new PlaylistEntry("clip", file, new StreamInformation(file, "clip", "test", new List<QualityEntry> { new QualityEntry(file, protocol: "local", extension: "mp4") }));
            try {
                waitUntil(() => cm.getConnectionsAndContacts().TryGetValue(server, out var c) && c.Count == 1 && cm.getConnectionsAndContacts()[client].Count == 1, "no contact on both ends");
                string clientId = cm.getConnectionsAndContacts()[server][0].Id, serverId = cm.getConnectionsAndContacts()[client][0].Id;
                // sender: what ShareStream_Offer enqueues once the contact accepted (past the licence check)
                new ShareStream(entry, "sender", serverId, 8).execute();
                // receiver: the accepted entry's quality values, as AskToAcceptShare sets them
                var info = new Dictionary<string, object> { { "SenderId", clientId }, { "StreamInfo", entry.StreamInformation }, { "SegmentCount", 0L }, { "CompleteByteCount", 0L },
                    { "PorvidesHeader", false }, { "Connection", server }, { "StreamId", 8 }, { "Startindex", 0L } };
                var provider = Stream_Factory.getStreamSource("clip", "ContactStream 8", "contact_stream", info);
                var received = new ConcurrentQueue<MediaSegment>();
                provider.SegmentReceived += received.Enqueue;
                var buffer = new StreamBuffer(provider); // ends the share at the last segment
                buffer.startDownload();
                waitUntil(() => !buffer.IsDownloading && received.Count == 3, "segments not received");
                Assert.Equal(new long[] { 0, 1, 2 }, received.Select(s => s.Index));
                Assert.Equal(data, received.SelectMany(s => s.Data));
                waitUntil(() => !entry.streamJob.IsUploading && entry.streamJob.MainStreamBuffer.Consumers.Count == 0, "sender not closed");
            } finally {
                entry.streamJob?.stopDownloading();
                System.IO.File.Delete(file);
                close(new Disconnect(client).execute, client, server);
            }
        }

        [Fact]
        public void ContactUpdate_ReportsChangesButNotTheSameStateAgainWithinFiveSeconds() {
            var server = listen("status");
            var reported = new List<string>();
            Action<ConnectionPlugin, Contact> onUpdate = (c, k) => { if (c == server) reported.Add(k.Status.StatusMessage); };
            cm.ContactUpdate += onUpdate;
            Contact contact(string status) => new Contact { Id = "peer", FriendlyName = "Peer", Status = new ContactStatus { StatusMessage = status, StreamingStati = new List<StreamingStatus>() } };
            try {
                cm.updateContact(server, contact("online"));
                cm.updateContact(server, contact("online"));
                cm.updateContact(server, contact("offline"));
                Assert.Equal(new[] { "online", "offline" }, reported);
                Assert.Equal("offline", cm.getContact(server, "peer").Status.StatusMessage);
            } finally {
                cm.ContactUpdate -= onUpdate;
                close(server.disconnect, server);
            }
        }

        [Fact]
        public void ToxFraming_SplitsAndRebuildsMessagesLargerThanOnePacket() {
            var data = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            var message = new NetworkMessage(Newtonsoft.Json.Linq.JObject.Parse("{\"Type\":\"X\"}"), data);
            var parts = new SplittedByteMessage(message.SerializeMe(), ToxConnection.LOSSLESS_PACKET_BYTE, 5).getAllPartsWithHeader();
            Assert.True(parts.Length > 2);
            Assert.True(parts.All(p => p.Length <= 1024 && p[0] == ToxConnection.LOSSLESS_PACKET_BYTE));
            var rebuilt = new SplittedByteMessage(1024, parts[0], ToxConnection.LOSSLESS_PACKET_BYTE);
            Assert.False(rebuilt.isComplete);
            foreach (var p in parts.Skip(1)) rebuilt.AddPartWithHeader(p);
            Assert.Equal(data, NetworkMessage.DeserializeMessage(rebuilt.CompleteMessage).Blob);

            // big data packets go through the file transfer wrapper in chunks
            var sender = new ToxConnection.MemoryStreamPacketWrapper();
            var receiver = new ToxConnection.MemoryStreamPacketWrapper();
            sender.AddPacket(data);
            byte[] whole = null;
            for (int i = 0; i < 4 && whole == null; i++) whole = receiver.AddBytes(sender.TakeBytes(1000));
            Assert.Equal(data, whole);
            Assert.True(sender.IsEmpty);
        }

        [Fact]
        public void FreeVersion_OffersNoInvite_ToxNeedsNoWindowsDll() {
            Assert.False(MainController.licenseManagment.HasFullLicense);
            var invite = cm.create_InviteToWatch_MenuItem(new PlaylistEntry("clip", "http://127.0.0.1:9/clip.mp4"), new mattmc3.dotmore.Collections.Generic.OrderedDictionary<ConnectionPlugin, List<Contact>>());
            var only = Assert.Single(invite.DropDownItems.Cast<System.Windows.Forms.ToolStripItem>());
            Assert.Equal(("Requires full license", false), (only.Text, only.Enabled));
            Assert.True(new ToxConnectionSettings().checkSettings()); // Linux uses the system's libtoxcore
        }

        [Fact]
        public void Tox_ConnectingAgainBeforeItConnected_ReleasesTheFirstInstance() {
            int toxPorts() => System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Count(e => e.Port >= 33445 && e.Port <= 33545);
            int before = toxPorts();
            new ToxConnection().Dispose(); // a profile that never connected closes cleanly
            var tox = new ToxConnection();
            tox.initialize(new ToxConnectionSettings { ConnectionName = "tox", BootstrapNode = "127.0.0.1 9 " + new string('A', 64) }); // a node that never answers
            try {
                tox.connect();
                tox.connect(); // as the reconnect loop does every 30 seconds
                Assert.Equal(before + 1, toxPorts());
            } finally { tox.Dispose(); }
        }
    }
}
