using System;

namespace Elnenor.Media.EDL
{
    /// <summary>
    /// The tracks an EDL event edits (the CMX 3600 edit mode column: V, A, A2, AA, AV, A2/V, AA/V).
    /// The combined modes are the OR of their tracks.
    /// </summary>
    [Flags]
    public enum EditMode
    {
        NONE = 0,
        V = 1,
        A = 2,
        A2 = 4,
        AV = A | V,
        AA = A | A2,
        A2_V = A2 | V,
        AA_V = AA | V
    }

    /// <summary>
    /// The transition column of an EDL event: cut, dissolve, wipe, key, fade in, fade out;
    /// U when unknown.
    /// </summary>
    public enum TransitionType
    {
        U = 0,
        C,
        D,
        W,
        K,
        FI,
        FO
    }

    /// <summary>
    /// A reel's name and the source (clip or file) it stands for.
    /// </summary>
    public class ReelTag
    {
        public string ReelName;
        public string SourceName;
    }
}
