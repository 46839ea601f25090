// Stand-in for the Kỳ Vương game server: the TCP side. It reads and writes the client's frames with the
// project's own ApiEvent, ApiEventParser and ApiEventTypes, answers each request from its state (State.cs)
// and prints one line for each request it answers. Each part of the game (Accounts.cs, …) adds its handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Assets.Scripts.API;

namespace KyVuong.GameServer
{
    /// <summary>
    /// One client's connection, and the account logged in on it.
    /// </summary>
    public class Session
    {
        readonly Socket socket;
        readonly List<string> answered = new List<string>();

        public Session(Socket socket)
        {
            this.socket = socket;
        }

        public Account Account { get; set; }

        public string Name
        {
            get { return Account != null ? Account.Name : "-"; }
        }

        /// <summary>
        /// Sends an event: its data is written in order, as ApiEvent writes a request.
        /// </summary>
        public void Send(ApiEventTypes type, params object[] data)
        {
            var packet = new ApiEvent(type, 0, data).Packet;
            lock (socket)
            {
                answered.Add(type.ToString());
                try
                {
                    socket.Send(packet);
                }
                catch (Exception)
                {
                    // the client has gone: its reader ends the session
                }
            }
        }

        /// <summary>
        /// The events sent since the last call, for the log line.
        /// </summary>
        public string TakeAnswered()
        {
            lock (socket)
            {
                var text = answered.Count == 0 ? "(no reply)" : string.Join(", ", answered);
                answered.Clear();
                return text;
            }
        }

        public void Close()
        {
            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            socket.Close();
        }

        internal void Read(Action<ApiEvent> received)
        {
            var data = new byte[0];
            var buffer = new byte[4096];
            while (true)
            {
                int n;
                try
                {
                    n = socket.Receive(buffer);
                }
                catch (Exception)
                {
                    return;
                }
                if (n <= 0)
                {
                    return;
                }
                data = data.Concat(buffer.Take(n)).ToArray();

                var offset = 0;
                ApiEvent e;
                while ((e = ApiEvent.FromPacket(data, offset)) != null)
                {
                    offset += e.TotalLength;
                    received(e);
                }
                data = data.Skip(offset).ToArray();
            }
        }
    }

    public partial class Server
    {
        /// <summary>
        /// Held while a request is answered: the state and the sessions change under it.
        /// </summary>
        public readonly object Lock = new object();
        public readonly State State = new State();
        public readonly List<Session> Sessions = new List<Session>();

        readonly Dictionary<ApiEventTypes, Action<Session, ApiEventParser>> handlers = new Dictionary<ApiEventTypes, Action<Session, ApiEventParser>>();
        readonly TcpListener listener;
        readonly TextWriter log;

        public Server(int port, TextWriter log)
        {
            this.log = log;
            // The listener is bound to the loopback address only, so in this stub only clients on
            // the same machine can connect, unlike a game server that players reach over the
            // network, which has to accept connections from other machines.
            listener = new TcpListener(IPAddress.Loopback, port);
            AccountHandlers();
            HallHandlers();
            MatchHandlers();
            MailHandlers();
            ShopHandlers();
            PaymentHandlers();
            RewardHandlers();
            FriendHandlers();
            ProfileHandlers();
            TopHandlers();
            EventHandlers();
            TableHandlers();
        }

        /// <summary>
        /// Reads what the server needs of its data folder: the accounts it starts with and the events of its news page.
        /// </summary>
        public void Load(string dataDir)
        {
            State.Seed(Path.Combine(dataDir, "accounts.json"));
            State.EventIds = Regex.Matches(File.ReadAllText(Path.Combine(dataDir, "events.html")), "id=\"eventTitleId(\\d+)\"")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            clock.Dispose();
            lock (Lock)
            {
                foreach (var session in Sessions.ToList())
                {
                    session.Close();
                }
            }
        }

        void On(ApiEventTypes type, Action<Session, ApiEventParser> handler)
        {
            handlers[type] = handler;
        }

        void Accept()
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                var session = new Session(socket);
                lock (Lock)
                {
                    Sessions.Add(session);
                }
                new Thread(() =>
                {
                    session.Read(e => Handle(session, e));
                    lock (Lock)
                    {
                        Sessions.Remove(session);
                        if (session.Account != null)
                        {
                            session.Account.Dropped = DateTime.Now;
                        }
                    }
                    session.Close();
                }) { IsBackground = true }.Start();
            }
        }

        void Handle(Session session, ApiEvent e)
        {
            lock (Lock)
            {
                var name = session.Name;
                Action<Session, ApiEventParser> handler;
                if (!handlers.TryGetValue(e.Type, out handler))
                {
                    Log("{0} {1}: not served", session.Name, e.Type);
                    return;
                }
                try
                {
                    handler(session, new ApiEventParser(e));
                }
                catch (Exception ex)
                {
                    Log("{0} {1}: {2}", session.Name, e.Type, ex.Message);
                    return;
                }
                Log("{0} {1} -> {2}", session.Account != null ? session.Name : name, e.Type, session.TakeAnswered());
            }
        }

        public void Log(string format, params object[] args)
        {
            lock (log)
            {
                log.WriteLine(format, args);
                log.Flush();
            }
        }

        /// <summary>
        /// The session on which the player is logged in, if any.
        /// </summary>
        public Session Online(string name)
        {
            return Sessions.FirstOrDefault(m => m.Account != null && string.Equals(m.Account.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Sends an event to another player, when it is online, and prints it.
        /// </summary>
        void Push(Account to, ApiEventTypes type, params object[] data)
        {
            var session = Online(to.Name);
            if (session != null)
            {
                session.Send(type, data);
                Log("{0} <- {1}", to.Name, session.TakeAnswered());
            }
        }

        /// <summary>
        /// An operator's line: what a real server's admin does.
        /// </summary>
        public void Operator(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            var arg = parts.Length > 1 ? parts[1] : "";
            lock (Lock)
            {
                switch (parts[0])
                {
                    case "notify":
                        Broadcast(parts[0], ApiEventTypes.ADMIN_NOTIFY_MESSAGE, arg);
                        break;
                    case "drop":
                        var dropped = Online(arg);
                        if (dropped != null)
                        {
                            dropped.Close();
                        }
                        Log("drop {0}: {1}", arg, dropped != null ? "closed" : "not online");
                        break;
                    case "mail":
                        if (!SystemMail(arg))
                        {
                            Log("? {0}   (mail NAME TEXT)", line);
                        }
                        break;
                    case "close":
                    case "reset":
                    case "money":
                    case "event":
                        if (!Admin(parts[0], arg))
                        {
                            Log("? {0}   (close MINUTES TEXT | reset | money NAME AMOUNT | event ID)", line);
                        }
                        break;
                    case "":
                        break;
                    default:
                        Log("? {0}   (notify TEXT | drop NAME | mail NAME TEXT | close MINUTES TEXT | reset | money NAME AMOUNT | event ID)", line);
                        break;
                }
            }
        }
    }
}
