// Stand-in for the game's outside servers: a small HTTP server on 127.0.0.1 (a free port picked at
// start) that keeps every request it gets and answers through a handler. The host and the tests
// start one per service and point the game's address settings (ZGAME_*_URL) at it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace StandIn.Servers
{
    public class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<string, string, string> _answer;
        private readonly List<string> _received = new List<string>();

        /// <summary>answer(path, body) gives the reply's JSON text.</summary>
        public StandInServer(Func<string, string, string> answer)
        {
            _answer = answer;
            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The base address, ending in '/'.</summary>
        public string Url { get; private set; }

        /// <summary>Every request so far as "path body", oldest first.</summary>
        public IReadOnlyList<string> Received
        {
            get { lock (_received) return _received.ToArray(); }
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                string path = ctx.Request.Url.AbsolutePath;
                lock (_received) _received.Add(path + " " + body);
                byte[] reply = Encoding.UTF8.GetBytes(_answer(path, body) ?? "");
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = reply.Length;
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose() { _listener.Close(); }
    }

    /// <summary>
    /// The game's login server: prints each login body it gets ("login server: ...") and answers
    /// {"content": ...} with the server-side content kept in the file named by the setting
    /// STANDIN_LOGIN_CONTENT (its dynVersion, config tables and ads table), or {"dynVersion":0}
    /// when there is none.
    /// </summary>
    public static class LoginServer
    {
        public static StandInServer Start()
        {
            return new StandInServer((path, body) =>
            {
                Console.WriteLine("login server: " + body);
                string file = Environment.GetEnvironmentVariable("STANDIN_LOGIN_CONTENT");
                string content = !string.IsNullOrEmpty(file) && File.Exists(file) ? File.ReadAllText(file) : "{\"dynVersion\":0}";
                return "{\"content\":" + content + "}";
            });
        }
    }

    /// <summary>
    /// The ad mediation server (ZAdConfigManager's ad-config address): answers
    /// {"content":{"floors":...}} with the floors kept in the file named by the setting
    /// STANDIN_AD_FLOORS ({"fullscreen":[{ecpm,partner,unit}],"banner":[...],"video_interstitial":[...]}),
    /// or empty lists when there is none.
    /// </summary>
    public static class AdConfigServer
    {
        public static StandInServer Start()
        {
            return new StandInServer((path, body) =>
            {
                string file = Environment.GetEnvironmentVariable("STANDIN_AD_FLOORS");
                string floors = !string.IsNullOrEmpty(file) && File.Exists(file) ? File.ReadAllText(file) : "{\"fullscreen\":[],\"banner\":[],\"video_interstitial\":[]}";
                return "{\"content\":{\"floors\":" + floors + "}}";
            });
        }
    }
}
