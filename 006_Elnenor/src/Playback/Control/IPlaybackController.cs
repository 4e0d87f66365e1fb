/*
 * Declares a disposable playback controller that is started and stopped, with add/remove method
 * pairs for finished, position-change and clip-change handlers; the last two take a
 * PlaybackEventHandler.
 */
using System;

namespace Playback.Control
{
    /// <summary>
    /// Represents a playback controller.
    /// </summary>
    internal interface IPlaybackController : IDisposable
    {
        void AddFinished(EventHandler handler);

        void RemoveFinished(EventHandler handler);

        void AddPositionChanged(PlaybackEventHandler handler);

        void RemovePositionChanged(PlaybackEventHandler handler);

        void AddClipChanged(PlaybackEventHandler handler);

        void RemoveClipChanged(PlaybackEventHandler handler);

        void Start();

        void Stop();
    }
}
