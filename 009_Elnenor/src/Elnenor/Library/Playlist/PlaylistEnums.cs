using System;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// The kind of an entry of a playlist track. The playlist makes Asset, InterclipAsset,
    /// EmptyTime, Note and Event items; some writers name the same values otherwise (their
    /// asset pair, and Final Cut Pro 7's timed non-clip pair), so those names are aliases.
    /// </summary>
    [Serializable]
    public enum PlaylistItemType
    {
        NotSet = 0,
        Asset,
        InterclipAsset,
        EmptyTime,
        Note,
        Event,
        Image = Asset,
        Picture = Asset,
        Video = InterclipAsset,
        VideoAudio = InterclipAsset,
        AssetVersion = InterclipAsset,
        SubClip = InterclipAsset,
        Bumper = InterclipAsset,
        GPI = EmptyTime,
        Command = Event
    }

    /// <summary>
    /// The kind of an event or live entry of a playlist.
    /// </summary>
    [Serializable]
    public enum PlaylistItemSubType
    {
        None = 0,
        EventWait,
        EventWaitUntil,
        EventWaitTimeCode,
        EventStop,
        EventStopCue,
        EventReturn,
        EventGPI,
        EventLogoPreset,
        EventKramerSwitcher,
        LiveInput,
        External
    }

    [Serializable]
    public enum PlaylistTrackType
    {
        NotSet = 0,
        Video,
        Audio
    }

    /// <summary>
    /// The approval state of a playlist.
    /// </summary>
    [Serializable]
    public enum PlaylistStatus
    {
        Pending = 0,
        Approved = 1
    }

    /// <summary>
    /// What a playout server reported about a playlist.
    /// </summary>
    [Serializable]
    public enum PlaylistState
    {
        PlaybackStatusNotKnown = 0,
        Disabled
    }

    /// <summary>
    /// The weight of a message.
    /// </summary>
    [Serializable]
    public enum InfoType
    {
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// The playlist file formats of PlaylistFileExporter.GetFileExporter (display name: the
    /// member name with spaces for underscores).
    /// </summary>
    [Serializable]
    public enum PlaylistFileFormat
    {
        Unknown = 0,
        AirBox_v3,
        Elnenor_Library_v3,
        AirBox_v4_Ply,
        AirBox_v4_XML,
        FinalCutPro_v4_XML,
        Windows_Media_Player_v1,
        Vegas_Pro,
        Aveco_Astra,
        Master_Play,
        Darim_Air,
        Darim_Airx,
        Magic_Soft,
        SoftLab_XML,
        SNews,
        AirBox_Production_Ply,
        FinalCutPro_v7_XML,
        FinalCutPro_v7_XML_for_MAC,
        FinalCutPro_vX_XML,
        Pebble_Beach_XML,
        VectorBox,
        Elnenor_Player
    }

    /// <summary>
    /// The type written beside a value in the Elnenor library playlist file.
    /// </summary>
    [Serializable]
    public enum PlaylistDataType
    {
        String,
        Int,
        Float,
        Boolean,
        Date,
        Time
    }

    /// <summary>
    /// The prompter text file formats.
    /// </summary>
    [Serializable]
    public enum PrompterFileFormat
    {
        TXT = 0,
        RTF,
        XML
    }

    /// <summary>
    /// The tracks of a playlist that are realized or written.
    /// </summary>
    [Flags]
    [Serializable]
    public enum RealizeTrackOption
    {
        None = 0,
        VideoTrack = 1,
        AudioTrack = 2
    }

    /// <summary>
    /// Whether one of the content collector's workers is running a job.
    /// </summary>
    public enum WorkerStatus
    {
        Idle,
        Busy
    }

    /// <summary>
    /// The system whose path form a Final Cut Pro 7 XML file is written for.
    /// </summary>
    public enum FinalCutProFileExportOperatingSystem
    {
        WINDOWS,
        MAC
    }

    /// <summary>
    /// How a playout server reaches the realized content: by URI or by UNC path.
    /// </summary>
    [Serializable]
    public enum PlayoutContentAccessType
    {
        UNC = 0,
        URI
    }

    public delegate void TrackItemEventHandler(object sender, MtsPlaylistItem item);
    public delegate void PlaylistItemMovedHandler(object sender, PlaylistItemMovedArgs e);
    public delegate void PlaylistTrackHandler(object sender, MtsPlaylistTrack track);
    public delegate void PlaylistEventHandler(object sender, MtsPlaylist playlist);

    /// <summary>
    /// Reads the media information of a file (MediaInfoExtrator does it with MediaInfo).
    /// </summary>
    public interface IMediaInfoExtractor
    {
        MediaInformation GetInfo(string fileName);
    }
}
