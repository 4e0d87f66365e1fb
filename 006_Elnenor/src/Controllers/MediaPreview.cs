using System;
using System.Collections.Generic;
using Data;
using Elnenor.Player;
using Elnenor.Player.Engine.Playlist;
using Items;
using Playback.Engine;

namespace Controllers
{
    /// <summary>
    /// The roles an audio output device plays.
    /// </summary>
    internal enum AudioDeviceRoles
    {
        Program,
        Preview
    }

    /// <summary>
    /// The audio output roles a player's sound goes to.
    /// </summary>
    internal class AudioDeviceFactory
    {
        private readonly List<AudioDeviceRoles> roles = new List<AudioDeviceRoles>();

        public IList<AudioDeviceRoles> Roles
        {
            get { return roles; }
        }

        public void AddDeviceRole(AudioDeviceRoles role)
        {
            if (!roles.Contains(role))
                roles.Add(role);
        }
    }

    /// <summary>
    /// The clip previewed on the side of the playlist: the playback controller's preview engine,
    /// played by the controller's clock. Its events come from that engine, or, for the stop mark,
    /// from the controller, on the thread that keeps time.
    /// </summary>
    internal class MediaPreview
    {
        private readonly PlaybackController controller;
        private readonly IPlaybackEngine engine;

        public MediaPreview(PlaybackController controller)
        {
            this.controller = controller;
            engine = controller.GetPreviewEngine();
            controller.PreviewCurrentMediaStopMarkReached += (sender, position) => PreviewCurrentMediaStopMarkReached?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler PreviewCurrentMediaStopMarkReached;

        public event PositionChangedEventHandler PreviewPlayingPositionChanged
        {
            add { engine.CurrentPositionChanged += value; }
            remove { engine.CurrentPositionChanged -= value; }
        }

        public event PlaybackStateChangedHandler PreviewPlayingStateChanged
        {
            add { engine.PlaybackStateChanged += value; }
            remove { engine.PlaybackStateChanged -= value; }
        }

        public event ClipChangedEventHandler PreviewedMediaItemChanged
        {
            add { engine.CurrentClipChanged += value; }
            remove { engine.CurrentClipChanged -= value; }
        }

        public AudioDeviceFactory AudioFactory { get; } = new AudioDeviceFactory();

        public PlaylistClip PreviewedMediaItem
        {
            get { return controller.PreviewedMediaItem; }
        }

        /// <summary>
        /// The item the previewed clip came from.
        /// </summary>
        public PlaylistClip SourceListItem
        {
            get { return controller.PreviewedMediaItem; }
        }

        public bool IsPreviewing
        {
            get { return controller.PreviewedMediaItem != null; }
        }

        public PlayerState PlaybackState
        {
            get { return controller.PreviewPlayingState; }
        }

        public TimeCode PreviewPlayingPosition
        {
            get { return controller.PreviewPlayingPosition; }
        }

        public TimeCode Position
        {
            get { return controller.PreviewPlayingPosition; }
            set { controller.PreviewGotoPosition(value); }
        }

        public TimeCode CueInPosition
        {
            get { return controller.PreviewCurrentCueInPos; }
            set { engine.SetInOut(value, engine.OutTime); }
        }

        public TimeCode CueOutPosition
        {
            get { return controller.PreviewCurrentCueOutPos; }
            set { engine.SetInOut(engine.InTime, value); }
        }

        public void Play()
        {
            controller.PreviewPlay();
        }

        public void Pause()
        {
            controller.PreviewPause();
        }

        public void Stop()
        {
            controller.PreviewStop();
        }

        /// <summary>
        /// Stops the preview, whatever it was doing.
        /// </summary>
        public void ForceStopped()
        {
            controller.PreviewStop();
        }

        /// <summary>
        /// The speed in percent of the normal rate; the pitch follows the speed.
        /// </summary>
        public void SetPlayFactor(double factor, bool keepPitch)
        {
            engine.PlaybackRate = factor / 100;
        }
    }
}
