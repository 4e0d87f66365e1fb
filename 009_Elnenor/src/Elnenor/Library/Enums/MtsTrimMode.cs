using System;

namespace Elnenor.Library.Enums
{
    /// <summary>
    /// Which in and out points of an asset a job cuts at, if any.
    /// </summary>
    [Serializable]
    public enum MtsTrimMode
    {
        NoTrim,
        MarkInOut,
        MasterInOut
    }
}
