namespace Elnenor.Library
{
    /// <summary>
    /// The fixed metadata fields the object operations read and write, by their CFields ID;
    /// fields CFields has no constant for use IDs from 2060 on.
    /// </summary>
    public enum FieldID
    {
        FullPath = CFields.Elnenor_File_Path,
        FileName = CFields.Elnenor_File_Name,
        FileSize = CFields.Elnenor_File_Size,
        FileCreationTime = CFields.Elnenor_File_CreatedDate,
        FileLastWriteTime = CFields.Elnenor_File_ModifiedDate,
        AssetType = CFields.Elnenor_Asset_Type,
        DocumentCreator = CFields.Elnenor_File_Author,
        Thumbnail = 2071,
        ItemCount = 2074,
        IsCheckedOut = 2072,
        CheckedoutBy = 2073,
        Duration = CFields.Elnenor_Media_Duration,
        FrameRate = CFields.Elnenor_Media_Video_FrameRate,
        MARKIN = CFields.Elnenor_Media_MarkIn,
        MARKOUT = CFields.Elnenor_Media_MarkOut,
        StartIn = CFields.Elnenor_Media_MasterIn,
        StartOut = CFields.Elnenor_Media_MasterOut,
        IsMarkAdjusted = 2085,
        CU_TSTARTTIMECODE = CFields.Elnenor_Media_TimeCodeIn,
        CU_TENDTIMECODE = CFields.Elnenor_Media_TimeCodeOut,
        NeedStoryboard = 2075,
        StoryboardCount = CFields.Elnenor_Media_Storyboard_Count,
        ArchiveDate = CFields.Elnenor_Archive_ArchivedDate,
        ArchiveUser = CFields.Elnenor_Archive_ArchivedBy,
        HasArchiveProxy = CFields.Elnenor_Media_HasProxy,
        ArchiveProxyPath = CFields.Elnenor_Media_Proxy_Path,
        ArchiveProxyLocalPath = CFields.Elnenor_Media_Proxy_LocalPath,
        ArchiveProxyFileName = CFields.Elnenor_Media_Proxy_Name,
        ArchiveProxyByteSize = CFields.Elnenor_Media_Proxy_Size,
        ArchiveProxySerialNumber = CFields.Elnenor_Media_Proxy_DiskSerialNumber,
        ArchiveProxyFormat = CFields.Elnenor_Media_Proxy_Format,
        HasWebProxy = CFields.Elnenor_Media_HasWebProxy,
        WebProxyPath = CFields.Elnenor_Media_WebProxy_Path,
        WebProxyLocalPath = CFields.Elnenor_Media_WebProxy_LocalPath,
        WebProxyFileName = CFields.Elnenor_Media_WebProxy_Name,
        WebProxyByteSize = CFields.Elnenor_Media_WebProxy_Size,
        WebProxyFormat = CFields.Elnenor_Media_WebProxy_Format,
        HasDoubleCopy = CFields.Elnenor_Asset_HasDoubleCopy,
        HasDoubleCopy2 = CFields.Elnenor_Asset_HasProxyDoubleCopy,
        DoubleCopyDate = 2076,
        DoubleCopyDate2 = 2077,
        DoubleCopyMachine = CFields.Elnenor_Asset_DoubleCopyServerName,
        DoubleCopyMachineType = 2078,
        DoubleCopyUser = 2079,
        DoubleCopyUser2 = 2080,
        DoubleCopyLevel = 2081,
        IsOffline = CFields.Elnenor_Asset_HasOfflineCopy,
        OfflinePath = 2082,
        OfflineLabel = CFields.Elnenor_Asset_OfflineCartridgeName,
        TGroup1Availability = 2083,
        TGroup2Availability = 2084,
        VolumeName = 2060,
        VolumeLabel = 2061,
        VolumeUsageCount = 2062,
        DriveSerialNumber = 2063,
        DriveSize = 2064,
        DriveFreeSpace = 2065,
        DriveUsedSpace = 2066
    }

    /// <summary>
    /// The archive fields the archive server writes, by their CFields ID.
    /// </summary>
    public enum MtFld
    {
        MTFLD_ARCHIVED_SOURCE_PATH = CFields.Elnenor_File_LocalPath,
        MTFLD_ARCHIVED_SOURCE_UNC = CFields.Elnenor_File_Path,
        MTFLD_ARCHIVED_WEBPROXY_PATH = CFields.Elnenor_Media_WebProxy_LocalPath,
        MTFLD_ARCHIVED_WEBPROXY_UNC = CFields.Elnenor_Media_WebProxy_Path,
        MTFLD_OWNER_COMPUTER = CFields.Elnenor_Archive_FormerComputer,
        MTFLD_SOURCE_DISK_SERIAL_NUMBER = CFields.Elnenor_Archive_DiskSerialNumber,
        MTFLD_SOURCE_DISK_SERIAL_NUMBER_FOR_MPEG = CFields.Elnenor_Media_VideoIndex_DiskSerialNumber,
        MTFLD_DOUBLE_COPY_OWNER_COMPUTER = CFields.Elnenor_Asset_DoubleCopyServerName,
        MTFLD_DOUBLE_COPY_SOURCE_DISK_SERIAL_NUMBER = CFields.Elnenor_Asset_DoubleDiskSerialNumber,
        MTFLD_DOUBLE_COPY_SOURCE_FILE_NAME = 2067,
        MTFLD_DOUBLE_COPY_SOURCE_FILE_UNC = CFields.Elnenor_Asset_DoubleCopyPath,
        MTFLD_DOUBLE_COPY_SOURCE_LOCAL_PATH = CFields.Elnenor_Asset_DoubleCopyLocalPath,
        MTFLD_DOUBLE_COPY_SOURCE_PROXY_DISK_SERIAL_NUMBER = CFields.Elnenor_Asset_DoubleProxyDiskSerialNumber,
        MTFLD_DOUBLE_COPY_SOURCE_PROXY_FILE_NAME = 2068,
        MTFLD_DOUBLE_COPY_SOURCE_PROXY_FILE_UNC = CFields.Elnenor_Asset_DoubleCopyProxyPath,
        MTFLD_DOUBLE_COPY_SOURCE_PROXY_LOCAL_PATH = CFields.Elnenor_Asset_DoubleCopyProxyLocalPath,
        MTFLD_IS_ARCHIVED_ON_TAPE = CFields.Elnenor_Asset_HasOfflineCopy,
        MTFLD_TAPE_ID = CFields.Elnenor_Asset_OfflineCartridgeID,
        MTFLD_TAPE_CARTRIDGE_ID = CFields.Elnenor_Asset_ReplicatedOfflineCartridgeID,
        MTFLD_TAPE_CARTRIDGE_NAME = CFields.Elnenor_Asset_OfflineCartridgeName,
        MTFLD_TAPE_VOLUME_NAME = CFields.Elnenor_Asset_ReplicatedOfflineCartridgeName,
        MTFLD_TIME_OF_ARCHIVED_ON_TAPE = CFields.Elnenor_Archive_OffLineDate
    }

    /// <summary>
    /// Fields the archive project and its backends fill in, by their CFields ID.
    /// </summary>
    public enum BuiltinFields
    {
        ArchiveSourcePath = CFields.Elnenor_File_Path,
        ArchiveProxyPath = CFields.Elnenor_Media_Proxy_Path,
        ArchiveDoubleCopyPath = CFields.Elnenor_Asset_DoubleCopyPath,
        ArchiveDoubleCopyProxyPath = CFields.Elnenor_Asset_DoubleCopyProxyPath,
        ArchiveDiskSerial = CFields.Elnenor_Archive_DiskSerialNumber,
        TapeSerial = CFields.Elnenor_Asset_OfflineCartridgeID,
        ElnenorVolumeID = CFields.Elnenor_Asset_OfflineCartridgeName,
        Offline = CFields.Elnenor_Asset_HasOfflineCopy,
        PreparedPath = CFields.Elnenor_Asset_Path,
        PreparedProxyPath = CFields.Elnenor_Media_Proxy_LocalPath,
        Duration = CFields.Elnenor_Media_Duration,
        FrameRate = CFields.Elnenor_Media_Video_FrameRate,
        DropFrame = CFields.Elnenor_Media_Video_DropFrame,
        StartTimecode = CFields.Elnenor_Media_StartTimeCode,
        MarkIN = CFields.Elnenor_Media_MarkIn,
        MarkOUT = CFields.Elnenor_Media_MarkOut,
        MasterIN = CFields.Elnenor_Media_MasterIn,
        MasterOUT = CFields.Elnenor_Media_MasterOut,
        ODACatalogID = 2069,
        ODACartridgeID = 2070
    }

    /// <summary>
    /// Asset fields the archive jobs set, by their CFields ID.
    /// </summary>
    public enum CasMetadataKeys
    {
        AssetType = CFields.Elnenor_Asset_Type,
        AssetFormat = CFields.Elnenor_Asset_Format,
        AssetDiskSerialNumber = CFields.Elnenor_Archive_DiskSerialNumber,
        AssetHasProxy = CFields.Elnenor_Media_HasProxy,
        AssetProxyFilePath = CFields.Elnenor_Media_Proxy_Path,
        AssetProxyDiskSerialNumber = CFields.Elnenor_Media_Proxy_DiskSerialNumber,
        AssetProxyFileID = CFields.Elnenor_Media_Proxy_Name,
        AssetWebProxyFilePath = CFields.Elnenor_Media_WebProxy_Path,
        AssetWebProxyDiskSerialNumber = CFields.Elnenor_Media_WebProxy_DiskSerialNumber,
        AssetWebProxyFileID = CFields.Elnenor_Media_WebProxy_Name
    }

    /// <summary>
    /// Fields of the tape and cloud archives, by their CFields ID.
    /// </summary>
    public enum CasMetadataEnum
    {
        FileSize = CFields.Elnenor_File_Size,
        ProxyPath = CFields.Elnenor_Media_Proxy_Path,
        ProxyPathLocal = CFields.Elnenor_Media_Proxy_LocalPath,
        CartridgeID = CFields.Elnenor_Asset_OfflineCartridgeID,
        CatalogID = CFields.Elnenor_Asset_OfflineCartridgeName,
        ArchiveFiles = CFields.Elnenor_Archive_FileID,
        ArchiveFileCount = CFields.Elnenor_Asset_Sequence_File_Count,
        TapeVolumeID = CFields.Elnenor_Asset_ReplicatedOfflineCartridgeID,
        TapeLastGeometry = CFields.Elnenor_Asset_ReplicatedOfflineCartridgeName,
        TranscodePreset = CFields.Elnenor_Media_Proxy_Format
    }

    /// <summary>
    /// Timeline and playlist fields, by their CFields ID.
    /// </summary>
    public static class CasMetadataKey
    {
        public const int ASSET_NAME = CFields.Elnenor_Name;
        public const int FILE_BITRATE = CFields.Elnenor_Media_Video_BitRate;
        public const int FILE_DURATION = CFields.Elnenor_Media_Duration;
        public const int FILE_MARKIN = CFields.Elnenor_Media_MarkIn;
        public const int FILE_MARKOUT = CFields.Elnenor_Media_MarkOut;
        public const int PLANNED_DURATION = CFields.Elnenor_News_PlannedDuration;
        public const int TIMELINE_FRAMERATE = CFields.Elnenor_Media_Video_FrameRate;
    }

    /// <summary>
    /// Fields the process server writes on the assets it makes, by their CFields ID.
    /// </summary>
    public static class CasMetadataConstants
    {
        public const int BASE_FILE = CFields.Elnenor_File_Path;
        public const int BASE_FILE_LOCALIZED = CFields.Elnenor_File_LocalPath;
        public const int CREATED_BY = CFields.Elnenor_CreatedBy;
        public const int MODIFIED_BY = CFields.Elnenor_ModifiedBy;
        public const int USER = CFields.Elnenor_OSUser;
        public const int FILE_SIZE = CFields.Elnenor_File_Size;
        public const int FILE_SYSTEM_NUMBER = CFields.Elnenor_Archive_DiskSerialNumber;
        public const int TIMECODE = CFields.Elnenor_Media_StartTimeCode;
        public const int LINKED_FROM = CFields.Elnenor_Archive_FormerPath;
    }

    /// <summary>
    /// Fields searched and sorted on by name, by their CFields ID.
    /// </summary>
    public static class CasFieldID
    {
        public const int ObjectType = CFields.Elnenor_Asset_Type;
        public const int ObjectFormat = CFields.Elnenor_Asset_Format;
        public const int FileDuration = CFields.Elnenor_Media_Duration;
        public const int FileTime = CFields.Elnenor_Media_StartTimeCode;
        public const int FileStreams = CFields.Elnenor_Media_VStreamNumber;
        public const int FileAudioChannelCount = CFields.Elnenor_Media_Audio_Channels;
        public const int FileAudioSampleRate = CFields.Elnenor_Media_Audio_SampleRate;
        public const int FileVbrVideoFrameRate = CFields.Elnenor_Media_Video_FrameRate;
        public const int FileVbrVideoWidth = CFields.Elnenor_Media_Video_Width;
        public const int FileVbrVideoHeight = CFields.Elnenor_Media_Video_Height;
        public const int OriginExportGuid = CFields.Elnenor_Export_History;
    }


    /// <summary>
    /// Object fields of the archive and camera cards, by their CFields ID.
    /// </summary>
    public enum MtsObjectFields
    {
        FilePath = CFields.Elnenor_File_Path,
        ProxyPath = CFields.Elnenor_Media_Proxy_Path,
        ArchiveServerPath = CFields.Elnenor_Asset_Path,
        OriginalOYPath = CFields.Elnenor_Archive_FormerPath,
        OriginalCreationDate = CFields.Elnenor_Archive_FormerFile_CreatedDate,
        DateTimeOriginal = CFields.Elnenor_EXIF_DateTime_Original,
        FlashMemoryCardSerial = CFields.Elnenor_Media_TapeName
    }

    /// <summary>
    /// Media fields the AI analysis reads, by their CFields ID.
    /// </summary>
    public static class MetadataType
    {
        public const int CreateDate = CFields.Elnenor_CreatedDate;
        public const int Duration = CFields.Elnenor_Media_Duration;
        public const int FileSize = CFields.Elnenor_File_Size;
        public const int FrameRateVideo = CFields.Elnenor_Media_Video_FrameRate;
        public const int FrameRateAudio = CFields.Elnenor_Media_Audio_SampleRate;
        public const int Streams = CFields.Elnenor_Media_VStreamNumber;
    }

    /// <summary>
    /// Lifetime fields the storage rules read, by their CFields ID.
    /// </summary>
    public enum MarqueFieldIDs
    {
        DateCreated = CFields.Elnenor_CreatedDate,
        KillDate = CFields.Elnenor_Asset_KillDate,
        LifeTime = CFields.Elnenor_Asset_AssetLifeTime
    }

    /// <summary>
    /// Fields the asset checker reads, by their CFields ID.
    /// </summary>
    public static class MetadataCategoryID
    {
        public const int FileName = CFields.Elnenor_File_Name;
        public const int FileSize = CFields.Elnenor_File_Size;
        public const int VersionFolder = CFields.Elnenor_File_LocalPath;
        public const int HiresFolder = CFields.Elnenor_File_Path;
        public const int ProxyFileDBID = CFields.Elnenor_Media_Proxy_Name;
        public const int AIFileSearch = CFields.Elnenor_Media_HasAIVisualConcept;
    }
}

namespace Elnenor.Library.Enums
{
    /// <summary>
    /// Media and path fields of the transcoder, by their CFields ID.
    /// </summary>
    public static class CasMetadataType
    {
        public const int FileLength = CFields.Elnenor_File_Size;
        public const int UNCFullPath = CFields.Elnenor_File_Path;
        public const int LocalFullPath = CFields.Elnenor_File_LocalPath;
        public const int FrameRate = CFields.Elnenor_Media_Video_FrameRate;
        public const int Width = CFields.Elnenor_Media_Video_Width;
        public const int Height = CFields.Elnenor_Media_Video_Height;
        public const int AspectRatio = CFields.Elnenor_Media_AspectRatio;
        public const int AudioBitRateInKB = CFields.Elnenor_Media_Audio_BitRate;
        public const int MarkIn = CFields.Elnenor_Media_MarkIn;
        public const int MarkOut = CFields.Elnenor_Media_MarkOut;
        public const int InFrame = CFields.Elnenor_Media_MasterIn;
        public const int OutFrame = CFields.Elnenor_Media_MasterOut;
        public const int ImportDuration = CFields.Elnenor_Media_Duration;
        public const int MetadataImageSequenceCount = CFields.Elnenor_Asset_Sequence_File_Count;
        public const int MetadataImageSequenceFrameRate = CFields.Elnenor_Asset_Sequence_FrameRate;
        public const int MetadataFirstFileSequenceNumber = CFields.Elnenor_Asset_Sequence_Start_Index;
        public const int MetadataTempArchiveDiskSerialNumber = CFields.Elnenor_Archive_DiskSerialNumber;
    }

    /// <summary>
    /// Playlist and media fields the playout list writers read, by their CFields ID.
    /// </summary>
    public static class MetadataItemTypes
    {
        public const int PLAYLIST_FIXED_START_TIME = CFields.Elnenor_Playout_Plist_ScheduleTime;
        public const int MEDIA_FILE_SIZE = CFields.Elnenor_File_Size;
        public const int VIDEO_LENGTH = CFields.Elnenor_Media_Duration;
    }

    /// <summary>
    /// The asset's length and in/out points the playout list writers compare, by their CFields ID.
    /// </summary>
    public static class DataConstants
    {
        public const int TRIMMED_LENGTH = CFields.Elnenor_Media_Duration;
        public const int INTERCLIP_IN_POINT = CFields.Elnenor_Media_MarkIn;
        public const int INTERCLIP_OUT_POINT = CFields.Elnenor_Media_MarkOut;
    }

    /// <summary>
    /// Media fields the VectorBox writer reads, by their CFields ID (Streams is the video stream
    /// list field).
    /// </summary>
    public static class CasMetadataField
    {
        public const int PhysicalAspectRatio = CFields.Elnenor_Media_AspectRatio;
        public const int VideoHeight = CFields.Elnenor_Media_Video_Height;
        public const int IsInterlaced = CFields.Elnenor_Media_Video_Interlaced;
        public const int Framerate = CFields.Elnenor_Media_Video_FrameRate;
        public const int AudioSampleRate = CFields.Elnenor_Media_Audio_SampleRate;
        public const int Streams = CFields.Elnenor_Media_VideoInfo;
        public const int Duration = CFields.Elnenor_Media_Duration;
    }

    /// <summary>
    /// Fields the content collector writes on the assets it makes, by their CFields ID.
    /// </summary>
    public static class CmsMetadataItemType
    {
        public const int DiskPath = CFields.Elnenor_File_Path;
    }

    /// <summary>
    /// Media fields the AI indexing reads, by their CFields ID (F_MULTI_Tapes: the asset has an
    /// offline copy on tape).
    /// </summary>
    public static class MFConstants
    {
        public const int F_MULTI_Tapes = CFields.Elnenor_Asset_HasOfflineCopy;
    }
}

namespace Elnenor.Library.Metastan
{
    /// <summary>
    /// Fields of an asset's index (X2) file, by their CFields ID.
    /// </summary>
    public enum X2Fields
    {
        ElnenorIndex2File = CFields.Elnenor_Media_VideoIndex_Path
    }
}
