namespace Playback.Control
{
    /// <summary>
    /// Raised by a playback controller with the file of the clip concerned.
    /// </summary>
    internal delegate void PlaybackEventHandler(IPlaybackController controller, string fileName);
}
