using Elnenor.Player.Engine.Playlist;

namespace Elnenor.Player.UI
{
    /// <summary>
    /// The player states the controls compare against.
    /// </summary>
    internal static class KnownPlayerStates
    {
        public const PlayerState Stopped = PlayerState.Stopped;
        public const PlayerState Playing = PlayerState.Playing;
        public const PlayerState Paused = PlayerState.Paused;
    }

    /// <summary>
    /// The kinds of playlist item (PlaylistClip.Type) that have no cue marks or no place in the
    /// playlist's timing.
    /// </summary>
    internal static class KnownListItemTypes
    {
        public const string StoryStamp = "StoryStamp";
        public const string Program = "Program";
        public const string Outro = "Outro";
    }
}
