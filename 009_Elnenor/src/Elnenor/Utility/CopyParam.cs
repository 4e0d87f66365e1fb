/*
 * Carries the options and results of one copy operation. A copier reads the source, destination
 * and flags from it, then writes Checksum and FinalPathAfterCopy back into the same object.
 */
namespace Elnenor.Utility
{
    public class CopyParam
    {
        /// <summary>
        /// 1 MiB (1024 × 1024 bytes), used as the initial BlockSize.
        /// </summary>
        public const int DefaultBlockSize = 1048576;

        public string SourcePath;
        public string DestinationPath;
        public int WaitTime;
        public bool ConsiderFTP;
        public bool ConsiderSeparateFile;
        public bool IsSequence;
        public string FinalPathAfterCopy;
        public bool DeleteAfterCopy;
        public bool CreateChecksum;
        public string Checksum;
        public int BlockSize = DefaultBlockSize;
        /// <summary>
        /// CanonFileHelper.Copy passes this value and CreateChecksum on to each per-file copy.
        /// </summary>
        public string ChecksumAlgorithm = @"MD5";
        public bool OverWriteIfFileExist;
        public bool MergeSSFiles = true;
        public bool CopyAlternateStreams = true;
        public bool CopyWithParentFolderForSSFiles;
        public bool OverwriteFolderForSSFiles;
        public string AAFFolder;
        public object Tag;

        public CopyParam()
        { }

        public CopyParam(string src, string dest)
        {
            SourcePath = src;
            DestinationPath = dest;
        }

        public CopyParam(string src, string dest, bool considerFTP, bool considerSeparateFile)
        {
            SourcePath = src;
            DestinationPath = dest;
            ConsiderFTP = considerFTP;
            ConsiderSeparateFile = considerSeparateFile;
        }
    }
}
