/*
 * Exposes a single clip file, opened by file name and card index, as an IPlaybackTransport that is
 * also disposable. Callers drive it through Play, SeekTo and Stop, and each of these returns a
 * FrameSource. Timing is read through TimeCode members for position, elapsed and remaining time,
 * duration, and the in and out points. Output video format, audio mixer settings, playback rate
 * and looping are settable properties. The transport interface's PositionChanged and StatusChanged
 * events are routed onto the class's own MediaChanged and PlaybackEnded events. A MatroxSource
 * field holds the source the player works with.
 */
namespace Media.Clips
{
    using System;
    using global::Playback.Transport;
    using global::Elnenor.Player;
    using global::Elnenor.Player.Engine.Audio;
    using global::Elnenor.Player.Frames;
    using global::Media.Matrox;
    using global::Media;
    using global::Video.Formats;
    using MFORMATSLib;
    using global::Playback.Monitoring;
    using System.Runtime.CompilerServices;

    internal class ClipPlayer : IPlaybackTransport, IDisposable
    {
        private string fileName;

        private TimeCode currentTime;

        private TimeCode clipDuration;

        private int sourceIndex;

        private TimeCode inTime;

        private TimeCode outTime;

        private TimeCode seekTime;

        private int audioChannelCount;

        private int frameIndex;

        private bool loop;

        private double playbackRate;

        private IVideoFormat outputVideoFormat;

        private AudioMixerSettings mixerSettings;

        private int vuMeterChannels;

        private bool vuMeterEnabled;

        private MatroxSource source;

        private ITimeCodeConverter timeCodeConverter;

        private bool isPaused, isPlaying;

        private bool growingFile;

        private EventHandler mediaChanged, playbackEnded;

        private bool isDisposed;

        public event EventHandler MediaChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {}
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {}
        }

        public event EventHandler PlaybackEnded
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {}
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {}
        }

        /// <summary>
        /// Subscriptions made through the interface's PositionChanged go through the add and remove
        /// accessors of MediaChanged, so both names share one subscription path. Unsubscribing only
        /// matches if the same delegate instance is passed back.
        /// </summary>
        event EventHandler IPlaybackTransport.PositionChanged
        {
            add { MediaChanged += value; }
            remove { MediaChanged -= value; }
        }

        /// <summary>
        /// StatusChanged subscriptions go through PlaybackEnded's accessors the same way, so a
        /// handler added under one name is removed only through that same path with the same
        /// delegate.
        /// </summary>
        event EventHandler IPlaybackTransport.StatusChanged
        {
            add { PlaybackEnded += value; }
            remove { PlaybackEnded -= value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TimeCode GetPosition()
        {
            return default;
        }

        public TimeCode ElapsedTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get
            {
                return default;
            }
        }

        /// <summary>
        /// The setter is private, so only code inside the player can change the duration that
        /// callers see.
        /// </summary>
        public TimeCode ClipDuration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get;
            [MethodImpl(MethodImplOptions.NoInlining)]private set;
        }

        public TimeCode RemainingTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get
            {
                return default;
            }
        }

        /// <summary>
        /// InTime and OutTime are get-only auto-properties, so they can be assigned only in a
        /// constructor. Their backing storage is separate from the inTime and outTime fields.
        /// </summary>
        public TimeCode InTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get;
        }

        public TimeCode OutTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get;
        }

        public double PlaybackRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get;
            [MethodImpl(MethodImplOptions.NoInlining)]set;
        }

        public IVideoFormat OutputVideoFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get;
            [MethodImpl(MethodImplOptions.NoInlining)]set;
        }

        public AudioMixerSettings MixerSettings
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get;
            [MethodImpl(MethodImplOptions.NoInlining)]set;
        }

        public bool IsPaused
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get
            {
                return true;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]set
            {}
        }

        public bool GrowingFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get
            {
                return true;
            }
        }

        public bool Loop
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get
            {
                return true;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]set
            {}
        }

        public bool IsPlaying
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get
            {
                return true;
            }
        }

        /// <summary>
        /// Being get-only, this can be assigned only in a constructor, and its storage is separate
        /// from the isDisposed field.
        /// </summary>
        public bool IsDisposed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get;
        }

        /// <summary>
        /// Takes the clip's file name and a card index, the same pair of arguments that
        /// MatroxSource.OpenSource and the native CreateSource accept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ClipPlayer(string fileName, int cardIndex)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyMixerSettings(AudioMixerSettings settings)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyProperties(IMFProps properties, string name)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IPlaybackMonitor GetStatus()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetInOut(TimeCode inPoint, TimeCode outPoint)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePlayState(bool playing)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FrameSource Play()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FrameSource SeekTo(TimeCode time)
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FrameSource Stop()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseSource()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFrame(FrameSource frame)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckDisposed()
        {}
    }
}
