using System.Collections.Concurrent;
using System.Collections.Generic;
using Elnenor.Player.Events;
using Elnenor.Player.Logging;
using Elnenor.Player.RemoteControl.WebAPI.Commands;
using Elnenor.Player.RemoteControl.WebAPI.Hubs;
using Elnenor.Player.Services;
using Elnenor.Player.Stats;
using Microsoft.AspNet.SignalR.Client;
using Net;

namespace Elnenor.Player.RemoteControl.Mirror
{
    /// <summary>
    /// The connection half of the mirror mode service: it connects to the wall display's hub, which
    /// calls back the handlers of the same names, and tells the Player's clients about the
    /// connection. The service starts when created, and connects only while mirror mode is enabled
    /// in its settings.
    /// </summary>
    public partial class MirrorModeService
    {
        private const string HubName = "MirrorHub";

        public MirrorModeService()
        {
            logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(MirrorModeService));
            eventHub = ServiceLocator.GetService<IEventHub>();
            pendingMessages = new ConcurrentQueue<HubMessage>();
            // The wall display follows the playlist: each change is sent while connected, an edit
            // as well as a swap (a project opened, the rundown played selected or changed).
            ServiceLocator.GetService<IPlaylistViewModel>().PropertyChanged += (sender, e) => SendPlaylistToWallDisplayClients(null);
            var projects = ServiceLocator.GetService<IProjectManager>();
            projects.AddCurrentProjectChanged((sender, project) => SendSwappedPlaylist());
            projects.AddRundownChanged((sender, rundown) =>
            {
                if (rundown == projects.SelectedRundown)
                    SendSwappedPlaylist();
            });
            Start();
        }

        public string Name
        {
            get { return "Mirror Mode"; }
        }

        public bool IsRunning
        {
            get { return isRunning; }
        }

        /// <summary>
        /// True while a hub connection is set up, connected or not.
        /// </summary>
        public bool IsEnabled
        {
            get { return hubConnection != null; }
        }

        public bool IsConnected
        {
            get { return hubProxy != null && hubConnection != null && hubConnection.State == ConnectionState.Connected; }
        }

        public bool Initialize()
        {
            return true;
        }

        public void Deinitalize()
        {
            Stop();
        }

        private void StartHubConnection()
        {
            var headers = new Dictionary<string, string> { { "clientId", GetClientId() } };
            if (settings.TokenAuthEnabled)
                headers.Add("token", settings.AuthToken);

            hubConnection = new HubConnection(settings.Address, headers);
            hubConnection.StateChanged += OnStateChanged;
            hubProxy = hubConnection.CreateHubProxy(HubName);
            hubProxy.On<Dictionary<string, string>>("RenewToken", OnRenewToken);
            hubProxy.On<Dictionary<string, string>>("SendLocation", SendLocation);
            hubProxy.On<Dictionary<string, string>>("SendPlaylist", SendPlaylist);
            hubProxy.On<Dictionary<string, string>>("SendStatusPlaylist", SendStatusPlaylist);
            hubProxy.On<Dictionary<string, string>>("SendAvailableMedia", SendAvailableMedia);
            hubProxy.On<HubMessage>("TabActivated", HandleHubMessage);
            hubProxy.On("Ping", CheckConnectionState);

            // Start runs in the background; the state handler reports when the connection is up.
            hubConnection.Start().ContinueWith(task =>
            {
                if (task.IsFaulted)
                    logger.Error("Failed to connect to the wall display server: " + task.Exception.GetBaseException().Message);
                else
                    SendPendingMessages();
            });
        }

        private void SendPendingMessages()
        {
            HubMessage message;
            while (IsConnected && pendingMessages.TryDequeue(out message))
                NotifyWallDisplayClientTabActivated(message);
        }

        private void HandleSettingsSaved(MirrorModeSettingsSavedEvent e)
        {
            var saved = MirrorModeSettings.Instance;
            if (saved.IsThesame(settings))
                return;

            Stop();
            Start();
        }

        private void HandleTabSelectedCbEvent(TabSelectedEvent e)
        {
            NotifyWallDisplayClientTabActivated(new HubMessage { Method = "TabActivated", Data = e.TabName });
        }

        private void HandleStatsChangedEvent(StatsChangedEvent e)
        {
            SendPlaylistToWallDisplayClients(null);
        }

        /// <summary>
        /// Tells the Player's own clients whether the wall display is reachable.
        /// </summary>
        private void NotifyClientsConnectionChanged(bool connected)
        {
            eventHub.Publish(new NotificationEventInfo("MirrorModeConnectionChanged", connected));
        }

        /// <summary>
        /// Forwards a message to the wall display; while it is not connected the message waits.
        /// </summary>
        private void NotifyWallDisplayClientTabActivated(HubMessage message)
        {
            var proxy = hubProxy;
            if (proxy == null || !IsConnected)
            {
                pendingMessages.Enqueue(message);
                return;
            }
            proxy.Invoke(message.Method, message.Data);
        }

        /// <summary>
        /// A rundown's playlist is swapped on the windows' thread (posted): it is sent after that.
        /// </summary>
        private void SendSwappedPlaylist()
        {
            var windows = eventHub.SynchronizationContext;
            if (windows == null)
                SendPlaylistToWallDisplayClients(null);
            else
                windows.Post(state => SendPlaylistToWallDisplayClients(null), null);
        }

        private void SendPlaylistToWallDisplayClients(Dictionary<string, string> headers, PlayListInfo playlistInfo = null)
        {
            var proxy = hubProxy;
            if (proxy == null || !IsConnected)
                return;
            proxy.Invoke("PlaylistChanged", (object)playlistInfo ?? PlaylistDataFactory.Create());
        }
    }
}
