/*
 * Holds one gain percentage; Clone returns a separate field-by-field copy.
 */
using System;

namespace MI2Settings
{
    [Serializable]
    public class TimelineGainParams
    {
        public double GainPercent;

        public TimelineGainParams Clone()
        {
            return (TimelineGainParams)this.MemberwiseClone();
        }
    }
}
