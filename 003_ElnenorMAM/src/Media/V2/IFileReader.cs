/*
 * Adds a per-file support check on top of the extension and format checks.
 */
namespace Elnenor.MAM.Media.V2
{
    public interface IFileReader : IFileProcessor
    {
        bool IsFileSupported(string filePath);
    }
}
