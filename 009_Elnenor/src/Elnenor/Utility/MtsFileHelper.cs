using System;
using System.IO;
using System.Linq;

namespace Elnenor.Utility
{
    /// <summary>
    /// File operations that know the multi-file formats: for a P2, P2 UHD, Canon, RED, image
    /// sequence, DNxHD, HLS, SMIL or Smooth Streaming item the whole package is sized or deleted.
    /// </summary>
    public class MtsFileHelper
    {
        /// <summary>
        /// The copy class of the package format of the path, in the order FileCopyClass checks
        /// them; null for a plain file.
        /// </summary>
        public static ISeperateFile GetSeperateFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (string.Compare(Path.GetExtension(path), ".mxf", true) == 0)
            {
                if (P2File.IsP2(path)) return new P2File();
                if (P2UHDFile.IsP2UHD(path)) return new P2UHDFile();
                if (CanonFileHelper.IsCanonVideoFile(path)) return new CanonFileHelper();
                return null;
            }
            if (ImageSequenceFile.IsSequencePath(path)) return new ImageSequenceFile();
            if (SmoothStreamingFile.IsSmoothStreamingPath(path)) return new SmoothStreamingFile();
            if (DNxHDFile.IsDNxHD(path)) return new DNxHDFile();
            if (HLSFile.IsHLSFile(path)) return new HLSFile();
            if (SMILFile.IsSMILFile(path)) return new SMILFile();
            if (REDFile.IsREDFile(path)) return new REDFile();
            return null;
        }

        public static bool IsMultiFileFormat(string path)
        {
            return GetSeperateFile(path) != null;
        }

        /// <summary>
        /// The size of the file, or of all files of its package; 0 when it does not exist.
        /// </summary>
        public static long GetTotalFileSize(string path)
        {
            ISeperateFile package = GetSeperateFile(path);
            if (package != null)
                return package.GetTotalFileSize(path);
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        /// <summary>
        /// Deletes the file, or all files of its package. Returns 1 when deleted, 0 when there was
        /// nothing to delete and -1 when deleting failed.
        /// </summary>
        public static int DeleteFile(string path)
        {
            try
            {
                ISeperateFile package = GetSeperateFile(path);
                if (package != null)
                {
                    long length = 0;
                    return package.Delete(path, ref length) ? 1 : 0;
                }
                if (!File.Exists(path))
                    return 0;
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static bool IsValidFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars().Concat(WindowsInvalidChars).ToArray()) < 0;
        }

        /// <summary>
        /// Replaces every character that a Windows file name cannot hold.
        /// </summary>
        public static string ReplaceInvalidChars(string fileName, char replacement)
        {
            if (fileName == null)
                return null;
            char[] invalid = Path.GetInvalidFileNameChars().Concat(WindowsInvalidChars).ToArray();
            char[] chars = fileName.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0)
                    chars[i] = replacement;
            }
            return new string(chars);
        }

        /// <summary>
        /// The path itself when it is free, else the first free "name#N.ext" beside it.
        /// </summary>
        public static string GenerateFileName(string path)
        {
            string dir = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            string result = path;
            for (int i = 1; File.Exists(result) || Directory.Exists(result); i++)
                result = Path.Combine(dir, name + "#" + i + extension);
            return result;
        }

        /// <summary>
        /// True while another process holds the file open for writing.
        /// </summary>
        public static bool FileIsOpenInWriteMode(string path)
        {
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    return false;
            }
            catch (IOException)
            {
                return File.Exists(path);
            }
        }

        /// <summary>
        /// The file of that name and size in the folder, or null.
        /// </summary>
        public static string SearchFileInFolder(string folder, string fileName, long size)
        {
            string path = Path.Combine(folder, fileName);
            if (File.Exists(path) && new FileInfo(path).Length == size)
                return path;
            return null;
        }

        private static readonly char[] WindowsInvalidChars = { '"', '<', '>', '|', ':', '*', '?', '\\', '/' };
    }
}
