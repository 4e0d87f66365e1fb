namespace Elnenor.Forms.Controls
{
    /// <summary>
    /// The value of an MtsSimpleTrackBar. It converts to and from int, so it reads and sets as
    /// the bar's plain position too.
    /// </summary>
    public struct TrackBarValue
    {
        private readonly int m_Value;

        public TrackBarValue(int value)
        {
            m_Value = value;
        }

        /// <summary>
        /// The value as a speed factor in percent, as the Player's speed bars read it (100 is
        /// normal speed).
        /// </summary>
        public double TotalFactor
        {
            get { return m_Value; }
        }

        public static implicit operator int(TrackBarValue value)
        {
            return value.m_Value;
        }

        public static implicit operator TrackBarValue(int value)
        {
            return new TrackBarValue(value);
        }
    }
}
