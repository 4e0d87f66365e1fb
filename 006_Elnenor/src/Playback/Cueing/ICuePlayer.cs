/*
 * Declares a disposable player that cues one playlist clip, keeps a queue of further clips and
 * raises CueChanged. It controls rate, output format, mixer settings and pause. Seek, play and
 * stop each return a FrameSource.
 */
using System;
using Items;
using Elnenor.Player;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Frames;
using Video.Formats;

namespace Playback.Cueing
{
    internal interface ICuePlayer : IDisposable
    {
        event CueChangedHandler CueChanged;

        PlaylistClip CuedItem { get; }

        /// <summary>
        /// Write-only, so the auto-advance setting cannot be read back through this interface.
        /// </summary>
        bool AutoAdvance { set; }

        bool IsPlaying { get; }

        bool IsCued { get; }

        /// <summary>
        /// CurrentRate and RequestedRate are read-only, while PlaybackRate is the settable rate.
        /// </summary>
        double CurrentRate { get; }

        double RequestedRate { get; }

        double PlaybackRate { get; set; }

        IVideoFormat OutputVideoFormat { get; set; }

        AudioMixerSettings MixerSettings { get; set; }

        bool IsPaused { get; set; }

        void QueueItem(PlaylistClip item);

        void ClearQueue();

        void CueItem(PlaylistClip item);

        void UncueCuedItem();

        void Reset();

        FrameSource SeekTo(TimeCode position);

        FrameSource Play();

        FrameSource Stop();
    }
}
