using System;

/// <summary>
/// The kinds of browsable item: folders and files. A filter holds the kinds it lets through.
/// </summary>
[Flags]
internal enum BrowseFilter
{
    None = 0,
    Folders = 1,
    Files = 2,
    All = Folders | Files
}
