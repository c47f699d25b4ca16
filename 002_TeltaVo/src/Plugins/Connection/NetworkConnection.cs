/*
 * Provides a direct one-to-one TCP link to another peer. With no IP address configured it listens
 * on a free port, optionally advertised through a UPnP mapping and the public address. Otherwise
 * it dials the configured address and port as a client. Once linked, a background task reads
 * length-prefixed frames (an Int64 byte count, then the serialized message), deserializes them and
 * raises receivedMessage, while sendMessage writes frames in the same format under a shared lock.
 * disconnect tears down the socket, listener, reader, writer and any UPnP mapping, and runs from
 * Dispose and from the receiver when the stream ends or fails.
 */
using LansaRio.Net;
using TeltaVo.Controller;
using TeltaVo.Controller.Tools;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages;
using TeltaVo.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Connection {
    public class NetworkConnection : ConnectionPlugin, Plugin, IDisposable {
        #region Constants

        public const int DEFAULT_PORT = 54444;
        /// <summary>
        /// Milliseconds without new bytes, measured from the last read that returned data, after
        /// which the receiver drops an unfinished frame; it is only checked after a Read call
        /// returns.
        /// </summary>
        public const int CONNECTION_TIMEOUT = 2000;
        public const String PluginName = "Network connection";

        #endregion Constants

        #region Properties

        public event EventHandler closedConnection;

        public event EventHandler establishedConnection;

        public event EventHandler<NetworkMessage> receivedMessage;

        public event EventHandler<String> connectionInfoChanged;

        public String Name {
            get {
                return NetworkConnection.PluginName;
            }
        }

        public PluginSettings Settings { get; set; }

        public Image ProtocolImage {
            get {
                return Resources.icon_Connection;
            }
        }

        /// <summary>
        /// A new empty dictionary on every call, so this plugin supplies no status images.
        /// </summary>
        public Dictionary<String, Image> StatiImages {
            get {
                return new Dictionary<string, Image>();
            }
        }

        public String Description {
            get {
                return "A direct 1:1 connection best used in LANs";
            }
        }

        public String TooltipText {
            get {
                return this.Name + "\n" +
                    "Status: " + this.ConnectionInfo + " - " + (this.IsServer ? "server" : "client") + "\n" +
                    this.NetworkConnectionSettings.IPAddress;
            }
        }

        /// <summary>
        /// Both typed views cast the same Settings object with as, so each yields null when
        /// Settings is of another type; setting either replaces the shared object.
        /// </summary>
        public ConnectionPluginSettings ConnectionSettings {
            get {
                return this.Settings as ConnectionPluginSettings;
            }
            set {
                this.Settings = value;
            }
        }

        public NetworkConnectionSettings NetworkConnectionSettings {
            get {
                return this.Settings as NetworkConnectionSettings;
            }
            set {
                this.Settings = value;
            }
        }

        /// <summary>
        /// True while a listener exists or a public address was fetched; disconnect clears server
        /// but not publicIpAddress, so a global listener still reports true afterwards.
        /// </summary>
        public Boolean IsServer {
            get {
                return this.server != null || this.publicIpAddress != null;
            }
        }

        public Boolean Connected { get; private set; }

        public String ConnectionInfo { get; private set; }

        #endregion Properties

        #region Fields

        private TcpListener server;
        private TcpClient client;
        private NetworkStream stream;
        private BinaryReader reader;
        private BinaryWriter writer;
        private String publicIpAddress;
        private Task receivingThread;

        #endregion Fields

        #region Constructor

        public NetworkConnection() {
            // Gives the typed settings views an object to work on before initialize is called.
            this.Settings = new NetworkConnectionSettings();
            this.Connected = false;
        }

        #endregion Constructor

        #region Publics

        /// <summary>
        /// Must precede connect, which reads IPAddress, Port and GlobalConnection from these
        /// settings.
        /// </summary>
        public void initialize(PluginSettings settings) {
            this.Settings = settings;
        }

        public void Dispose() {
            this.disconnect();
        }

        public void connect() {
            // A repeated call on a live link does nothing.
            if (this.Connected) {
                return;
            }

            // Wait for connection or connect
            if (this.NetworkConnectionSettings.IPAddress == null) {
                // The chosen port is written back to the settings so disconnect can remove the
                // UPnP entry for the same port.
                Int32 port = Tools.getNextAvailableTCPPort(NetworkConnection.DEFAULT_PORT);
                this.NetworkConnectionSettings.Port = port;
                if (!this.NetworkConnectionSettings.GlobalConnection) {
                    this.server = new TcpListener(IPAddress.Any, port);
                    this.setConnectionInfo("waiting for client at " + this.server.LocalEndpoint);
                } else {
                    this.publicIpAddress = NetworkTools.getPublicIpAddress();
                    // If the mapping cannot be made, connect throws before any listener is
                    // created; the status text then advertises the public address with
                    // DEFAULT_PORT.
                    if (!NetworkTools.createUPNP_Entry("TeltaVo Connection", port, NetworkConnection.DEFAULT_PORT, true, 1000, null)) {
                        throw new Exception("Could not create upnp entry for connection");
                    }
                    this.server = new TcpListener(IPAddress.Any, port);
                    this.setConnectionInfo("waiting for client at " + this.publicIpAddress + ":" + NetworkConnection.DEFAULT_PORT);
                }
                this.server.Start();
                // Blocks the calling thread until one peer connects; only that single client is
                // ever accepted.
                this.client = this.server.AcceptTcpClient();
            } else {
                this.client = new TcpClient();
                this.setConnectionInfo("connecting to " + this.NetworkConnectionSettings.IPAddress + ":" + this.NetworkConnectionSettings.Port);
                // The asynchronous connect is waited on for at most 3000 ms, then a
                // TimeoutException ends connect.
                if (!this.client.ConnectAsync(this.NetworkConnectionSettings.IPAddress, this.NetworkConnectionSettings.Port).Wait(3000)) {
                    throw new TimeoutException("Timeout while trying to connect to " + this.NetworkConnectionSettings.IPAddress + ":" + this.NetworkConnectionSettings.Port);
                }
            }
            this.friendlyName = this.client.Client.RemoteEndPoint.ToString();
            this.stream = this.client.GetStream();
            this.reader = new BinaryReader(this.stream);
            this.writer = new BinaryWriter(this.stream);

            this.receivingThread = Task.Run(() => {
                if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "NetworkConnection receiver";
                try {
                    while (true) {
                        Byte[] buffer = new Byte[8192];
                        // Frame header: lengths below zero or above Int32.MaxValue are rejected
                        // because the buffer sizes and casts below need int values.
                        Int64 length = this.reader.ReadInt64();
                        if (length < 0 || length > Int32.MaxValue) {
                            throw new InvalidDataException("Invalid message length " + length);
                        }
                        // Initial capacity is capped at the 8192-byte chunk size; the stream grows
                        // as chunks are written.
                        MemoryStream serializedMessage = new MemoryStream((Int32)Math.Min(length, buffer.Length));
                        Int64 read = 0;

                        this.sw.Restart();
                        Boolean timeout = false;
                        do {
                            // Each read asks for at most one chunk; a 20000-byte frame is read as
                            // 8192, 8192 and 3616 bytes.
                            Int64 reading = length - read;
                            Int64 channel = buffer.Length;
                            if (reading < buffer.Length) {
                                channel = reading;
                            }
                            Int64 rd = this.reader.Read(buffer, 0, (Int32)channel);
                            serializedMessage.Write(buffer, 0, (Int32)rd);
                            read += rd;
                            if (rd > 0) {
                                this.sw.Restart();
                            }
                            if (this.sw.ElapsedMilliseconds > NetworkConnection.CONNECTION_TIMEOUT) {
                                timeout = true;
                                break;
                            }
                        } while (read < length);
                        this.sw.Stop();

                        // A timed-out frame is discarded and the loop reads the next header from
                        // wherever the stream now stands.
                        if (!timeout) {
                            NetworkMessage message = NetworkMessage.DeserializeMessage(serializedMessage.ToArray());

                            // Messages are tagged with the peer's endpoint text, matching the
                            // contact id used by getConnectedContacts.
                            message.SenderId = ((IPEndPoint)this.client.Client.RemoteEndPoint).ToString();
                            if (this.receivedMessage != null) {
                                this.receivedMessage(this, message);
                            }
                        }
                    }
                } catch (EndOfStreamException) {
                } catch (Exception e) {
                    // End of stream is a normal close and is not logged; any other error is, and
                    // both paths fall through to disconnect.
                    MainController.writeDebug(this, "Error in connection: " + e.Message);
                }
                this.disconnect();
            });

            // Connected is set only after the receiver task has been started.
            this.Connected = true;
            this.setConnectionInfo("");
            if (this.establishedConnection != null) {
                this.establishedConnection(this, null);
            }

            // Send own infos to client
            Contact myContact = MainController.getInstance().connectionManager.getOwnContact();
            // The first outgoing frame is the local contact, so the peer learns who is on this
            // end.
            this.sendMessage(new UpdateContact(myContact));
        }

        public void disconnect() {
            // Shares the lock with sendMessage, so teardown cannot interleave with a frame being
            // written.
            lock (this.locker) {
                // A listener still waiting in AcceptTcpClient passes this check; stopping it below
                // makes the pending accept throw on the connecting thread.
                if (!this.Connected && !this.IsServer) {
                    return;
                }

                this.Connected = false;
                if (this.client != null) {
                    this.client.Close();
                }
                this.client = null;
                if (this.IsServer) {
                    if (this.server != null) {
                        this.server.Stop();
                    }
                    this.server = null;
                }
                if (this.reader != null) {
                    this.reader.Dispose();
                    this.reader = null;
                }
                if (this.writer != null) {
                    this.writer.Dispose();
                    this.writer = null;
                }
                // Uses the port that connect stored in the settings when the mapping was created.
                if (this.NetworkConnectionSettings.GlobalConnection) {
                    NetworkTools.removeUPNP_Entry(this.NetworkConnectionSettings.Port, NetworkConnection.DEFAULT_PORT);
                }
            }
            // Raised outside the lock, once for every call that got past the guard.
            this.setConnectionInfo("disconnected");
            if (this.closedConnection != null) {
                this.closedConnection(this, null);
            }
        }

        /// <summary>
        /// Yields at most one contact, always reported as online.
        /// </summary>
        public List<Contact> getConnectedContacts() {
            if (!this.Connected) {
                return new List<Contact>();
            }
            return new List<Contact> {
            new Contact { FriendlyName = this.friendlyName, Id = this.friendlyName,
                              Status = new ContactStatus { StatusMessage = "online", StreamingStati = new List<StreamingStatus>() } }
            };
        }

        public void sendMessage(NetworkMessage msg) {
            if (!this.Connected) {
                return;
            }
            // Messages that need sender details get a contact built from the peer name and the
            // message's own SenderId.
            if (msg is INeedsSenderInfo) {
                ((INeedsSenderInfo)msg).setSender(new Contact { FriendlyName = this.friendlyName, Id = msg.SenderId });
            }
            lock (this.locker) {
                Byte[] buffer = msg.SerializeMe();
                // Writes the same Int64-length-then-bytes frame the receiver expects, and flushes
                // both writer and stream so it leaves immediately.
                this.writer.Write((Int64)buffer.Length);
                this.writer.Write(buffer);
                this.writer.Flush();
                this.stream.Flush();
            }
        }

        #endregion Publics

        #region Privates

        private Object locker = new Object();
        private Stopwatch sw = new Stopwatch();
        private String friendlyName = "new Connection";

        /// <summary>
        /// Stores the text and raises the event synchronously on the caller's thread, which may be
        /// the receiver task.
        /// </summary>
        private void setConnectionInfo(String newInfo) {
            this.ConnectionInfo = newInfo;
            if (this.connectionInfoChanged != null) {
                this.connectionInfoChanged(this, newInfo);
            }
        }

        #endregion Privates

        public override String ToString() {
            // Combines the plugin name with the connection name from the connection-level settings
            // view.
            return this.Name + " - " + this.ConnectionSettings.ConnectionName;
        }

        /// <summary>
        /// Null here means no extra menu items are offered.
        /// </summary>
        public ToolStripMenuItem[] getAdditonalConnectionMenuItems() {
            return null;
        }

        public ToolStripMenuItem[] getAdditonalContactMenuItems(Contact contact) {
            return null;
        }
    }
}
