using Playback.Engine;

namespace Playback.Engine
{
    /// <summary>
    /// Provides the playback engine.
    /// </summary>
    internal interface IPlaybackEngineProvider
    {
        /// <summary>
        /// Gives access to the shared playback engine.
        /// </summary>
        IPlaybackEngine GetPlaybackEngine();
    }
}
