// Stand-in for the wall display that the Player mirrors its playlist to (the real one is another
// product's server): on 127.0.0.1 and a port given, its SignalR hub "MirrorHub" under /signalr and
// its location endpoint POST /api/self. A Player that connects is asked for its location and its
// playlist; what the Player sends is kept, in order, in Received, and printed. Given a token, the
// hub takes only clients that send it (the Player's mirror mode token).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Owin;
using Microsoft.Owin;
using Newtonsoft.Json.Linq;

namespace WallDisplay
{
    public class WallDisplayServer : IDisposable
    {
        private static readonly List<string> received = new List<string>();
        private readonly HttpListener listener = new HttpListener();
        private readonly OwinMiddleware pipeline;
        private readonly string token;

        public WallDisplayServer(int port, string token = null)
        {
            this.token = token;
            lock (received)
                received.Clear();
            pipeline = new HubDispatcherMiddleware(new LocationEndpoint());
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        /// <summary>
        /// What the Player sent: "POST /api/self {headers} {body}" for its location, "Method {args}"
        /// for each hub call.
        /// </summary>
        public static string[] Received
        {
            get
            {
                lock (received)
                    return received.ToArray();
            }
        }

        internal static void Add(string text)
        {
            lock (received)
                received.Add(text);
            Console.WriteLine(text);
        }

        /// <summary>
        /// Starts the wall display: PORT [TOKEN]. It serves until the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            new WallDisplayServer(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
            Console.WriteLine("wall display listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Calls a method of the connected Players.
        /// </summary>
        public void Call(string method, params object[] args)
        {
            ((IClientProxy)GlobalHost.ConnectionManager.GetHubContext<MirrorHub>().Clients.All).Invoke(method, args);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Listen()
        {
            try
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        try
                        {
                            try
                            {
                                if (token != null && context.Request.Url.AbsolutePath.StartsWith("/signalr") && context.Request.QueryString["token"] != token)
                                    context.Response.StatusCode = 401;
                                else
                                    pipeline.Invoke(new OwinContext(context)).Wait();
                            }
                            catch (Exception)
                            {
                                context.Response.StatusCode = 500;
                            }
                            context.Response.Close();
                        }
                        catch (Exception)
                        {
                            // The answer had begun or its client had gone: only this request ends.
                            context.Response.Abort();
                        }
                    });
                }
            }
            catch (HttpListenerException)
            {
                // Closed.
            }
        }

        private class LocationEndpoint : OwinMiddleware
        {
            public LocationEndpoint()
                : base(null)
            {
            }

            public override Task Invoke(IOwinContext context)
            {
                if (context.Request.Method != "POST" || context.Request.Path != "/api/self")
                {
                    context.Response.StatusCode = 404;
                    return Task.FromResult(0);
                }
                string body = new StreamReader(context.Request.Body, Encoding.UTF8).ReadToEnd();
                Add("POST /api/self location=" + context.Request.Headers.Get("location") + " application=" + context.Request.Headers.Get("application") + " " + body);
                context.Response.StatusCode = 200;
                return Task.FromResult(0);
            }
        }
    }

    /// <summary>
    /// The wall display's hub: a Player that connects is asked for its location and playlist.
    /// </summary>
    public class MirrorHub : Hub
    {
        public override Task OnConnected()
        {
            var headers = new Dictionary<string, string> { { "location", "wall-1" } };
            ((IClientProxy)Clients.Caller).Invoke("SendLocation", headers);
            ((IClientProxy)Clients.Caller).Invoke("SendPlaylist", headers);
            return base.OnConnected();
        }

        public void PlaylistChanged(JToken playlist)
        {
            WallDisplayServer.Add("PlaylistChanged " + playlist.ToString(Newtonsoft.Json.Formatting.None));
        }

        public void TabActivated(JToken data)
        {
            WallDisplayServer.Add("TabActivated " + data);
        }

        public void MediaChanged(JToken model)
        {
            WallDisplayServer.Add("MediaChanged " + model.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
