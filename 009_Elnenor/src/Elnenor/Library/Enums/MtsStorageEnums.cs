using System;

namespace Elnenor.Library.Enums
{
    /// <summary>
    /// Where a file of an object can be read from.
    /// </summary>
    [Flags]
    public enum MtsFileAccessType
    {
        Inaccessible = 0,
        Accessible = 1,
        Nearline = 2,
        Offline = 4
    }

    /// <summary>
    /// The files an archived object has: the source and proxy, each in a primary and a double
    /// copy.
    /// </summary>
    public enum MtsFileType
    {
        PrimarySource,
        PrimaryProxy,
        SecondarySource,
        SecondaryProxy
    }

    /// <summary>
    /// Which file of an object a tape restore brings back.
    /// </summary>
    public enum MtsTapeRestorerArg
    {
        Source,
        Proxy
    }

    /// <summary>
    /// The tape or cloud system an archive project writes its offline copies to (stored as the
    /// project option TapeOperator).
    /// </summary>
    public enum MtsTapeOperator
    {
        None = 0,
        FlashNet_SGL,
        Diva,
        XenData,
        Sony_ODA,
        Archiware_P5,
        Quantum_Stornext,
        Amazon_S3,
        Google,
        Cache_A,
        RDX
    }

    /// <summary>
    /// The order disks of a disk set are filled in.
    /// </summary>
    public enum MtsSortBy
    {
        Order,
        FreeSize,
        Total,
        TotalOrder
    }

    public enum CasArchiveDiskSubType
    {
        Normal = 0,
        SmartPool = 1
    }

    /// <summary>
    /// Whether archives of an archive server are shared with other projects.
    /// </summary>
    public enum MtsSharedArhiving
    {
        None = 0,
        Shared = 1
    }

    /// <summary>
    /// What a lifecycle rule does with the objects it selects.
    /// </summary>
    public enum MtsILMActionType
    {
        None = 0,
        DoubleCopy,
        Shelve
    }

    /// <summary>
    /// The kind of the parameter of a lifecycle rule.
    /// </summary>
    public enum MtsILMParamType
    {
        None = 0,
        DiscSet
    }

    /// <summary>
    /// The kind of file an archive operation moves.
    /// </summary>
    public enum TypeOfArchiveOperation
    {
        Source,
        Proxy,
        WebProxy
    }


    /// <summary>
    /// The kinds of stored versions.
    /// </summary>
    public enum VersionType
    {
        AssetVersion = 0,
        MetadataVersion = 1,
        SourceFileVersion = 2
    }

    /// <summary>
    /// The state of a request.
    /// </summary>
    public enum RequestStatus : byte
    {
        Pending = 0,
        Approved = 1,
        Rejected = 2
    }

    /// <summary>
    /// What a request asks for.
    /// </summary>
    public enum RequestType
    {
        Delete = 0,
        Archive = 1,
        Retrieve = 2,
        Edit = 3,
        Move = 4
    }

    /// <summary>
    /// How requests are grouped in a tree.
    /// </summary>
    public enum RequestGroupType
    {
        ByUser = 0,
        ByObject = 1,
        ByType = 2
    }

    /// <summary>
    /// Which alerts of a task its user has seen.
    /// </summary>
    [Flags]
    public enum MtsTaskTrackFlags
    {
        None = 0,
        AlertShown = 1
    }

    /// <summary>
    /// Whether a row of a list has changed since it was read.
    /// </summary>
    public enum DataState
    {
        Unchanged,
        Modified
    }
}
