using System;

namespace Elnenor.Library
{
    /// <summary>
    /// An asset found by its file signature: its ID, the local path of its file and the serial
    /// number of the disk the file is on.
    /// </summary>
    [Serializable]
    public class FileSignatureSearchResultItem
    {
        public FileSignatureSearchResultItem(int objectID, string localPath, long diskSerialNumber)
        {
            ObjectID = objectID;
            LocalPath = localPath;
            DiskSerialNumber = diskSerialNumber;
        }

        public int ObjectID { get; private set; }
        public string LocalPath { get; private set; }
        public long DiskSerialNumber { get; private set; }
    }
}
