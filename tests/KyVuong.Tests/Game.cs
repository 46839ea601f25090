using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using KyVuong.GameServer;
using KyVuong.Player;
using UnityEngine;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The game server stand-in, in-process on free loopback ports, and the client started as the Player starts it,
    /// touched as a user would.
    /// </summary>
    public sealed class Game : IDisposable
    {
        /// <summary>
        /// The server writes lines such as "an LEAVE_GAME_REQUEST -&gt; LEAVE_GAME_SUCCESS" here,
        /// and tests search this text.
        /// </summary>
        public readonly StringWriter Log = new StringWriter();
        public readonly Server Server;
        public readonly string DataDir;
        readonly Web web;
        readonly int http;
        KyVuong.Player.Touch touch;

        public Game(Action<string> editData = null)
        {
            DataDir = Temp("kv-server");
            // Every Game gets its own copy of the data, so editData never touches the shipped
            // files or another test's copy.
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            {
                File.Copy(file, Path.Combine(DataDir, Path.GetFileName(file)));
            }
            // The edit must run before Load, or the server would read the unedited files.
            editData?.Invoke(DataDir);

            // Port 0 lets the server take a free port; Server.Port gives it afterwards.
            Server = new Server(0, Log);
            Server.Load(DataDir);
            Server.Start();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            http = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            web = new Web(Server, http, DataDir);
            web.Start();
        }

        public void Dispose()
        {
            Assets.Scripts.Globals.Net.OutEvents.Idle();
            web.Stop();
            Server.Stop();
        }

        public static string Temp(string name)
        {
            // The "N" format gives 32 hex digits without dashes, so each call gets a new folder.
            // Nothing here deletes these folders.
            var dir = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Starts the client on a device (its data folder; a new one when null) and waits for the Login screen.
        /// </summary>
        public string Start(string device = null)
        {
            device = device ?? Temp("kv-device");
            Host.Start(device, http, Server.Port);
            touch = new KyVuong.Player.Touch(TextWriter.Null);
            Assert.True(Run(() => Shows("btnLoginRegister")));
            // This always runs frames for the full half second and returns false. It serves as a
            // fixed pause once the Login screen is up.
            Run(() => false, 0.5);
            return device;
        }

        public void Click(string name)
        {
            touch.Click(name);
        }

        public void Type(string name, string text)
        {
            touch.Type(name, text);
        }

        /// <summary>
        /// Registers a new account from the client's register tab and waits for the main hall.
        /// </summary>
        public void Register(string name, string password)
        {
            Click("tabRegister");
            Type("register/txtUsername", name);
            Type("register/txtPassword", password);
            Type("register/txtPasswordRetype", password);
            Click("btnLoginRegister");
            // Shows matches by Contains, so the name is matched as part of a line, not as the
            // whole line.
            Assert.True(Run(() => Shows("MainHallController/lblUserName " + name)));
        }

        public void LogIn(string name, string password)
        {
            Click("tabLogin");
            Type("login/txtUsername", name);
            Type("login/txtPassword", password);
            Click("btnLoginRegister");
        }

        /// <summary>
        /// Logs out from the main hall (its back button, then yes) and waits for the Login screen.
        /// </summary>
        public void LogOut()
        {
            Click("MainHallController/btnBack");
            Click("btnYes");
            Assert.True(Run(() => ScreenManager.Active.CurrentSceneId == SceneIds.Login && !ScreenManager.Active.isSwitching));
        }

        /// <summary>
        /// From the main hall, a Facebook account makes its linked login (the account dialog's change-profile panel).
        /// </summary>
        public void LinkAccount(string name, string password)
        {
            Click("footer/btnOptions");
            Click("btnProfile");
            Type("changeProfile/txtUsername", name);
            Type("changeProfile/txtPassword", password);
            Type("changeProfile/txtPasswordRetype", password);
            Click("btnChangeProfile");
            Assert.True(WaitFor("Tài khoản liên kết đã được tạo thành công."));
        }

        /// <summary>
        /// Whether a line of the screen contains the text.
        /// </summary>
        public bool Shows(string text)
        {
            return touch.Screen().Any(m => m.Contains(text));
        }

        public System.Collections.Generic.List<string> Screen()
        {
            return touch.Screen();
        }

        /// <summary>
        /// The first line of the screen that contains the text, without what the control shows after its name.
        /// </summary>
        public string Line(string text)
        {
            var line = touch.Screen().FirstOrDefault(m => m.Contains(text));
            // "lstSearch/x [button] 500" gives "lstSearch/x", a name that Click accepts.
            return line != null ? line.Split(" [")[0] : null;
        }

        /// <summary>
        /// Runs frames until the screen shows the text.
        /// </summary>
        public bool WaitFor(string text)
        {
            return Run(() => Shows(text));
        }

        /// <summary>
        /// Runs frames until done or the time is up.
        /// </summary>
        public static bool Run(Func<bool> done, double seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            // done is checked once more after the deadline, so a success on the last frame still
            // counts. Frames run on the test's own thread, 5 ms apart.
            while (!done() && DateTime.Now < end)
            {
                Engine.Frame();
                Thread.Sleep(5);
            }
            return done();
        }

        /// <summary>
        /// Whether the scene is on screen, loaded and ready.
        /// </summary>
        public static bool Shown(SceneIds scene)
        {
            return ScreenManager.Active.CurrentSceneId == scene && ScreenManager.Active.CurrentScene.IsReady && !ScreenManager.Active.isSwitching;
        }

        public Account Account(string name)
        {
            // The live Account object is returned. Reads of its fields after this point are not
            // under the lock.
            lock (Server.Lock)
                return Server.State.Find(name);
        }

        /// <summary>
        /// A second player's connection, played through the project's own ApiEvent.
        /// </summary>
        public Socket Connect()
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(IPAddress.Loopback, Server.Port);
            // A 10 s receive timeout, like Run's default, makes a missing event throw instead of
            // blocking the test.
            socket.ReceiveTimeout = 10000;
            return socket;
        }

        /// <summary>
        /// A second player logged in on its own connection (its account is made when new).
        /// </summary>
        public Socket Other(string name)
        {
            // The account is added only when it does not exist yet, so a test may create it first
            // with its own setup.
            lock (Server.Lock)
                if (Server.State.Find(name) == null) Server.State.Add(name, "secret1", "ADR_" + name);
            var socket = Connect();
            Send(socket, ApiEventTypes.LOGIN, name, "secret1", "ADR_" + name, "1.0");
            Expect(socket, ApiEventTypes.LOGIN_SUCCESS);
            return socket;
        }

        public static void JoinRoom(Socket player, GameIds gameId = GameIds.CoTuong, GameModes mode = GameModes.Fast)
        {
            Send(player, ApiEventTypes.JOIN_GAME_QUICK_REQUEST, gameId, mode);
            Expect(player, ApiEventTypes.JOIN_ROOM_SUCCESS);
        }

        /// <summary>
        /// The player enters the table's room (Cờ Tướng, fast unless said) and sits at the table.
        /// </summary>
        public static void JoinTable(Socket player, int table, GameIds gameId = GameIds.CoTuong, GameModes mode = GameModes.Fast)
        {
            JoinRoom(player, gameId, mode);
            Send(player, ApiEventTypes.JOIN_TABLE, table);
            Expect(player, ApiEventTypes.JOIN_TABLE_SUCCESS);
        }

        /// <summary>
        /// The player makes a table in the room (Cờ Tướng, fast unless said) and sits at it as its owner; gives its id.
        /// </summary>
        public static int CreateTable(Socket player, int bet, GameModes mode = GameModes.Fast, GameIds gameId = GameIds.CoTuong)
        {
            JoinRoom(player, gameId, mode);
            Send(player, ApiEventTypes.CREATE_TABLE_QUICK_REQUEST, bet, false);
            var p = Expect(player, ApiEventTypes.CREATE_TABLE_QUICK_REQUEST);
            // The reply holds a byte and then the table id, and the byte is skipped.
            p.Read<byte>();
            return p.Read<int>();
        }

        public static void Send(Socket socket, ApiEventTypes type, params object[] data)
        {
            socket.Send(new ApiEvent(type, 0, data).Packet);
        }

        /// <summary>
        /// Reads events until one of the type (those before it are pushes the test does not wait for).
        /// </summary>
        public static ApiEventParser Expect(Socket socket, ApiEventTypes type)
        {
            ApiEvent e;
            // Other events are thrown away. If the type never comes, Receive's timeout ends the
            // wait.
            while ((e = Receive(socket)).Type != type)
            {
            }
            return new ApiEventParser(e);
        }

        public static ApiEvent Receive(Socket socket)
        {
            var header = Read(socket, ApiEvent.HEADER_LENGTH);
            // The first two header bytes are a big-endian length that counts one byte more than
            // the body read here. For example, 0x01 0x02 gives 258, so 257 bytes are read.
            var body = Read(socket, ((header[0] << 8) | header[1]) - 1);
            return ApiEvent.FromPacket(header.Concat(body).ToArray());
        }

        public static byte[] Read(Socket socket, int count)
        {
            var data = new byte[count];
            for (int read = 0; read < count;)
            {
                var n = socket.Receive(data, read, count - read, SocketFlags.None);
                // Receive returns 0 only when the peer has closed. Without this check the loop
                // would never end.
                Assert.True(n > 0, "link closed");
                read += n;
            }
            return data;
        }
    }
}
