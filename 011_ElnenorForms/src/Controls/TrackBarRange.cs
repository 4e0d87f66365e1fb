using System;

// The Player names this type through its own Elnenor.Player.UI.Controls namespace; it lives here,
// beside MtsRangeTrackBar whose Value it is, under the namespace the Player looks in.
namespace Elnenor.Player.UI.Controls
{
    /// <summary>
    /// A range of an MtsRangeTrackBar, from Min to Max in the bar's units (the Player uses
    /// milliseconds).
    /// </summary>
    public struct TrackBarRange
    {
        private readonly int m_Min;
        private readonly int m_Max;
        private readonly int m_TrackLength;

        /// <summary>
        /// Values are truncated to whole units, as the callers' (int) casts do.
        /// </summary>
        public TrackBarRange(double min, double max)
            : this((int)min, (int)max, 0)
        {
        }

        internal TrackBarRange(int min, int max, int trackLength)
        {
            m_Min = min;
            m_Max = max;
            m_TrackLength = trackLength;
        }

        public int Min
        {
            get { return m_Min; }
        }

        public int Max
        {
            get { return m_Max; }
        }

        /// <summary>
        /// The length of the range, its units taken as milliseconds.
        /// </summary>
        public TimeSpan Time
        {
            get { return TimeSpan.FromMilliseconds(m_Max - m_Min); }
        }

        /// <summary>
        /// The share of the whole track that the range plays: 1.0 when it spans the track, 0.5 for
        /// half of it. A range that a bar did not hand out knows no track and counts as whole.
        /// </summary>
        public double TotalPlaybackRate
        {
            get { return m_TrackLength > 0 ? (double)(m_Max - m_Min) / m_TrackLength : 1.0; }
        }
    }
}
