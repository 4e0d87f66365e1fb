using System.IO;
using Elnenor.Player.Services;
using IComparer;
using Items;
using MamService;
using Net;
using ProjectOutput;

namespace Elnenor.Player.Data.Services
{
    /// <summary>
    /// The Player's local store of playlists: its open project, with its rundowns.
    /// </summary>
    internal interface IYellowDBService
    {
    }

    /// <summary>
    /// The project that playlists loaded from a MAM are kept in.
    /// </summary>
    internal interface IContainerRecord
    {
    }

    internal interface IPlaylistItemProvider
    {
        /// <summary>
        /// True when the store holds a playlist of the item id.
        /// </summary>
        bool PlaylistItemExists(string itemId);
    }

    internal interface IClipProvider
    {
        /// <summary>
        /// The clip of the id in the Player's playlist, and the id of that playlist; null when
        /// there is none.
        /// </summary>
        PlaylistClip GetClip(string itemId, out string playlistId);
    }

    /// <summary>
    /// An object of a MAM archive, read through the MAM service that holds it (Parent): its
    /// path on the MAM's shared file system.
    /// </summary>
    internal interface IObjectRecord : IArchiveObjectRecord
    {
        new MamServiceProvider Parent { get; set; }

        string ObjectRecordPath { get; set; }
    }

    internal class ObjectRecord : IObjectRecord
    {
        public MamServiceProvider Parent { get; set; }

        public string ObjectRecordPath { get; set; }

        public string Pathway
        {
            get { return ObjectRecordPath; }
        }
    }

    /// <summary>
    /// A playlist as the local store records it: keyed by the path of the object it was made
    /// from, with the ids of its workspace, object and item, and the MOS id it goes by.
    /// </summary>
    internal class PlaylistItemRecord
    {
        public PlaylistItemRecord(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public string WorkspaceId { get; set; }

        public string ObjectId { get; set; }

        public string PItemID { get; set; }

        public string Filename { get; set; }

        public bool IsMAM { get; private set; }

        public bool IsEditable { get; private set; }

        public string MOSID { get; private set; }

        public void setIsMAM(bool value)
        {
            IsMAM = value;
        }

        public void setIsEditable(bool value)
        {
            IsEditable = value;
        }

        public void setMOSID(string value)
        {
            MOSID = value;
        }
    }

    /// <summary>
    /// A playlist of the record: a rundown of the project (its ID the record's item id) holding
    /// the object's media, found on the MAM's shared file system. Commit keeps it in the project;
    /// Load makes its clips the playlist the Player plays.
    /// </summary>
    internal class Playlist
    {
        private readonly ProjectOutputItem rundown;

        public Playlist(PlaylistItemRecord record, IObjectRecord objectRecord)
        {
            var (shortPath, drivePath) = objectRecord.Parent.GetShortAndDrivePath(objectRecord);
            rundown = new ProjectOutputItem { ID = record.PItemID, Name = record.Filename, ObjectName = record.ObjectId };
            var clip = MediaFactories.MediaFactory.OpenMedia(drivePath) ?? new PlaylistClip(drivePath, TimeCode.Zero);
            clip.Name = System.IO.Path.GetFileNameWithoutExtension(shortPath);
            clip.ItemID = record.PItemID;
            clip.StoryID = record.MOSID;
            rundown.AddSlot(clip);
        }

        public void Commit()
        {
            ServiceLocator.GetService<IProjectManager>().AddRundown(rundown);
        }

        /// <summary>
        /// The rundown's clips become the playlist the Player plays.
        /// </summary>
        public void Load()
        {
            ServiceLocator.GetService<IProjectManager>().SelectRundown(rundown);
        }
    }
}
