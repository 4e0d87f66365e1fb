/*
 * Builds and hosts the Web API stack when it is enabled. Start registers the Player's services in
 * the framework's Unity container, configures Web API with attribute routes and a resolver over
 * that container, and puts the resulting HttpServer at the end of a chain of OWIN middlewares. The
 * web server's GET and POST handlers both run that chain through OwinRequestResult.
 * WebApiMiddleware, the last stage, forwards the request to the HttpServer and copies its answer
 * back. Stop stops the web server and disposes the HttpServer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Dependencies;
using App.RemoteControl;
using Data;
using Elnenor.Player.Core;
using Elnenor.Player.Data.Services;
using Elnenor.Player.Operations;
using Elnenor.Player.Renderers;
using Media.Library;
using HubState;
using Elnenor.Player.Data.Entities;
using Elnenor.Player.Logging;
using Elnenor.Player.Operations.Playback;
using Elnenor.Player.RemoteControl;
using Elnenor.Player.RemoteControl.WebAPI;
using Elnenor.Player.RemoteControl.WebAPI.Commands;
using Elnenor.Player.RemoteControl.WebAPI.Hubs;
using Elnenor.Player.RemoteControl.WebAPI.Middlewares;
using Elnenor.Player.RemoteControl.WebAPI.Server;
using Elnenor.Player.Services;
using Elnenor.Player.Shell.Core;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Owin;
using Microsoft.Owin;
using Unity;
using Unity.Lifetime;

namespace WebApiHosting
{
    /// <summary>
    /// Hosts the Web API remote control on the Player's web server. It starts when created, and
    /// listens only while the Web API is enabled in its settings. A request passes the token check
    /// (when token validation is on), then goes to the SignalR hubs under /signalr or to the
    /// operations controller under api/{operationName}. The SignalR clients of PlayerEventsHub are
    /// sent the player's events (notifyNewEvent).
    /// </summary>
    internal class WebApiHostService : IApplicationService, ISupportsStartStop
    {
        private readonly ILogger logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(WebApiHostService));
        private WebServer server;
        private HttpServer webApi;
        private bool isRunning;

        public WebApiHostService()
        {
            Start();
        }

        public string Name
        {
            get { return "Web API"; }
        }

        public bool IsRunning
        {
            get { return isRunning; }
        }

        public bool Initialize()
        {
            return true;
        }

        public void Deinitalize()
        {
            Stop();
        }

        public bool Start()
        {
            // Start returns false only while the service is running; a disabled service returns
            // true with isRunning still false, so a later Start reads the settings again.
            if (isRunning)
                return false;

            var settings = WebAPISettings.Instance;
            if (!settings.Enabled)
            {
                logger.Debug("WebApiHostService not started, because the Web API is not enabled");
                return true;
            }

            var container = FrameworkContext.Instance.GetUnityContainer();
            RegisterServices(container, settings);
            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            config.DependencyResolver = new UnityResolver(container);
            // EnsureInitialized completes the configuration, including the attribute routes,
            // before the HttpServer starts taking requests.
            config.EnsureInitialized();
            webApi = new HttpServer(config);

            // Each middleware is given the stage that follows it: the hub dispatcher gets
            // WebApiMiddleware as its next stage, and the token check, when it is on, wraps both,
            // so it sees every request first.
            OwinMiddleware pipeline = new HubDispatcherMiddleware(new WebApiMiddleware(webApi));
            if (settings.TokenValidationEnabled)
                pipeline = new OWINAuthenticationMiddleware(pipeline);

            string prefix = "http://" + (string.IsNullOrEmpty(settings.Address) ? "{ip}" : settings.Address) + ":" + (settings.Port > 0 ? settings.Port.ToString() : "{port}") + "/";
            server = new WebServer(prefix);
            // Each request gets a new OwinRequestResult, and all of them share the one pipeline;
            // POST requests use the same handler.
            server.HandleGetRequest = context => new OwinRequestResult(pipeline);
            server.HandlePostRequest = server.HandleGetRequest;
            server.Run();
            isRunning = true;
            logger.Info("Web API listening at " + prefix);
            return true;
        }

        public void Stop()
        {
            if (!isRunning)
                return;

            isRunning = false;
            server.Stop();
            webApi.Dispose();
        }

        /// <summary>
        /// What the commands and the controller resolve: the commands by their paths, the
        /// authentication, the playout operations and the active playlist.
        /// </summary>
        private static void RegisterServices(IUnityContainer container, WebAPISettings settings)
        {
            // The token authenticator is built from the same settings object whose
            // TokenValidationEnabled decides whether the authentication middleware is added.
            container.RegisterInstance<IAuthenticationService>(new TokenAuthenticator(settings));
            container.RegisterInstance(ServiceLocator.GetService<IPlayoutOperationManager>());
            container.RegisterInstance<IObjectContext<ActivePlaylist>>(new ActivePlaylistContext());
            container.RegisterInstance(ServiceLocator.GetService<IOperationManager>());
            container.RegisterInstance<IDeviceManager>(new MediaLibraryProvider());
            // The project is the local store of playlists and clips.
            var projects = ServiceLocator.GetService<Net.IProjectManager>();
            // The one project manager object is registered under four interfaces, so each cast
            // requires it to implement that interface, and all four resolve to the same instance.
            container.RegisterInstance((IYellowDBService)projects);
            container.RegisterInstance((IContainerRecord)projects);
            container.RegisterInstance((IPlaylistItemProvider)projects);
            container.RegisterInstance((IClipProvider)projects);
            // Because this is a type registration, each resolve of IObjectRecord creates a new
            // ObjectRecord.
            container.RegisterType<IObjectRecord, ObjectRecord>();
            var commands = new IWebAPICommand[]
            {
                new StatusCommand(), new VersionCommand(), new ListIClipsCommand(), new PlayCommand(), new PauseCommand(),
                new StopCommand(), new JumpCommand(), new GoToStartCommand(), new GoToEndCommand(), new NextFrameCommand(),
                new SetRateCommand(), new SetOutputFormatCommand(), new AddClipCommand(), new ListOutputDevicesCommand(),
                new ListOutputFormatsCommand(), new NewProjectCommand(), new LoadProjectCommand(), new LoadProjectFromDataCommand(),
                new MoveClipCommand()
            }.ToList();
            // The Lazy reads the list only when it is first used, and by then the list holds all
            // 20 commands, HelpCommand included.
            commands.Add(new HelpCommand(new Lazy<IEnumerable<IWebAPICommand>>(() => commands)));
            foreach (var command in commands)
                container.RegisterInstance(command.CommandPath, command);

            var controller = ServiceLocator.GetService<PlaybackController>();
            var events = new PlayerEventSources(controller, ServiceLocator.GetService<Net.IProjectManager>());
            var hubState = new SharedHubStateService(GlobalHost.ConnectionManager, events, controller, events);
            // SignalR builds hubs through its own resolver, not Unity, so this factory gives every
            // PlayerEventsHub it creates the one shared hubState, which outlives the individual
            // hubs.
            GlobalHost.DependencyResolver.Register(typeof(PlayerEventsHub), () => new PlayerEventsHub(hubState));
        }

        /// <summary>
        /// Runs a request of the web server through the pipeline, which writes its response.
        /// </summary>
        private class OwinRequestResult : RequestResult
        {
            private readonly OwinMiddleware pipeline;

            public OwinRequestResult(OwinMiddleware pipeline)
            {
                this.pipeline = pipeline;
            }

            internal override void Execute(RequestContext context)
            {
                var response = context.Response.RequestContext.Response;
                try
                {
                    try
                    {
                        // Wait blocks the web server's thread until the pipeline finishes; a
                        // failure arrives wrapped in an AggregateException, is caught here and
                        // becomes status 500 before Close sends the response.
                        pipeline.Invoke(new OwinContext(context.Response.RequestContext)).Wait();
                    }
                    catch (Exception)
                    {
                        response.StatusCode = 500;
                    }
                    response.Close();
                }
                catch (Exception)
                {
                    // The answer had begun or its client had gone: only this request ends.
                    response.Abort();
                }
            }
        }

        /// <summary>
        /// Hands a request to Web API and writes back its response.
        /// </summary>
        private class WebApiMiddleware : OwinMiddleware
        {
            private readonly HttpMessageInvoker invoker;

            public WebApiMiddleware(HttpServer server)
                : base(null)
            {
                // base(null) leaves no next stage, so this is the end of the chain; the false
                // argument keeps the invoker from disposing the HttpServer, which Stop disposes
                // itself.
                invoker = new HttpMessageInvoker(server, false);
            }

            public override async Task Invoke(IOwinContext context)
            {
                var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), context.Request.Uri)
                {
                    Content = new StreamContent(context.Request.Body)
                };
                // Header names that the request's own header collection rejects, such as
                // Content-Type or Content-Length, go to the content headers instead.
                foreach (var header in context.Request.Headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                // Because of CancellationToken.None, a client that goes away does not cancel the
                // Web API call.
                using (var response = await invoker.SendAsync(request, CancellationToken.None))
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    // Only the status code, the content type and the body are copied back, and the
                    // body is buffered whole as bytes before it is written.
                    if (response.Content != null)
                    {
                        context.Response.ContentType = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.ToString();
                        byte[] body = await response.Content.ReadAsByteArrayAsync();
                        await context.Response.Body.WriteAsync(body, 0, body.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Web API's services from the Unity container: what it registered, and the controllers.
        /// </summary>
        private class UnityResolver : System.Web.Http.Dependencies.IDependencyResolver
        {
            private readonly IUnityContainer container;

            public UnityResolver(IUnityContainer container)
            {
                this.container = container;
            }

            public object GetService(Type serviceType)
            {
                // A null answer makes Web API use its built-in service for that type; controllers
                // are resolved even when they are not registered, because Unity can construct
                // concrete classes.
                return container.IsRegistered(serviceType) || typeof(ApiController).IsAssignableFrom(serviceType) ? container.Resolve(serviceType) : null;
            }

            public IEnumerable<object> GetServices(Type serviceType)
            {
                // An empty sequence likewise leaves Web API with its own services; Unity's
                // ResolveAll returns only named registrations.
                return container.IsRegistered(serviceType) ? container.ResolveAll(serviceType) : new object[0];
            }

            public IDependencyScope BeginScope()
            {
                // No per-request scope is made: every request resolves from the one container, and
                // ending a scope disposes nothing, because Dispose below is empty.
                return this;
            }

            public void Dispose()
            {
            }
        }
    }
}
