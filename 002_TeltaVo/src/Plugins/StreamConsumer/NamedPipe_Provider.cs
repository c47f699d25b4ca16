/*
 * Streams media segments from a StreamBuffer to one external reader over a Windows named pipe or,
 * on Linux, a Unix socket. Callers first call waitTillReadyToConnect to create the endpoint and
 * get its address, then startProviding. That call blocks until a client connects, then either
 * copies the buffer itself (ProvideDirectly) or waits until Dispose while segments are pushed in
 * through writeSegment. Header bytes precede segment data, each segment index is written at most
 * once, and pushed segments older than the first one sent are dropped. Dispose releases the
 * waiting loop and closes the pipe.
 */
using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Controller.StreamingPipeline;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace TeltaVo.Plugins.StreamConsumer {
    class NamedPipe_Provider : StreamDestination, IDisposable {
        public const int CONNENCTION_TIMEOUT = 30000;

        public event Action<StreamDestination> Connected;
        public event Action<StreamDestination> Disconnected;
        public event Action<MediaSegment> MediaSegmentSended;

        public string Address { get; private set; }
        public bool DisconnectWhenNoConnectionLeft { get; set; }
        /// <summary>
        /// True only while a pipe stream exists: on Linux from the accepted client connection
        /// onwards, and false again after Dispose.
        /// </summary>
        public bool IsProviding {
            get {
                return namedPipe != null; 
            }        
        }
        public MediaSegment LastReceivedSegment { get; private set; }
        public bool ProvideDirectly { get; set; }
        public MediaSegment StartSegmentInfo { get; set; } // this segment has to be present at the destination before the head info (if not null)
        
        private StreamBuffer streambuffer;

        private System.IO.Stream namedPipe; // Or UnixStream in case of mono
       
        /// <summary>
        /// Held as dynamic because the listener comes from Common.getUnixListener; its Start,
        /// AcceptUnixClient and Stop calls are resolved at run time.
        /// </summary>
        private dynamic unixListener;
        /// <summary>
        /// Set by the first segment pushed through writeSegmentToPipe, which then becomes the new
        /// start position.
        /// </summary>
        private bool firstSegmentSent;
        private bool _disposing;
        /// <summary>
        /// Keeps the header from being written twice by providingLoop and writeSegmentToPipe.
        /// </summary>
        private bool headIsWritten;

        /// <summary>
        /// Blocks providingLoop in push mode until Dispose sets it.
        /// </summary>
        readonly ManualResetEvent WaitToFinish = new ManualResetEvent(false);
        /// <summary>
        /// Serializes writeSegment callers so their segment writes do not interleave on the pipe.
        /// </summary>
        private object _locker = new object();
        /// <summary>
        /// Indices already written, checked by _writeSegmentToPipe to skip repeats.
        /// </summary>
        private SortedSet<long> _writtenIndices = new SortedSet<long>();


        /// <summary>
        /// With a null pipeName, a free name with a random suffix is chosen: a named pipe name on
        /// Windows or an unused socket file path on Linux. The start index is stored in a
        /// MediaSegment with no data.
        /// </summary>
        public NamedPipe_Provider(string pipeName, StreamBuffer sb, long startSegmentIndex = 0, bool provideDirectly = false) {

            if (!Common.RunningOnLinux) {
                if (pipeName == null) {
                    pipeName = Common.getNextFreeNamedPipeName("TeltaVo_" + Common.getRandomStr());
                }
            } else {
                if (pipeName == null) {
                    pipeName = Common.getUnusedUnixSocketFile("SBSocket_" + Common.getRandomStr());
                }
            }
            Address = pipeName;
            streambuffer = sb;
            StartSegmentInfo = new MediaSegment(startSegmentIndex, null, 0);
            ProvideDirectly = provideDirectly;
        }    

        void waitForClient() {

            // On Windows this blocks until the client connects; an InvalidOperationException from
            // WaitForConnection is swallowed and the caller carries on.
            if (namedPipe is NamedPipeServerStream) {
                var pipe = (NamedPipeServerStream)namedPipe;
                if (!pipe.IsConnected) {
                    try {
                        pipe.WaitForConnection();
                    } catch (System.InvalidOperationException) {
                    }
                }
            } else {
                // On Linux the stream is assigned by the accept task in waitTillReadyToConnect, so
                // this polls every 150 ms until it appears or Dispose starts, then waits 150 ms
                // more.
                try {
                    // need the wait loop here because on mono the mono socket doesn't exist before the 'accept' call
                    do {
                        if (_disposing) { return; }
                        System.Threading.Thread.Sleep(150);
                    } while (namedPipe == null);
                    System.Threading.Thread.Sleep(150);

                } catch (Exception ex) {
                    MainController.writeDebug(this, "Could not create socket : " + Address + " error was: " + ex.Message);
                    throw;
                }
            }
        }


        /// <summary>
        /// Blocks the caller; it returns only after the direct copy ends or, in push mode, after
        /// Dispose.
        /// </summary>
        public void startProviding() {
            providingLoop();
        }

        private void providingLoop() {
            MainController.writeDebug(this, "waiting for namedpipe '" + Address + "' to connect");
            waitForClient();
            MainController.writeDebug(this, "namedpipe '" + Address + "' connected");
            if (Connected != null) {
                Connected(this);
            }
            
            if (ProvideDirectly) {
                // A negative start index skips direct copying entirely.
                var i = StartSegmentInfo.Index;
                if (i < 0) {
                    return;
                }
                if (this.streambuffer.HeaderInfo != null && !this.headIsWritten) {
                    this.namedPipe.Write(this.streambuffer.HeaderInfo, 0, this.streambuffer.HeaderInfo.Length);
                    this.headIsWritten = true;
                }
                // With unknown size the loop keeps reading until the buffer reports the segment
                // missing or returns null. With known size it stops at CompleteSegmentCount; e.g.
                // start 3 with 10 complete segments writes indices 3 through 9.
                while (!this.streambuffer.KnownSize || i < this.streambuffer.CompleteSegmentCount) {
                    MediaSegment currSeg = null;
                    try {
                        currSeg = streambuffer.getSegment(i, false);
                    } catch (SegmentNotAvailableException) {
                        return;
                    }
                    if (currSeg == null) { break; }
                    _writeSegmentToPipe(currSeg, true);
                    i++;
                }
            } else {
                WaitToFinish.WaitOne();
            }
        }

        /// <summary>
        /// Disposes first, so the pipe is closed before Disconnected listeners run.
        /// </summary>
        public void stopProviding() {            
            this.Dispose();
            if (Disconnected != null) {
                Disconnected(this);
            }
        }

        /// <summary>
        /// Creates the endpoint without waiting for a client and returns its address. It returns
        /// null when creation fails with IOException or ObjectDisposedException; other errors
        /// propagate. It must run before startProviding, since waitForClient needs namedPipe or the
        /// accept task.
        /// </summary>
        public string waitTillReadyToConnect() {
            if (!Common.RunningOnLinux) {
                try {
                    MainController.writeDebug(this, "creating namedpipeserver: " + Address);
                    // Outbound-only pipe in byte mode that allows a single server instance.
                    namedPipe = new NamedPipeServerStream(Address, PipeDirection.Out, 1, PipeTransmissionMode.Byte);
                    MainController.writeDebug(this, "namedpipeserver created: " + Address);
                } catch (Exception ex) {
                    MainController.writeDebug(this, "Could not create namedpipe : " + Address + " error was: " + ex.Message);
                    if (ex is System.IO.IOException || ex is ObjectDisposedException) {
                        return null;
                    }
                    throw;
                }
            } else {
                try {
                    MainController.writeDebug(this, "creating Socket: " + Address);
                    unixListener = Common.getUnixListener(Address);
                    MainController.writeDebug(this, "Socket created: " + Address);
                    unixListener.Start();

                    // Accepting happens on a background task so this method returns the address at
                    // once; the stream is published to namedPipe after a 150 ms pause.
                    Task.Run(() => {
                        var unixClient = unixListener.AcceptUnixClient();
                        System.Threading.Thread.Sleep(150);
                        this.namedPipe = (System.IO.Stream)unixClient.GetStream();
                    });
                }
                catch (Exception ex) {
                    MainController.writeDebug(this, "Could not create socket : " + Address + " error was: " + ex.Message);
                    if (ex is System.IO.IOException || ex is ObjectDisposedException) {
                        return null;
                    }
                    throw;
                }
            }
            return Address;
        }

        private void writeSegmentToPipe(MediaSegment segment) {
            if (!this.IsProviding) { return; }

            // The first pushed segment replaces StartSegmentInfo, so later segments with smaller
            // indices are ignored; e.g. if index 7 arrives first, 5 and 6 are dropped.
            if (!this.firstSegmentSent) {
                this.StartSegmentInfo = segment.getCopy(includeData: false);
                this.firstSegmentSent = true;
            }
            // Ignore segments that are to old
            if (segment.Index < this.StartSegmentInfo.Index) {
                return;
            }

            // Unknown-size streams and direct mode write each segment as it arrives. A known-size
            // stream is instead written in one pass by writeCompleteStreamBuffer: only once
            // complete when IgnoreForFixedLengthStreams is set, otherwise on every call.
            if (!this.streambuffer.KnownSize || this.ProvideDirectly) {
                try {
                    waitForClient();

                    // standard
                    if (this.streambuffer.HeaderInfo != null && !this.headIsWritten) {
                        this.namedPipe.Write(this.streambuffer.HeaderInfo, 0, this.streambuffer.HeaderInfo.Length);
                        this.headIsWritten = true;
                    }

                    if (segment.Index < this.StartSegmentInfo.Index) {
                        // to the starting position yet - start from the beginning
                        return;
                    }

                    _writeSegmentToPipe(segment);

                } catch (Exception ex) {
                    // These exception types are taken as the reader having gone away: the provider
                    // disposes and rethrows, or swallows the error if it is already disposing. Any
                    // other exception also disposes and rethrows.
                    if (ex is ArgumentException || ex is NullReferenceException || ex is System.IO.IOException) {
                        //happens when the process pipe at the other side gets killed
                        if (!this._disposing) {
                            this.Dispose();
                            throw;
                        }
                    } else {
                        this.Dispose();
                        throw;
                    }
                }
            } else if (this.streambuffer.Complete || !MainSettings.getCurrent().BufferingSettings.IgnoreForFixedLengthStreams) {
                writeCompleteStreamBuffer();
            }
        }

        /// <summary>
        /// Entry point for pushed segments; ignored in direct mode, where providingLoop reads the
        /// buffer itself.
        /// </summary>
        public void writeSegment(MediaSegment segment) {
            lock (_locker) {
                if (!this.ProvideDirectly) {
                    writeSegmentToPipe(segment);
                }
            }
        }

        /// <summary>
        /// Writes the header and every segment from the start index up to CompleteSegmentCount,
        /// flushing once at the end, then disposes and raises Disconnected.
        /// </summary>
        public void writeCompleteStreamBuffer() {
            if (this._disposing) { return; }
            try {
                waitForClient();

                // standard
                if (this.streambuffer.HeaderInfo != null) {
                    this.namedPipe.Write(this.streambuffer.HeaderInfo, 0, this.streambuffer.HeaderInfo.Length);
                }
                for (long i = this.StartSegmentInfo.Index; i < this.streambuffer.CompleteSegmentCount; i++) {
                    var segment = streambuffer.getSegment(i, false);
                    // A null segment ends the pass early, and the flush and disposal below still
                    // run.
                    if (segment == null) {
                        break;
                    }
                    _writeSegmentToPipe(segment, flushDirectly: false);
                }

                namedPipe.Flush();
                if (!Common.RunningOnLinux) {
                    MainController.writeDebug(this, "Stream completly written, namedpipe '" + Address + "' closed correctly");
                }
            } catch (Exception ex) {
                // Rethrown errors leave before the Dispose and Disconnected steps below; pipe
                // errors during disposal are swallowed so those steps still run.
                if (ex is ArgumentException || ex is NullReferenceException || ex is System.IO.IOException) {
                    //happens when the process pipe at the other side gets killed
                    if (!this._disposing) {
                        throw;
                    }
                } else {
                    throw;
                }
            }
            if (!this._disposing) {
                Dispose();
            }
            if (Disconnected != null) {
                Disconnected(this);
            }
        }

        /// <summary>
        /// Writes a segment's data at most once per index, records it as LastReceivedSegment, then
        /// raises MediaSegmentSended. Per-segment flushing is optional so the bulk writer can flush
        /// once at the end.
        /// </summary>
        private void _writeSegmentToPipe(MediaSegment segment, bool flushDirectly = true) {
            if (this._writtenIndices.Contains(segment.Index)) {
                return;
            }
            // The index is recorded before writing, so a failing write still marks it as written.
            _writtenIndices.Add(segment.Index);
            this.namedPipe.Write(segment.Data, 0, segment.Data.Length);
            if (flushDirectly) {
                this.namedPipe.Flush();
            }
            this.LastReceivedSegment = segment;
            if (this.MediaSegmentSended != null) {
                this.MediaSegmentSended(segment);
            }            
        }

        /// <summary>
        /// Repeated calls return at once because of the _disposing flag. Setting WaitToFinish
        /// releases a push-mode providingLoop, and errors while stopping the listener are only
        /// logged. Any pipe is closed and cleared, which makes IsProviding false.
        /// </summary>
        public void Dispose() {
            if (this._disposing) { return; }
            MainController.writeDebug(this, "Disposing");
            this._disposing = true;

            try {
                WaitToFinish.Set();
                WaitToFinish.Close();
                if (unixListener != null) {
                    unixListener.Stop();
                }
            } catch (Exception) {
                MainController.writeDebug(this, "Error occured while disposing, ignored");
            }

            if (namedPipe != null) {
                namedPipe.Dispose();
                namedPipe = null;
            }
        }

        public override string ToString() {
            return "NamedPipe_Provider";
        }
    }
}
