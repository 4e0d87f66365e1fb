/*
 * Holds a position as a TimeSpan plus a frame rate, and works out the frame number within the
 * current second whenever the rate is assigned. Text output goes through CasTimeCalculator, which
 * splits the total seconds into HH:MM:SS.FF at this timecode's rate. The arithmetic and comparison
 * operators act on total seconds alone, so timecodes with different rates can be combined; such a
 * sum or difference gets a 100 fps rate. Nothing changes the TimeSpan after construction.
 */
using System;

namespace Elnenor.Library
{
    [Serializable]
    public class CasTimeCode : IConvertible
    {
        /// <summary>
        /// The position itself. Only the constructors set it, so Frame, which is computed from it
        /// when FrameRate is assigned, stays consistent.
        /// </summary>
        private TimeSpan m_TimeSpan;
        private int m_Frame;
        /// <summary>
        /// Defaults to 100 fps. The string-only constructor never calls the FrameRate setter, so it
        /// keeps this rate and Frame stays 0.
        /// </summary>
        private double m_FrameRate = 100;

        public CasTimeCode(double totalSeconds, double frameRate)
        {
            m_TimeSpan = TimeSpan.FromSeconds(totalSeconds);
            // This must come after the TimeSpan assignment, because the FrameRate setter reads
            // m_TimeSpan to compute Frame.
            FrameRate = frameRate;
        }

        public CasTimeCode(long ticks, double frameRate)
        {
            m_TimeSpan = new TimeSpan(ticks);
            FrameRate = frameRate;
        }

        public CasTimeCode(string strTime)
        {
            // TimeSpan.Parse throws FormatException on text it cannot read, whereas the
            // two-argument constructor falls back to zero.
            m_TimeSpan = TimeSpan.Parse(strTime);
        }

        public CasTimeCode(string strTime, double frameRate)
        {
            long ticks;
            TimeSpan span;

            // A bare integer is read as ticks before TimeSpan syntax is tried, so "10" gives 10
            // ticks (one microsecond), not 10 days. Text that matches neither form gives zero.
            if (long.TryParse(strTime, out ticks))
                m_TimeSpan = new TimeSpan(ticks);
            else if (TimeSpan.TryParse(strTime, out span))
                m_TimeSpan = span;
            else
                m_TimeSpan = TimeSpan.Zero;

            FrameRate = frameRate;
        }

        public int Hours
        {
            get { return m_TimeSpan.Hours; }
        }

        public int Minutes
        {
            get { return m_TimeSpan.Minutes; }
        }

        public int Seconds
        {
            get { return m_TimeSpan.Seconds; }
        }

        public long Ticks
        {
            get { return m_TimeSpan.Ticks; }
        }

        public double TotalSeconds
        {
            get { return m_TimeSpan.TotalSeconds; }
        }

        public int Milliseconds
        {
            get { return m_TimeSpan.Milliseconds; }
        }

        public int Frame
        {
            get { return m_Frame; }
        }

        public double FrameRate
        {
            get { return m_FrameRate; }
            set
            {
                // Rates at or below 0.001, including zero and negatives, are replaced by 100 fps.
                if (value <= 0.001)
                    value = 100;

                // Refresh frame
                m_FrameRate = value;
                if (m_FrameRate != 0)
                {
                    // Need to round since it's a smallest part of seconds. (ex. tc value is
                    // -> "00:07:03.366666666666667", framerate is "29", frame = 9.86666666666667).
                    // So Math.Roung the frame to 10
                    double myValue = m_TimeSpan.TotalSeconds;
                    // Frame is the fractional part of the seconds times the rate, rounded. For
                    // example, 1.99 s at 25 fps gives 0.99 × 25 = 24.75, which rounds to 25.
                    int myFrame = (int)Math.Round((myValue - Math.Truncate(myValue)) * m_FrameRate);

					// Rounding can reach the rate itself. For a whole rate, a frame equal to the
					// rate is pulled back by one (25 becomes 24 at 25 fps). For a fractional rate,
					// only a frame above the truncated rate is pulled back, so at 29.97 frame 30
					// becomes 29 and frame 29 stays 29. A negative span gives a negative Frame.
					double isFramerateWhole = (m_FrameRate == Math.Floor(m_FrameRate)) ? 1 : 0;
					if (isFramerateWhole == 1)
					{
						if (myFrame >= (int)m_FrameRate)
						{
							myFrame--;
						}
					}
					else
					{
						if (myFrame > (int)m_FrameRate)
						{
							myFrame--;
						}
					}
                    m_Frame = myFrame;
                }
            }
        }

        public int TotalFrames
        {
            // The result is truncated, so 2.5 s at 29.97 fps (74.925) gives 74.
            get { return (int)(m_TimeSpan.TotalSeconds * FrameRate); }
        }

        // This should be the timecode of the item minus the in point. Used for backtiming
        public double Position
        {
            get
            {
                return m_TimeSpan.TotalSeconds;
            }
        }

        public TimeSpan Time
        {
            get { return m_TimeSpan; }
        }

        public CasTimeCode Clone()
        {
            // A shallow copy is independent because every field is a value type.
            return (CasTimeCode)this.MemberwiseClone();
        }

        /// <summary>
        /// Formats whole seconds, a dot and three truncated millisecond digits, zero-padded. For
        /// example, 12.0456 gives 12 and 45, written as "12.045".
        /// </summary>
        public string GetSecondsString()
        {
            double totalSecs = TotalSeconds;
            int baseSec = (int)totalSecs;
            int remainderSec = (int)((totalSecs - baseSec) * 1000);

            string fractionTag = remainderSec.ToString();
            if (remainderSec < 10)
                fractionTag = "00" + fractionTag;
            else if (remainderSec < 100)
                fractionTag = "0" + fractionTag;
            
            return baseSec.ToString() + "." + fractionTag;
        }

        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// Uses the caller's calculator, so its frame rate and drop-frame setting apply instead of
        /// this timecode's own rate.
        /// </summary>
        public string ToString(Elnenor.Utility.CasTimeCalculator timeCalc)
        {
            return timeCalc.ConvertToTimeString(m_TimeSpan.TotalSeconds);
        }

        public string ToString(bool addDaysToHours)
        {
            // Each call makes a fresh calculator set to this rate. Its setter may normalise the
            // rate, and drop frame stays off, so the output is plain HH:MM:SS.FF with hours taken
            // modulo 24.
            Elnenor.Utility.CasTimeCalculator timeCalc = new Elnenor.Utility.CasTimeCalculator();
            timeCalc.FrameRate = this.m_FrameRate;
            return timeCalc.ConvertToTimeString(m_TimeSpan.TotalSeconds);
        }

        public static CasTimeCode operator +(CasTimeCode lVal, CasTimeCode rVal)
        {
            double sum = lVal.TotalSeconds + rVal.TotalSeconds;
            // The result keeps the shared rate only when both sides match exactly, so 25 fps plus
            // 30 fps gives a 100 fps timecode.
            double frameRate = 100;
            if (lVal.FrameRate == rVal.FrameRate)
                frameRate = lVal.FrameRate;

            return new CasTimeCode(sum, frameRate);
        }

        public static CasTimeCode operator -(CasTimeCode lVal, CasTimeCode rVal)
        {
            // The difference may be negative. TimeSpan.FromSeconds accepts that, and the resulting
            // Frame is then negative too.
            double sum = lVal.TotalSeconds - rVal.TotalSeconds;
            double frameRate = 100;
            if (lVal.FrameRate == rVal.FrameRate)
                frameRate = lVal.FrameRate;

            return new CasTimeCode(sum, frameRate);
        }

        public static bool operator <(CasTimeCode lVal, CasTimeCode rVal)
        {
            // Ordering compares total seconds only and ignores frame rates. No equality operator
            // is defined here, so == compares references.
            return lVal.TotalSeconds < rVal.TotalSeconds;
        }

        public static bool operator >(CasTimeCode lVal, CasTimeCode rVal)
        {
            return lVal.TotalSeconds > rVal.TotalSeconds;
        }

        #region IConvertible Members

        public TypeCode GetTypeCode()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public char ToChar(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            // Reads the span's ticks as a DateTime counted from midnight on 1 January of year 1. A
            // negative span makes the DateTime constructor throw.
            return new DateTime(this.Ticks);
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public double ToDouble(IFormatProvider provider)
        {
            DateTime tt = new DateTime(this.Ticks);
            // TimeOfDay drops whole days, so a 25-hour timecode converts to 3600, not 90000.
            return tt.TimeOfDay.TotalSeconds;
        }

        public short ToInt16(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int ToInt32(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public long ToInt64(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public float ToSingle(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public string ToString(IFormatProvider provider)
        {
            return ToString();
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
