using System.IO;

namespace Elnenor.Extensions
{
    public static class FileExtensions
    {
        /// <summary>
        /// A reparse point reports false whatever other flags it has. Otherwise either the Offline
        /// or the SparseFile attribute is enough for true.
        /// </summary>
        public static bool IsOfflineOrSparse(this FileInfo fi)
        {
            FileAttributes attr = fi.Attributes;


            if ((attr & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
            {
                // Reparse point can exists if user adds folder to library 
                // even if files in this folder are sparse.
                return false;
            }
            if ((attr & FileAttributes.Offline) == FileAttributes.Offline)
            {
                // If it is sparse file it is no metter if it is also tagged offline it is better to use sparse parser
                return true;
            }
            if ((attr & FileAttributes.SparseFile) == FileAttributes.SparseFile)
            {
                return true;
            }

            return false;
        }
        public static bool IsReparsePoint(this FileInfo fi)
        {
            FileAttributes attr = fi.Attributes;


            if ((attr & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
            {
                // Reparse point can exists if user adds folder to library 
                // even if files in this folder are sparse.

                return true;
            }

            return false;
        }


        public static bool IsOffline(this FileInfo fi)
        {
            FileAttributes attr = fi.Attributes;

            if ((attr & FileAttributes.Offline) == FileAttributes.Offline)
            {
                return true;
            }
            return false;
        }

        public static bool IsSparse(this FileInfo fi)
        {
            FileAttributes attr = fi.Attributes;

            if ((attr & FileAttributes.SparseFile) == FileAttributes.SparseFile)
            {
                return true;
            }

            return false;
        }
    }
}
