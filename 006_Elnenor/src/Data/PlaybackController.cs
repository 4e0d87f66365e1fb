namespace Data
{
    /// <summary>
    /// The playout of one playlist: the transport that the UI, the as-run log, the hub state and
    /// the LTC output follow.
    /// </summary>
    internal class PlaybackController
    {
    }
}
