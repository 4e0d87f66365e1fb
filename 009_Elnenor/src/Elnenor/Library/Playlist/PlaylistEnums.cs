using System;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// The kind of an entry of a playlist track.
    /// </summary>
    [Serializable]
    public enum PlaylistItemType
    {
        NotSet = 0,
        Asset,
        AssetVersion,
        InterclipAsset,
        SubClip,
        Video,
        VideoAudio,
        Image,
        Picture,
        Bumper,
        EmptyTime,
        Note,
        Event,
        Command,
        GPI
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
}
