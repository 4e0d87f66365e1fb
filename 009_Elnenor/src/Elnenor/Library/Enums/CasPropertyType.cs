namespace Elnenor.Library.Enums
{
    /// <summary>
    /// Metadata fields the archive keeps on an object, by field ID: the archive disk (and its
    /// double copy's) serial number, the archive server, the paths of a move in progress, and the
    /// date a deleted object is removed for good.
    /// </summary>
    public enum CasPropertyType
    {
        ArchiveDiskSerialNumber = CFields.Elnenor_Archive_DiskSerialNumber,
        BackupArchiveDiskSerialNumber = CFields.Elnenor_Asset_DoubleDiskSerialNumber,
        ToBeDeletedDate = CFields.Elnenor_DeletedDate,
        ArchiveServerName = 2086,
        MovingSourcePath = 2087,
        MovingProxyPath = 2088
    }
}
