using System;

namespace Elnenor.Player.UI
{
    /// <summary>
    /// A request to edit a clip: the clip, whether to play it at once, and the frame to start at.
    /// </summary>
    internal class ClipEditRequest
    {
        public ClipEditRequest(Guid clipId, bool play, int startFrame, bool loop)
        {
            ClipId = clipId;
            Play = play;
            StartFrame = startFrame;
            Loop = loop;
        }

        public Guid ClipId { get; }

        public bool Play { get; }

        public int StartFrame { get; }

        public bool Loop { get; }
    }
}
