using Elnenor.Player.Core;
using Elnenor.Player.Logging;
using Elnenor.Player.RemoteControl.WebAPI;
using Elnenor.Player.RemoteControl.WebAPI.Server;
using Elnenor.Player.Services;

namespace WebApiHosting
{
    /// <summary>
    /// Hosts the Web API remote control on the Player's web server. It starts when created, and
    /// listens only while the Web API is enabled in its settings.
    /// </summary>
    internal class WebApiHostService : IApplicationService, ISupportsStartStop
    {
        private readonly ILogger logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(WebApiHostService));
        private WebServer server;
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
            if (isRunning)
                return false;

            if (!WebAPISettings.Instance.Enabled)
            {
                logger.Debug("WebApiHostService not started, because the Web API is not enabled");
                return true;
            }

            server = new WebServer("http://{ip}:{port}/");
            server.Run();
            isRunning = true;
            return true;
        }

        public void Stop()
        {
            if (!isRunning)
                return;

            isRunning = false;
            server.Stop();
        }
    }
}
