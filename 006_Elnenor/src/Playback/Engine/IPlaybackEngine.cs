/*
 * Declares the player engine: it loads a PlaylistClip, exposes the current clip, position,
 * duration, in and out points, state, rate, preview and a timecode converter, and offers transport
 * actions such as play, pause, seek, frame steps and jumps to clip start or end. Changes are
 * signalled both through INotifyPropertyChanged and through separate events for clip, position,
 * playback state and vumeter data.
 */
using System.ComponentModel;
using Items;
using Media;
using Elnenor.Player;
using Video.Output;

namespace Playback.Engine
{
    /// <summary>
    /// Represents a playback engine.
    /// </summary>
    internal interface IPlaybackEngine : INotifyPropertyChanged
    {
        PlaylistClip CurrentClip { get; }

        TimeCode CurrentPosition { get; }

        TimeCode Duration { get; }

        TimeCode InTime { get; }

        TimeCode OutTime { get; }

        Elnenor.Player.Engine.Playlist.PlayerState PlaybackState { get; }

        /// <summary>
        /// PlaybackRate is the only settable property of this interface.
        /// </summary>
        double PlaybackRate { get; set; }

        IVideoPreview Preview { get; }

        ITimeCodeConverter TimeCalculator { get; }

        bool GrowingFile { get; }

        event ClipChangedEventHandler CurrentClipChanged;

        event PositionChangedEventHandler CurrentPositionChanged;

        event PlaybackStateChangedHandler PlaybackStateChanged;

        event VumeterDataHandler VumeterData;

        void Close();

        void GoToClipEnd();

        void GoToClipStart();

        void NextFrame();

        void Pause();

        void Play();

        void PreviousFrame();

        void Reset();

        void Seek(TimeCode position);

        void Stop();

        void Load(PlaylistClip item);

        void SetInOut(TimeCode inTime, TimeCode outTime);

        void UpdateMixerSettings(Elnenor.Player.Engine.Audio.AudioMixerSettings settings);
    }
}
