// Stand-in for the Kỳ Vương game server's web side: the settings page (/settings, JSON whose keys are
// ServerKeys names; the same as android.conf, the client's fallback), the news page (/events) and the pages and icons of its events, from files in its data folder. "{port}" and "{http}"
// in them stand for the ports the stand-in listens on, so that they point the client at this machine.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace KyVuong.GameServer
{
    public class Web
    {
        readonly HttpListener listener = new HttpListener();
        readonly Server server;
        readonly string dataDir;
        readonly int httpPort;

        public Web(Server server, int httpPort, string dataDir)
        {
            this.server = server;
            this.httpPort = httpPort;
            this.dataDir = dataDir;
            listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                var path = context.Request.Url.AbsolutePath.TrimEnd('/');
                var file = path == "/settings" || path == "/android.conf" ? "settings.json" : path == "/events" ? "events.html" : null;
                // the pages and icons the news page's events name: the data folder's .html and .png files
                if (path.EndsWith(".html") || path.EndsWith(".png"))
                {
                    file = Path.GetFileName(path);
                }
                var response = context.Response;
                if (file != null && File.Exists(Path.Combine(dataDir, file)))
                {
                    var text = File.ReadAllText(Path.Combine(dataDir, file))
                        .Replace("{port}", server.Port.ToString())
                        .Replace("{http}", httpPort.ToString());
                    var body = file.EndsWith(".png") ? File.ReadAllBytes(Path.Combine(dataDir, file)) : Encoding.UTF8.GetBytes(text);
                    response.ContentType = file.EndsWith(".json") ? "application/json; charset=utf-8" : file.EndsWith(".png") ? "image/png" : "text/html; charset=utf-8";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
                response.Close();
                server.Log("http GET {0} -> {1}", context.Request.Url.PathAndQuery, response.StatusCode);
            }
        }
    }
}
