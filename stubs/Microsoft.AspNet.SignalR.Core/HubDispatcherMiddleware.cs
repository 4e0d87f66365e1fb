// Stand-in for the SignalR 2 server's hub dispatcher (not served): the requests of the SignalR
// .NET client under a path (by default /signalr): negotiate, connect, start, poll, send, abort and
// ping, over the long-polling transport. Another transport the client tries first is refused, so
// that it falls back to long polling.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;
using Microsoft.Owin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR.Owin
{
    public class HubDispatcherMiddleware : OwinMiddleware
    {
        private readonly string path;

        public HubDispatcherMiddleware(OwinMiddleware next, string path = "/signalr")
            : base(next)
        {
            this.path = path.TrimEnd('/');
        }

        /// <summary>
        /// How long a poll waits for a message before it returns empty.
        /// </summary>
        public static TimeSpan PollTimeout { get; set; } = TimeSpan.FromSeconds(10);

        public override Task Invoke(IOwinContext context)
        {
            var request = context.Request;
            if (!request.Path.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))
                return Next != null ? Next.Invoke(context) : Task.FromResult(0);

            string action = request.Path.Substring(path.Length + 1).Trim('/').ToLowerInvariant();
            string token = request.Query.Get("connectionToken");
            var connection = GlobalHost.Connections.Find(token);
            object reply;
            switch (action)
            {
                case "negotiate":
                    // Unlike SignalR, which offers WebSockets where the host supports them and
                    // sends a keep-alive timeout by default, this stub never offers WebSockets and
                    // sends no keep-alive timeout.
                    reply = new
                    {
                        Url = path,
                        ConnectionToken = Guid.NewGuid().ToString("N"),
                        ConnectionId = Guid.NewGuid().ToString("D"),
                        KeepAliveTimeout = (double?)null,
                        DisconnectTimeout = 30.0,
                        ConnectionTimeout = 110.0,
                        TryWebSockets = false,
                        ProtocolVersion = request.Query.Get("clientProtocol") ?? "1.5",
                        TransportConnectTimeout = 5.0,
                        LongPollDelay = 0.0
                    };
                    break;
                case "connect":
                    if (request.Query.Get("transport") != "longPolling")
                    {
                        context.Response.StatusCode = 400;
                        return Task.FromResult(0);
                    }
                    var hubs = HubNames(request.Query.Get("connectionData"));
                    foreach (string hub in hubs)
                    {
                        var type = FindHub(hub);
                        var authorize = type == null ? null : type.GetCustomAttributes(typeof(AuthorizeAttribute), true).Cast<AuthorizeAttribute>().FirstOrDefault();
                        if (type == null || (authorize != null && !authorize.AuthorizeHubConnection(new HubDescriptor { Name = hub, HubType = type }, new HubRequest(request))))
                        {
                            context.Response.StatusCode = 403;
                            return Task.FromResult(0);
                        }
                    }
                    // Connections are stored under the token, not under the negotiated
                    // ConnectionId, so hubs see the token as Context.ConnectionId, where SignalR
                    // gives them the ConnectionId.
                    connection = GlobalHost.Connections.Add(token, hubs);
                    foreach (string hub in hubs)
                        using (var instance = CreateHub(hub, connection.Id, request))
                            instance.OnConnected().Wait();
                    reply = new { C = "0", S = 1, M = new object[0] };
                    break;
                case "start":
                    reply = new { Response = "started" };
                    break;
                case "ping":
                    reply = new { Response = "pong" };
                    break;
                case "poll":
                // Reconnect is served as a plain poll, so OnReconnected is never called, unlike
                // SignalR.
                case "reconnect":
                    if (connection == null)
                    {
                        reply = new { C = "0", D = 1, M = new object[0] };
                        break;
                    }
                    long cursor;
                    // Returns empty after PollTimeout, where SignalR holds a long poll for the
                    // negotiated connection timeout (110 seconds in the negotiate reply above).
                    var messages = connection.Take(PollTimeout, out cursor);
                    reply = new { C = cursor.ToString(), M = messages };
                    break;
                case "send":
                    reply = connection == null ? null : Send(connection, request);
                    break;
                case "abort":
                    if (connection != null)
                    {
                        GlobalHost.Connections.Remove(connection.Id);
                        foreach (string hub in connection.Hubs)
                            using (var instance = CreateHub(hub, connection.Id, request))
                                instance.OnDisconnected(true).Wait();
                    }
                    reply = null;
                    break;
                // Also reached by /hubs, which SignalR answers with its generated JavaScript
                // proxy.
                default:
                    context.Response.StatusCode = 404;
                    return Task.FromResult(0);
            }

            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json; charset=UTF-8";
            byte[] body = Encoding.UTF8.GetBytes(reply == null ? "" : JsonConvert.SerializeObject(reply));
            return context.Response.Body.WriteAsync(body, 0, body.Length);
        }

        /// <summary>
        /// Calls the hub method a client sent ({"H": hub, "M": method, "A": arguments, "I": id})
        /// and returns its result or its error under the call's id.
        /// </summary>
        private static object Send(Connection connection, IOwinRequest request)
        {
            string form = new StreamReader(request.Body, Encoding.UTF8).ReadToEnd();
            string data = form.Split('&').Where(pair => pair.StartsWith("data=")).Select(pair => Uri.UnescapeDataString(pair.Substring(5).Replace('+', ' '))).FirstOrDefault();
            var call = JObject.Parse(data);
            string id = (string)call["I"];
            try
            {
                // No method-level authorization runs and the caller state S is ignored, whereas
                // SignalR checks AuthorizeHubMethodInvocation and sends caller state back.
                using (var hub = CreateHub((string)call["H"], connection.Id, request))
                {
                    var args = ((JArray)call["A"] ?? new JArray()).ToList();
                    var method = hub.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                        .FirstOrDefault(m => string.Equals(m.Name, (string)call["M"], StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Count);
                    if (method == null)
                        return new { I = id, E = "'" + call["M"] + "' method could not be resolved." };
                    object result = method.Invoke(hub, method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray());
                    var task = result as Task;
                    if (task != null)
                    {
                        task.Wait();
                        var property = task.GetType().GetProperty("Result");
                        result = property != null && task.GetType().IsGenericType ? property.GetValue(task) : null;
                    }
                    return result == null ? (object)new { I = id } : new { I = id, R = result };
                }
            }
            catch (Exception ex)
            {
                // The exception's message always goes to the client; SignalR sends it only with
                // detailed errors enabled, and a generic message otherwise.
                return new { I = id, E = (ex is TargetInvocationException ? ex.InnerException : ex).Message };
            }
        }

        private static List<string> HubNames(string connectionData)
        {
            return string.IsNullOrEmpty(connectionData) ? new List<string>()
                : JArray.Parse(connectionData).Select(hub => (string)(hub["name"] ?? hub["Name"])).ToList();
        }

        private static Hub CreateHub(string name, string connectionId, IOwinRequest request)
        {
            var type = FindHub(name);
            var hub = (Hub)GlobalHost.DependencyResolver.GetService(type);
            hub.Context = new HubCallerContext(connectionId, new HubRequest(request));
            hub.Clients = new HubConnectionContext(type.Name, connectionId);
            return hub;
        }

        private static Type FindHub(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                var hub = types.FirstOrDefault(t => typeof(Hub).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
                if (hub != null)
                    return hub;
            }
            return null;
        }

        private class HubRequest : IRequest
        {
            public HubRequest(IOwinRequest request)
            {
                Url = request.Uri;
                Headers = request.Headers.ToDictionary(h => h.Key, h => string.Join(",", h.Value), StringComparer.OrdinalIgnoreCase);
                QueryString = request.Query.ToDictionary(q => q.Key, q => string.Join(",", q.Value), StringComparer.OrdinalIgnoreCase);
            }

            public Uri Url { get; private set; }

            public IDictionary<string, string> Headers { get; private set; }

            public IDictionary<string, string> QueryString { get; private set; }
        }
    }
}
