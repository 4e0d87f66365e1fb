using System;
using System.IO;
using System.Threading.Tasks;

namespace Elnenor.Utility
{
    /// <summary>
    /// File system checks that give up after a time, for paths (network shares) that may not
    /// answer.
    /// </summary>
    public static class MtsTimeOutHelper
    {
        /// <summary>
        /// True when the file (isFile) or folder exists and answered within the time; false when
        /// it does not exist or did not answer in time.
        /// </summary>
        public static bool IOExists(string path, int timeoutMilliseconds, bool isFile)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            Task<bool> check = Task.Run(() => isFile ? File.Exists(path) : Directory.Exists(path));
            return check.Wait(timeoutMilliseconds) && check.Result;
        }
    }
}
