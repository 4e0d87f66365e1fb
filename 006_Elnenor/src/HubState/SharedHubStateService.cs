using System;
using System.ComponentModel;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Infrastructure;
using Elnenor.Player;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Logging;
using Elnenor.Player.Project;
using Elnenor.Player.RemoteControl.WebAPI;
using Elnenor.Player.RemoteControl.WebAPI.Hubs;
using Elnenor.Player.Services;
using App.Timestamps;
using Data;
using Items;
using Media.Sources;
using Net;
using ProjectDetailViews;
using ProjectOutput;

namespace HubState
{
    /// <summary>
    /// This class gets some dependencies from the execution context (injected over the constructor) and subscribes a number of events.
    /// When New/Updated events for several objects are fired, the method raiseEvent is called, which in turn executes SignalR events to notify the
    /// remote clients.
    /// </summary>
    internal class SharedHubStateService : ISharedHubState, IDisposable
    {

        #region - Private Attributes -

        private ILogger log;

        private readonly IConnectionManager _connectionManager;

        private readonly PlayerEventSources _projectManager;
        private readonly PlaybackController _playbackController;
        private readonly PlayerEventSources _playlistEventHub;

        #endregion

        #region - Constructors and Destructors -

        /// <summary>
        /// Both PlayerEventSources arguments may be the same object. Project events are taken from
        /// the first one and all other events from the second.
        /// </summary>
        public SharedHubStateService(IConnectionManager objConnectionManager, PlayerEventSources objProjectManager, PlaybackController objPlaybackController, PlayerEventSources playlistEventHub)
        {
            // Initialize the Attributes.
            _connectionManager = objConnectionManager;
            _projectManager = objProjectManager;
            _playbackController = objPlaybackController;
            _playlistEventHub = playlistEventHub;

            // Subscribe the events.
            _projectManager.EvtProjectOpened += onProjectOpened;
            _projectManager.EvtProjectClosed += onProjectClosed;

            // Playlist Events.
            _playlistEventHub.PlaylistEvents.RundownUpdated += onRundownUpdated;
            _playlistEventHub.PlaylistEvents.RundownSelected += onRundownSelected;
            _playlistEventHub.PlaylistEvents.RundownModulesChanged += onRundownModulesChanged;

            // Shotbox and Shotitems.
            _playlistEventHub.ShotboxEvents.ShotboxChanged += onShotboxChanged;
            _playlistEventHub.ShotboxEvents.ShotItemChanged += onShotItemChanged;
            _playlistEventHub.ShotboxEvents.ShotItemSelectedChanged += onShotItemSelectionChanged;

            // Player
            _playlistEventHub.PlayerState.StateChanged += onPlayerStateChanged;

            _playlistEventHub.PositionCounter.TimeCodeDisplayChanged += onTimeCodeDisplayChanged;
            _playlistEventHub.PositionCounter.PlayedClipChanged += onPlayedClipChanged;
            _playlistEventHub.PositionCounter.RemainingTimeChanged += onRemainingTimeChanged;

            //-------------------
            // Project Paramters
            _playlistEventHub.GlobalModules.ModulesChanged += onGlobalModulesChanged;
            _playlistEventHub.GlobalModules.OnTextToSpeechHashTableChanged += onTextToSpeechHashTableChanged;
        }

        /// <summary>
        /// Every handler added in the constructor must be removed here using the same method.
        /// Otherwise the event sources keep this instance alive and it keeps broadcasting.
        /// </summary>
        public void Dispose()
        {
            // Un-subscribe the events.
            _projectManager.EvtProjectOpened -= onProjectOpened;
            _projectManager.EvtProjectClosed -= onProjectClosed;

            // Playlist Events.
            _playlistEventHub.PlaylistEvents.RundownUpdated -= onRundownUpdated;
            _playlistEventHub.PlaylistEvents.RundownSelected -= onRundownSelected;
            _playlistEventHub.PlaylistEvents.RundownModulesChanged -= onRundownModulesChanged;

            // Shotbox events.
            _playlistEventHub.ShotboxEvents.ShotItemChanged -= onShotItemChanged;
            _playlistEventHub.ShotboxEvents.ShotboxChanged -= onShotboxChanged;
            _playlistEventHub.ShotboxEvents.ShotItemSelectedChanged -= onShotItemSelectionChanged;

            // Player
            _playlistEventHub.PlayerState.StateChanged -= onPlayerStateChanged;

            _playlistEventHub.PositionCounter.TimeCodeDisplayChanged -= onTimeCodeDisplayChanged;
            _playlistEventHub.PositionCounter.PlayedClipChanged -= onPlayedClipChanged;
            _playlistEventHub.PositionCounter.RemainingTimeChanged -= onRemainingTimeChanged;

            //-------------------
            // Engine Parameters
            _playlistEventHub.GlobalModules.ModulesChanged -= onGlobalModulesChanged;
            _playlistEventHub.GlobalModules.OnTextToSpeechHashTableChanged -= onTextToSpeechHashTableChanged;
        }

        #endregion

        #region - Event Handlers (Implementation) -

        /// <summary>
        /// Method that handles the event raised when a project is opened.
        /// </summary>
        /// <param name="obj"></param>
        private void onProjectOpened(ItemCounter obj)
        {
        }

        /// <summary>
        /// Method that handles the event raised when a project is closed.
        /// </summary>
        /// <param name="obj"></param>
        private void onProjectClosed(IndexedItem obj)
        {
        }

        /// <summary>
        /// Method that handles the event raised when a project changes.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="obj"></param>
        private void onProjectChanged(object Sender, PlayerProject obj)
        {
        }

        //------Playlist Events-------

        private void onGlobalModulesChanged(SourceAdapter obj)
        {
        }

        private void onTextToSpeechHashTableChanged(TimestampBase obj)
        {
        }

        /// <summary>
        /// Tells the controller that something at a Rundown changes,
        /// so that the clients can update the list.
        /// </summary>
        private void onRundownUpdated(object Sender, ProjectOutputItem obj)
        {  
            // The rundown is wrapped in PlaylistEventData. Clients filter on the event name.
            raiseEvent(APIConstants.EVENT_PLAYLIST_UPDATED, new PlaylistEventData(obj));
        }

        /// <summary>
        /// Tells the controller that a rundown has been selected.
        ///  At this moment the player updates automatically the selected clip
        /// </summary>
        private void onRundownSelected(object Sender, ProjectOutputItem obj)
        {
        }

        /// <summary>
        /// The rundown modules (parameters) has changed
        /// </summary>
        private void onRundownModulesChanged(object Sender, ProjectOutputItem obj)
        {
        }

        #endregion

        #region - Shotbox and Shotitems -

        private void onShotboxChanged(ProjectDetailView obj)
        {
            raiseEvent(APIConstants.EVENT_SHOTBOX_CONTENT_CHANGED, obj);
        }

        private void onShotItemChanged(FileClip obj)
        {
            raiseEvent(APIConstants.EVENT_SHOT_ITEM_CONTENT_CHANGED, obj);
        }

        private void onShotItemSelectionChanged(object Sender, EventArgs e)
        {
            // The EventArgs instance itself is sent as the event data.
            raiseEvent(APIConstants.EVENT_SHOT_ITEM_SELECTION_CHANGED, e);
        }

        #endregion

        #region - Player -

        private void onPlayerStateChanged(PlaybackController Sender, PlayerState e)
            => raiseEvent(APIConstants.EVENT_POSITION_COUNTER_STATE_CHANGED, e);
        #endregion

        #region - Player Counters -

        private void onTimeCodeDisplayChanged(PlaybackController Sender, TimeCode e)
            => raiseEvent(APIConstants.EVENT_POSITION_TIMECODE_DISPLAY_CHANGED, e);

        private void onPlayedClipChanged(PlaybackController Sender, PlaylistClip e)
            => raiseEvent(APIConstants.EVENT_POSITION_PLAYED_CLIP_CHANGED, e);

        /// <summary>
        /// The sender must be a TimeCode, or the cast throws InvalidCastException. The payload is
        /// built by SerializeTimeAndBool rather than sent as the object itself.
        /// </summary>
        private void onRemainingTimeChanged(object sender, PropertyChangedEventArgs e)
            => raiseEvent(APIConstants.EVENT_POSITION_REMAINING_TIME_CHANGED, WebAPIDataSerializationHelper.SerializeTimeAndBool((TimeCode)sender));
        #endregion

        /// <summary>
        /// Each call builds a new notification and sends it to all connected clients of
        /// PlayerEventsHub. There is no per-client filtering.
        /// </summary>
        private void raiseEvent(string eventName, object eventData)
        {
            NotificationEventInfo objEvent = new NotificationEventInfo(eventName, eventData);

            IHubContext objHubContext = GlobalHost.ConnectionManager.GetHubContext<PlayerEventsHub>();
            // notifyNewEvent is a dynamic call, so the name is not checked at compile time. It
            // must match the client-side handler name exactly.
            objHubContext.Clients.All.notifyNewEvent(objEvent);
        }
    }
}
