using Playback.Engine;

namespace am3jJMAi9g4YuYZwcmf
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
