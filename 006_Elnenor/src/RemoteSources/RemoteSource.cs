using MediaSources;

namespace RemoteSources
{
    /// <summary>
    /// The source that browses a device's content, as the device options hand it out.
    /// </summary>
    internal class RemoteSource : MediaSource
    {
    }
}
