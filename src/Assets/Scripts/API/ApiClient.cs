using Assets.Scripts.Common.Extensions;
using System;

/// <summary>
/// Api client
/// </summary>
namespace Assets.Scripts.API {
    /// <summary>
    /// One connection to the api server
    /// </summary>
    public class ApiClient {
        /// <summary>
        /// constructor
        /// </summary>
        public ApiClient(int clientIndex) {
            // ClientIndex is fixed at construction and is handed back through the success and
            // failure callbacks, so a caller can tell its connections apart.
            this.ClientIndex = clientIndex;
        }

        /// <summary>
        /// get index of this connection
        /// </summary>
        public int ClientIndex { get; private set; }

        /// <summary>
        /// get socket
        /// </summary>
        public ApiSocket Socket { get; private set; }

        /// <summary>
        /// connect to ip:port
        /// </summary>
        public void Connect(string ip, int port, Action<ApiClient> success, Action<ApiClient> failure) {
            // Every call builds a fresh ApiSocket and replaces Socket with it. Any socket from an
            // earlier call is not shut down here.
            this.Socket = new ApiSocket(new ApiSettings { Server = ip, Port = port });
            // under lock: whoever stops the network while holding it sees the callback done or not yet begun
            this.Socket.Connect(() => { lock (this) success.Raise(this); }, () => { lock (this) failure.Raise(this); });
        }

        /// <summary>
        /// close the connection
        /// </summary>
        public void Shutdown() {
            // Socket stays null until Connect runs, so calling Shutdown before Connect does
            // nothing.
            if (this.Socket != null) {
                this.Socket.Shutdown();
            }
        }
    }
}
