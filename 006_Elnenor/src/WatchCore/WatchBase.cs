using Playback.Control;

namespace WatchCore
{
    /// <summary>
    /// A folder watcher as the proxy service and the folder browser hold it: IPlaybackController's
    /// finished, position-changed and clip-changed handlers are the watcher's changed, created and
    /// deleted notifications, each with the file concerned.
    /// </summary>
    internal interface WatchBase : IPlaybackController
    {
    }
}
