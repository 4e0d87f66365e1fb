using Elnenor.Player;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Engine.Playlist;
using Items;

namespace Playback.Engine
{
    /// <summary>
    /// Raised by a playback engine when it loads another clip.
    /// </summary>
    internal delegate void ClipChangedEventHandler(IPlaybackEngine sender, PlaylistClip clip);

    /// <summary>
    /// Raised by a playback engine with the position of the frame it shows.
    /// </summary>
    internal delegate void PositionChangedEventHandler(IPlaybackEngine sender, TimeCode position);

    internal delegate void PlaybackStateChangedHandler(IPlaybackEngine sender, PlayerState state);

    /// <summary>
    /// Raised by a playback engine with the audio levels of the frame it shows.
    /// </summary>
    internal delegate void VumeterDataHandler(IPlaybackEngine sender, VumeterData levels);
}
