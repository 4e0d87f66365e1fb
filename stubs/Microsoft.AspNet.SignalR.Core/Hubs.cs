// Stand-in for the SignalR 2 server (Microsoft.AspNet.SignalR.Core), which is not served: hubs,
// their authorization attribute, the hub context that sends to the clients, and the resolver
// that creates hubs. The transport is in HubDispatcherMiddleware.cs.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>
    /// A hub: its public methods are called by the clients; Clients calls the clients' methods.
    /// </summary>
    public abstract class Hub : IHub
    {
        public IHubCallerConnectionContext<dynamic> Clients { get; set; }

        public HubCallerContext Context { get; set; }

        public virtual Task OnConnected()
        {
            return Task.FromResult(0);
        }

        public virtual Task OnReconnected()
        {
            return Task.FromResult(0);
        }

        public virtual Task OnDisconnected(bool stopCalled)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Does nothing; SignalR's Hub disposes through a virtual Dispose(bool) and also offers
        /// Groups, which this stub lacks.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class HubCallerContext
    {
        public HubCallerContext(string connectionId, IRequest request)
        {
            ConnectionId = connectionId;
            Request = request;
        }

        public string ConnectionId { get; private set; }

        public IRequest Request { get; private set; }
    }

    /// <summary>
    /// Decides whether a client may connect to a hub and call its methods; this one lets all.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AuthorizeAttribute : Attribute
    {
        public virtual bool AuthorizeHubConnection(HubDescriptor hubDescriptor, IRequest request)
        {
            // Lets every request through, as does the method check below; SignalR's attribute
            // refuses a user who is not authenticated or not in its Users or Roles.
            return true;
        }

        public virtual bool AuthorizeHubMethodInvocation(IHubIncomingInvokerContext hubIncomingInvokerContext, bool appliesToMethod)
        {
            return true;
        }
    }

    public interface IClientProxy
    {
        Task Invoke(string method, params object[] args);
    }

    public interface IHubConnectionContext<T>
    {
        T All { get; }

        T Client(string connectionId);
    }

    /// <summary>
    /// Only All, Caller and Client are offered; SignalR's Others, AllExcept, Group and User are
    /// absent here.
    /// </summary>
    public interface IHubCallerConnectionContext<T> : IHubConnectionContext<T>
    {
        T Caller { get; }
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    public interface IDependencyResolver
    {
        object GetService(Type serviceType);

        void Register(Type serviceType, Func<object> activator);
    }

    /// <summary>
    /// Creates what was registered; any other class by its parameterless constructor.
    /// </summary>
    public class DefaultDependencyResolver : IDependencyResolver
    {
        private readonly Dictionary<Type, Func<object>> activators = new Dictionary<Type, Func<object>>();

        public object GetService(Type serviceType)
        {
            Func<object> activator;
            lock (activators)
                if (activators.TryGetValue(serviceType, out activator))
                    return activator();
            // Builds unregistered concrete types with their parameterless constructor, where
            // SignalR's DefaultDependencyResolver returns null for them and its hub activator
            // creates hubs.
            return serviceType.IsAbstract || serviceType.GetConstructor(Type.EmptyTypes) == null ? null : Activator.CreateInstance(serviceType);
        }

        public void Register(Type serviceType, Func<object> activator)
        {
            lock (activators)
                activators[serviceType] = activator;
        }
    }

    public static class GlobalHost
    {
        private static readonly ConnectionManager connectionManager = new ConnectionManager();

        static GlobalHost()
        {
            DependencyResolver = new DefaultDependencyResolver();
        }

        public static IDependencyResolver DependencyResolver { get; set; }

        /// <summary>
        /// Always this one static manager, even after DependencyResolver is replaced; SignalR
        /// resolves ConnectionManager through DependencyResolver.
        /// </summary>
        public static IConnectionManager ConnectionManager
        {
            get { return connectionManager; }
        }

        internal static ConnectionManager Connections
        {
            get { return connectionManager; }
        }
    }

    /// <summary>
    /// Sends a hub's client calls to a set of connections; dynamic, as clients are called by the
    /// method's name (Clients.All.notify(x)).
    /// </summary>
    internal class ClientProxy : DynamicObject, IClientProxy
    {
        private readonly string hub;
        private readonly Func<IEnumerable<Connection>> connections;

        public ClientProxy(string hub, Func<IEnumerable<Connection>> connections)
        {
            this.hub = hub;
            this.connections = connections;
        }

        public Task Invoke(string method, params object[] args)
        {
            // Serialized here, so that a value that does not serialize whole loses only the parts
            // that fail.
            var message = JToken.FromObject(new { H = hub, M = method, A = args }, JsonSerializer.Create(new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Error = (sender, e) => e.ErrorContext.Handled = true
            }));
            foreach (var connection in connections())
                connection.Send(message);
            return Task.FromResult(0);
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = Invoke(binder.Name, args);
            return true;
        }
    }

    internal class HubConnectionContext : IHubCallerConnectionContext<object>, IHubContext
    {
        private readonly string hub;
        private readonly string caller;

        public HubConnectionContext(string hub, string caller)
        {
            this.hub = hub;
            this.caller = caller;
        }

        public object All
        {
            get { return new ClientProxy(hub, () => GlobalHost.Connections.Of(hub)); }
        }

        public object Caller
        {
            get { return Client(caller); }
        }

        public object Client(string connectionId)
        {
            return new ClientProxy(hub, () => GlobalHost.Connections.Of(hub).Where(c => c.Id == connectionId));
        }

        IHubConnectionContext<dynamic> IHubContext.Clients
        {
            get { return this; }
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHub : IDisposable
    {
        Task OnConnected();

        Task OnReconnected();

        Task OnDisconnected(bool stopCalled);
    }

    public class HubDescriptor
    {
        public string Name { get; set; }

        public Type HubType { get; set; }
    }

    /// <summary>
    /// The HTTP request of a connection or a call.
    /// </summary>
    public interface IRequest
    {
        Uri Url { get; }

        IDictionary<string, string> Headers { get; }

        IDictionary<string, string> QueryString { get; }
    }

    public interface IHubIncomingInvokerContext
    {
        IHub Hub { get; }

        string MethodName { get; }

        IList<object> Args { get; }
    }
}

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : IHub;

        IHubContext GetHubContext(string hubName);
    }

    /// <summary>
    /// One client connection: its hubs and the messages waiting for its next poll.
    /// </summary>
    internal class Connection
    {
        /// <summary>
        /// Unbounded; SignalR keeps a bounded message buffer per connection
        /// (DefaultMessageBufferSize, 1000 by default).
        /// </summary>
        private readonly Queue<object> messages = new Queue<object>();
        private long messageId;

        public Connection(string id, IEnumerable<string> hubs)
        {
            Id = id;
            Hubs = new HashSet<string>(hubs, StringComparer.OrdinalIgnoreCase);
        }

        public string Id { get; private set; }

        public HashSet<string> Hubs { get; private set; }

        public void Send(object message)
        {
            lock (messages)
            {
                messages.Enqueue(message);
                System.Threading.Monitor.PulseAll(messages);
            }
        }

        /// <summary>
        /// The messages waiting, after up to the timeout for one to come; the cursor counts them.
        /// </summary>
        public object[] Take(TimeSpan timeout, out long cursor)
        {
            lock (messages)
            {
                if (messages.Count == 0)
                    System.Threading.Monitor.Wait(messages, timeout);
                var taken = messages.ToArray();
                messages.Clear();
                messageId += taken.Length;
                cursor = messageId;
                return taken;
            }
        }
    }

    internal class ConnectionManager : IConnectionManager
    {
        private readonly Dictionary<string, Connection> connections = new Dictionary<string, Connection>();

        public IHubContext GetHubContext<T>() where T : IHub
        {
            // Uses the class name and ignores any HubName attribute, which SignalR would use as
            // the hub's name.
            return GetHubContext(typeof(T).Name);
        }

        public IHubContext GetHubContext(string hubName)
        {
            return new HubConnectionContext(hubName, null);
        }

        public Connection Add(string id, IEnumerable<string> hubs)
        {
            var connection = new Connection(id, hubs);
            lock (connections)
                connections[id] = connection;
            return connection;
        }

        public Connection Find(string id)
        {
            Connection connection;
            lock (connections)
                return id != null && connections.TryGetValue(id, out connection) ? connection : null;
        }

        public void Remove(string id)
        {
            lock (connections)
                connections.Remove(id);
        }

        public List<Connection> Of(string hub)
        {
            lock (connections)
                return connections.Values.Where(c => c.Hubs.Contains(hub)).ToList();
        }
    }
}
