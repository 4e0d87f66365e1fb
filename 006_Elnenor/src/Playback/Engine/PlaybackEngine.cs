using System.ComponentModel;
using App.Bootstrap;
using Elnenor.Player;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Frames;
using Items;
using Media;
using Playback.Transport;
using PlayoutBootstrap;
using Video.Formats;
using Video.Output;

namespace Playback.Engine
{
    /// <summary>
    /// Plays one clip through the transport the bootstrap opens for its file: the range from the
    /// clip's in point up to its out point (the end, not shown), each shown frame sent to the
    /// playout and its audio levels reported. Play, Pause and Stop only set the state; whoever
    /// keeps time calls NextFrame while it plays. Stop returns to the in point. Without a
    /// transport (no clip, or a file that does not open) the engine is NotReady.
    /// </summary>
    internal class PlaybackEngine : IPlaybackEngine
    {
        private IPlaybackTransport transport;
        private PlaylistClip clip;
        private TimeCode position = TimeCode.Zero;
        private TimeCode inTime = TimeCode.Zero;
        private TimeCode outTime = TimeCode.Zero;
        private TimeCode duration = TimeCode.Zero;
        private PlayerState state = PlayerState.NotReady;
        private double playbackRate = 1.0;

        public event PropertyChangedEventHandler PropertyChanged;

        public event ClipChangedEventHandler CurrentClipChanged;

        public event PositionChangedEventHandler CurrentPositionChanged;

        public event PlaybackStateChangedHandler PlaybackStateChanged;

        public event VumeterDataHandler VumeterData;

        public PlaylistClip CurrentClip
        {
            get { return clip; }
        }

        public TimeCode CurrentPosition
        {
            get { return position; }
        }

        /// <summary>
        /// The length of the clip's media.
        /// </summary>
        public TimeCode Duration
        {
            get { return duration; }
        }

        public TimeCode InTime
        {
            get { return inTime; }
        }

        public TimeCode OutTime
        {
            get { return outTime; }
        }

        public PlayerState PlaybackState
        {
            get { return state; }
        }

        public double PlaybackRate
        {
            get { return playbackRate; }
            set
            {
                playbackRate = value;
                if (transport != null)
                    transport.PlaybackRate = value;
            }
        }

        /// <summary>
        /// No preview window is attached.
        /// </summary>
        public IVideoPreview Preview
        {
            get { return null; }
        }

        public ITimeCodeConverter TimeCalculator
        {
            get { return null; }
        }

        public bool GrowingFile
        {
            get { return transport != null && transport.GrowingFile; }
        }

        /// <summary>
        /// Opens the clip's file and shows its in point, stopped. A clip of no length yet gets the
        /// length of its media.
        /// </summary>
        public void Load(PlaylistClip item)
        {
            Close();
            clip = item;
            if (item != null)
                transport = PlayerBootstrap.LoadSource(item.SourcePath);
            if (transport != null)
            {
                transport.OutputVideoFormat = VideoFormat.Pal;
                duration = transport.ClipDuration;
                if (item.Duration.IsEmpty())
                    item.SetRange(TimeCode.Zero, duration);
                transport.PlaybackRate = playbackRate;
                if (item.MixerSettings != null)
                    transport.MixerSettings = item.MixerSettings;
                SetInOut(item.InTime, item.OutTime);
            }
            CurrentClipChanged?.Invoke(this, item);
            OnPropertyChanged("CurrentClip");
            SetState(transport != null ? PlayerState.Stopped : PlayerState.NotReady);
            if (transport != null)
                Seek(inTime);
        }

        public void SetInOut(TimeCode inTime, TimeCode outTime)
        {
            this.inTime = inTime;
            this.outTime = outTime > inTime ? outTime : inTime + new TimeCode(1L);
            if (transport != null)
                transport.SetInOut(this.inTime, this.outTime - new TimeCode(1L));
        }

        public void Play()
        {
            if (transport != null)
                SetState(PlayerState.Playing);
        }

        public void Pause()
        {
            if (state == PlayerState.Playing)
                SetState(PlayerState.Paused);
        }

        public void Stop()
        {
            if (transport == null)
                return;
            SetState(PlayerState.Stopped);
            Seek(inTime);
        }

        /// <summary>
        /// Shows the frame at the position, kept within the in and out points.
        /// </summary>
        public void Seek(TimeCode target)
        {
            if (transport == null)
                return;
            TimeCode last = outTime - new TimeCode(1L);
            position = target < inTime ? inTime : target > last ? last : target;
            ShowFrame(transport.SeekTo(position));
            CurrentPositionChanged?.Invoke(this, position);
            OnPropertyChanged("CurrentPosition");
        }

        public void NextFrame()
        {
            Seek(position + new TimeCode(1L));
        }

        public void PreviousFrame()
        {
            Seek(position - new TimeCode(1L));
        }

        public void GoToClipStart()
        {
            Seek(inTime);
        }

        public void GoToClipEnd()
        {
            Seek(outTime);
        }

        /// <summary>
        /// Back to the clip's own range, stopped at its in point.
        /// </summary>
        public void Reset()
        {
            if (clip == null || transport == null)
                return;
            SetInOut(clip.InTime, clip.OutTime);
            Stop();
        }

        public void UpdateMixerSettings(AudioMixerSettings settings)
        {
            if (transport != null)
                transport.MixerSettings = settings;
        }

        public void Close()
        {
            if (transport != null)
                transport.Dispose();
            transport = null;
            clip = null;
            position = inTime = outTime = duration = TimeCode.Zero;
            SetState(PlayerState.NotReady);
        }

        private void ShowFrame(FrameSource frame)
        {
            if (frame == null)
                return;
            PlayoutContext.Dispatch(frame);
            VumeterData?.Invoke(this, frame.ReadVumeter());
            frame.Dispose();
        }

        private void SetState(PlayerState newState)
        {
            if (state == newState)
                return;
            state = newState;
            PlaybackStateChanged?.Invoke(this, newState);
            OnPropertyChanged("PlaybackState");
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
