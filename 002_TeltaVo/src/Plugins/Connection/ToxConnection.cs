/*
 * Connects the program to the Tox network and carries its network messages over it. ToxConnection
 * creates a Tox instance on each connect call and subscribes to its events. It turns friend and
 * connection events into contact lists, status text and NetworkMessage events for the rest of the
 * program. Messages without a blob are serialized, split by SplittedByteMessage and sent as
 * lossless custom packets. Messages with a blob go through DataTransferManager, which streams them
 * over one open-ended Tox file transfer per friend, framed by MemoryStreamPacketWrapper: the
 * sender cuts queued packets into header-prefixed chunks and the receiver joins chunks back into
 * whole packets.
 */
using SharpTox.Core;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Settings;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.Model.Contacts;
using TeltaVo.Model.Contacts.Messages;
using TeltaVo.Properties;
using TeltaVo.View;
using TeltaVo.View.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Plugins.Connection
{
    /// <summary>
    /// Plugin state lives in fields shared by Tox callback threads, UI-thread menu actions and
    /// background tasks. locker guards release of the Tox instance and the FriendIDs edits made in
    /// the friend-request and name-change handlers. locker_msg and locker_datamsg keep each send
    /// path in call order.
    /// </summary>
    public class ToxConnection : ConnectionPlugin
    {
        /// <summary>
        /// Utility class to allow wrapping bytes in a MemoryStream on one side
        /// and rebuilt the original bytes on the other side
        /// Example: Convert a large array of bytes in chunks of 1000 bytes and wraps appropriate
        /// headers and footers around, marking beginning and ending. On the receiving side, use
        /// AddBytes after receiving a chunk of 500 bytes, in order to reassemble the packets and read the whole stream
        /// </summary>
        public class MemoryStreamPacketWrapper : IDisposable
        {
            #region headers
            /// <summary>
            /// Value, when reading a stream, which marks the beginning of a new packet
            /// </summary>
            public const byte MAGIC_BYTE = 123;
            /// <summary>
            /// Every packet is framed as MAGIC_BYTE, then the payload length as a 4-byte int in
            /// BitConverter's byte order, then the payload. TakeBytes writes this header at offsets
            /// 0 and 1, and AddBytes reads it at the same offsets.
            /// </summary>
            public const byte HEADER_SIZE = 5; // magic byte + 4 bytes for size information
            #endregion

            /// <summary>
            /// This field and _curPacketSize, _memoryStream and _packetLengthBytes are receive-side
            /// state, while _packetPosition, CurrentPacket and the queue are send-side. The shown
            /// callers use a separate instance for each direction.
            /// </summary>
            long _packetStartPosition;
            /// <summary>
            /// Offset into CurrentPacket of the next payload byte to send. Zero means the next
            /// chunk must begin with the header.
            /// </summary>
            long _packetPosition; // position within the current packet
            /// <summary>
            /// Collects the payload of the packet being received. It is null between packets, which
            /// makes AddBytes read the next chunk as the start of a new packet.
            /// </summary>
            MemoryStream _memoryStream;
            /// <summary>
            /// Payload length announced by the header of the packet currently being received.
            /// </summary>
            int _curPacketSize;
            /// <summary>
            /// Store Lengths of the packet IDs that are received using bytes because may be received in chunks
            /// </summary>
            List<byte> _packetLengthBytes;

            /// <summary>
            /// Scratch array, reallocated only when the requested chunk size changes. TakeBytes
            /// always returns a separate array, not this one.
            /// </summary>
            byte[] sendBuffer;

            /// <summary>
            /// Guards Dispose so that the Disposed event is raised at most once.
            /// </summary>
            object locker = new object();
            bool _disposing = false;

            /// <summary>
            /// Used for transfer in order to generate a packetIndex
            /// </summary>
            int _nextPacketIndex = 0;
            /// <summary>
            /// Used for transfer, when new one should be fetched
            /// </summary>
            int _currentPacketIndex = -1;

            /// <summary>
            /// Outgoing packets waiting to be framed, each paired with the index AddPacket gave it.
            /// ConcurrentQueue lets enqueue and dequeue happen on different threads.
            /// </summary>
            ConcurrentQueue<Tuple<int, byte[]>> _PacketQueue = new ConcurrentQueue<Tuple<int, byte[]>>();

            /// <summary>
            /// Tox file number of the transfer this wrapper feeds. DataTransferManager.SendPacket
            /// sets it after FileSend succeeds and passes it back to FileControl when resuming a
            /// paused transfer.
            /// </summary>
            public int Filenumber { get; set; }

            /// <summary>
            /// Raised once from Dispose with this wrapper as argument. DataTransferManager uses it
            /// to drop outgoing wrappers from its table.
            /// </summary>
            public event Action<MemoryStreamPacketWrapper> Disposed;

            public bool IsDisposed { get; private set; }

            /// <summary>
            /// Total position taken, from beginning of first packet
            /// </summary>
            public long TransferPosition { get; private set; }
            public int Timeout { get; private set; }
            /// <summary>
            /// Currently not fully taken packet
            /// </summary>
            public byte[] CurrentPacket { get; private set; }
            /// <summary>
            /// Amount of next packets
            /// </summary>
            public int EnqueuedPackets { get { return _PacketQueue.Count; } }
            /// <summary>
            /// True when nothing is left to send: no partly taken packet and no queued one.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return CurrentPacket == null && _PacketQueue.IsEmpty;
                }
            }

            /// <summary>
            /// Initializes a new MemoryStreamPacketWrapper
            /// </summary>
            /// <param name="timeout">
            /// The timeout for incoming transfers in milliseconds.</param>
            public MemoryStreamPacketWrapper(int timeout = 5000)
            {
                Timeout = timeout;
            }

            /// <summary>
            /// Adds a packet to be transfered
            /// </summary>
            /// <param name="data"></param>
            public int AddPacket(byte[] data)
            {
                // Indices start at 0 and rise by one per call. The index travels with the packet
                // into _currentPacketIndex while that packet is being taken.
                var res = _nextPacketIndex;
                _nextPacketIndex++;
                _PacketQueue.Enqueue(new Tuple<int, byte[]>(res, data));
               
                return res;
            }

            /// <summary>
            /// Takes bytes, which are added to an internal buffer until enough is filled. Then return it, delete buffer and start new one
            /// Take all bytes until packet is empty, afterwards take bytes from next packet (if present)
            /// </summary>
            /// <param name="count"></param>
            /// <returns></returns>
            public byte[] TakeBytes(int count)
            {
                // Returns a chunk of exactly count bytes, or null when nothing is queued. A chunk
                // never holds bytes of two packets: a packet's last chunk is zero-padded up to
                // count, and the next packet starts a fresh chunk with its own header. AddBytes
                // relies on this layout.
                if (count < 1) throw new ArgumentException("At least a single byte has to be taken!");
                // After Dispose, no more bytes may be taken. Dispose also drops CurrentPacket.
                if (_disposing) throw new ObjectDisposedException("Wrapper was disposed");

                // A new packet is started only after the previous one was fully taken. An empty
                // queue yields null, and the caller decides what to send instead.
                if (CurrentPacket == null)
                {
                    if (_PacketQueue.IsEmpty) return null;
                    Tuple<int, byte[]> dequeued = null;
                    // TryDequeue fails only if the queue became empty after the IsEmpty check,
                    // which means another reader took the packet first.
                    if (!_PacketQueue.TryDequeue(out dequeued)) throw new Exception("Error while retrieving packet");
                    CurrentPacket = dequeued.Item2;
                    _currentPacketIndex = dequeued.Item1;
                }

                bool lastPacket = false;
                // _packetPosition is zero only before the first chunk of the current packet, so
                // this chunk carries the header.
                bool packetStart = _packetPosition == 0;

                // Decides whether this chunk finishes the packet. Example: a 100-byte packet taken
                // in 10-byte chunks puts the header plus 5 payload bytes in chunk one and 10 bytes
                // in each of the next nine. The eleventh chunk holds the last 5 bytes plus 5 zero
                // bytes, and 100 - 95 <= 10 marks it as last.
                lastPacket = (CurrentPacket.Length - _packetPosition) <= count;
                // At the start of a packet the header also needs room. A 3-byte packet fits one
                // 10-byte chunk because 3 + 5 <= 10. A 6-byte packet does not fit (6 + 5 = 11), so
                // it sends 5 bytes now and its last byte in a second chunk.
                if (packetStart)
                    lastPacket = CurrentPacket.Length + HEADER_SIZE <= count; // if start of packet, account for header as well

                int offset = 0;
                if (sendBuffer == null || sendBuffer.Length != count)
                    sendBuffer = new byte[count];

                // A new array per call starts zero-filled. This supplies the padding of a packet's
                // last chunk, and chunks handed to Tox never share storage.
                var ret = new byte[count];

                // add header
                if (packetStart)
                {
                    // Header layout: the magic byte at index 0, then the whole packet length (not
                    // the chunk length) at indices 1 to 4. count must be at least HEADER_SIZE
                    // here, or the copy throws.
                    ret[0] = MAGIC_BYTE;
                    Buffer.BlockCopy(BitConverter.GetBytes(CurrentPacket.Length), 0, ret, 1, 4);
                    offset += 5;
                }

                // Payload room in this chunk: count minus the 5 header bytes on a first chunk,
                // otherwise all of count.
                var bytesToFill = count - offset; // packsize - header bytes
                var bytesLeft = CurrentPacket.Length - _packetPosition;

                // When the remaining payload does not fill the room, only what is left is copied,
                // and the rest of ret stays as zero padding.
                if (bytesLeft + offset < count)
                {
                    bytesToFill = (int)bytesLeft;
                    Array.Clear(sendBuffer, sendBuffer.Length - (int)bytesLeft, (int)bytesLeft); // clear buffer in order to reset buffer elements, otherwise transfered bytes could be altered by previous data!
                }
                Buffer.BlockCopy(CurrentPacket, (int)_packetPosition, ret, offset, bytesToFill);
                
                // _packetPosition counts payload bytes only. TransferPosition counts every byte
                // handed out, header and padding included, so the 100-byte example adds 110 to it.
                _packetPosition += (int)bytesToFill;
                TransferPosition += (int)count;

                // Once the last chunk is produced, the state is reset so the next call dequeues
                // the following packet and writes a fresh header.
                if (lastPacket)
                {
                    _packetPosition = 0;
                    CurrentPacket = null;
                    _currentPacketIndex = -1;
                }

                return ret;
            }

            /// <summary>
            /// Adds bytes to an internal buffer, a new packet has to start with MAGIC_BYTE.
            /// Returns the complete packet as soon as all of its bytes were received
            /// </summary>
            /// <param name="data"></param>
            public byte[] AddBytes(byte[] data)
            {
                // Feeds one received chunk into the packet being rebuilt. It returns the whole
                // payload once the announced length is reached, otherwise null. Bytes after the
                // end of a packet in the same chunk are dropped, which matches TakeBytes padding a
                // chunk instead of starting the next packet inside it.
                int headerSize = 5;
                int startReadPosition = 0;

                // No packet is in progress, so this chunk must open one with a header.
                if (_memoryStream == null)
                {
                    // A first chunk shorter than 6 bytes throws rather than being buffered. A
                    // header split across chunks is not handled on this path.
                    if (data.Length < headerSize + 1)
                        throw new Exception($"New packet must at least have size of {headerSize + 1} bytes."); // complete header and at least one data byte

                    // While no packet is open, a chunk that does not start with MAGIC_BYTE is
                    // ignored. This is how the zero-filled chunks DataTransferManager sends with
                    // an empty queue pass through without effect.
                    if (data[0] != MAGIC_BYTE)
                        return null;

                    var packetSize = BitConverter.ToInt32(data, 1);
                    // A negative length cannot describe a packet, so the chunk is dropped and no
                    // stream is opened.
                    if (packetSize < 0)
                        return null;

                    _curPacketSize = packetSize;
                    // The initial capacity is only a hint; MemoryStream grows as later chunks are
                    // written.
                    _memoryStream = new MemoryStream(Math.Min(_curPacketSize, data.Length - headerSize));
                    // The payload of the first chunk begins after the 5 header bytes.
                    startReadPosition = headerSize;
                }

                var dataSize = data.Length - startReadPosition;
                // Bytes still missing for this packet. Example: a 100-byte packet in 10-byte
                // chunks has 95 missing after the first chunk and 5 before the eleventh. The
                // eleventh chunk's 5 padding bytes fall outside the packet and are not written.
                var dataLeft = _curPacketSize - _memoryStream.Position;

                // The test is strictly greater, so a chunk ending exactly at the packet end takes
                // the completing branch. The packet is then returned without waiting for another
                // chunk.
                if (dataLeft > dataSize)
                {
                    _memoryStream.Write(data, startReadPosition, dataSize);
                }
                else
                {
                    _memoryStream.Write(data, startReadPosition, (int)dataLeft);
                    var ret = _memoryStream.ToArray();
                    // Clearing the stream makes the next chunk be read as a new header.
                    _memoryStream = null;

                    return ret;
                }

                return null;
            }

            /// <summary>
            /// Jumps to next packet after processing the current one, if next packet only contains two bytes, it gets considered a part of the header (ambiguity!)
            /// Doesn't reset data in start position
            /// </summary>
            bool jumpToNextPacket(byte[] data, ref int positionInData)
            { 
                // Resets the receive state, scans forward from positionInData to the next
                // MAGIC_BYTE and reads the header behind it. It leaves positionInData and
                // _packetStartPosition just after the header. Returns false if the magic byte is
                // the last byte of data or no complete non-negative length follows.
                _curPacketSize = 0;
                _memoryStream = null;
                while (positionInData < data.Length)
                {
                    if (data[positionInData] == MAGIC_BYTE)
                        break;
                    positionInData++;
                }
                if (positionInData == data.Length - 1)
                    return false;

                bool res = readHeader(data, ref positionInData);
                _packetStartPosition = positionInData;
                return res;
            }

            bool readHeader(byte[] data, ref int positionInData)
            {
                // Skips the magic byte, then collects up to four length bytes into
                // _packetLengthBytes. If data ends before four are collected, the bytes gathered
                // so far stay in the list and false is returned.
                positionInData++;

                if (_packetLengthBytes == null)
                    _packetLengthBytes = new List<byte>();

                while (positionInData < data.Length && _packetLengthBytes.Count < 4)
                {
                    _packetLengthBytes.Add(data[positionInData]);
                    positionInData++;
                }
                if (_packetLengthBytes.Count == 4)
                {
                    // With four bytes, the length is decoded, the list is cleared for the next
                    // header and a fresh MemoryStream is opened. A negative length resets
                    // _curPacketSize to 0 and fails instead.
                    _curPacketSize = BitConverter.ToInt32(_packetLengthBytes.ToArray(), 0);
                    _packetLengthBytes = null;
                    if (_curPacketSize < 0)
                    {
                        _curPacketSize = 0;
                        return false;
                    }
                    _memoryStream = new MemoryStream();

                    return true;
                }
                else
                {
                    return false;
                }
            }

            public void Dispose()
            {
                // The body runs once. It makes TakeBytes throw from now on and drops the partly
                // sent packet. Disposed is raised while the lock is still held, so handlers run
                // inside it.
                lock (locker)
                {
                    if (!_disposing)
                    {
                        _disposing = true;
                        CurrentPacket = null;
                        IsDisposed = true;
                        if (Disposed != null)
                            Disposed(this);
                    }
                }
            }

            #region debug functions
            /// <summary>
            /// Made this for debugging the wrapper performance, just a routine to check functionality and stability
            /// </summary>
            public static void wrapperTest()
            {
                // Round-trip check of the framing. Two random 100-byte packets go from a sender
                // wrapper to a receiver wrapper in 10-byte chunks. Each packet needs exactly 11
                // chunks: header plus 5 bytes, nine full chunks, then 5 bytes and 5 zero bytes.
                var sender = new MemoryStreamPacketWrapper();
                var receiver = new MemoryStreamPacketWrapper();

                var testData1 = new byte[100];
                var testData2 = new byte[100];
                new Random((int)DateTime.Now.Ticks).NextBytes(testData1);
                new Random((int)DateTime.Now.Ticks + 1000).NextBytes(testData2);

                sender.AddPacket(testData1);
                sender.AddPacket(testData2);

                List<byte[]> rets = new List<byte[]>();
                ManualResetEvent waitForSenders = new ManualResetEvent(false);
                Task.Run(() =>
                {
                    // i takes the values 0, 10, ..., 100, giving 11 calls. The eleventh AddBytes
                    // call returns the completed packet.
                    for (int i = 0; i < 110; i += 10)
                    {
                        var data = sender.TakeBytes(10);
                        var ret = receiver.AddBytes(data);
                        if (ret != null && ret.Count() > 0)
                            rets.Add(ret);
                    }
                    for (int i = 0; i < 110; i += 10)
                    {
                        var data = sender.TakeBytes(10);
                        var ret = receiver.AddBytes(data);
                        if (ret != null && ret.Count() > 0)
                            rets.Add(ret);
                    }
                    waitForSenders.Set();
                });

                waitForSenders.WaitOne();

                // The first collected payload must equal the first packet and the last must equal
                // the second, so the check also confirms that packet order survives the framing.
                var rec1 = rets.First();
                if (!testData1.SequenceEqual(rec1))
                    throw new Exception("Test failed");
                if (!testData2.SequenceEqual(rets.Last()))
                    throw new Exception("Test failed");

            }

            
            #endregion
        }

        /// <summary>
        /// File name offered with every outgoing data transfer. Incoming transfers with any other
        /// name are ignored, so both peers use this same value.
        /// </summary>
        private static string TELTAVO_TOX_FILENAME = "sbm";
        /// <summary>
        /// Milliseconds a blocking SendPacket waits for the packet signal before it logs and
        /// returns.
        /// </summary>
        private static int PACKET_SEND_TIMEOUT = 10000;

        /// <summary>
        /// Manages transfer of datapackets larger than 1024 bytes (e.g. voice)
        /// Only valid for a single tox instance
        /// Uses MemoryStreamPacketWrapper for interpreting data 
        /// </summary>
        public class DataTransferManager : IDisposable
        {
            /// <summary>
            /// The manager keeps at most one outgoing and one incoming wrapper per friend number.
            /// Each wrapper is bound to one Tox file transfer that stays open and is fed or drained
            /// chunk by chunk through the Tox file callbacks.
            /// </summary>
            Tox _tox;
            public delegate void PacketArrivedHandler(int senderFriendNumber, byte[] data);
            /// <summary>
            /// Raised on the Tox callback thread with each packet that AddBytes completed.
            /// </summary>
            public event PacketArrivedHandler PacketArrived;

            /// <summary>
            /// Taken when wrappers are removed from the dictionaries. The lookups and additions in
            /// SendPacket and in the Tox callbacks do not take it.
            /// </summary>
            object locker = new object();

            Dictionary<int, MemoryStreamPacketWrapper> _wrapperOutgoing = new Dictionary<int, MemoryStreamPacketWrapper>();
            Dictionary<int, MemoryStreamPacketWrapper> _wrapperIncoming = new Dictionary<int, MemoryStreamPacketWrapper>();
            /// <summary>
            /// Per friend, true after the chunk handler paused the outgoing transfer for lack of
            /// data. SendPacket resumes the transfer before queueing more.
            /// </summary>
            Dictionary<int, bool> _isOutgoingTransferPaused = new Dictionary<int, bool>();
            /// <summary>
            /// Signalled by the chunk handler when a chunk request finds no packet in progress. A
            /// blocking SendPacket waits on it. One event serves all friends, and being auto-reset,
            /// each signal releases one waiter.
            /// </summary>
            AutoResetEvent waitTillPacketSend = new AutoResetEvent(false);

            /// <summary>
            /// Counts consecutive chunk requests answered with filler because the queue was empty.
            /// It is shared across friends and reset by any take that returns bytes.
            /// </summary>
            int retryCount;

            public DataTransferManager(Tox toxInstance)
            {
                RegisterTox(toxInstance);
            }

            /// <summary>
            /// Moves the five Tox event subscriptions from the previous instance to the new one.
            /// Passing null only unsubscribes and leaves the manager idle. The wrapper tables are
            /// not cleared here.
            /// </summary>
            public void RegisterTox(Tox tox = null)
            {
                // unregister old
                if (_tox != null)
                {
                    _tox.OnFileSendRequestReceived -= Tox_OnFileSendRequestReceived;
                    _tox.OnFileChunkReceived -= Tox_OnFileChunkReceived;
                    _tox.OnFileChunkRequested -= Tox_OnFileChunkRequested;
                    _tox.OnFileControlReceived -= Tox_OnFileControlReceived;
                    _tox.OnFriendConnectionStatusChanged -= Tox_OnFriendConnectionStatusChanged;
                }

                _tox = tox;
                if (_tox != null)
                {
                    _tox.OnFileSendRequestReceived += Tox_OnFileSendRequestReceived;
                    _tox.OnFileChunkReceived += Tox_OnFileChunkReceived;
                    _tox.OnFileChunkRequested += Tox_OnFileChunkRequested;
                    _tox.OnFileControlReceived += Tox_OnFileControlReceived;
                    _tox.OnFriendConnectionStatusChanged += Tox_OnFriendConnectionStatusChanged;
                }
            }

            public void UnregisterTox()
            {
                RegisterTox(null);
            }

            /// <summary>
            /// Sends a data packet to given recipiant.
            /// Use this instead of sending the whole bytearray via
            /// </summary>
            /// <param name="friendNumber">friend number of recipiant</param>
            /// <param name="data">Bytearray, which should be send. Use any size possible.</param>
            /// <param name="blocking">If blocking, this call won't return until the data was send completely (or timeout)</param>
            public void SendPacket(int friendNumber, byte[] data, bool blocking = false)
            {
                // The first packet for a friend opens the channel. A wrapper is created and a Tox
                // data file transfer is requested under the shared file name with size -1, which
                // Tox treats as a stream of unknown length, so it stays open for later packets.
                // Later packets reuse the wrapper and only enqueue.
                MemoryStreamPacketWrapper mspw = null;
                if (!_wrapperOutgoing.TryGetValue(friendNumber, out mspw))
                {
                    MainController.writeDebug(this, "Creating new datatransfer for friend " + friendNumber);
                    mspw = new MemoryStreamPacketWrapper();
                    _wrapperOutgoing.Add(friendNumber, mspw);
                    _isOutgoingTransferPaused.Add(friendNumber, false);
                    // When the wrapper is disposed, Mspw_Timedout removes it from
                    // _wrapperOutgoing.
                    mspw.Disposed += Mspw_Timedout;
                    //Send new file with data
                    long fileSize = -1;
                    ToxErrorFileSend err = 0;
                    var fileInfo = _tox.FileSend(friendNumber, ToxFileKind.Data, fileSize, TELTAVO_TOX_FILENAME, out err);
                    // On failure the new entries are removed again, and the caller gets a
                    // LostContactConnectionException.
                    if (err != ToxErrorFileSend.Ok)
                    {
                        RemoveOutgoingTransfer(friendNumber, true);
                        throw new LostContactConnectionException("Could not send file transfer request: " + err);
                    }
                    mspw.Filenumber = fileInfo.Number;
                }
                // A transfer paused after repeated empty chunk requests is resumed before the
                // packet is queued. A NotPaused error is accepted as already running.
                if (_isOutgoingTransferPaused[friendNumber])
                {
                    ToxErrorFileControl err;
                    if (!_tox.FileControl(friendNumber, mspw.Filenumber, ToxFileControl.Resume, out err) && err != ToxErrorFileControl.NotPaused)
                        throw new LostContactConnectionException("Error occured while unpausing stream: " + err);
                    _isOutgoingTransferPaused[friendNumber] = false;
                }

                // add packet to wrapper
                mspw.AddPacket(data);
                // Blocking callers wait for the chunk handler's signal, but only while packets are
                // still queued. A timeout is logged, not thrown.
                if (blocking && mspw.EnqueuedPackets > 0 && !waitTillPacketSend.WaitOne(PACKET_SEND_TIMEOUT)) // wait for last element to be send completly
                {
                    MainController.writeDebug(this, "Timeout reached while trying to send packet");
                }

            }

            /// <summary>
            /// Handles a wrapper's Disposed event: it unsubscribes and removes whichever friend
            /// entry points to that wrapper. If none matches, friendId stays -1 and Remove does
            /// nothing.
            /// </summary>
            void Mspw_Timedout(MemoryStreamPacketWrapper mspw)
            {
                lock (locker)
                {
                    mspw.Disposed -= Mspw_Timedout;
                    int friendId = -1;
                    foreach (var val in _wrapperOutgoing)
                    {
                        if (val.Value == mspw)
                            friendId = val.Key;
                    }
                    _wrapperOutgoing.Remove(friendId);
                }
            }

            /// <summary>
            /// Disposes the friend's outgoing wrapper and asks Tox to cancel. Dispose raises
            /// Disposed, whose handler takes this same lock again on this thread (Monitor is
            /// re-entrant) and already removes the wrapper from _wrapperOutgoing. The paused flag
            /// is removed only when the cancel succeeds or force is set.
            /// </summary>
            void RemoveOutgoingTransfer(int friendId, bool force = false)
            {
                lock (locker)
                {
                    MemoryStreamPacketWrapper msp = null;
                    if (!_wrapperOutgoing.TryGetValue(friendId, out msp))
                        return;
                    msp.Dispose();
                    ToxErrorFileControl error;
                    _tox.FileControl(friendId, 0, ToxFileControl.Cancel, out error);
                    if (error != ToxErrorFileControl.Ok)
                    {
                        if (force)
                        {
                            _wrapperOutgoing.Remove(friendId);
                            _isOutgoingTransferPaused.Remove(friendId);
                            return;
                        }
                        MainController.writeDebug(this, "Error while canceling outgoing filetranser to friend " + friendId + ": " + error);
                        return;
                    }
                    _wrapperOutgoing.Remove(friendId);
                    _isOutgoingTransferPaused.Remove(friendId);
                }
            }

            /// <summary>
            /// Same steps for the incoming side. Incoming wrappers have no Disposed handler, so the
            /// Remove calls here are what clear them, and only when the cancel succeeds or force is
            /// set.
            /// </summary>
            void RemoveIncomingTransfer(int friendId, bool force = false)
            {
                lock (locker)
                {
                    MemoryStreamPacketWrapper msp = null;
                    if (!_wrapperIncoming.TryGetValue(friendId, out msp))
                        return;
                    msp.Dispose();
                    ToxErrorFileControl error;
                    _tox.FileControl(friendId, 0, ToxFileControl.Cancel, out error);
                    if (error != ToxErrorFileControl.Ok)
                    {
                        if (force)
                        {
                            _wrapperIncoming.Remove(friendId);
                            return;
                        }
                        MainController.writeDebug(this, "Error while canceling incoming filetranser from friend " + friendId + ": " + error);
                        return;
                    }
                    _wrapperIncoming.Remove(friendId);
                }
            }

            /// <summary>
            /// When a friend goes fully offline, both of their transfers are torn down with force,
            /// so the entries go even if the cancel request reports an error.
            /// </summary>
            void Tox_OnFriendConnectionStatusChanged(object sender, SharpTox.Core.ToxEventArgs.FriendConnectionStatusEventArgs e)
            {
                if (e.Status == ToxConnectionStatus.None)
                {
                    RemoveOutgoingTransfer(e.FriendNumber, true);
                    RemoveIncomingTransfer(e.FriendNumber, true);
                }
            }

            /// <summary>
            /// Chunks are accepted only for friends whose transfer was opened in
            /// Tox_OnFileSendRequestReceived. An empty chunk is Tox's end-of-file signal and ends
            /// the transfer. Any other chunk goes to AddBytes, and a completed packet is raised
            /// through PacketArrived.
            /// </summary>
            void Tox_OnFileChunkReceived(object sender, SharpTox.Core.ToxEventArgs.FileChunkEventArgs e)
            {
                MemoryStreamPacketWrapper msp = null;
                if (!_wrapperIncoming.TryGetValue(e.FriendNumber, out msp))
                    return;
                if (e.Data == null || e.Data.Length == 0) // transfer ended
                {
                    RemoveIncomingTransfer(e.FriendNumber, true);
                    return;
                }
                var pkg = msp.AddBytes(e.Data);
                if (pkg != null && PacketArrived != null)
                    PacketArrived(e.FriendNumber, pkg);
                
            }

            /// <summary>
            /// Tox asks for e.Length bytes at e.Position. A zero length means the transfer is
            /// complete, so the wrapper is removed and an empty chunk answers the request.
            /// </summary>
            void Tox_OnFileChunkRequested(object sender, SharpTox.Core.ToxEventArgs.FileRequestChunkEventArgs e)
            {
                MemoryStreamPacketWrapper msp = null;
                if (!_wrapperOutgoing.TryGetValue(e.FriendNumber, out msp))
                    return;
                if (e.Length == 0) // end of transfer
                {
                    RemoveOutgoingTransfer(e.FriendNumber, true);
                    _tox.FileSendChunk(e.FriendNumber, e.FileNumber, e.Position, new byte[0]);
                    return;
                }

                // Captured before TakeBytes. A null here means this request starts a new packet or
                // finds the wrapper idle, which is when blocked senders are signalled.
                var prevPacket = msp.CurrentPacket;

                var bytes = msp.TakeBytes(e.Length);
                
                if (bytes != null) 
                    retryCount = 0;

                // With nothing queued, a zero-filled chunk of the requested size is still sent,
                // and the receiver ignores it because it does not start with MAGIC_BYTE. The sixth
                // consecutive empty answer (retryCount 6 > 5) pauses the transfer, and the next
                // SendPacket resumes it.
                if(bytes == null)
                {
                    bytes = new byte[e.Length];
                    retryCount++;
                    if(retryCount > 5) // stop transfer after 5 retries
                    {
                        ToxErrorFileControl err;
                        _tox.FileControl(e.FriendNumber, e.FileNumber, ToxFileControl.Pause, out err);
                        if (err != ToxErrorFileControl.Ok)
                        {
                            MainController.writeDebug(this, "Error occured while pausing stream to " + e.FriendNumber + ":" + err);
                        }
                        _isOutgoingTransferPaused[e.FriendNumber] = true;
                    }
                }

                // block sending more stuff until the last element of the packet is send
                if (prevPacket == null)
                {
                    waitTillPacketSend.Set();
                }

                ToxErrorFileSendChunk err2 = 0;
                // A failed chunk send is logged only.
                if (!_tox.FileSendChunk(e.FriendNumber, e.FileNumber, e.Position, bytes, out err2))
                {
                    MainController.writeDebug(this, "Error occured while sending chunk: " + err2);
                }
            }

            /// <summary>
            /// Cancel requests from the peer are only logged; no wrapper is removed here.
            /// </summary>
            void Tox_OnFileControlReceived(object sender, SharpTox.Core.ToxEventArgs.FileControlEventArgs e)
            {
                if(e.Control == ToxFileControl.Cancel)
                {
                    MainController.writeDebug(this, "canceling stream from contact " + e.FriendNumber);
                }
            }

            /// <summary>
            /// Accepts only data transfers that carry the shared file name, and at most one
            /// incoming transfer per friend. Accepting means sending Resume for that file number.
            /// </summary>
            void Tox_OnFileSendRequestReceived(object sender, SharpTox.Core.ToxEventArgs.FileSendRequestEventArgs e)
            {
                if(e.FileKind != ToxFileKind.Data ||  e.FileName != TELTAVO_TOX_FILENAME)
                {
                    MainController.writeDebug(this, "Ignored download for unknown file: " + e.FileName);
                    return;
                }

                if (_wrapperIncoming.ContainsKey(e.FriendNumber)) return; // don't accept multiple file transfers

                MemoryStreamPacketWrapper mspw = new MemoryStreamPacketWrapper(5000);
                _wrapperIncoming.Add(e.FriendNumber, mspw);

                ToxErrorFileControl err = 0;
                _tox.FileControl(e.FriendNumber, e.FileNumber, ToxFileControl.Resume, out err);
                // If Resume fails, the wrapper just added is removed again and the error is
                // logged.
                if(err != ToxErrorFileControl.Ok)
                {
                    RemoveIncomingTransfer(e.FriendNumber);
                    MainController.writeDebug(this, "Error occured while accepting filetransfer from " + e.FriendNumber + "(" + e.FriendNumber + ") :" + err);
                }
                
                MainController.writeDebug(this, "Accepted to receive incoming file: " + e.FileName + " \t\twith number:" + e.FileNumber);
            }
            /// <summary>
            /// Releases a sender blocked in SendPacket. Subscriptions and wrappers are left as they
            /// are.
            /// </summary>
            public void Dispose()
            {
                waitTillPacketSend.Set(); // terminate any waiting read or write calls
            }
        }

        #region Plugin Infos

        /// <summary>
        /// Fallback bootstrap list, built on first use and cached for the process. connect uses it
        /// only when no BootstrapNode is configured.
        /// </summary>
        private static ToxNode[] foundNodes;
        private static ToxNode[] getNodes()
        {
            if (foundNodes != null)
                return foundNodes;

            foundNodes = new[]
            {
                #region Nodes List

				new ToxNode("203.0.113.1", 33445, new ToxKey(ToxKeyType.Public, "8E7D0B859922EF569298B4D261A8CCB5FEA14FB91ED412A7603A585A25698832")),
                new ToxNode("203.0.113.2", 33445, new ToxKey(ToxKeyType.Public, "DA4E4ED4B697F2E9B000EEFE3A34B554ACD3F45F5C96EAEA2516DD7FF9AF7B43")),
                new ToxNode("bootstrap1.example",  33445, new ToxKey(ToxKeyType.Public, "1C5293AEF2114717547B39DA8EA6F1E331E5E358B35F9B6B5F19317911C5F976")),
                new ToxNode("203.0.113.3",  33445, new ToxKey(ToxKeyType.Public, "02807CF4F8BB8FB390CC3794BDF1E8449E9A8392C5D3F2200019DA9F1E812E46")),
                new ToxNode("bootstrap2.example",  33445, new ToxKey(ToxKeyType.Public, "3F0A45A268367C1BEA652F258C85F4A66DA76BCAA667A49E770BCC4917AB6A25")),
                new ToxNode("203.0.113.4",  33445, new ToxKey(ToxKeyType.Public, "813C8F4187833EF0655B10F7752141A352248462A567529A38B6BBF73E979307")),
                new ToxNode("203.0.113.5",  33445, new ToxKey(ToxKeyType.Public, "7E5668E0EE09E19F320AD47902419331FFEE147BB3606769CFBE921A2A2FD34C")),
                new ToxNode("bootstrap3.example",  33445, new ToxKey(ToxKeyType.Public, "10C00EB250C3233E343E2AEBA07115A5C28920E9C8D29492F6D00B29049EDC7E")),
                new ToxNode("203.0.113.6",  33445, new ToxKey(ToxKeyType.Public, "CD133B521159541FB1D326DE9850F5E56A6C724B5B8E5EB5CD8D950408E95707")),
                new ToxNode("203.0.113.7",  33445, new ToxKey(ToxKeyType.Public, "94750E94013586CCD989233A621747E2646F08F31102339452CADCF6DC2A760A")),
                new ToxNode("bootstrap4.example",  33445, new ToxKey(ToxKeyType.Public, "70EA214FDE161E7432530605213F18F7427DC773E276B3E317A07531F548545F")),
                #endregion
            };

            return foundNodes;
        }

        public const string PluginName = "Tox connection";
        /// <summary>
        /// Length parameter given to SplittedByteMessage both when splitting outgoing head-only
        /// messages and when starting reassembly of incoming ones. The same value is used on both
        /// paths.
        /// </summary>
        private static readonly int MAX_MESSAGE_LENGTH = 1024;
        /// <summary>
        /// First byte of every custom packet this plugin sends. handleIncomingData accepts this
        /// byte or LOSSY_PACKET_BYTE and ignores packets starting with anything else.
        /// </summary>
        public const byte LOSSLESS_PACKET_BYTE = 164;
        public const byte LOSSY_PACKET_BYTE = 200;

        /// <summary>
        /// Manager generating file transfers
        /// </summary>
        DataTransferManager transferManager;

        #endregion Plugin Infos

        #region Events

        public event EventHandler closedConnection;

        public event EventHandler establishedConnection;

        /// <summary>
        /// Raised with contact updates and with every deserialized incoming message. Depending on
        /// the source it fires on a Tox callback thread or on the UI thread.
        /// </summary>
        public event EventHandler<NetworkMessage> receivedMessage;

        public event EventHandler<string> connectionInfoChanged;

        #endregion Events

        #region Properties

        public string Name
        {
            get { return PluginName; }
        }

        public PluginSettings Settings { get; set; }

        public ConnectionPluginSettings ConnectionSettings
        {
            get { return Settings as ConnectionPluginSettings; }
            set { Settings = value; }
        }

        public string Description
        {
            get { return "Encrypted P2P connection via internet"; }
        }

        public Image ProtocolImage
        {
            get { return Resources.icon_Tox; }
        }

        /// <summary>
        /// The keys match the state strings that getConnectedContacts and getContact put into
        /// ContactStatus.StatusMessage.
        /// </summary>
        public Dictionary<string, Image> StatiImages
        {
            get
            {
                return new Dictionary<string, Image>
                {
                    { "online", Resources.icon_contact },
                    { "offline", Resources.icon_contact_offline },
                    { "busy", Resources.icon_contact_busy }
                };
            }
        }

        /// <summary>
        /// The Id shown is the first 64 characters of OwnContactId, the public-key part of the
        /// 76-character Tox ID.
        /// </summary>
        public string TooltipText
        {
            get
            {
                var res = Name + "\nUsername: ";
                res += ToxConnectionSettings.Username;
                if (!string.IsNullOrEmpty(ToxConnectionSettings.OwnContactId))
                    res += "\nId: " + ToxConnectionSettings.OwnContactId.Substring(0, 64); // only display public ID part
                if(!string.IsNullOrEmpty(ConnectionInfo))
                    res += "\nStatus: " + ConnectionInfo;
                return res;
            }
        }

        public ToxConnectionSettings ToxConnectionSettings
        {
            get { return Settings as ToxConnectionSettings; }
            set { Settings = value; }
        }

        /// <summary>
        /// Reports the Tox instance's own connection state. It is false after disconnect, which
        /// sets tox to null.
        /// </summary>
        public bool Connected
        {
            get
            {
                if (tox == null)
                    return false;

                return tox.IsConnected;
            }
        }

        /// <summary>
        /// Free-form status text. It is set through setConnectionInfo, so connectionInfoChanged
        /// listeners are told of each change.
        /// </summary>
        public string ConnectionInfo { get; private set; }

        #endregion Properties

        /// <summary>
        /// Blob messages and head-only messages take different locks, so a blob send that blocks
        /// per receiver does not hold up head-only messages.
        /// </summary>
        private object locker = new object();
        private object locker_msg = new object();
        private object locker_datamsg = new object();
        public ToxConnection()
        {
            Settings = new ToxConnectionSettings();
        }

        /// <summary>
        /// Replaces the default settings. The object must be a ToxConnectionSettings for the typed
        /// settings properties to return non-null.
        /// </summary>
        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        Tox tox;
        /// <summary>
        /// Set when establishedConnection fires, or by disconnect. connect's watchdog task waits on
        /// it for up to 60 seconds.
        /// </summary>
        private ManualResetEvent waitingForConnection = new ManualResetEvent(false);
        /// <summary>
        /// Partly received head-only messages, keyed by the one-byte id from the packet header. An
        /// entry is dropped once its message completes.
        /// </summary>
        Dictionary<byte, SplittedByteMessage> messageCache = new Dictionary<byte, SplittedByteMessage>();
        Dictionary<byte, byte[][]> dataMessageCache = new Dictionary<byte, byte[][]>();
        /// <summary>
        /// Wires a fresh Tox instance. The new DataTransferManager's constructor already
        /// subscribes; the later RegisterTox call first unsubscribes those same handlers, so each
        /// stays subscribed once. unregisterTox undoes all of it and must run before the instance
        /// is disposed.
        /// </summary>
        void registerTox(Tox tox)
        {
            transferManager = new DataTransferManager(tox);
            tox.OnConnectionStatusChanged += tox_OnConnectionStatusChanged;
            tox.OnFriendConnectionStatusChanged += tox_OnFriendConnectionStatusChanged;
            tox.OnFriendRequestReceived += tox_OnFriendRequestReceived;
            tox.OnFriendStatusChanged += tox_OnFriendStatusChanged;
            tox.OnFriendNameChanged += tox_OnFriendNameChanged;
            tox.OnFriendMessageReceived += tox_OnFriendMessageReceived;
            tox.OnFriendLosslessPacketReceived += Tox_OnFriendLosslessPacketReceived;
            tox.OnFriendLossyPacketReceived += tox_OnFriendLossyPacketReceived;

            // transfermager
            transferManager.RegisterTox(tox);
            transferManager.PacketArrived += transferManager_PacketArrived;           
        }

        /// <summary>
        /// Requests are accepted only when the message starts with the 8-character prefix that
        /// addContact sends and has at least one more character. For example, the prefix followed
        /// by Ann yields the username Ann. Requests from ids already in FriendIDs are ignored.
        /// </summary>
        private void tox_OnFriendRequestReceived(object sender, SharpTox.Core.ToxEventArgs.FriendRequestEventArgs e)
        {
            if (!e.Message.StartsWith("TeltaVo_") || e.Message.Count() < (9)) // test if message is correct
                return;

            var friendID = e.PublicKey.GetString();
            
            if (ToxConnectionSettings.FriendIDs.ContainsKey(friendID))
                return;

            var username = e.Message.Substring(8);

            // The question box runs on the UI thread through BeginInvoke, so this handler returns
            // at once and the Tox thread is not held up.
            MainWindow.WindowInstance.BeginInvoke(new Action(() =>
            {
                if (MessageBox.Show("You got a friend request from: " + username + "\n" + friendID + "\nAccept it?", "Tox friend request received", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    var key = new ToxKey(ToxKeyType.Public, friendID);
                    ToxErrorFriendAdd error;
                    // AddFriendNoRequest adds the sender without sending a request back, which
                    // accepts the request that already exists.
                    var friendNumber = tox.AddFriendNoRequest(key, out error);
                    if (error != ToxErrorFriendAdd.Ok)
                    {
                        MainController.getInstance().informUser(new Model.Message("Accepting friend failed", "Could not accept friend, error was: " + Enum.GetName(typeof(ToxErrorFriendAdd), error), Model.Message.MessageType.Error));
                        return;
                    }

                    // The name Tox already knows is preferred; the username from the request text
                    // is the fallback.
                    var responseName = tox.GetFriendName(friendNumber);
                    if (string.IsNullOrEmpty(responseName))
                        responseName = username;
                    lock (locker)
                    {
                        ToxConnectionSettings.FriendIDs.Add(friendID, responseName);
                    }
                    MainController.writeDebug(this, "Accepted friend request from: " + responseName + " (" + key + ")");
                    if (receivedMessage != null)
                        receivedMessage(this, new UpdateAllContacts(getConnectedContacts()));
                }
            }));
        }

        private void tox_OnFriendStatusChanged(object sender, SharpTox.Core.ToxEventArgs.StatusEventArgs e)
        {
        }

        /// <summary>
        /// Finds the contact by public key among this connection's contacts, updates its name and
        /// the stored FriendIDs entry, then raises UpdateContact. An unknown contact or an
        /// unchanged name stops the handler early.
        /// </summary>
        private void tox_OnFriendNameChanged(object sender, SharpTox.Core.ToxEventArgs.NameChangeEventArgs e)
        {
            var idBin = tox.GetFriendPublicKey(e.FriendNumber);
            var contact = MainController.getInstance().connectionManager.getConnectionsAndContacts()[this].Find(c => c.Id == idBin.GetString());
            if (contact == null || contact.FriendlyName == e.Name)
                return;

            contact.FriendlyName = e.Name;
            lock (locker)
            {
                if (ToxConnectionSettings.FriendIDs.ContainsKey(idBin.GetString()))
                    ToxConnectionSettings.FriendIDs[idBin.GetString()] = e.Name;
            }
            if (receivedMessage != null)
                receivedMessage(this, new UpdateContact(contact));
        }

        private void tox_OnFriendMessageReceived(object sender, SharpTox.Core.ToxEventArgs.FriendMessageEventArgs e)
        {
        }

        /// <summary>
        /// Lossless and lossy custom packets go through the same reassembly.
        /// </summary>
        private void Tox_OnFriendLosslessPacketReceived(object sender, SharpTox.Core.ToxEventArgs.FriendPacketEventArgs e)
        {
            handleIncomingData(e.Data);
        }

        private void tox_OnFriendLossyPacketReceived(object sender, SharpTox.Core.ToxEventArgs.FriendPacketEventArgs e)
        {
            handleIncomingData(e.Data);
        }

        /// <summary>
        /// Any friend connection change refreshes the whole contact list. When a friend comes
        /// online, the own contact data is sent as an UpdateContact.
        /// </summary>
        private void tox_OnFriendConnectionStatusChanged(object sender, SharpTox.Core.ToxEventArgs.FriendConnectionStatusEventArgs e)
        {
            if (receivedMessage != null)
                receivedMessage(this, new UpdateAllContacts(getConnectedContacts()));
            if (e.Status != ToxConnectionStatus.None)
            {
                // update own contactdata of new connection
                var contact = MainController.getInstance().connectionManager.getOwnContact();
                sendMessage(new UpdateContact(contact));
            }
        }

        /// <summary>
        /// Losing the network either disconnects for good or starts the reconnect loop, depending
        /// on TryReconnect. Any connected status clears the status text and raises
        /// establishedConnection, which also ends connect's watchdog and the reconnect loop.
        /// </summary>
        private void tox_OnConnectionStatusChanged(object sender, SharpTox.Core.ToxEventArgs.ConnectionStatusEventArgs e)
        {
            if (e.Status == ToxConnectionStatus.None)
            {
                if (!ToxConnectionSettings.TryReconnect)
                    disconnect();
                else
                    tryReconnect();
            }
            else
            {
                setConnectionInfo("");
                if (establishedConnection != null)
                    establishedConnection(this, null);
            }
        }

        /// <summary>
        /// Blob messages arrive here from DataTransferManager. Deserialization and handler errors
        /// are logged rather than thrown back into the Tox callback.
        /// </summary>
        private void transferManager_PacketArrived(int senderFriendNumber, byte[] data)
        {
            try
            {
                if (receivedMessage != null)
                {
                    receivedMessage(this, NetworkMessage.DeserializeMessage(data));
                }
            }
            catch (Exception ex)
            {
                MainController.writeDebug(this, "Error while receiving message: " + ex.Message);
            }
        }

        /// <summary>
        /// Reverses registerTox. transferManager is detached from the instance but kept;
        /// registerTox replaces it on the next connect.
        /// </summary>
        private void unregisterTox(Tox tox)
        {
            tox.OnConnectionStatusChanged -= tox_OnConnectionStatusChanged;
            tox.OnFriendConnectionStatusChanged -= tox_OnFriendConnectionStatusChanged;
            tox.OnFriendRequestReceived -= tox_OnFriendRequestReceived;
            tox.OnFriendStatusChanged -= tox_OnFriendStatusChanged;
            tox.OnFriendNameChanged -= tox_OnFriendNameChanged;
            tox.OnFriendMessageReceived -= tox_OnFriendMessageReceived;
            tox.OnFriendLossyPacketReceived -= tox_OnFriendLossyPacketReceived;
            tox.OnFriendLosslessPacketReceived -= Tox_OnFriendLosslessPacketReceived;

            // transfermanager
            transferManager.UnregisterTox();
            transferManager.PacketArrived -= transferManager_PacketArrived;
        }

        /// <summary>
        /// Saves given username and updates online status
        /// </summary>
        private void saveUsername(string newUsername)
        {
            // The name is saved through the command queue and pushed to Tox only while connected;
            // otherwise connect applies it when it next starts an instance.
            ToxConnectionSettings.Username = newUsername;
            MainController.getInstance().commandQueue.enqueueCommand(new SaveSettings());
            if (Connected) // update username in connected state
                tox.Name = newUsername;

            if (connectionInfoChanged != null)
                connectionInfoChanged(this, "");
        }

        /// <summary>
        /// Builds the contact list from the live Tox friend list, so it is empty while
        /// disconnected. Each friend gets state offline, busy (for Busy or Away) or online. A
        /// missing name falls back to the stored FriendIDs name, then to the public key, and a
        /// TCP-only link is marked in the name. Streaming status is copied from the matching
        /// configured contact only while that friend is online, and any exception in the loop
        /// yields an empty list.
        /// </summary>
        public List<Contact> getConnectedContacts()
        {
            if (!Connected) return new List<Contact>();

            var ownContactsWithThisConnection = MainController.getInstance().connectionManager.getConnectionsAndContacts()[this];
            try
            {
                var friends = tox.Friends;
                List<Contact> result = new List<Contact>();
                // build result list out of connection information
                for (int i = 0; i < friends.Length; i++)
                {
                    var id = friends[i];

                    bool isOffline = tox.GetFriendConnectionStatus(id) == ToxConnectionStatus.None;
                    if (ToxConnectionSettings.HideOfflineFriends && isOffline)
                        continue; // ignore offline person
                    string state = "online";
                    if (isOffline)
                        state = "offline";
                    else
                    {
                        var isBusy = tox.GetFriendStatus(id);
                        if (isBusy == ToxUserStatus.Busy || isBusy == ToxUserStatus.Away)
                            state = "busy";
                    }
                    var name = tox.GetFriendName(id);
                    var message = tox.GetFriendStatusMessage(id);
                    var publicId = tox.GetFriendPublicKey(id).GetString();

                    // if exists within own configured contacts, assign their data
                    var ownContact = ownContactsWithThisConnection.Find(c => c.Id == publicId);
                    if(string.IsNullOrEmpty(name))
                    {
                        if (ToxConnectionSettings.FriendIDs.ContainsKey(publicId))
                            name = ToxConnectionSettings.FriendIDs[publicId];
                        else
                            name = publicId;
                    }
                    List<StreamingStatus> streamingStati = new List<StreamingStatus>();
                    if(ownContact != null && !isOffline)
                    {
                        streamingStati = ownContact.Status.StreamingStati;
                    }
                    if (tox.GetFriendConnectionStatus(id) == ToxConnectionStatus.Tcp)
                        name += " (connected via TCP)";

                    result.Add(new Contact()
                    {  
                        FriendlyName = name, 
                        Id = publicId, 
                        Status = new ContactStatus() 
                        { StatusMessage = state,
                          StreamingStati = streamingStati
                        }
                    });
                }
                return result;
            }
            catch (Exception)
            {
                return new List<Contact>();
            }
        }

        /// <summary>
        /// _waitForConnectionChange is set by the establishedConnection handler and by disconnect;
        /// either ends the reconnect loop.
        /// </summary>
        bool _reconnecting = false;
        ManualResetEventSlim _waitForConnectionChange = new ManualResetEventSlim();
        private void tryReconnect()
        {
            if (_reconnecting) return;

            // disconnect(true) releases the dead instance without raising closedConnection. It
            // also sets _waitForConnectionChange, which the task resets before it loops.
            disconnect(true);


            Task.Run(() =>
            {
                if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Tox reconencting thread";
                Thread.CurrentThread.IsBackground = true;
                // The reset comes after disconnect(true) set the event, so this method's own
                // disconnect does not end the loop. From here only a connection or a later
                // disconnect stops it.
                _waitForConnectionChange.Reset();
                do
                {
                    // Each round returns early if already connected. Otherwise it calls connect,
                    // then waits up to 30 seconds for a connection change before retrying.
                    if (Connected) return;
                    MainController.getInstance().informUser(new Model.Message("Trying reconnect", "Trying to reestablish connection " + ConnectionSettings.ConnectionName, Model.Message.MessageType.Info));
                    connect();

                } while (!_waitForConnectionChange.Wait(30000)); // retry after a time, unless connection change was set
            });
        }

        /// <summary>
        /// Builds one Contact from Tox's view of a friend, with the same state rules as
        /// getConnectedContacts but without stored names or streaming status.
        /// </summary>
        private Contact getContact(int id)
        {
            var isOffline = tox.GetFriendConnectionStatus(id) == ToxConnectionStatus.None;
            string state = "online";
            if (isOffline)
                state = "offline";
            else
            {
                var isBusy = tox.GetFriendStatus(id);
                if (isBusy == ToxUserStatus.Busy || isBusy == ToxUserStatus.Away)
                    state = "busy";
            }

            return new Contact()
            {
                FriendlyName = tox.GetFriendName(id),
                Id = tox.GetFriendPublicKey(id).ToString(),
                Status = new ContactStatus()
                {
                    StatusMessage = state,
                    StreamingStati = new List<StreamingStatus>()
                }
            };
        }

        /// <summary>
        /// Creates and starts a new Tox instance from the settings, using the stored secret key or
        /// a new one. It bootstraps with the configured node or the built-in list, sets name and
        /// status message, re-adds friends from FriendIDs and starts a 60-second watchdog. It
        /// throws MissingInternetConnectionException when no bootstrap call succeeds, and a
        /// generated or changed secret key is written back to the settings and saved.
        /// </summary>
        public void connect()
        {
            // test if already connected
            if (Connected) return;

            // an earlier instance that never connected is released before a new one is made
            lock (locker)
            {
                if (tox != null)
                {
                    unregisterTox(tox);
                    tox.Dispose();
                }
            }

            setConnectionInfo("connecting...");

            // BootstrapNode holds host, port and public key separated by single spaces. For
            // example, "node 33445 KEY" gives a single node on port 33445; a null setting falls
            // back to getNodes.
            var bn = ToxConnectionSettings.BootstrapNode?.Split(' ');
            var nodes = bn == null ? getNodes() : new[] { new ToxNode(bn[0], int.Parse(bn[1]), new ToxKey(ToxKeyType.Public, bn[2])) };
            var opt = new ToxOptions(ToxConnectionSettings.EnableIPv6, ToxConnectionSettings.UseUDP);

            if (ToxConnectionSettings.SecretKey != null)
            {
                var key = new ToxKey(ToxKeyType.Secret, ToxConnectionSettings.SecretKey);
                tox = new Tox(opt, key);
            }
            else
            {
                // A null key makes Tox generate a new identity, which is stored in the settings
                // further down.
                tox = new Tox(opt, (ToxKey)null);
            }
            
            // register to Events raised by tox
            registerTox(tox);

            bool successAny = false;

            for (int i = 0; i < nodes.Length; i++)
            {
                var node = nodes[i];

				ToxErrorBootstrap error;
                tox.Bootstrap(node, out error);
                if (error != ToxErrorBootstrap.Ok)
                {
                    MainController.writeDebug(this, "Error while boostrapping with '" + node.Address + ":" + node.Port + "': " + Enum.GetName(typeof(ToxErrorBootstrap), error));
                }
                else
                {
                    // A node that accepts bootstrap is also added as a TCP relay. One success is
                    // enough to continue.
                    successAny |= true;
                    tox.AddTcpRelay(node);
                }
            }

            if(!successAny)
            {
                throw new MissingInternetConnectionException("Not a single bootstrap node could be reached, maybe caused by missing internet connection or wrong firewall settings?");
            }
            tox.Name = ToxConnectionSettings.Username;
            tox.StatusMessage = "Using TeltaVo, check https://www.media-app.example";
            foreach (var friend in ToxConnectionSettings.FriendIDs)
            {
                // Friends are re-added without a request because they are already known from
                // FriendIDs.
                tox.AddFriendNoRequest(new ToxKey(ToxKeyType.Public, friend.Key));
            }

            // start
            tox.Start();
            ToxErrorGetPort portError;
            MainController.writeDebug(this, "Own bootstrap node: " + tox.GetUdpPort(out portError) + " " + tox.DhtId);

            // The handler signals both the watchdog below and the reconnect loop.
            establishedConnection += (s, e) =>
            {
                if (waitingForConnection != null)
                    waitingForConnection.Set();
                _waitForConnectionChange.Set();
            };
            // Watchdog: if no connection is reported within 60 seconds, the plugin disconnects and
            // tells the user. The event is reset afterwards for the next attempt. disconnect also
            // sets the event, so a manual disconnect ends the wait early.
            Task.Run(() =>
            {
                if (!waitingForConnection.WaitOne(60000))
                {
                    disconnect();
                    MainController.getInstance().informUser(new Model.Message("No connection to tox network", "Could not connect to Tox network before timeout, check internet connection and firewall settings", Model.Message.MessageType.Error));
                }
                waitingForConnection.Reset();
            });

            // Stored as the full Tox ID: 76 hex characters made of public key, nospam and
            // checksum. This is what other users enter in the Add friend dialog.
            ToxConnectionSettings.OwnContactId = tox.Id.ToString();
            var connections = MainSettings.getCurrent().ConnectionSettings.ConnectionProfiles;
            var newKey = tox.GetPrivateKey().GetString();
            // Saved only when the key differs from the stored one, as on a first start without a
            // stored key.
            if (ToxConnectionSettings.SecretKey != tox.GetPrivateKey().GetString())
            {
                ToxConnectionSettings.SecretKey = newKey;
                MainController.getInstance().commandQueue.enqueueCommand(new SaveSettings());
                MainController.writeDebug(this, "Saved new secret key for " + ToxConnectionSettings.ConnectionName);
            }
        }

        /// <summary>
        /// Messages are silently dropped while disconnected. Messages with a blob go over the
        /// file-transfer stream and block per receiver until the packet is taken or times out. All
        /// others go as split lossless packets.
        /// </summary>
        public void sendMessage(NetworkMessage msg)
        {
            if (!Connected) return;

            if (msg.Blob != null)
                lock (locker_datamsg)
                {
                    sendDataMessage(msg);                    
                }
            else
                lock (locker_msg) // lock last messages synchron
                {
                    sendHeadOnlyMessage(msg); 
                }
        }

        /// <summary>
        /// Stamps sender info, serializes the message and hands the bytes to DataTransferManager
        /// for each receiver. A null ReceiverId sends to every Tox friend; otherwise ReceiverId is
        /// read as a public key. SendPacket is called blocking, so receivers are served one after
        /// another.
        /// </summary>
        void sendDataMessage(NetworkMessage msg)
        {
            // add missing sender information
            if (msg is INeedsSenderInfo)
                ((INeedsSenderInfo)msg).setSender(new Contact() { FriendlyName = this.ToxConnectionSettings.Username, Id = this.ToxConnectionSettings.OwnContactId });

            bool broadcast = msg.ReceiverId == null;
            msg.SenderId = ToxConnectionSettings.getPublicId();
            byte[] bytes = msg.SerializeMe();

            int[] reveiverFriendNumber = null;
            if (broadcast)
            {
                reveiverFriendNumber = tox.Friends;
            }
            else
            {
                reveiverFriendNumber = new[] { tox.GetFriendByPublicKey(new ToxKey(ToxKeyType.Public, msg.ReceiverId)) };
            }
            foreach (var number in reveiverFriendNumber)
            {
                transferManager.SendPacket(number, bytes, true);
            }
        }

        /// <summary>
        /// Is called on sending message to secure proper message order + splitting, must be called synchronously wit sendMessage
        /// </summary>
        /// <param name="msg"></param>
        void sendHeadOnlyMessage(NetworkMessage msg)
        {

            // add missing sender information
            if (msg is INeedsSenderInfo)
                ((INeedsSenderInfo)msg).setSender(new Contact() { FriendlyName = this.ToxConnectionSettings.Username, Id = this.ToxConnectionSettings.OwnContactId });

            // Same addressing as sendDataMessage: a null ReceiverId sends to every Tox friend,
            // otherwise to the friend with that public key.
            bool broadcast = msg.ReceiverId == null;
            msg.SenderId = ToxConnectionSettings.getPublicId();
            byte[] bytes = msg.SerializeMe();

            
            int[] reveiverFriendNumber = null;
            if (broadcast)
            {
                reveiverFriendNumber = tox.Friends;
            }
            else
            {
                reveiverFriendNumber = new[] { tox.GetFriendByPublicKey(new ToxKey(ToxKeyType.Public, msg.ReceiverId)) };
            }

            // One-byte message id from 0 to 254 (the upper bound of Next is exclusive). The
            // receiver uses it to group the parts of this message.
            var id = (byte)new Random((int)(DateTime.Now.Ticks)).Next(255);

            // SplittedByteMessage cuts the serialized bytes into parts with the packet byte and id
            // in their headers. Each part goes to all receivers before the next part is sent.
            var smsg = new SplittedByteMessage(bytes, LOSSLESS_PACKET_BYTE, id, MAX_MESSAGE_LENGTH);
            var chunks = smsg.getAllPartsWithHeader();

            foreach (var chunk in chunks)
            {
                ToxErrorFriendCustomPacket err;

                foreach (var number in reveiverFriendNumber)
                {
                        tox.FriendSendLosslessPacket(number, chunk, out err);
                }
            }
        }

        /// <summary>
        /// The part id selects the message being rebuilt in messageCache. The first part seen
        /// creates it and later parts are added. When the message is complete it is removed and
        /// deserialized into receivedMessage, and any parse or handler error is logged and
        /// swallowed.
        /// </summary>
        void handleIncomingData(byte[] data)
        {
            if (data[0] != LOSSLESS_PACKET_BYTE && data[0] != LOSSY_PACKET_BYTE) // no valid packet -> would lead  to an endless loop otherweise
                return;
            try
            {
                var id = SplittedByteMessage.getPartId(data);

                SplittedByteMessage msg = null;
                if (!messageCache.TryGetValue(id, out msg))
                {
                    msg = new SplittedByteMessage(MAX_MESSAGE_LENGTH, data, LOSSLESS_PACKET_BYTE);
                    messageCache.Add(id, msg);
                }
                else
                    msg.AddPartWithHeader(data);

                if (msg.isComplete)
                {
                    messageCache.Remove(id);
                    if (receivedMessage != null)
                    {
                        receivedMessage(this, NetworkMessage.DeserializeMessage(msg.CompleteMessage));

                    }
                }                
            }
            catch (Exception ex)
            {
                MainController.writeDebug(this, "Error while receiving message: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds contact to be connected to
        /// </summary>
        private void addContact(string id)
        {
            // Friends are stored under the 64-character public-key part of the 76-character ID,
            // and an ID already stored does nothing. AddFriend sends the request with the prefix
            // and own username that tox_OnFriendRequestReceived on the other side checks for. The
            // placeholder name stays until a name change from Tox replaces it.
            var idSubstring = id.Substring(0, 64); // only use public id
			if (!ToxConnectionSettings.FriendIDs.ContainsKey(idSubstring))
            {
                ToxErrorFriendAdd error = ToxErrorFriendAdd.Ok;
                // A Tox error becomes a plain Exception carrying the error's enum name, which the
                // menu handler shows to the user.
                var fnum = tox.AddFriend(new ToxId(id), "TeltaVo_" + ToxConnectionSettings.Username, out error);
                if (error != ToxErrorFriendAdd.Ok)
                    throw new Exception(Enum.GetName(typeof(ToxErrorFriendAdd), error));


                ToxConnectionSettings.FriendIDs.Add(idSubstring, "[waiting for friend to accept request]");

                if (receivedMessage != null)
                    receivedMessage(this, new UpdateAllContacts(getConnectedContacts()));
                MainController.getInstance().commandQueue.enqueueCommand(new SaveSettings());
            }
        }

        /// <summary>
        /// Id must be the 64-character public key, as used in Contact.Id and as the FriendIDs key.
        /// </summary>
        private void removeContact(string Id)
        {
            var friendNumber = tox.GetFriendByPublicKey(new ToxKey(ToxKeyType.Public, Id));
            tox.DeleteFriend(friendNumber);
            ToxConnectionSettings.FriendIDs.Remove(Id);

            if (receivedMessage != null)
                receivedMessage(this, new UpdateAllContacts(getConnectedContacts()));
        }


        /// <summary>
        /// Every status text change goes through here, so listeners stay in step with
        /// ConnectionInfo.
        /// </summary>
        private void setConnectionInfo(string newInfo)
        {
            ConnectionInfo = newInfo;
            if (connectionInfoChanged != null)
                connectionInfoChanged(this, newInfo);
        }

        public string[] splitMessage(string msg)
        {
            return null;
        }

        /// <summary>
        /// Add friend is offered only while connected, because addContact needs the live Tox
        /// instance. The dialog limits input to 76 characters, and the length is checked again
        /// before addContact runs.
        /// </summary>
        public ToolStripMenuItem[] getAdditonalConnectionMenuItems()
        {
            List<ToolStripMenuItem> res = new List<ToolStripMenuItem>();

            if(this.Connected)
                res.Add(new ToolStripMenuItem("Add friend", Resources.add, (e, s) =>
                {
                    var inserDlg = new InsertTextDialog("Add new Tox friend", "Enter a public Id to add the friend", "", 76);
                    if (inserDlg.ShowDialog() == DialogResult.OK)
                    {
                        if (inserDlg.Result == null || inserDlg.Result.Length != 76)
                        {
                            MessageBox.Show("Invalid Id given, length must be 76 chars");
                            return;
                        }

                        try
                        {
                            addContact(inserDlg.Result);
                        }
                        catch (Exception ex)
                        {
                            MainController.getInstance().informUser(new Model.Message("Adding friend failed", "Could not add friend, error was: " + ex.Message, Model.Message.MessageType.Error));
                        }
                    }
                }));

            // add public id copier
            res.Add(new ToolStripMenuItem("Copy own public Id to clipboard", null, (e, s) =>
            {
                // Clipboard access is marshalled to the UI thread, which Windows Forms clipboard
                // calls require.
                MainWindow.WindowInstance.BeginInvoke(new Action(() =>
                {
                    Clipboard.SetText(ToxConnectionSettings.OwnContactId);
                }));
            }));

            // add username changer
            res.Add(new ToolStripMenuItem("Change Username", null, (e, s) =>
            {
                MainWindow.WindowInstance.BeginInvoke(new Action(() =>
                {
                    var inserDlg = new InsertTextDialog("Set your username", "Enter your new username", ToxConnectionSettings.Username, 100);
                    if (inserDlg.ShowDialog() == DialogResult.OK)
                    {
                        saveUsername(inserDlg.Result);
                    }
                }));
            }));

            return res.ToArray();
        }

        public ToolStripMenuItem[] getAdditonalContactMenuItems(Contact contact)
        {
            return new List<ToolStripMenuItem>()
            {
                new ToolStripMenuItem("remove friend", Resources.Remove, (e, s) =>
                {
                    removeContact(contact.Id);
                })
            }.ToArray();
        }

        public void disconnect()
        {
            disconnect(false);
        }

        /// <summary>
        /// Before releasing the instance, this method sets both waiters: _waitForConnectionChange
        /// and waitingForConnection, which ends the watchdog. Unsubscribe and dispose errors,
        /// including those from a tox that is already null, are only logged, and tox is cleared in
        /// every case. closedConnection is raised unless preventEvent is set, as tryReconnect does.
        /// </summary>
        public void disconnect(bool preventEvent = false)
        {
            lock (locker)
            {
                _waitForConnectionChange.Set(); // terminates thread, if reconnecting
                try
                {
                    if (waitingForConnection != null)
                        waitingForConnection.Set();
                    unregisterTox(tox);
                    tox.Dispose();
                }
                catch(Exception ex)
                {
                    MainController.writeDebug(this, "Error while disconnecting: " + ex.Message);
                }
                tox = null;
            }
            setConnectionInfo("disconnected");

            if (closedConnection != null && !preventEvent)
                closedConnection(this, null);
        }

        public override string ToString()
        {
            return Name + " - " + ConnectionSettings.ConnectionName;
        }

        /// <summary>
        /// Frees any sender blocked in SendPacket first, then disconnects. waitingForConnection is
        /// cleared last, and the null checks on it in disconnect and in connect's handler skip it
        /// from then on.
        /// </summary>
        public void Dispose()
        {
            transferManager?.Dispose();
            disconnect();
            waitingForConnection = null;
        }
    }
}
