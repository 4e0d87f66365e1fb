namespace Sessions
{
    /// <summary>
    /// A file offered to an export dialog.
    /// </summary>
    internal class FileEntry
    {
    }
}
