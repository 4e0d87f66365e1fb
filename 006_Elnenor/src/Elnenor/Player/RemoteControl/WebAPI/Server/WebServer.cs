/*
 * Runs a small HTTP server on HttpListener and routes each request to caller-supplied delegates.
 * The constructor fills {ip} and {port} placeholders in the prefix, stores the resolved host and
 * port on RestApi, and registers the prefix; Run then starts a background thread that starts the
 * listener and accepts requests, handing each to its own background thread. HandleRequest sends
 * GET and POST to the HandleGetRequest and HandlePostRequest delegates, answers OPTIONS itself,
 * and falls back to a 404 result otherwise. Requests arriving while a delegate is null get 404.
 */
using System;
using System.Net;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Threading;

namespace Elnenor.Player.RemoteControl.WebAPI.Server
{
    public class WebServer
    {
        private readonly HttpListener listener;
        private RequestHandler handleGetRequest;
        private RequestHandler handlePostRequest;

        public RequestHandler HandleGetRequest
        {
            get { return handleGetRequest; }
            set { handleGetRequest = value; }
        }

        public RequestHandler HandlePostRequest
        {
            get { return handlePostRequest; }
            set { handlePostRequest = value; }
        }

        public bool IsListening
        {
            get { return listener.IsListening; }
        }

        /// <summary>
        /// Where HttpListener is not supported no listener is created, so Run and Stop do nothing
        /// and IsListening would fail on the null listener.
        /// </summary>
        public WebServer(string prefix)
        {
            if (HttpListener.IsSupported)
            {
                listener = new HttpListener();

                if (!prefix.EndsWith("/"))
                {
                    prefix += "/";
                }

                if (prefix.Contains("{ip}"))
                {
                    // The host from GetLocalIPAddress is stored in RestApi.ServerHost as well as
                    // substituted into the prefix.
                    RestApi.ServerHost = this.GetLocalIPAddress();
                    prefix = prefix.Replace("{ip}", RestApi.ServerHost);
                }

                if (prefix.Contains("{port}"))
                {
                    // The number appears twice, for RestApi.ServerPort and in the prefix text, and
                    // both must change together.
                    RestApi.ServerPort = 7280;
                    prefix = prefix.Replace("{port}", "7280");
                }

                listener.Prefixes.Add(prefix);
            }
        }

        public void Run()
        {
            // The listener is started on the new thread, not here; without a listener Run does
            // nothing.
            if (listener != null && listener.IsListening == false)
            {
                Thread listenTread = new Thread(Listen);
                listenTread.IsBackground = true;
                listenTread.Start();
            }
        }

        public void Stop()
        {
            // Stopping makes a blocked GetContext throw; Listen catches that and its loop ends
            // because IsListening is then false. Any exception from Stop itself is swallowed.
            try
            {
                if (listener != null && listener.IsListening)
                {
                    listener.Stop();
                }
            }
            catch
            {
            }
        }

        private void Listen()
        {
            try
            {
                // If Start throws, the outer catch ends the thread quietly and IsListening stays
                // false, with no error reported to the caller.
                listener.Start();

                while (listener.IsListening)
                {
                    try
                    {
                        // GetContext blocks until a request arrives; each request runs on its own
                        // background thread so a slow handler does not hold up accepting, and
                        // background threads do not keep the process alive.
                        HttpListenerContext context = listener.GetContext();
                        Thread handleTread = new Thread(ProcessRequest);
                        handleTread.IsBackground = true;
                        handleTread.Start(context);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        private void HandleRequest(HttpListenerContext listenerContext)
        {
            RequestContext context = new RequestContext(listenerContext);

            RequestResult result = null;
            // Methods other than GET, POST and OPTIONS leave result null and get 404, as does a
            // handler that returns null.
            switch (context.Method)
            {
                case "GET":
                    {
                        result = HandleGet(context);
                        break;
                    }
                case "POST":
                    {
                        result = HandlePost(context);
                        break;
                    }

                case "OPTIONS":
                    {
                        result = HandleOptions(context);
                        break;
                    }
            }

            if (result == null)
            {
                result = new RequestResult(404);
            }
            result.Execute(context);
        }

        private RequestResult HandleGet(RequestContext context)
        {
            // Returns null when no delegate is set, which HandleRequest turns into 404.
            return handleGetRequest?.Invoke(context);
        }

        private RequestResult HandlePost(RequestContext context)
        {
            return handlePostRequest?.Invoke(context);
        }

        /// <summary>
        /// CORS headers are added when the request carries an Origin header, as a browser's
        /// pre-flight does; every pre-flight still gets an empty 200 text reply.
        /// </summary>
        private RequestResult HandleOptions(RequestContext context)
        {
            if (context.Request.Headers["Origin"] != null)
            {
                context.Response.AddHeader("Access-Control-Allow-Origin", "*");
                context.Response.AddHeader("Access-Control-Allow-Methods", "POST, GET, OPTIONS");
                context.Response.AddHeader("Access-Control-Allow-Credentials", "true");
                context.Response.AddHeader("Access-Control-Allow-Headers", "X-Requested-With, Content-Type, Cache-Control, Pragma");
            }

            return new TextResult(null);
        }

        /// <summary>
        /// The first IPv4 address of this machine, or the loopback address when it has none.
        /// </summary>
        private string GetLocalIPAddress()
        {
            // The first IPv4 address in the order DNS returns them wins, so with several adapters
            // the choice depends on that order; IPv6 addresses are skipped.
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return address.ToString();
                }
            }
            return IPAddress.Loopback.ToString();
        }

        private void ProcessRequest(object state)
        {
            // Thread.Start passes its argument as object; anything other than an
            // HttpListenerContext is ignored.
            HttpListenerContext context = state as HttpListenerContext;
            if (context != null)
            {
                HandleRequest(context);
            }
        }
    }
}
