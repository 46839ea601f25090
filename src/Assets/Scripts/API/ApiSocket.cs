/*
 * Wraps one IPv4 TCP socket to the API server, using the address and port from the settings.
 * Connect builds a fresh socket and reports the outcome through the success or failure callback.
 * Send blocks the calling thread until one packet's bytes have gone out. Shutdown or Dispose
 * closes the socket and drops the reference, and the Socket property lets a reader thread receive
 * on the same connection.
 */
using Assets.Scripts.Common.Extensions;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Api socket
/// </summary>
namespace Assets.Scripts.API {
    /// <summary>
    /// Tcp client
    /// </summary>
    public class ApiSocket : IDisposable {
        private Socket client;
        private ApiSettings settings;
        private ManualResetEvent connectDone = new ManualResetEvent(false);
        /// <summary>
        /// Send resets this before each send, the send callback sets it, and Send waits on it.
        /// </summary>
        private ManualResetEvent sendDone    = new ManualResetEvent(false);

        /// <summary>
        /// constructor
        /// </summary>
        public ApiSocket(ApiSettings settings) {
            this.settings = settings;
        }

        /// <summary>
        /// get Socket
        /// </summary>
        public Socket Socket {
            // Null before Connect and after Shutdown.
            get { return this.client; }
        }

        /// <summary>
        /// get datetime last sent
        /// </summary>
        public DateTime LastSentAt = DateTime.MinValue;

        /// <summary>
        /// connect to api server
        /// </summary>
        public void Connect(Action success, Action failure) {
            Globals.Debug.Log("Tcp Connecting to server...");

            // create client socket
            this.client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // set endpoint
            var addr     = IPAddress.Parse(this.settings.Server);
            // Server must be a literal IP address: IPAddress.Parse does no DNS lookup and throws
            // on a host name, and that exception reaches the caller of Connect.
            var endpoint = new IPEndPoint(addr, this.settings.Port);

            // socket args
            var args             = new SocketAsyncEventArgs();
            args.RemoteEndPoint  = endpoint;
            // Runs once when the connect attempt finishes, either as the Completed handler or
            // called inline below; any SocketError other than Success goes to failure.
            EventHandler<SocketAsyncEventArgs> connected = (o, e) => {
                // done
                this.connectDone.Set();

                // success
                if (e.SocketError == SocketError.Success) {
                    success.Raise();
                }

                // or else
                else {
                    failure.Raise();
                }
            };
            // ConnectAsync returning false means it completed synchronously and Completed will not
            // fire, so the handler is then invoked directly.
            args.Completed += connected;

            // connect
            if (!this.client.ConnectAsync(args)) connected(this, args);
        }

        /// <summary>
        /// Shutdown server
        /// </summary>
        public void Shutdown() {
            if (this.client != null) {
                try {
                    Globals.Debug.Log("Tcp shutting down...");
                    // Shutdown is only tried on a connected socket, and any exception from it or
                    // from Close is swallowed, so the reference is still cleared afterwards.
                    if (this.client.Connected) this.client.Shutdown(SocketShutdown.Both);
                    this.client.Close();
                }
                catch {
                }
                this.client = null;
            }
            else {
                Globals.Debug.Log("Tcp shutting down ignored");
            }
        }

        /// <summary>
        /// get is connected
        /// </summary>
        public bool IsConnected {
            get { return this.client != null && this.client.Connected; }
        }

        /// <summary>
        /// Send packets
        /// </summary>
        public bool Send(ApiEvent p) {
            // check client
            if (this.client == null) {
                Globals.Debug.Log("Can't send {0} because client is null.", p.Type);
                return false;
            }

            try {
                // socket args
                var args             = new SocketAsyncEventArgs();
                args.RemoteEndPoint  = this.client.RemoteEndPoint;
                args.UserToken       = null;
                // Stamps LastSentAt when the send completes, whether or not it succeeded.
                EventHandler<SocketAsyncEventArgs> sent = (o, e) => {
                    // done
                    this.sendDone.Set();

                    // debug
                    Globals.Debug.Log("Sent {0}", p.Type);

                    // reset last sent time
                    this.LastSentAt = DateTime.Now;
                };
                args.Completed += sent;

                // packet
                args.SetBuffer(p.Packet, 0, p.Packet.Length);

                // send
                this.sendDone.Reset();
                // A synchronous completion skips the Completed event, so the handler runs inline.
                // WaitOne then blocks until the handler sets sendDone, which makes Send
                // synchronous for its caller.
                if (!this.client.SendAsync(args)) sent(this, args);
                this.sendDone.WaitOne();

                // success
                return (args.SocketError == SocketError.Success);
            }
            catch {
                // Any exception while building the arguments or sending returns false instead of
                // propagating.
                return false;
            }
        }

        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose() {
            this.Shutdown();
        }
    }
}
