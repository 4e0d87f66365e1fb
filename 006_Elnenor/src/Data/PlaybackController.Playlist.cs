using Elnenor.Player;
using Elnenor.Player.Engine.Playlist;
using Items;
using Playback.Engine;

namespace Data
{
    /// <summary>
    /// The controller as the playlist view model's playlist manager: its items by position, the
    /// current one, the lengths, and the cue points of the current item.
    /// </summary>
    internal partial class PlaybackController
    {
        public PlaylistClip this[int index]
        {
            get { return items[index]; }
        }

        public PlaylistClip CurrentMediaItem
        {
            get { return CurrentClip; }
        }

        public PlayerState PlayerState
        {
            get { return PlaylistState; }
        }

        public TimeCode TotalDuration
        {
            get { return PlaylistDuration; }
        }

        /// <summary>
        /// The playlist has no outros: the same as TotalDuration.
        /// </summary>
        public TimeCode TotalDurationWithOutros
        {
            get { return PlaylistDuration; }
        }

        /// <summary>
        /// Moves the current item's in point; nothing without a current item.
        /// </summary>
        public void SetCueIn(TimeCode position)
        {
            if (CurrentClip == null)
                return;
            CurrentClip.SetRange(position, CurrentClip.OutTime);
            program.SetInOut(CurrentClip.InTime, CurrentClip.OutTime);
            CurrentCuePositionUsedChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public void SetCueOut(TimeCode position)
        {
            if (CurrentClip == null)
                return;
            CurrentClip.SetRange(CurrentClip.InTime, position);
            program.SetInOut(CurrentClip.InTime, CurrentClip.OutTime);
            CurrentCuePositionUsedChanged?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// The engine that plays the previewed clip.
        /// </summary>
        public IPlaybackEngine GetPreviewEngine()
        {
            return preview;
        }
    }
}
