using System.Collections.Generic;
using System;
using Elnenor.Library.Enums;
using Elnenor.Media.Transcode;
using Elnenor.Servers.MPS;

namespace Elnenor.Library
{
    /// <summary>
    /// How a container makes the storyboards of its assets.
    /// </summary>
    [Serializable]
    public class CasStoryboardOptions
    {
        public CasStoryboardType SnapshotType { get; set; } = CasStoryboardType.AutomaticCount;

        /// <summary>
        /// The number of frames of an automatic storyboard.
        /// </summary>
        public int TotalFramesCount { get; set; } = 10;

        /// <summary>
        /// Seconds between frames of a storyboard of one frame per interval.
        /// </summary>
        public double Interval { get; set; } = 10;

        public int Width { get; set; } = 160;

        public int Height { get; set; } = 120;
    }

    /// <summary>
    /// How a container names and makes the proxies of its assets.
    /// </summary>
    [Serializable]
    public class MtsProxyOptions
    {
        public string Prefix { get; set; } = string.Empty;

        public string Suffix { get; set; } = "_proxy";

        public MtsTrancodeProfilesHolder Profiles { get; set; } = new MtsTrancodeProfilesHolder();
    }

    /// <summary>
    /// What a library bin does with the assets put in it: transcoding, storyboard, proxy and
    /// which embedded tags are kept.
    /// </summary>
    [Serializable]
    public class MtsLibraryOptions
    {
        public bool IsTranscode { get; set; }

        public MtsTrancodeProfilesHolder TranscodeProfiles { get; set; } = new MtsTrancodeProfilesHolder();

        public AssetCreationMode AssetCreation { get; set; } = AssetCreationMode.CreateNew;

        public MtsTranscodeFileLocation TranscodeFileLocation { get; set; }

        public string TranscodeFolder { get; set; }

        public bool CreateDateFolders { get; set; }

        public bool DeleteSourceAsset { get; set; }

        public bool DeleteSourceFile { get; set; }

        public bool SaveStoryboard { get; set; }

        public bool SaveProxy { get; set; }

        public MtsArchiveProxySettings ProxySettings { get; set; }

        public MtsTranscodeFileLocation ProxyFileLocation { get; set; }

        public string ProxyFolder { get; set; }

        /// <summary>
        /// Folders the bin's outputs and attachments are written to (for library projects).
        /// </summary>
        public List<MtsLibraryArchivePlace> ArchivePlaces { get; set; } = new List<MtsLibraryArchivePlace>();

        /// <summary>
        /// The embedded tag groups kept when a file is read.
        /// </summary>
        public MetadataSaveOptions MetadataSaveOption { get; set; } = MetadataSaveOptions.Audio | MetadataSaveOptions.Video | MetadataSaveOptions.MP3 | MetadataSaveOptions.IPTC | MetadataSaveOptions.Exif | MetadataSaveOptions.FileSummary;
    }

    /// <summary>
    /// Where a transcode or proxy file is written.
    /// </summary>
    [Serializable]
    public enum MtsTranscodeFileLocation
    {
        SourceFolder = 0,
        TargetFolder = 1
    }

    /// <summary>
    /// How a container makes thumbnails.
    /// </summary>
    [Serializable]
    public class MtsThumbnailOptions
    {
        /// <summary>
        /// JPEG quality, 1 to 100.
        /// </summary>
        public int Quality { get; set; } = 75;
    }
}

namespace Elnenor.Media.Transcode
{
    /// <summary>
    /// The transcode profiles used for each kind of asset.
    /// </summary>
    [Serializable]
    public class MtsTrancodeProfilesHolder
    {
        public MtsTranscodeProfile VideoProfile { get; set; }

        public MtsTranscodeProfile AudioProfile { get; set; }

        public MtsTranscodeProfile ImageProfile { get; set; }

        public MtsTranscodeProfile SequenceProfile { get; set; }

        /// <summary>The overlay preset (name or GUID) burnt into transcoded videos.</summary>
        public string VideoOverlay { get; set; }

        /// <summary>The overlay preset (name or GUID) put on transcoded images.</summary>
        public string ImageOverlay { get; set; }

        /// <summary>The overlay preset (name or GUID) put on transcoded image sequences.</summary>
        public string SequenceOverlay { get; set; }
    }
}

namespace Elnenor.Servers
{
    /// <summary>
    /// How an archive container archives the objects put in it.
    /// </summary>
    [Serializable]
    public class MtsArchiveParams
    {
        /// <summary>
        /// True when the objects are archived with these parameters rather than the settings of
        /// the container they go to.
        /// </summary>
        public bool ArchiveAs { get; set; }

        public bool DeleteSourceFile { get; set; }

        public bool ContinueOnDuplicateArchiving { get; set; }

        public bool UseFilePathtoDetectExistingFiles { get; set; }

        public bool FromDynamicBin { get; set; }

        public bool IsFromSynch { get; set; }

        public Elnenor.Media.Transcode.MtsTrancodeProfilesHolder TranscodeProfiles { get; set; } = new Elnenor.Media.Transcode.MtsTrancodeProfilesHolder();

        public MetadataSaveOptions MetadataSaveOption { get; set; } = MetadataSaveOptions.Audio | MetadataSaveOptions.Video | MetadataSaveOptions.MP3 | MetadataSaveOptions.IPTC | MetadataSaveOptions.Exif | MetadataSaveOptions.FileSummary;
    }
}
