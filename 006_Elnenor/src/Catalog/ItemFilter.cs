using System;

/// <summary>
/// The kinds of catalog node: a folder, or a clip (a media file). A filter holds the kinds it lets
/// through.
/// </summary>
[Flags]
internal enum ItemFilter
{
    None = 0,
    Folder = 1,
    Clip = 2,
    All = Folder | Clip
}
