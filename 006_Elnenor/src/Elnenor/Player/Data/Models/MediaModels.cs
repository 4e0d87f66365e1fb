using System.Collections.Generic;
using System.Xml.Serialization;

namespace Elnenor.Player.Data.Models
{
    /// <summary>
    /// A folder or a media item as sent to remote clients.
    /// </summary>
    public interface IJsonMediaItem
    {
        string Database { get; }
    }

    /// <summary>
    /// A folder of a media database.
    /// </summary>
    public class NamedInformation : IJsonMediaItem
    {
        public NamedInformation(string database, string name)
        {
            Database = database;
            Name = name;
        }

        public string Database { get; private set; }

        public string Name { get; private set; }
    }

    /// <summary>
    /// A media item of a media database.
    /// </summary>
    public class JsonMediaItem : IJsonMediaItem
    {
        public string Database { get; set; }

        public object Media { get; set; }

        public static JsonMediaItem CreateDefault(MediaEntry media)
        {
            return new JsonMediaItem { Database = media.Database, Media = media.Media };
        }
    }

    /// <summary>
    /// Tells remote clients that media items changed, or that they should reload all (Reset).
    /// </summary>
    public class MediaItemsChangedModel
    {
        public enum ItemsChangedAction
        {
            Reset,
            Changed
        }

        public ItemsChangedAction Action { get; set; }

        public List<IJsonMediaItem> Items { get; set; }
    }

    /// <summary>
    /// A media item and the database that holds it.
    /// </summary>
    public class MediaEntry
    {
        public string Database { get; set; }

        public object Media { get; set; }
    }

    /// <summary>
    /// A database folder that holds media.
    /// </summary>
    public class MediaFolder
    {
        public string Database { get; set; }

        public string Folder { get; set; }
    }

    /// <summary>
    /// A playlist scheduled for playout, by its file name.
    /// </summary>
    public class ScheduledPlaylist
    {
        public string PlaylistName { get; set; }
    }

    /// <summary>
    /// The containers of a playlist file.
    /// </summary>
    [XmlRoot("Playlist")]
    public class Playlist
    {
    }
}
