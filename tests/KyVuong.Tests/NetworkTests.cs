/*
 * Tests the client's network core against a raw socket that plays the server. The constructor
 * opens a loopback listener, starts Host.Start with the settings pointed at that listener, and
 * accepts the client's connection. Each test then reads the exact frames the client writes and
 * sends reply or push frames back. Client-side effects appear only as Game.Run advances frames
 * until a condition holds. ReadFrame relies on Accept having set peer.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Scripts;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.Login;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using UnityEngine;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The network core against a test peer listening on a loopback port: the client starts as the Player
    /// starts it and connects to the peer named by the server settings.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port, which the constructor reads back from
        /// LocalEndpoint.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        Socket peer;

        public NetworkTests()
        {
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Each test gets its own temporary data directory, named with a GUID in its
            // 32-hex-digit N form.
            KyVuong.Player.Host.Start(Path.Combine(Path.GetTempPath(), "kv-net-" + Guid.NewGuid().ToString("N")), 1, port);
            Globals.Settings.ServerIP = "127.0.0.1";
            Globals.Settings.ServerPort = port;
            Globals.Settings.Set(ServerKeys.timeout, 60000);
            // The connection is awaited only after the settings name this listener's address and
            // port.
            Accept();
        }

        public void Dispose()
        {
            Globals.Net.OutEvents.Idle();
            peer.Close();
            listener.Stop();
        }

        [Fact]
        public void RequestReachesThePeerAndItsReplyTheSuccessHandler()
        {
            string email = null;
            Globals.Net.Out.ForgotPassword("an", "ADR_1", m => email = m);

            // The client's outgoing frame must match, byte for byte, the packet built from the
            // same type, 0 and arguments.
            Assert.Equal(new ApiEvent(ApiEventTypes.FORGOT_PASSWORD, 0, new object[] { "an", "ADR_1" }).Packet, ReadFrame());
            peer.Send(new ApiEvent(ApiEventTypes.FORGOT_PASSWORD_SUCCESS, 0, new object[] { "an@example.com" }).Packet);
            Assert.True(Game.Run(() => email != null));
            Assert.Equal("an@example.com", email);
        }

        [Fact]
        public void UnansweredRequestTimesOutAndTheLinkIsPinged()
        {
            var answered = false;
            Globals.Net.Out.ForgotPassword("an", "ADR_1", new ApiEventScenarios(0.2f)
            {
                { ApiEventTypes.FORGOT_PASSWORD_SUCCESS, e => answered = true }
            });
            ReadFrame();

            // Once the 0.2 timeout passes unanswered, the request leaves Out.Scenarios and the
            // next frame the peer reads must be a PING.
            Assert.True(Game.Run(() => Globals.Net.Out.Scenarios.All(m => m.Request.Type != ApiEventTypes.FORGOT_PASSWORD)));
            Assert.Equal(new ApiEvent(ApiEventTypes.PING).Packet, ReadFrame());
            peer.Send(new ApiEvent(ApiEventTypes.FORGOT_PASSWORD_SUCCESS, 0, new object[] { "late" }).Packet);
            // Game.Run with a condition that never holds simply runs frames for 0.3, which gives
            // the late reply time to arrive; it must not reach the dropped scenario.
            Game.Run(() => false, 0.3);
            Assert.False(answered);
        }

        [Fact]
        public void PushEventReachesItsHandler()
        {
            string message = null;
            Action<string> handler = m => message = m;
            Globals.Net.OutEvents.PushEvents.AdminSendMessageToClient += handler;

            peer.Send(new ApiEvent(ApiEventTypes.ADMIN_NOTIFY_MESSAGE, 0, new object[] { "Bảo trì lúc 23:00" }).Packet);
            Assert.True(Game.Run(() => message != null));
            // Globals is static, so the handler is detached before the equality check.
            Globals.Net.OutEvents.PushEvents.AdminSendMessageToClient -= handler;
            Assert.Equal("Bảo trì lúc 23:00", message);
        }

        /// <summary>
        /// Runs frames until the client connects, then takes the connection and waits until the client listens on it.
        /// </summary>
        void Accept()
        {
            // Pending becomes true once the client's connect is queued, so AcceptSocket does not
            // block.
            Assert.True(Game.Run(() => listener.Pending()));
            peer = listener.AcceptSocket();
            peer.ReceiveTimeout = 10000;
            // Matching endpoints ties the listening client to this accepted connection and not to
            // some other one.
            Assert.True(Game.Run(() => Globals.Net.IsListening && Globals.Net.Client.Socket.Socket.LocalEndPoint.Equals(peer.RemoteEndPoint)));
        }

        /// <summary>
        /// One whole frame (length, type and payload) as the peer receives it.
        /// </summary>
        byte[] ReadFrame()
        {
            var header = Game.Read(peer, 2);
            // The two header bytes give a big-endian count of the bytes that follow: 0x01 0x02
            // means 258 more, a frame of 260.
            return header.Concat(Game.Read(peer, (header[0] << 8) | header[1])).ToArray();
        }
    }
}
