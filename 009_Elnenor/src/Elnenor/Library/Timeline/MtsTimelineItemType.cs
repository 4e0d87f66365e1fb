using System;

namespace Elnenor.Library.Timeline
{
    /// <summary>
    /// What a timeline item plays.
    /// </summary>
    [Serializable]
    public enum MtsTimelineItemType
    {
        Video = 0,
        Audio = 1,
        Image = 2
    }
}
