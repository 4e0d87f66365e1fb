using System.IO;
using System.Linq;

namespace Elnenor.Utility
{
    /// <summary>
    /// MtsFileHelper under its other name, with the folder clean-up of the card formats.
    /// </summary>
    public class ObmenoFileHelper : MtsFileHelper
    {
        /// <summary>
        /// Deletes the folder when it holds no file and no folder. Returns true when deleted.
        /// </summary>
        public static bool DeleteDirectoryIfEmpty(string dirPath)
        {
            if (!Directory.Exists(dirPath) || Directory.EnumerateFileSystemEntries(dirPath).Any())
                return false;
            Directory.Delete(dirPath);
            return true;
        }

        /// <summary>
        /// Deletes the folder when empty, then each parent that became empty, up to the first one
        /// that is not.
        /// </summary>
        public static void DeleteDirectoryAndEmptyParents(string dirPath)
        {
            while (!string.IsNullOrEmpty(dirPath) && DeleteDirectoryIfEmpty(dirPath))
                dirPath = Path.GetDirectoryName(dirPath);
        }
    }
}
