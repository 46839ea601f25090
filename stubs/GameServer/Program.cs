// Stand-in for the Kỳ Vương game server: starts its TCP side and its web side on 127.0.0.1 and takes an
// operator's lines on standard input (notify TEXT, drop NAME, mail NAME TEXT, …); see README.md.
using System;
using System.IO;

namespace KyVuong.GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 18090;
            var http = 18080;
            var data = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--http": http = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                }
            }

            var server = new Server(port, Console.Out);
            server.Load(data);
            var web = new Web(server, http, data);
            server.Start();
            web.Start();
            server.Log("Game server on 127.0.0.1:{0}, settings and news on http://127.0.0.1:{1}/ from {2}", server.Port, http, data);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                server.Operator(line);
            }
            // With no operator (input closed) the server runs until it is stopped
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
