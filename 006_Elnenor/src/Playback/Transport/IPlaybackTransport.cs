/*
 * Declares a disposable transport for one clip. It exposes the position and time codes for
 * elapsed, duration, remaining, in and out. It controls looping, rate, output format, mixer and
 * pause. Play, seek and stop each return a FrameSource. Position and status changes are raised as
 * events, and GetStatus returns an IPlaybackMonitor.
 */
using System;
using Elnenor.Player;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Frames;
using Playback.Monitoring;
using Video.Formats;

namespace Playback.Transport
{
    internal interface IPlaybackTransport : IDisposable
    {
        event EventHandler PositionChanged;

        event EventHandler StatusChanged;

        TimeCode GetPosition();

        TimeCode ElapsedTime { get; }

        TimeCode ClipDuration { get; }

        TimeCode RemainingTime { get; }

        TimeCode InTime { get; }

        TimeCode OutTime { get; }

        bool GrowingFile { get; }

        bool Loop { get; set; }

        bool IsPlaying { get; }

        bool IsDisposed { get; }

        double PlaybackRate { get; set; }

        IVideoFormat OutputVideoFormat { get; set; }

        AudioMixerSettings MixerSettings { get; set; }

        bool IsPaused { get; set; }

        /// <summary>
        /// Sets the in and out points together in one call.
        /// </summary>
        void SetInOut(TimeCode inTime, TimeCode outTime);

        FrameSource Play();

        FrameSource SeekTo(TimeCode position);

        FrameSource Stop();

        IPlaybackMonitor GetStatus();

        void Reset();
    }
}
