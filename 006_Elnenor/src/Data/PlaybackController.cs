using System;
using System.Collections.Generic;
using System.Threading;
using Elnenor.Player;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.LTCOut;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;
using Items;
using Playback.Engine;

namespace Data
{
    internal delegate void PlaybackControllerEventHandler<T>(PlaybackController sender, T e);

    /// <summary>
    /// The playout of one playlist: the transport that the UI, the as-run log, the hub state and
    /// the LTC output follow. It plays the items one after another on the program engine, a clip
    /// previewed on the side on the preview engine, and keeps time for both: while one plays,
    /// its next frame is shown every frame period of the playing clip (speed factor 100 is one
    /// frame a period). A remote rate may go faster, up to 128 times, or back, down to 64 times:
    /// played back, the clip halts, paused, at its in point.
    /// When a clip reaches its out point its PlaybackAction decides: Play goes on to the next
    /// item, Loop plays the clip again, PauseAtFirstFrame and PauseAtLastFrame pause there,
    /// BackToThumbnail and Black stop at the in point. After the last item PlaylistEndOperation
    /// decides: None stops, Loop plays again from the first item, PauseAtFirstClip pauses on the
    /// first item, PauseAtTheLastFrame pauses on the last frame. An item whose file does not open
    /// is passed over. Events are raised on the thread that keeps time, or on the caller's.
    /// </summary>
    internal partial class PlaybackController : IDisposable, IPlaybackEngineProvider
    {
        /// <summary>
        /// The transports play between 0 and twice the normal rate.
        /// </summary>
        public const double MaxSpeedFactor = 200;

        /// <summary>
        /// The fastest a remote rate plays, forward and back: 128 and 64 times the normal rate.
        /// </summary>
        public const double MaxForwardFactor = 12800, MaxReverseFactor = -6400;

        private static readonly ILogger logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(PlaybackController));

        private readonly List<PlaylistClip> items = new List<PlaylistClip>();
        private readonly PlaybackEngine program = new PlaybackEngine();
        private readonly PlaybackEngine preview = new PlaybackEngine();
        private readonly Timer clock;
        private int ticking;
        private int transportCommands;
        private bool clockRunning;
        private int currentIndex = -1;
        private double speedFactor = 100;
        private double targetSpeedFactor = 100;
        private double speedStep;
        private double frameCredit;

        public event PlaybackControllerEventHandler<TimeCode> PlaylistPositionChanged;

        /// <summary>
        /// The playing clip's timecode, frame by frame.
        /// </summary>
        public event PlaybackControllerEventHandler<TimeCode> TimeCodeDisplayChanged;

        public event PlaybackControllerEventHandler<PlayerState> PlaylistStateChanged;

        public event PlaybackControllerEventHandler<PlaylistClip> PlayedClipChanged;

        public event EventHandler CurrentMediaChanged;

        public event EventHandler CurrentCuePositionUsedChanged;

        public event PlaybackControllerEventHandler<TimeCode> PreviewPlayingPositionChanged;

        public event PlaybackControllerEventHandler<PlayerState> PreviewPlayingStateChanged;

        public event PlaybackControllerEventHandler<PlaylistClip> PreviewedMediaItemChanged;

        public event PlaybackControllerEventHandler<TimeCode> PreviewCurrentMediaStopMarkReached;

        public PlaybackController()
        {
            LTCOut = new LTCOutChannel(this);
            clock = new Timer(Tick, null, Timeout.Infinite, Timeout.Infinite);
            program.CurrentPositionChanged += (engine, position) =>
            {
                // The outputs (LTC) follow the frame before the windows do.
                TimeCodeDisplayChanged?.Invoke(this, position);
                PlaylistPositionChanged?.Invoke(this, PlaylistPosition);
            };
            program.PlaybackStateChanged += (engine, state) => PlaylistStateChanged?.Invoke(this, state);
            program.CurrentPositionChanged += (engine, position) => OnProgramPositionChanged(position);
            program.PlaybackStateChanged += (engine, state) => OnProgramStateChanged(state);
            program.CurrentClipChanged += (engine, clip) =>
            {
                CurrentMediaChanged?.Invoke(this, EventArgs.Empty);
                CurrentCuePositionUsedChanged?.Invoke(this, EventArgs.Empty);
                PlayedClipChanged?.Invoke(this, clip);
            };
            preview.CurrentPositionChanged += (engine, position) => PreviewPlayingPositionChanged?.Invoke(this, position);
            preview.PlaybackStateChanged += (engine, state) => PreviewPlayingStateChanged?.Invoke(this, state);
            preview.CurrentClipChanged += (engine, clip) => PreviewedMediaItemChanged?.Invoke(this, clip);
        }

        /// <summary>
        /// The playlist, in playing order.
        /// </summary>
        public List<PlaylistClip> Items
        {
            get { return items; }
        }

        public PlaylistEndOperationType PlaylistEndOperation { get; set; }

        /// <summary>
        /// The index of the item on the program engine, -1 before one is cued.
        /// </summary>
        public int CurrentIndex
        {
            get { return currentIndex; }
        }

        public PlaylistClip CurrentClip
        {
            get { return program.CurrentClip; }
        }

        public PlayerState PlaylistState
        {
            get { return program.PlaybackState; }
        }

        /// <summary>
        /// The playing clip's position (its timecode).
        /// </summary>
        public TimeCode CurrentPosition
        {
            get { return program.CurrentPosition; }
        }

        public TimeCode CurrentCueInPos
        {
            get { return program.InTime; }
        }

        public TimeCode CurrentCueOutPos
        {
            get { return program.OutTime; }
        }

        /// <summary>
        /// The time played since the start of the playlist: the lengths of the items before the
        /// current one, and the part of the current one played.
        /// </summary>
        public TimeCode PlaylistPosition
        {
            get
            {
                TimeCode played = TimeCode.Zero;
                lock (items)
                    for (int i = 0; i < currentIndex && i < items.Count; i++)
                        played += items[i].Duration;
                return currentIndex < 0 ? played : played + (program.CurrentPosition - program.InTime);
            }
        }

        /// <summary>
        /// The lengths of the items; an item not yet opened counts as long as it is known to be.
        /// </summary>
        public TimeCode PlaylistDuration
        {
            get
            {
                TimeCode total = TimeCode.Zero;
                lock (items)
                    foreach (var item in items)
                        total += item.Duration;
                return total;
            }
        }

        /// <summary>
        /// The playlist holds clips only, no commercial breaks.
        /// </summary>
        public bool IsCommercialBreak
        {
            get { return false; }
        }

        /// <summary>
        /// The speed in percent of the normal rate.
        /// </summary>
        public double SpeedFactor
        {
            get { return speedFactor; }
        }

        public LTCOutChannel LTCOut { get; }

        public PlaylistClip PreviewedMediaItem
        {
            get { return preview.CurrentClip; }
            set { preview.Load(value); }
        }

        public PlayerState PreviewPlayingState
        {
            get { return preview.PlaybackState; }
        }

        public TimeCode PreviewPlayingPosition
        {
            get { return preview.CurrentPosition; }
        }

        public TimeCode PreviewCurrentCueInPos
        {
            get { return preview.InTime; }
        }

        public TimeCode PreviewCurrentCueOutPos
        {
            get { return preview.OutTime; }
        }

        public IPlaybackEngine GetPlaybackEngine()
        {
            return program;
        }

        /// <summary>
        /// Loads the item onto the program engine, stopped at its in point. False when there is no
        /// such item or its file does not open.
        /// </summary>
        public bool Cue(int index)
        {
            if (index < 0 || index >= items.Count)
                return false;
            currentIndex = index;
            program.Load(items[index]);
            return program.PlaybackState != PlayerState.NotReady;
        }

        /// <summary>
        /// The clips become the playlist, swapped under the lock the clock reads it with; the
        /// index follows the item on the program engine, -1 when the playlist no longer holds it.
        /// </summary>
        public void SetItems(IEnumerable<PlaylistClip> clips)
        {
            var current = CurrentClip;
            lock (items)
            {
                items.Clear();
                items.AddRange(clips);
                currentIndex = items.IndexOf(current);
            }
        }

        /// <summary>
        /// Plays from where the program engine is; with nothing of the playlist cued (none yet, or
        /// a clip the swapped playlist no longer holds, stopped), from the first item that opens.
        /// </summary>
        public void Play()
        {
            if ((program.PlaybackState == PlayerState.NotReady || currentIndex < 0 && program.PlaybackState != PlayerState.Playing)
                && !CueFrom(Math.Max(currentIndex, 0)))
                return;
            program.Play();
            StartClock();
        }

        public void Pause()
        {
            Interlocked.Increment(ref transportCommands);
            program.Pause();
        }

        /// <summary>
        /// Stops and goes back to the current item's in point.
        /// </summary>
        public void Stop()
        {
            Interlocked.Increment(ref transportCommands);
            program.Stop();
        }

        /// <summary>
        /// Shows the frame at the position within the current clip; playing goes on from there.
        /// </summary>
        public void GotoPosition(TimeCode position)
        {
            program.Seek(position);
        }

        /// <summary>
        /// Goes to the next item, keeping on playing when playing. False after the last item.
        /// </summary>
        public bool Next()
        {
            return Step(currentIndex + 1, 1);
        }

        public bool Previous()
        {
            return Step(currentIndex - 1, -1);
        }

        public bool CanSetSpeedFactor(double factor)
        {
            return program.PlaybackState != PlayerState.NotReady && factor != 0 && factor >= MaxReverseFactor && factor <= MaxForwardFactor;
        }

        /// <summary>
        /// Moves the speed to the factor in equal steps over the given milliseconds.
        /// </summary>
        public void GradualSetCurrentMediaSpeedFactor(double factor, int milliseconds)
        {
            if (!CanSetSpeedFactor(factor))
                return;
            targetSpeedFactor = factor;
            int ticks = Math.Max(1, (int)(milliseconds / FramePeriod(program)));
            speedStep = (factor - speedFactor) / ticks;
            if (milliseconds <= 0)
                SetSpeed(factor);
        }

        public void PreviewPlay()
        {
            preview.Play();
            StartClock();
        }

        public void PreviewPause()
        {
            preview.Pause();
        }

        public void PreviewStop()
        {
            preview.Stop();
        }

        public void PreviewGotoPosition(TimeCode position)
        {
            preview.Seek(position);
        }

        public void Dispose()
        {
            clock.Dispose();
            LTCOut.StrikeOut();
            program.Close();
            preview.Close();
        }

        private bool CueFrom(int index)
        {
            for (int i = index; i < items.Count; i++)
                if (Cue(i))
                    return true;
            return false;
        }

        private bool Step(int index, int direction)
        {
            bool playing = program.PlaybackState == PlayerState.Playing;
            // A pause or stop that comes while the next item loads is kept: loading resets the state.
            int commands = transportCommands;
            for (int i = index; i >= 0 && i < items.Count; i += direction)
            {
                if (!Cue(i))
                    continue;
                if (playing && commands == transportCommands)
                    program.Play();
                return true;
            }
            return false;
        }

        private void SetSpeed(double factor)
        {
            speedFactor = factor;
            speedStep = 0;
            program.PlaybackRate = factor / 100;
        }

        private static double FramePeriod(PlaybackEngine engine)
        {
            return 1000 / engine.CurrentPosition.FrameRate;
        }

        private void StartClock()
        {
            if (clockRunning)
                return;
            clockRunning = true;
            int period = (int)Math.Round(FramePeriod(program.PlaybackState == PlayerState.Playing ? program : preview));
            clock.Change(period, period);
        }

        private void Tick(object state)
        {
            // A slow frame makes the next tick wait its turn instead of running beside it.
            if (Interlocked.Exchange(ref ticking, 1) == 1)
                return;
            try
            {
                if (program.PlaybackState == PlayerState.Playing)
                    AdvanceProgram();
                if (preview.PlaybackState == PlayerState.Playing)
                    AdvancePreview();
                if (program.PlaybackState != PlayerState.Playing && preview.PlaybackState != PlayerState.Playing)
                {
                    clockRunning = false;
                    clock.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                // A frame that cannot be shown pauses the playback instead of ending the Player;
                // the next tick stops the clock.
                logger.Error("Playback paused", ex);
                program.Pause();
                preview.Pause();
            }
            finally
            {
                ticking = 0;
            }
        }

        private void AdvanceProgram()
        {
            if (speedStep != 0)
            {
                double factor = speedFactor + speedStep;
                if (speedStep > 0 ? factor >= targetSpeedFactor : factor <= targetSpeedFactor)
                    SetSpeed(targetSpeedFactor);
                else
                {
                    speedFactor = factor;
                    program.PlaybackRate = factor / 100;
                }
            }
            frameCredit += speedFactor / 100;
            int frames = (int)frameCredit;
            frameCredit -= frames;
            if (frames == 0)
                return;
            TimeCode next = program.CurrentPosition + new TimeCode((long)frames);
            if (program.PlaybackState != PlayerState.Playing)
                return;
            if (next <= program.InTime && frames < 0)
            {
                program.GoToClipStart();
                program.Pause();
            }
            else if (next < program.OutTime)
                program.Seek(next);
            else
                ClipEnded();
        }

        private void AdvancePreview()
        {
            TimeCode next = preview.CurrentPosition + new TimeCode(1L);
            if (next < preview.OutTime)
            {
                preview.Seek(next);
                return;
            }
            preview.Pause();
            PreviewCurrentMediaStopMarkReached?.Invoke(this, preview.CurrentPosition);
        }

        private void ClipEnded()
        {
            switch (program.CurrentClip.PlaybackAction)
            {
                case ClipPlaybackAction.Loop:
                    program.GoToClipStart();
                    return;
                case ClipPlaybackAction.PauseAtFirstFrame:
                    program.GoToClipStart();
                    program.Pause();
                    return;
                case ClipPlaybackAction.PauseAtLastFrame:
                    program.GoToClipEnd();
                    program.Pause();
                    return;
                case ClipPlaybackAction.BackToThumbnail:
                case ClipPlaybackAction.Black:
                    program.Stop();
                    return;
            }
            if (Step(currentIndex + 1, 1))
                return;
            switch (PlaylistEndOperation)
            {
                case PlaylistEndOperationType.Loop:
                    if (CueFrom(0))
                        program.Play();
                    break;
                case PlaylistEndOperationType.PauseAtFirstClip:
                    if (CueFrom(0))
                    {
                        program.Play();
                        program.Pause();
                    }
                    break;
                case PlaylistEndOperationType.PauseAtTheLastFrame:
                    program.GoToClipEnd();
                    program.Pause();
                    break;
                default:
                    program.Stop();
                    break;
            }
        }
    }
}
