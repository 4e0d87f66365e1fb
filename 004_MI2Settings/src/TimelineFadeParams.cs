/*
 * Fade start and end times in milliseconds, with the gain percentage at each end.
 */
using System;

namespace MI2Settings
{
    [Serializable]
    public class TimelineFadeParams
    {
        public double FadeBeginInMs;
        public double FadeEndInMs;
        public double FadeBeginGainInPercent;
        public double FadeEndGainInPercent;

        public TimelineFadeParams Clone()
        {
            // All fields are doubles, so this shallow copy is fully independent.
            return (TimelineFadeParams)this.MemberwiseClone();
        }
    }
}
