/*
 * Flags naming explorer parts to update, one bit each from 1 up to 524288.
 */
using System;

namespace Elnenor.Library.Enums
{
    [Flags]
    public enum MtsExplorerUpdate
    {
        /// <summary>
        /// All is 0, the empty set, so HasFlag(All) is true for every value; Thumbnail with Status
        /// is 5.
        /// </summary>
        All = 0,
        Thumbnail = 1,
        Format = 2,
        Status = 4,
        OngoingOperation = 8,
        Storyboard = 16,
        Proxy = 32,
        Index = 64,
        Clip = 128,
        Metadata = 256,
        Category = 512,
        Object = 1024,
        LengthResolution = 2048,
        UnableToAccess = 4096,
        Popularity = 8192,
        DoubleCopy = 16384,
        ArchiveStatus = 32768,
        RetriveStatus = 65536,
        Rating = 131072,
        Ready = 262144,
        DoNotUpdateAssetViewer = 524288
    }
}
