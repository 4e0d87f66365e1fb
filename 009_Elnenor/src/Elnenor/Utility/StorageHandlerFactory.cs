using Elnenor.Extensions;

namespace Elnenor.Utility
{
    public static class StorageHandlerFactory
    {
        /// <summary>
        /// The FTP handler for an ftp:// URL (it logs in with the URL's server and user), else the
        /// handler of local and UNC paths.
        /// </summary>
        public static IMtsExportStorageHandler GetStorageHandlerForPath(string path)
        {
            if (!string.IsNullOrEmpty(path) && path.StartsWithFtp())
                return new ObmenoFtpStorageHandler(path);
            return new ObmenoFileStorageHandler();
        }
    }
}
