using Items;

namespace Playback.Cueing
{
    /// <summary>
    /// Raised by a cue player with the item now cued, null when none is.
    /// </summary>
    internal delegate void CueChangedHandler(ICuePlayer sender, PlaylistClip item);
}
