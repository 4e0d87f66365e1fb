/*
 * Implements a rundown item that stores only identifiers, a name, a note, a source path and an
 * owning rundown, each as a plain read-write property. Every other member required by IRundownItem
 * returns a fixed value (null, false, true or the type's default) whatever the stored data is.
 * Timing, status, file, thumbnail and mixer information therefore never reflect the clip's source
 * path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Contracts;
using Cueing.States;
using Elnenor.Player;
using Elnenor.Player.Engine;
using Elnenor.Player.Engine.Playlist;
using ProjectOutput;
using Records;

/// <summary>
/// It derives from ObservableModel, but none of the setters below raise change notifications; they
/// only assign their fields.
/// </summary>
internal class MediaClip : ObservableModel, IRundownItem, INotifyPropertyChanged, IDisposable
{
    private string m_Name;
    private string id;
    private string storyId;
    private string itemId;
    private string sourcePath;
    /// <summary>
    /// The owning rundown is assigned from outside with no null check.
    /// </summary>
    private ProjectOutputItem ownerRundown;
    private string note;

    public string ID
    {
        get { return id; }
        set { id = value; }
    }

    public string StoryID
    {
        get { return storyId; }
        set { storyId = value; }
    }

    public string ItemID
    {
        get { return itemId; }
        set { itemId = value; }
    }

    /// <summary>
    /// Returns null in every case, just as GetUniqueId does.
    /// </summary>
    public string UniquieId
    {
        get { return null; }
    }

    public ProjectOutputItem OwnerRundown
    {
        get { return ownerRundown; }
        set { ownerRundown = value; }
    }

    public PlaylistItemType ItemType
    {
        get { return default(PlaylistItemType); }
    }

    public CueState Status
    {
        get { return default(CueState); }
    }

    public ClipPlaybackAction PlaybackAction
    {
        get { return default(ClipPlaybackAction); }
    }

    public FileStatus FileStatus
    {
        get { return default(FileStatus); }
    }

    public TimeCode InTime
    {
        get { return default(TimeCode); }
    }

    public TimeCode OutTime
    {
        get { return default(TimeCode); }
    }

    public TimeCode Duration
    {
        get { return default(TimeCode); }
    }

    public Image Thumbnail
    {
        get { return null; }
    }

    public bool IsDisposed
    {
        get { return true; }
    }

    public string SourcePath
    {
        get { return sourcePath; }
        set { sourcePath = value; }
    }

    public string Name
    {
        get { return m_Name; }
        set { m_Name = value; }
    }

    public string Note
    {
        get { return note; }
        set { note = value; }
    }

    public string SourceFormatName
    {
        get { return null; }
    }

    public string ProxyFormatName
    {
        get { return null; }
    }

    public string ProxyPath
    {
        get { return null; }
    }

    public Elnenor.Player.Engine.Audio.AudioMixerSettings MixerSettings
    {
        get { return null; }
    }

    public bool Loop
    {
        get { return false; }
    }

    public TimeCode OriginalDuration
    {
        get { return default(TimeCode); }
    }

    /// <summary>
    /// Reads the same field as StoryID, so setting StoryID also changes this value.
    /// </summary>
    public string StoryItemID
    {
        get { return storyId; }
    }

    public MediaClip()
    {
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Returns null for both deep and shallow requests, so callers never receive a copy.
    /// </summary>
    public IRundownItem Clone(bool deep)
    {
        return null;
    }

    public string GetUniqueId()
    {
        return null;
    }
}
