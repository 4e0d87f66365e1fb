/*
 * Carries one detected proxy file to FileCreated handlers: its full path, its bare file name and
 * its media information, all fixed at construction.
 */
using Elnenor.Player.Engine;

namespace Elnenor.Player.Proxy
{
    public class ProxyServiceFileEvent
    {
        public string FilePath { get; }
        public string FileName { get; }
        public MediaInfo MediaInfo { get; }

        public ProxyServiceFileEvent(string filePath, string fileName, MediaInfo info)
        {
            FilePath = filePath;
            FileName = fileName;
            MediaInfo = info;
        }
    }
}
