// Base of the HTTP stand-ins: an HttpListener on 127.0.0.1 and a free port, each request handed to
// Handle on a pool thread with its body text.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OutsideServers
{
    public abstract class HttpStandIn : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();

        public int Port { get; private set; }

        /// <summary>The base address, without a closing slash.</summary>
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        protected HttpStandIn()
        {
            Port = FreePort();
            m_Listener.Prefixes.Add(Url + "/");
            m_Listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Listen()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            int status;
            string reply;
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                status = Handle(context.Request, body, out reply);
            }
            catch (Exception e)
            {
                status = 500;
                reply = "{\"detail\":" + Newtonsoft.Json.JsonConvert.ToString(e.Message) + "}";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply ?? string.Empty);
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = reply != null && reply.StartsWith("<") ? "text/xml; charset=utf-8" : "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Answers one request: the HTTP status, and the reply text in reply.</summary>
        protected abstract int Handle(HttpListenerRequest request, string body, out string reply);

        public virtual void Dispose()
        {
            m_Listener.Close();
        }
    }
}
