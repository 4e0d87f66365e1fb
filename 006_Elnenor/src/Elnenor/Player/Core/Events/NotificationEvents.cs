using Elnenor.Player.RemoteControl.WebAPI.Hubs;

namespace Elnenor.Player.Core.Events
{
    /// <summary>
    /// The media system as a whole changed; clients reload everything.
    /// </summary>
    public class MediaSystemChangedNotificationData : NotificationEventInfo
    {
        public MediaSystemChangedNotificationData() : base("MediaSystemChanged", null)
        {
        }
    }

    /// <summary>
    /// The list of playlists changed.
    /// </summary>
    public class PlaylistsChangedEventInfo : NotificationEventInfo
    {
        public PlaylistsChangedEventInfo() : base("PlaylistsChanged", null)
        {
        }
    }

    /// <summary>
    /// One media item of a database changed.
    /// </summary>
    public class MediaItemsChangedEventInfo : NotificationEventInfo
    {
        public MediaItemsChangedEventInfo(string database, object item) : base("MediaItemsChanged", item)
        {
            Database = database;
            Item = item;
        }

        public string Database { get; private set; }

        public object Item { get; private set; }
    }
}
