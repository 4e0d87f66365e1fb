namespace MosFileSync
{
    /// <summary>
    /// Raised for a file of the MOS object repository.
    /// </summary>
    internal delegate void FileEventHandler(object sender, string filePath);
}
