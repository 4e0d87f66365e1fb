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
        Marker = 5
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
