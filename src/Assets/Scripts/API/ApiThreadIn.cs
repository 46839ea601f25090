/*
 * Runs a background loop that reads bytes from an ApiSocket's connection, cuts them into ApiEvent
 * packets and queues them for other code to dequeue. Start(socket) marks the thread Open and
 * launches DoWork. DoWork repeatedly issues a receive and blocks until the callback has appended
 * the bytes, extracted each complete packet and signalled receiveDone. Partial packets stay
 * buffered for the next read. The loop ends on app close, abort, socket error, a zero-byte read or
 * a parsing exception, and records the reason in Status.
 */
using System.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Threading;
using Assets.Scripts.Common.Extensions;

namespace Assets.Scripts.API {
    /// <summary>
    /// Read data from server thread
    /// </summary>
    public class ApiThreadIn : ApiThread {
        /// <summary>
        /// Idle until Start and Open while reading. DoWork sets a Closed value when it leaves the
        /// loop, except on app close, which leaves Open.
        /// </summary>
        public enum ThreadStatus { Idle, Open, ClosedNormal, ClosedByServer, ClosedAborted, ClosedByError }
        private ApiSocket socket;
        private Queue<ApiEvent> eventQueue;
        /// <summary>
        /// Set by the receive callback when extraction throws, and checked by the loop after each
        /// receive.
        /// </summary>
        private Exception unhandledException;
        private object lo = new object();
        /// <summary>
        /// Received bytes not yet consumed as whole packets; DoWork clears it at start.
        /// </summary>
        private List<byte> remainData = new List<byte>();
        private ManualResetEvent receiveDone = new ManualResetEvent(false);

        /// <summary>
        /// constructor
        /// </summary>
        public ApiThreadIn() {
            this.eventQueue = new Queue<ApiEvent>();
            this.Status = ThreadStatus.Idle;
        }

        /// <summary>
        /// get status
        /// </summary>
        public ThreadStatus Status { get; private set; }

        /// <summary>
        /// Get events
        /// </summary>
        public IEnumerable<ApiEvent> GetEvents() {
            return this.eventQueue;
        }

        /// <summary>
        /// Check if has any events
        /// </summary>
        public bool HasEvents {
            get { return this.eventQueue.Count > 0; }
        }

        /// <summary>
        /// Dequeue event
        /// </summary>
        public ApiEvent DequeueEvent() {
            lock (this.lo) {
                return (this.eventQueue.Count == 0) ? null : this.eventQueue.Dequeue();
            }
        }

        /// <summary>
        /// enqueue
        /// </summary>
        public void EnqueueEvent(ApiEvent p) {
            lock (this.lo) {
                this.eventQueue.Enqueue(p);
            }
        }

        /// <summary>
        /// clear events
        /// </summary>
        public void ClearEvents() {
            lock (this.lo) {
                this.eventQueue.Clear();
            }
        }

        /// <summary>
        /// strt thread
        /// </summary>
        public void Start(ApiSocket socket) {
            // Set before the thread starts, so DoWork finds a socket and readers see Open.
            this.Status = ThreadStatus.Open;
            this.socket = socket;
            this.Start();
        }

        /// <summary>
        /// Thread body
        /// </summary>
        public override void DoWork() {
            this.remainData.Clear();
            this.unhandledException = null;

            Globals.Debug.Log("Thread in started");

            // socker argument
            var args = new SocketAsyncEventArgs();
            args.RemoteEndPoint = this.socket.Socket.RemoteEndPoint;
            // One 1024-byte buffer and one args object are reused for every receive, so the
            // callback copies out exactly BytesTransferred bytes before the next receive
            // overwrites them.
            args.SetBuffer(new byte[1024], 0, 1024);
            EventHandler<SocketAsyncEventArgs> received = (o, e) => {
                // got data
                if (e.SocketError == SocketError.Success && e.BytesTransferred > 0) {
                    try {
                        // append new data
                        var data = new byte[e.BytesTransferred];
                        Buffer.BlockCopy(e.Buffer, e.Offset, data, 0, data.Length);
                        this.remainData.AddRange(data);

                        // extract
                        var offset = 0;
                        // Parsing runs on an array snapshot of all buffered bytes. It advances
                        // offset by each packet's TotalLength and stops at the first null from
                        // FromPacket.
                        var dataArray = this.remainData.ToArray();
                        while (true) {
                            // to packet
                            var packet = ApiEvent.FromPacket(dataArray, offset);
                            if (packet == null) {
                                break;
                            }
                            offset += packet.TotalLength;

                            // enqueue it
                            if (!this.IsAbortPending) {
                                Globals.Debug.Log("Received " + packet.Type.ToString());
                                this.EnqueueEvent(packet);
                            }
                        }

                        // remove processed data
                        if (offset > 0) {
                            // Clamps offset so RemoveRange never removes more bytes than are
                            // stored.
                            if (offset > this.remainData.Count) {
                                offset = this.remainData.Count;
                            }
                            // Example: 1500 bytes buffered as two 600-byte packets plus 300 bytes
                            // of a third; offset ends at 1200, those bytes are removed and 300
                            // remain.
                            this.remainData.RemoveRange(0, offset);
                        }
                    }
                    catch (Exception ex) {
                        this.unhandledException = ex;
                    }
                }

                // proceed
                this.receiveDone.Set();
            };
            args.Completed += received;

            while (true) {
                // receive packet
                this.receiveDone.Reset();
                // Reset before ReceiveAsync keeps an earlier signal from releasing WaitOne early.
                // A synchronous completion skips Completed, so the handler then runs inline.
                if (!this.socket.Socket.ReceiveAsync(args)) received(this, args);
                this.receiveDone.WaitOne();

                // check app is closed
                if (Globals.App.IsClosed) {
                    break;
                }

                // check abort flag
                if (this.IsAbortPending) {
                    // Abort sets IsAbortPending and then receiveDone, so this check can be reached
                    // without new data.
                    this.Status = ThreadStatus.ClosedAborted;
                    break;
                }

                // check socket error
                if (args.SocketError != SocketError.Success) {
                    Globals.Debug.Log("Socket error: {0}", args.SocketError);
                    this.Status = ThreadStatus.ClosedByError;
                    break;
                }

                // check if connection still live
                if (args.BytesTransferred == 0) {
                    // A successful read of zero bytes means the server closed its side.
                    this.Status = ThreadStatus.ClosedByServer;
                    break;
                }

                // check exception
                if (this.unhandledException != null) {
                    Globals.Debug.Log("Exception: " + this.unhandledException.Message);
                    Globals.Debug.Log(this.unhandledException.StackTrace);
                    this.Status = ThreadStatus.ClosedByError;
                    break;
                }
            }               
            args.Completed -= received;
        }


        /// <summary>
        /// event trigger
        /// </summary>
        public override void OnCompleted(Exception e = null) {
            // exception
            if (e != null) {
                Globals.Debug.Log("Thread in exception: {0}", e.Message);
                // An exception escaping DoWork itself overrides the status with ClosedByError.
                this.Status = ThreadStatus.ClosedByError;
            }
            Globals.Debug.Log("Thread in ended: {0}", this.Status);

            base.OnCompleted(e);
        }

        /// <summary>
        /// Prematurely finish waiting
        /// </summary>
        
        protected override void OnAbort() {
            // Releases the WaitOne in DoWork without data, so the loop can see IsAbortPending.
            this.receiveDone.Set();
        }
    }
};
