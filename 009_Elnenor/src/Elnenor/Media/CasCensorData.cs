using System;

namespace Elnenor.Media
{
    /// <summary>
    /// The tracks a censor mark hides.
    /// </summary>
    [Serializable]
    public enum CasCensorType
    {
        None = 0,
        Audio,
        Video,
        Both
    }

    /// <summary>
    /// One censor mark of an asset: from Start to End (seconds) on the tracks of CensorType.
    /// </summary>
    [Serializable]
    public class CasCensorData
    {
        public double Start;
        public double End;
        public CasCensorType CensorType;

        public CasCensorData(double start, double end, CasCensorType censorType)
        {
            Start = start;
            End = end;
            CensorType = censorType;
        }
    }
}
