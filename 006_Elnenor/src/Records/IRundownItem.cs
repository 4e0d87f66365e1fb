using System;
using System.ComponentModel;
using System.Drawing;
using Cueing.States;
using Elnenor.Player;
using ProjectOutput;

namespace Records
{
    /// <summary>
    /// Represents a rundown item.
    /// </summary>
    internal interface IRundownItem : INotifyPropertyChanged, IDisposable
    {
        string ID { get; }

        string Name { get; set; }

        string StoryID { get; set; }

        string ItemID { get; set; }

        /// <summary>
        /// UniquieId and GetUniqueId are separate members, so their values are not guaranteed to
        /// match.
        /// </summary>
        string UniquieId { get; }

        string SourcePath { get; set; }

        /// <summary>
        /// The owner rundown is settable, so an item can move between rundowns.
        /// </summary>
        ProjectOutputItem OwnerRundown { get; set; }

        Elnenor.Player.Engine.Playlist.PlaylistItemType ItemType { get; }

        CueState Status { get; }

        Elnenor.Player.Engine.Playlist.ClipPlaybackAction PlaybackAction { get; }

        Elnenor.Player.Engine.FileStatus FileStatus { get; }

        TimeCode InTime { get; }

        TimeCode OutTime { get; }

        TimeCode Duration { get; }

        Image Thumbnail { get; }

        string Note { get; set; }

        /// <summary>
        /// What a saved project keeps of the item besides the above: the formats of its source and
        /// proxy files, its proxy, mix, loop flag, full length and the story item it belongs to.
        /// </summary>
        string SourceFormatName { get; }

        string ProxyFormatName { get; }

        string ProxyPath { get; }

        Elnenor.Player.Engine.Audio.AudioMixerSettings MixerSettings { get; }

        bool Loop { get; }

        TimeCode OriginalDuration { get; }

        string StoryItemID { get; }

        /// <summary>
        /// True once the item has been disposed; check it before further use.
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        /// While true, the item is meant to hold back change notifications.
        /// </summary>
        bool SuspendEvents { get; set; }

        /// <summary>
        /// The deep flag decides how much of the item is copied.
        /// </summary>
        IRundownItem Clone(bool deep);

        string GetUniqueId();
    }
}
