namespace Rundown
{
    /// <summary>
    /// The timeline of a rundown read from a text file. The project loader holds one; nothing
    /// reads or writes it yet.
    /// </summary>
    internal class MediaTimeline
    {
    }
}
