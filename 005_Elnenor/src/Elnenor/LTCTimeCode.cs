namespace Elnenor
{
    /// <summary>
    /// A timecode as LTC carries it: hours, minutes, seconds and frames, at the frame rate
    /// RateNumerator / RateDenominator (25 / 1, 30000 / 1001 ...), with the drop-frame flag.
    /// </summary>
    public struct LTCTimeCode
    {
        public int Hours;
        public int Minutes;
        public int Seconds;
        public int Frames;
        public int RateNumerator;
        public int RateDenominator;
        public bool DropFrame;

        public LTCTimeCode(int hours, int minutes, int seconds, int frames, int rateNumerator, int rateDenominator, bool dropFrame)
        {
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
            Frames = frames;
            RateNumerator = rateNumerator;
            RateDenominator = rateDenominator;
            DropFrame = dropFrame;
        }
    }
}
