using System;

namespace Elnenor.Library.Enums
{
    /// <summary>
    /// Byte-backed and serializable, so values must stay within 0 to 255.
    /// </summary>
    [Serializable]
    public enum CasStoryboardType : byte
    {
        TotalFrames = 0,
        Interval = 1,
        SceneDetection = 2,
        Misc = 3,
        Manual = 4,
        Marker = 5,
        Uploading = 6,
        /// <summary>
        /// Not a stored kind: asks StoryWrite for thumbnails of every kind.
        /// </summary>
        All = 255,

        // The kinds above under the names the storyboard creator, the databases and the plug-ins
        // use: a frame count gives Storyboard frames, one frame per interval gives Proxy frames,
        // and custom (chapter) thumbnails are the manual ones, deleted by their GUID.
        AutomaticCount = TotalFrames,
        Storyboard = TotalFrames,
        OneFramePerInterval = Interval,
        Proxy = Interval,
        Auto = SceneDetection,
        Shot = SceneDetection,
        Custom = Manual,
        MAM_STORYBOARD_CHAPTER_THUMB = Manual,
        MAM_STORYBOARD_ALL = All
    }

    /// <summary>
    /// One enum covers file, directory and category operations. Values are explicit, so reordering
    /// does not renumber them.
    /// </summary>
    public enum Operations : byte
    {
        FileDelete = 0,
        FileRename = 1,
        FileUpdate = 2,
        FileChange = 3,
        FileCreated = 4,
        FileError = 5,
        FileDeleteFromRename = 6,
        DirectoryRenamed = 7,
        DirectoryDelete = 8,
        DirectoryCreated = 9,
        DirectoryChange = 10,
        ExtensionRemoved = 11,
        CategoryAdd = 12
    }
}
