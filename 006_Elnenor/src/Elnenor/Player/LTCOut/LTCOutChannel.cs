using Data;
using Elnenor.Player.Engine.Playlist;

namespace Elnenor.Player.LTCOut
{
    /// <summary>
    /// The LTC output of a playback controller. Each timecode the controller plays is turned into
    /// the time TimeType asks for (the clip's own timecode, or the time played or remaining in the
    /// clip or the playlist) and set on the renderer, if one is attached. StrikeOut stops the
    /// output until a renderer is attached again.
    /// </summary>
    internal class LTCOutChannel
    {
        private readonly PlaybackController controller;

        public LTCOutChannel(PlaybackController controller)
        {
            this.controller = controller;
        }

        public LTCOutTimeType TimeType { get; set; } = LTCOutTimeType.UseFps;

        public LTCRenderer Renderer { get; set; }

        /// <summary>
        /// The timecode last sent, null when none is.
        /// </summary>
        public TimeCode Current { get; private set; }

        public PlayerState State { get; private set; }

        public void TimeCodeOut(TimeCode timeCode)
        {
            TimeCode sent;
            switch (TimeType)
            {
                case LTCOutTimeType.PlaylistPlayedDuration:
                    sent = controller.PlaylistPosition;
                    break;
                case LTCOutTimeType.PlaylistRemainingDuration:
                    sent = controller.PlaylistDuration - controller.PlaylistPosition;
                    break;
                case LTCOutTimeType.ClipPlayedDuration:
                    sent = controller.CurrentPosition - controller.CurrentCueInPos;
                    break;
                case LTCOutTimeType.ClipRemainingDuration:
                    sent = controller.CurrentCueOutPos - controller.CurrentPosition;
                    break;
                default:
                    sent = timeCode;
                    break;
            }
            Current = sent;
            if (Renderer != null)
                Renderer.TimeCode = sent;
        }

        public void StateChange(PlayerState state)
        {
            State = state;
        }

        public void StrikeOut()
        {
            Renderer = null;
            Current = null;
        }
    }
}
