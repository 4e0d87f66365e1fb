using System;
using System.ComponentModel;
using App.Timestamps;
using Data;
using Elnenor.Player;
using Elnenor.Player.Engine.Playlist;
using Items;
using Media.Sources;
using Net;
using ProjectDetailViews;
using ProjectOutput;

namespace HubState
{
    /// <summary>
    /// The Player's events the hub state service forwards to the remote clients, in the groups it
    /// reads them by: the player's state and position counter follow the playback controller; the
    /// project, playlist, shotbox and module groups are raised by whoever changes those.
    /// </summary>
    internal class PlayerEventSources
    {
        public PlayerEventSources(PlaybackController controller)
        {
            controller.PlaylistStateChanged += (sender, state) => PlayerState.RaiseStateChanged(sender, state);
            controller.TimeCodeDisplayChanged += (sender, time) => PositionCounter.RaiseTimeCodeDisplayChanged(sender, time);
            controller.PlayedClipChanged += (sender, clip) => PositionCounter.RaisePlayedClipChanged(sender, clip);
        }

        /// <summary>
        /// The playlist group follows the project's rundowns as well: each one added or removed.
        /// </summary>
        public PlayerEventSources(PlaybackController controller, IProjectManager projects) : this(controller)
        {
            projects.AddRundownChanged((sender, rundown) => PlaylistEvents.RaiseRundownUpdated(sender, (ProjectOutputItem)rundown));
        }

        public event Action<ItemCounter> EvtProjectOpened;

        public event Action<IndexedItem> EvtProjectClosed;

        public PlaylistEventGroup PlaylistEvents { get; } = new PlaylistEventGroup();

        public ShotboxEventGroup ShotboxEvents { get; } = new ShotboxEventGroup();

        public PlayerStateGroup PlayerState { get; } = new PlayerStateGroup();

        public PositionCounterGroup PositionCounter { get; } = new PositionCounterGroup();

        public GlobalModuleGroup GlobalModules { get; } = new GlobalModuleGroup();

        internal class PlaylistEventGroup
        {
            public event EventHandler<ProjectOutputItem> RundownUpdated;

            public event EventHandler<ProjectOutputItem> RundownSelected;

            public event EventHandler<ProjectOutputItem> RundownModulesChanged;

            internal void RaiseRundownUpdated(object sender, ProjectOutputItem rundown)
            {
                RundownUpdated?.Invoke(sender, rundown);
            }
        }

        internal class ShotboxEventGroup
        {
            public event Action<ProjectDetailView> ShotboxChanged;

            public event Action<FileClip> ShotItemChanged;

            public event EventHandler ShotItemSelectedChanged;
        }

        internal class PlayerStateGroup
        {
            public event PlaybackControllerEventHandler<PlayerState> StateChanged;

            internal void RaiseStateChanged(PlaybackController sender, PlayerState state)
            {
                StateChanged?.Invoke(sender, state);
            }
        }

        internal class PositionCounterGroup
        {
            public event PlaybackControllerEventHandler<TimeCode> TimeCodeDisplayChanged;

            public event PlaybackControllerEventHandler<PlaylistClip> PlayedClipChanged;

            /// <summary>
            /// The sender is the time remaining (a TimeCode).
            /// </summary>
            public event PropertyChangedEventHandler RemainingTimeChanged;

            internal void RaiseTimeCodeDisplayChanged(PlaybackController sender, TimeCode time)
            {
                TimeCodeDisplayChanged?.Invoke(sender, time);
            }

            internal void RaisePlayedClipChanged(PlaybackController sender, PlaylistClip clip)
            {
                PlayedClipChanged?.Invoke(sender, clip);
                RemainingTimeChanged?.Invoke(sender.PlaylistDuration - sender.PlaylistPosition, new PropertyChangedEventArgs("RemainingTime"));
            }
        }

        internal class GlobalModuleGroup
        {
            public event Action<SourceAdapter> ModulesChanged;

            public event Action<TimestampBase> OnTextToSpeechHashTableChanged;
        }
    }
}

namespace Media.Sources
{
    /// <summary>
    /// A source of the project's global modules, as their change event carries it.
    /// </summary>
    internal class SourceAdapter
    {
    }
}
