/*
 * Keeps a SignalR hub connection to a wall display server and pushes the player's media, playlist
 * and connection state to it. Start takes a snapshot of the stored MirrorModeSettings, opens the
 * connection and subscribes to the settings-saved, tab-selected and stats-changed events; Stop
 * undoes those steps in reverse. The senders share hubProxy and hubConnection, and most of them
 * first check IsEnabled and that the connection is Connected; the SignalR senders then call a hub
 * method and block until it finishes. Connection state changes are turned into connected or
 * disconnected notifications for clients. MirrorModeSettings builds the snapshot from the settings
 * store, and its Save publishes the event that the running service listens for.
 */
using App.Timestamps;
using Data;
using Elnenor.Player.Core;
using Elnenor.Player.Core.Events;
using Elnenor.Player.Data.Models;
using Elnenor.Player.Events;
using Elnenor.Player.Logging;
using Elnenor.Player.RemoteControl.WebAPI;
using Elnenor.Player.RemoteControl.WebAPI.Commands;
using Elnenor.Player.RemoteControl.WebAPI.Hubs;
using Elnenor.Player.Services;
using Microsoft.AspNet.SignalR.Client;
using MirrorModeHandlers;
using Newtonsoft.Json;
using Persistence;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.Mirror
{
    public partial class MirrorModeService : IMirrorModeService, IApplicationService, ISupportsStartStop
    {
        private readonly ILogger logger;
        private bool isRunning;
        /// <summary>
        /// Re-entrancy guard for OnStateChanged, so a notification sent while handling one state
        /// change cannot start handling another.
        /// </summary>
        private bool isHandlingStateChange;
        /// <summary>
        /// Snapshot cloned in Start, or lazily in ApplyTokenAuthSetting; later edits to the store
        /// do not show here until a new clone is taken.
        /// </summary>
        private MirrorModeSettings settings;
        /// <summary>
        /// Shared with the senders, which copy it to a local before use so that a concurrent
        /// StopConnection cannot clear it halfway through a call.
        /// </summary>
        private IHubProxy hubProxy;
        private HubConnection hubConnection;
        private readonly IEventHub eventHub;
        private readonly PlaybackController playbackController;
        private readonly ConcurrentQueue<HubMessage> pendingMessages;

        private void HandleMirrorModeMessage(MirrorModeHandler message)
        {
            if (logger != null)
            {
                logger.Debug(message.DebugString);
            }
        }

        /// <summary>
        /// Returns false when already running or when no address is configured. A disabled feature
        /// returns true, but isRunning stays false and nothing is subscribed, so a later Stop does
        /// nothing.
        /// </summary>
        public bool Start()
        {
            if (isRunning)
            {
                return false;
            }
            // Clone gives the service its own copy, so comparing it with a later Instance can show
            // whether the saved values changed.
            settings = Elnenor.Player.RemoteControl.MirrorModeSettings.Instance.Clone();
            if (!settings.Enabled)
            {
                logger.Debug("MirrorModeService not started, because feature is not enabled");
                return true;
            }
            if (string.IsNullOrWhiteSpace(settings.Address))
            {
                logger.Error("MirrorModeService not started, the address is not configured.");
                return false;
            }
            // The connection is opened before the event subscriptions, so the handlers find a
            // connection object already present.
            StartHubConnection();
            eventHub.Subscribe<Elnenor.Player.RemoteControl.MirrorModeSettingsSavedEvent>(HandleSettingsSaved);
            eventHub.Subscribe<TabSelectedEvent>(HandleTabSelectedCbEvent);
            eventHub.Subscribe<Elnenor.Player.Stats.StatsChangedEvent>(HandleStatsChangedEvent);
            isRunning = true;
            return true;
        }

        public void Stop()
        {
            if (!isRunning)
            {
                return;
            }
            // Cleared before unsubscribing, so a second Stop returns at once, even if
            // StopConnection logs a failure.
            isRunning = false;
            eventHub.Unsubscribe<Elnenor.Player.RemoteControl.MirrorModeSettingsSavedEvent>(HandleSettingsSaved);
            eventHub.Unsubscribe<TabSelectedEvent>(HandleTabSelectedCbEvent);
            eventHub.Unsubscribe<Elnenor.Player.Stats.StatsChangedEvent>(HandleStatsChangedEvent);
            StopConnection();
        }

        private void StopConnection()
        {
            if (!IsEnabled)
            {
                return;
            }
            if (hubConnection != null)
            {
                try
                {
                    // The handler is detached before Stop so that the transitions Stop raises do
                    // not reach OnStateChanged and send a spurious "interrupted" notification. If
                    // Stop or Dispose throws, the field is not set to null.
                    hubConnection.StateChanged -= OnStateChanged;
                    hubConnection.Stop();
                    hubConnection.Dispose();
                    hubConnection = null;
                }
                catch (Exception ex)
                {
                    logger.Error("Failed to stop mirror frame connection: " + ex.ToString());
                }
            }
        }

        private void OnStateChanged(StateChange change)
        {
            if (isHandlingStateChange)
            {
                return;
            }
            isHandlingStateChange = true;
            logger.Debug($"MirrorModeService state changed from {change.OldState} to {change.NewState}");
            // The two masks group the states. Leaving Connected for Disconnected or Reconnecting
            // reports false to clients. Going the other way reports true. Any other transition
            // only logs.
            ConnectionState disconnectedStates = ConnectionState.Disconnected | ConnectionState.Reconnecting;
            var connectedStates = ConnectionState.Connected;
            if ((connectedStates & change.OldState) != 0 && (disconnectedStates & change.NewState) != 0)
            {
                logger.Debug("The connection to the wall display server was interrupted");
                NotifyClientsConnectionChanged(false);
            }
            else if ((disconnectedStates & change.OldState) != 0 && (connectedStates & change.NewState) != 0)
            {
                logger.Debug("Connection to the wall display server is back up");
                NotifyClientsConnectionChanged(true);
            }
            isHandlingStateChange = false;
        }

        private void HandleHubMessage(HubMessage message)
        {
            NotifyWallDisplayClientTabActivated(message);
        }

        /// <summary>
        /// Each key and value is percent-escaped and the pairs are joined with '&amp;'. For
        /// example, {"a b": "x", "k": null} gives "a%20b=x&amp;k=". A null dictionary gives the
        /// literal "{}".
        /// </summary>
        private string BuildHeaderString(Dictionary<string, string> headers)
        {
            if (headers == null)
            {
                return "{}";
            }
            var queryString = new List<string>();
            foreach (var current in headers)
            {
                queryString.Add(Uri.EscapeDataString(current.Key) + "=" + Uri.EscapeDataString(current.Value ?? string.Empty));
            }
            return string.Join("&", queryString);
        }

        /// <summary>
        /// Rebuilds the connection so that it picks up renewed credentials. Only the header names
        /// are logged, never their values. The 250 ms sleep blocks the calling thread between
        /// tearing down and reopening.
        /// </summary>
        private void OnRenewToken(Dictionary<string, string> headers)
        {
            if (!IsEnabled || hubConnection == null)
            {
                return;
            }
            // Only the keys are joined, so header values never reach the log.
            var text = headers != null ? string.Join(", ", headers.Keys) : "{}";
            logger.Debug("RenewToken with extraHeaders " + text);
            StopConnection();
            Thread.Sleep(250);
            StartHubConnection();
        }

        /// <summary>
        /// Runs on a background task and returns at once, so callers cannot observe the outcome;
        /// failures are only logged. A null headers dictionary throws inside the task and is logged
        /// the same way.
        /// </summary>
        private void SendLocation(Dictionary<string, string> headers)
        {
            Task.Run(async delegate
            {
                try
                {
                    var handler = new HttpClientHandler();
                    var httpClient = new HttpClient(handler);
                    foreach (var current in headers)
                    {
                        httpClient.DefaultRequestHeaders.Add(current.Key, current.Value);
                    }
                    // Added after the caller's headers. Any headers with the same names are not
                    // replaced.
                    httpClient.DefaultRequestHeaders.Add("application", "mirror");
                    var url = settings.Address + "/api/self";
                    // The body is the JSON of PlaylistDataFactory.Create(), encoded as UTF-8
                    // without a byte order mark and posted to {Address}/api/self.
                    var responseMessage = await httpClient.PostAsync(new Uri(url), new StringContent(JsonConvert.SerializeObject(PlaylistDataFactory.Create()), new UTF8Encoding(false), "application/json"))
                        .ConfigureAwait(false);
                    if (!responseMessage.IsSuccessStatusCode)
                    {
                        logger.Error($"SendLocation returned {responseMessage.StatusCode}");
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Failed to SendLocation: " + ex);
                }
            });
        }

        private void SendPlaylist(Dictionary<string, string> headers)
        {
            SendPlaylistToWallDisplayClients(headers);
        }

        /// <summary>
        /// Searches the scheduled playlists for the one whose directory has the fixed GUID,
        /// deserializes its XML into a Playlist and sends it as playlist "main", version 1.
        /// </summary>
        private void SendStatusPlaylist(Dictionary<string, string> headers)
        {
            XmlDocument xmlDocument = null;
            foreach (var current in PlayerContext.DataProvider.GetAllScheduledPlaylists())
            {
                // Once a match is found, later playlists are still enumerated but not read, so the
                // first match wins.
                if (xmlDocument == null)
                {
                    PlaylistFileDocument playlistFileDocument = PlaylistFileDocument.Read(current.PlaylistName);
                    // The GUID comparison ignores case, so upper- and lower-case forms of the same
                    // GUID both match.
                    if (string.Equals(playlistFileDocument.Directory.Guid, "{13C1FE15-E038-42B1-863F-EE7A3B338AED}", StringComparison.OrdinalIgnoreCase))
                    {
                        xmlDocument = playlistFileDocument.XmlDocument;
                    }
                }
            }
            if (xmlDocument == null)
            {
                logger.Error("Unable to find the status playlist");
                return;
            }
            var serializer = new XmlSerializer(typeof(Playlist));
            var playlistInfo = new PlayListInfo()
            {
                ID = "main",
                Version = 1,
                Containers = (Playlist)serializer.Deserialize(new XmlNodeReader(xmlDocument))
            };
            SendPlaylistToWallDisplayClients(headers, playlistInfo);
        }

        private void SendAvailableMedia(Dictionary<string, string> headers)
        {
            if (!IsEnabled)
            {
                return;
            }
            var mHub = hubProxy;
            if (mHub == null)
            {
                return;
            }
            // A connection that is still connecting or reconnecting is skipped silently rather
            // than queued.
            if (hubConnection == null || hubConnection.State != ConnectionState.Connected)
            {
                return;
            }
            try
            {
                logger.Debug("Sending AvailableMedia");
                var foldersAndMediaAvailable = PlayerContext.DataProvider.GetFoldersAndMediaAvailable();
                // Folders come first, as NamedInformation, and media items follow, as default
                // JsonMediaItems. Both go in one list, so the Reset action replaces the client's
                // whole view.
                var jsonMediaItems = (from folders in foldersAndMediaAvailable.Item1 select new NamedInformation(folders.Database, folders.Folder)).Concat<IJsonMediaItem>(from media in foldersAndMediaAvailable.Item2 select JsonMediaItem.CreateDefault(media)).ToList();
                var mModel = new MediaItemsChangedModel
                {
                    Action = MediaItemsChangedModel.ItemsChangedAction.Reset,
                    Items = jsonMediaItems
                };
                // Wait blocks until the hub call completes. Its failures arrive wrapped in an
                // AggregateException, which is caught and logged below.
                mHub.Invoke("MediaChanged", mModel).Wait();
            }
            catch (Exception ex)
            {
                logger.Error("Failed to send AvailableMedia" + ex);
            }
        }

        /// <summary>
        /// Notifies clients only when the state last reported through IsConnected differs from the
        /// real one. For example, if IsConnected is false while the proxy exists and the connection
        /// is Connected, flag is true, so clients are told the connection is up.
        /// </summary>
        private void CheckConnectionState()
        {
            if (!IsEnabled)
            {
                return;
            }
            var isConnected = IsConnected;
            var connection = hubConnection;
            var flag = (hubProxy != null) && (connection != null) && (connection.State == ConnectionState.Connected);
            if (isConnected == flag)
            {
                logger.Debug($"not signaling ping at {DateTime.Now} isConnected {isConnected} expected {flag}");
                return;
            }
            logger.Debug($"signaling ping at {DateTime.Now} isConnected {isConnected} expected {flag}");
            NotifyClientsConnectionChanged(flag);
        }

        /// <summary>
        /// Falls back from SessionId to PlayerId, and then to a new hyphenated GUID. That last case
        /// gives a different id on every call.
        /// </summary>
        private string GetClientId()
        {
            var guid = PlayerContext.SessionId;
            if (string.IsNullOrWhiteSpace(PlayerContext.SessionId))
            {
                guid = PlayerContext.PlayerId;
            }
            if (string.IsNullOrWhiteSpace(guid))
            {
                guid = Guid.NewGuid().ToString("D");
            }
            return guid;
        }

        /// <summary>
        /// Brings the connection in line with the token setting. If the flag already matches
        /// IsEnabled, nothing happens. If token auth was turned on, the connection is restarted; if
        /// it was turned off, the connection is stopped.
        /// </summary>
        private void ApplyTokenAuthSetting()
        {
            if (settings == null)
            {
                // When no snapshot exists yet, it is loaded here. A disabled token setting then
                // means there is nothing to change.
                settings = Elnenor.Player.RemoteControl.MirrorModeSettings.Instance.Clone();
                if (!settings.TokenAuthEnabled)
                {
                    return;
                }
            }
            var isEnabled = IsEnabled;
            if (isEnabled == settings.TokenAuthEnabled)
            {
                return;
            }
            if (settings.TokenAuthEnabled)
            {
                StopConnection();
                StartHubConnection();
                return;
            }
            StopConnection();
        }

        private void OnNotification(NotificationEventInfo notification)
        {
            if (!IsEnabled)
            {
                return;
            }
            JsonMediaItem item;
            // The item is built before the deferred action runs, from the notification's type.
            // Media system and playlist changes carry no item because they are sent as a reset.
            if (notification is MediaSystemChangedNotificationData || notification is PlaylistsChangedEventInfo)
            {
                item = null;
            }
            else
            {
                item = notification is MediaItemsChangedEventInfo eventInfo ? new JsonMediaItem { Database = eventInfo.Database, Media = eventInfo.Item } : null;
            }
            UnhandledExceptionHandledAction.Execute(delegate
            {
                var mHub = hubProxy;
                if (mHub == null)
                {
                    return;
                }
                var connection = hubConnection;
                if (connection == null || connection.State != ConnectionState.Connected)
                {
                    return;
                }
                // Media system and playlist changes send a Reset with an empty list. Media item
                // changes send a Changed action with the single changed item.
                if (notification is MediaSystemChangedNotificationData || notification is PlaylistsChangedEventInfo)
                {
                    var mModel = new MediaItemsChangedModel
                    {
                        Action = MediaItemsChangedModel.ItemsChangedAction.Reset,
                        Items = new List<IJsonMediaItem>()
                    };
                    mHub.Invoke("MediaChanged", mModel).Wait();
                    return;
                }
                var changedModel = new MediaItemsChangedModel
                {
                    Action = MediaItemsChangedModel.ItemsChangedAction.Changed,
                    Items = new List<IJsonMediaItem>(new[] { item })
                };
                mHub.Invoke("MediaChanged", changedModel).Wait();
            }, "MediaItemChanged");
        }
    }

}

namespace Elnenor.Player.RemoteControl
{
    using Elnenor.Player.Services;
    using Elnenor.Player.UI.Options;

    public class MirrorModeSettings : Elnenor.Player.Settings.Setting
    {
        /// <summary>
        /// The settings as the options page saved them in the store: the wall display's address is
        /// http://{MirrorModeClientIP}:{MirrorModeSignalPort}; the token settings are kept under
        /// their own names.
        /// </summary>
        public static MirrorModeSettings Instance
        {
            // Each read builds a new object from the store, so every caller gets its own
            // independent copy.
            get
            {
                var settings = new MirrorModeSettings();
                settings.Enabled = settings.Get<bool>(RegKeys.IsMirrorModeEnabled);
                string address = settings.Get<string>(RegKeys.MirrorModeClientIP);
                if (!string.IsNullOrWhiteSpace(address))
                    settings.Address = "http://" + address + ":" + settings.Get<int>(RegKeys.MirrorModeSignalPort);
                settings.TokenAuthEnabled = settings.Get<bool>("TokenAuthEnabled");
                settings.AuthToken = settings.Get<string>("AuthToken");
                return settings;
            }
        }

        /// <summary>
        /// Writes the store to its file and tells the running service, which restarts when they
        /// changed.
        /// </summary>
        public new void Save()
        {
            base.Save();
            ServiceLocator.GetService<IEventHub>().Publish(new MirrorModeSettingsSavedEvent());
        }

        public bool Enabled { get; set; }

        public string Address { get; set; }

        public bool TokenAuthEnabled { get; set; }

        public string AuthToken { get; set; }

        public MirrorModeSettings Clone()
        {
            // A shallow copy is enough because every property is a bool or an immutable string.
            return (MirrorModeSettings)MemberwiseClone();
        }

        /// <summary>
        /// Address is compared without regard to case, while AuthToken is compared exactly. A null
        /// other is never the same.
        /// </summary>
        public bool IsThesame(MirrorModeSettings other)
        {
            return other != null && Enabled == other.Enabled && string.Equals(Address, other.Address, StringComparison.OrdinalIgnoreCase) && TokenAuthEnabled == other.TokenAuthEnabled && string.Equals(AuthToken, other.AuthToken, StringComparison.Ordinal);
        }
    }
}

namespace MirrorModeHandlers
{
    internal class MirrorModeHandler : TimestampBase
    {
        public string DebugString
        {
            // The "O" format writes the timestamp in the ISO 8601 round-trip form, including
            // fractional seconds and the offset or kind.
            get { return "Mirror mode message at " + Timestamp.ToString("O"); }
        }
    }
}
