using System;
using Elnenor.Player;

namespace Playback.Monitoring
{
    /// <summary>
    /// Represents a playback monitor.
    /// </summary>
    internal interface IPlaybackMonitor
    {
        /// <summary>
        /// Each Add method has a matching Remove method for detaching the handler.
        /// </summary>
        void AddStarted(EventHandler handler);

        void RemoveStarted(EventHandler handler);

        void AddStopped(EventHandler handler);

        void RemoveStopped(EventHandler handler);

        TimeCode GetPosition();

        event EventHandler Stopped;

        event EventHandler Finished;

        /// <summary>
        /// The LTC timecode read from the played media.
        /// </summary>
        TimeCode GetLtcTimeCode();

        /// <summary>
        /// The timecode of the media's first frame.
        /// </summary>
        TimeCode GetStartTimeCode();

        /// <summary>
        /// True when the monitored media is still being written.
        /// </summary>
        bool GrowingFile { get; }

        /// <summary>
        /// Loop can be switched while playback is running.
        /// </summary>
        bool Loop { get; set; }
    }
}
