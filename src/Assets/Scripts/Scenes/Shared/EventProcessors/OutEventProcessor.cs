using System;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.InGameNew;
using Assets.Scripts.Scenes.Root;

namespace Assets.Scripts.Scenes.Shared.EventProcessors
{
    /// <summary>
    /// Runs the network on the main thread: starts it, hands each received event to the request
    /// waiting for it or to the push events, keeps the link alive with PING, reconnects, and sends
    /// the player back to Login when the link is lost. Update is called once a frame by RootScene.
    /// </summary>
    public class OutEventProcessor
    {
        private const string LINK_LOST = "Mất kết nối đến máy chủ. Vui lòng đăng nhập lại.";

        private readonly object lo = new object();
        private string forceLoginMessage;
        private volatile bool running;
        private DateTime connectedAt;
        private DateTime reconnectUntil = DateTime.MinValue;
        private DateTime nextConnectAt = DateTime.MaxValue;

        public OutEventProcessor()
        {
            PushEvents = new ApiPushEvents();

            // the account logged in elsewhere, or the server ended the session: back to Login, as RootScene.Unpause does
            PushEvents.Disconnect += EndSession;
            PushEvents.SessionTerminated += EndSession;

            // the key the player's Facebook invitations carry
            PushEvents.FacebookPrivateKeyUpdated += key => Globals.App.User.FacebookPrivateKey = key;

            // the admin's notices: a message scrolls in the marquee, the maintenance to come is told, the server's
            // reset ends the session, and the coins the admin has given the player show
            PushEvents.AdminSendMessageToClient += message => UI.Marquee(message);
            PushEvents.AdminInformPlayers += data => CommonDialogs.SysAlert(string.Format("Máy chủ sẽ tạm dừng để bảo trì sau {0} phút.\r\n{1}", data.RemainingMinutes, data.Content));
            PushEvents.AdminResetServer += _ => ForceLogin("Máy chủ đã khởi động lại. Vui lòng đăng nhập lại.");
            PushEvents.AdminChangedMoney += money => Globals.App.User.Coins = money;
        }

        private void EndSession()
        {
            running = false;
            ForceLogin(string.Empty);
        }

        /// <summary>
        /// Handlers of the events the server pushes; scenes register on it.
        /// </summary>
        public ApiPushEvents PushEvents { get; private set; }

        /// <summary>
        /// Drops the current connection and opens a new one.
        /// </summary>
        public void Restart()
        {
            Idle();
            Globals.Net.StartNetwork(OnConnected, () => ForceLogin(LINK_LOST));
        }

        /// <summary>
        /// Stops the network: nothing is sent or handed out until Restart or Reconnect.
        /// </summary>
        public void Idle()
        {
            running = false;
            reconnectUntil = DateTime.MinValue;

            // a connect completing now starts the threads before this stop, which aborts them, or not at all
            var net = Globals.Net;
            lock (net.Client ?? lo)
                net.StopNetwork();
            net.In.WaitTilFinished();
            net.Out.WaitTilFinished();
            lock (lo)
                forceLoginMessage = null;
            net.In.ClearEvents();
            net.Out.ClearEvents();
            foreach (var scenario in net.Out.Scenarios.ToArray())
                net.Out.RemoveRequest(scenario);
        }

        /// <summary>
        /// Opens a new connection and resumes the session on it, trying again every
        /// NetworkResendTime seconds for NetworkReconnectTime seconds, then sends the player to Login.
        /// </summary>
        public void Reconnect()
        {
            Idle();
            reconnectUntil = DateTime.Now.AddSeconds(Globals.Settings.NetworkReconnectTime);
            nextConnectAt = DateTime.Now;
        }

        /// <summary>
        /// Sends the player back to Login with the message, on the next frame (callable from any thread).
        /// </summary>
        public void ForceLogin(string message)
        {
            lock (lo)
                forceLoginMessage = message ?? string.Empty;
        }

        /// <summary>
        /// Called once a frame on the main thread.
        /// </summary>
        public void Update()
        {
            string message;
            lock (lo)
            {
                message = forceLoginMessage;
                forceLoginMessage = null;
            }
            if (message != null)
            {
                running = false;
                UI.ForceLogin(message);
                return;
            }

            if (reconnectUntil != DateTime.MinValue)
            {
                UpdateReconnect();
                return;
            }

            if (!running)
            {
                return;
            }

            var net = Globals.Net;
            ApiEvent e;
            while (running && (e = net.In.DequeueEvent()) != null)
            {
                Dispatch(e);
            }
            if (!running)
            {
                return;
            }

            if (!net.In.IsAlive)
            {
                // the server closed the link: a player who is logged in resumes the session on a new one
                running = false;
                if (Globals.App.User != null)
                {
                    Reconnect();
                }
                else
                {
                    UI.ForceLogin(LINK_LOST);
                }
                return;
            }

            foreach (var scenario in net.Out.Scenarios.Where(m => m.Timeout < DateTime.Now).ToList())
            {
                net.Out.RemoveRequest(scenario);
                Globals.Debug.Log("Timed out: {0}", scenario.Request.Type);
                if (scenario.Request.Type == ApiEventTypes.PING)
                {
                    Reconnect();
                    return;
                }
                Ping();
            }

            var lastSentAt = net.Client.Socket.LastSentAt > connectedAt ? net.Client.Socket.LastSentAt : connectedAt;
            if (DateTime.Now.Subtract(lastSentAt).TotalMilliseconds > Globals.Settings.NetworkTimeout)
            {
                Ping();
            }
        }

        private void OnConnected()
        {
            connectedAt = DateTime.Now;
            running = true;
        }

        private void UpdateReconnect()
        {
            if (running)
            {
                reconnectUntil = DateTime.MinValue;
                var user = Globals.App.User;
                if (user != null)
                {
                    // back at a table, the match is brought up to date
                    Globals.Net.Out.Reconnect(user.Username, user.Password, () =>
                    {
                        if (ScreenManager.Active.CurrentSceneId == SceneIds.InGame)
                        {
                            ScreenManager.Active.GetCurrentScene<GameScene>().Sync();
                        }
                    }, () => ForceLogin(LINK_LOST));
                }
            }
            else if (DateTime.Now >= nextConnectAt)
            {
                if (DateTime.Now >= reconnectUntil)
                {
                    reconnectUntil = DateTime.MinValue;
                    UI.ForceLogin(LINK_LOST);
                    return;
                }

                nextConnectAt = DateTime.MaxValue;
                Globals.Net.StartNetwork(OnConnected,
                    () => nextConnectAt = DateTime.Now.AddSeconds(Globals.Settings.NetworkResendTime));
            }
        }

        /// <summary>
        /// Hands a received event to the newest request waiting for its type, else to its push handler (a request that
        /// waits without a timeout for the reply only its failure brings, as a table chat does, is still waiting after it went well).
        /// </summary>
        private void Dispatch(ApiEvent e)
        {
            if (PushEvents.IsPushEvent(e.Type))
            {
                Globals.Net.LastSyncEventIndex++;
            }

            var out_ = Globals.Net.Out;
            var scenario = out_.Scenarios.LastOrDefault(m => m.Scenarios.ContainsKey(e.Type));
            if (scenario != null)
            {
                out_.RemoveRequest(scenario);
                scenario.Scenarios[e.Type].Raise(e);
                return;
            }

            ApiPushCallback callback;
            if (PushEvents.Scenarios.TryGetValue(e.Type, out callback) && callback != null)
            {
                callback(e);
            }
        }

        /// <summary>
        /// Sends a PING unless one is waiting for its PONG; it waits NetworkTimeout.
        /// </summary>
        private void Ping()
        {
            var out_ = Globals.Net.Out;
            if (out_.Scenarios.Any(m => m.Request.Type == ApiEventTypes.PING))
            {
                return;
            }

            out_.Ping(new ApiEventScenarios(Globals.Settings.NetworkTimeout / 1000f)
            {
                { ApiEventTypes.PONG, response => { } }
            });
        }
    }
}
