using System;
using Elnenor.Player;

namespace Playback
{
    /// <summary>
    /// Raised with the position of the frame a clip has played.
    /// </summary>
    internal class FramePlayedEventArgs : EventArgs
    {
        public FramePlayedEventArgs(TimeCode position)
        {
            Position = position;
        }

        public TimeCode Position { get; }
    }
}
