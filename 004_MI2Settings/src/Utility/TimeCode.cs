/*
 * Represents an hours, minutes, seconds and frames timecode at a given frame rate. It converts to
 * and from frame totals, durations in seconds, "HH:MM:SS:FF" strings and four-byte BCD. The parts
 * are public fields: TotalFrames derives a frame count from them on first read and caches it,
 * while its setter and the frame-based constructors split a total back into parts. Comparisons use
 * only TotalFrames, and + and - build a 25 fps result from the summed or differenced totals.
 */
using System;
using System.Xml.Serialization;

namespace MI2Settings.Utility
{
    public struct TimeCode
    {
        public int Hour;
        public int Minute;
        public int Second;
        public int Frame;

        /// <summary>
        /// False on default values such as Empty; ToString then prints dashes.
        /// </summary>
        public bool Initialized;

        /// <summary>
        /// calculate when it is called. Need to reset it when any of time parts is updated.
        /// </summary>
        [XmlIgnore]
        private Int64 m_TotalFrameCount;
        public double FrameRate;

        /// <summary>
        /// Empty is the default value: all parts and FrameRate are zero, and Initialized is false.
        /// </summary>
        [XmlIgnore]
        public static readonly TimeCode Empty;

        /// <summary>
        /// The copy starts with no cached total and is marked initialized even if the source was
        /// not.
        /// </summary>
        public TimeCode(ref TimeCode _origin)
        {
            this.Hour = _origin.Hour;
            this.Minute = _origin.Minute;
            this.Second = _origin.Second;
            this.Frame = _origin.Frame;

            this.m_TotalFrameCount = 0;

            FrameRate = _origin.FrameRate;

            Initialized = true;
        }
        public TimeCode(int _Hour, int _Minute, int _Second, int _Frame)
            : this(_Hour, _Minute, _Second, _Frame, 25)
        {
        }
        public TimeCode(int _Hour, int _Minute, int _Second, int _Frame, double frameRate)
        {
            this.Hour = _Hour;
            this.Minute = _Minute;
            this.Second = _Second;
            this.Frame = _Frame;

            m_TotalFrameCount = 0;

            FrameRate = frameRate;

            Initialized = true;
        }
        /// <summary>
        /// Always 25 fps. Example: 90061 frames gives Hour 1 (90061 / 90000), Minute 0, Second 2
        /// (61 / 25) and Frame 11 (61 % 25).
        /// </summary>
        public TimeCode(Int64 _totalFrames)
        {
            FrameRate = 25;

            Hour = (int)(_totalFrames / (60 * 60 * FrameRate));
            Minute = (int)((_totalFrames % (60 * 60 * FrameRate)) / (60 * FrameRate));
            Second = (int)((_totalFrames % (60 * FrameRate)) / FrameRate);
            Frame = (int)(_totalFrames % FrameRate);

            m_TotalFrameCount = _totalFrames;

            Initialized = true;
        }
        public TimeCode(double duration, double frameRate)
        {
            FrameRate = frameRate;

            // TimeSpan's Hours component leaves out whole days, so from 24 hours on the parts drop
            // them while the cached total keeps them.
            TimeSpan ts = TimeSpan.FromSeconds(duration);
            Hour = ts.Hours;
            Minute = ts.Minutes;
            Second = ts.Seconds;
            // Frame truncates like the total. 1.5 s at 25 fps gives Frame 12 and a
            // total of 37.
            Frame = (int)((duration - (int)duration) * frameRate); ;

            m_TotalFrameCount = (long)(duration * frameRate);

            Initialized = true;
        }
        public TimeCode(Int64 totalFrames, double frameRate)
        {
            calculateTimeParts(totalFrames, frameRate, out Hour, out Minute, out Second, out Frame);

            FrameRate = frameRate;
            m_TotalFrameCount = totalFrames;
            Initialized = true;
        }

        [XmlIgnore]
        public Int64 TotalFrames
        {
            get
            {
                // A cache of 0 counts as not computed, so parts assigned after a read are not
                // reflected until the cache is cleared.
                if (m_TotalFrameCount == 0)
                {
                    if (FrameRate == 25.0)  // hours * 3600 * 25 + minutes * 60 * 25 + seconds * 25 + frames
                    {
                        // Example: 01:00:02:11 gives 90000 + 0 + 50 + 11 = 90061.
                        m_TotalFrameCount = Hour * 60 * 60 * 25 + Minute * 60 * 25 + Second * 25 + Frame;
                    }
                    else
                    {
                        // Other rates multiply in double and truncate once at the end; at 29.97
                        // fps, 00:00:01:00 gives 29.
                        m_TotalFrameCount = (Int64)(Hour * 60 * 60 * FrameRate + Minute * 60 * FrameRate + Second * FrameRate + Frame);
                    }
                }
                return m_TotalFrameCount;
            }
            set
            {
                if (this.FrameRate == 25.0)
                {
                    Hour = (int)(value / (60 * 60 * 25));
                    Minute = (int)((value % (60 * 60 * 25)) / (60 * 25));
                    Second = (int)((value % (60 * 25)) / 25);
                    Frame = (int)(value % 25);
                }
                else
                {
                    calculateTimeParts(value, this.FrameRate, out Hour, out Minute, out Second, out Frame);
                }

                m_TotalFrameCount = value;
                Initialized = true;
            }
        }

        [XmlIgnore]
        public double TotalSeconds  
        {
            get
            {
                // Frames add as a fraction of a second: 00:00:01:12 at 25 fps gives 1.48.
                return Hour * 60 * 60 + Minute * 60 + Second + Frame / FrameRate;
            }
        }

        //Operators
        /// <summary>
        /// Assume the new frame rate is 25.0, parse an string value in the format of “HH:MM:SS:FF"
        /// </summary>
        /// <param name="_formattedValue"></param>
        /// <returns></returns>
        public static explicit operator TimeCode(String _formattedValue)  // string format is HH:MM:SS:FF
        {
            // Reads two digits at offsets 0, 3, 6 and 9 without checking separators, so ToString's
            // dotted output also parses. A string under 11 characters makes Substring throw, and
            // non-digit text makes Convert.ToInt32 throw.
            return new TimeCode(Convert.ToInt32(_formattedValue.Substring(0, 2)),
                Convert.ToInt32(_formattedValue.Substring(3, 2)),
                Convert.ToInt32(_formattedValue.Substring(6, 2)),
                Convert.ToInt32(_formattedValue.Substring(9, 2)));
        }

        public static bool operator ==(TimeCode _left, TimeCode _right)
        {
            // Frame rates are ignored: 00:00:01:00 at 25 fps equals 00:00:00:25 at 30 fps, since
            // both total 25.
            return _left.TotalFrames == _right.TotalFrames;
        }

        public static bool operator <(TimeCode _left, TimeCode _right)
        {
            return _left.TotalFrames < _right.TotalFrames;
        }

        public static bool operator >=(TimeCode _left, TimeCode _right)
        {
            return _left.TotalFrames >= _right.TotalFrames;
        }

        public static bool operator <=(TimeCode _left, TimeCode _right)
        {
            return _left.TotalFrames <= _right.TotalFrames;
        }

        public static bool operator >(TimeCode _left, TimeCode _right)
        {
            return _left.TotalFrames > _right.TotalFrames;
        }

        public static bool operator !=(TimeCode _left, TimeCode _right)
        {
            return !(_left == _right);
        }

        public static TimeCode operator +(TimeCode _left, TimeCode _right)
        {
            // The result always comes from the 25 fps constructor, whatever the operands' rates.
            return new TimeCode(_left.TotalFrames + _right.TotalFrames);
        }

        public static TimeCode operator -(TimeCode _left, TimeCode _right)
        {
            return new TimeCode(_left.TotalFrames - _right.TotalFrames);
        }

        public override bool Equals(object obj)
        {
            // These keep the ValueType behaviour, which compares every field, including FrameRate
            // and the cache, rather than TotalFrames.
            return base.Equals(obj); // Suppress warning CS0660: 'TimeCode' defines operator ==’ or ‘operator !=' but does not override Object.Equals(object o)
        }

        public override int GetHashCode()
        {
            return base.GetHashCode(); // Suppress warning CS0661: 'TimeCode' defines operator ==’ or ‘operator !=' but does not override Object.GetHashCode()
        }

        public static TimeCode GetTimeFromBCD(byte[] _timeAsByte, double frameRate)
        {
            // Byte 0 holds frames, 1 seconds, 2 minutes and 3 hours; the array needs at least four
            // bytes.
            return new TimeCode(BcdToDecimal(_timeAsByte[3]),
                          BcdToDecimal(_timeAsByte[2]),
                          BcdToDecimal(_timeAsByte[1]),
                          BcdToDecimal(_timeAsByte[0]),
                          frameRate);
        }

        public void SaveTimeToBCD(ref byte[] _timeAsByte)
        {
            // A null or too-short array is replaced by a new four-byte one handed back through
            // ref; a longer array is written in place, and bytes after index 3 stay unchanged.
            if (_timeAsByte == null)
            {
                _timeAsByte = new byte[4];
            }
            else if (_timeAsByte.Length < 4)
            {
                _timeAsByte = new byte[4];
            }

            _timeAsByte[0] = DecimalToBcd((byte)Frame);
            _timeAsByte[1] = DecimalToBcd((byte)Second);
            _timeAsByte[2] = DecimalToBcd((byte)Minute);
            _timeAsByte[3] = DecimalToBcd((byte)Hour);
        }

        private static byte BcdToDecimal(byte _bcdNumber)
        {
            // The byte is widened to int before shifting, so the shift pair yields its upper
            // nibble: 0x59 gives 5 * 10 + 9 = 59.
            return (byte)(((_bcdNumber << 1) >> 5) * 10 + (_bcdNumber & 0x0f));
        }

        private static byte DecimalToBcd(byte _DecimalNumber)
        {
            // Tens go to the upper nibble and units to the lower: 59 gives 0x59.
            return (byte)((_DecimalNumber / 10) << 4 | (_DecimalNumber % 10));
        }

        public override String ToString()
        {
            // Frames follow a dot, e.g. 01:02:03.04.
            if (!Initialized || checkError()) { return "--:--:--.--"; }  // prompt error info
            return Hour.ToString("00") + ":" + Minute.ToString("00") + ":" + Second.ToString("00") + "." + Frame.ToString("00");
        }

        private bool checkError()
        {
            // Hours must lie in 0 to 23, and minutes and seconds in 0 to 59; Frame has no bound
            // here.
            return (Hour < 0 || Hour > 23 || Minute < 0 || Minute > 59 || Second < 0 || Second > 59);
        }

        private static void calculateTimeParts(Int64 totalFrames, double frameRate, out int hour, out int min, out int sec, out int frm)
        {
            double remainder = totalFrames;

            // Frames per hour are truncated to a whole number, while minutes and seconds use the
            // exact rate. Example at 30 fps: 110000 frames gives 1 hour with 2000 left, 1 minute
            // with 200 left, then 6 seconds and 20 frames.
            double totalFramesInCubicHour = (Int64)(3600 * frameRate);

            hour = (int)(remainder / totalFramesInCubicHour);
            remainder -= hour * totalFramesInCubicHour;

            min = (int)(remainder / (60 * frameRate));
            remainder -= min * (60 * frameRate);

            sec = (int)(remainder / frameRate);
            remainder -= sec * frameRate;

            frm = (int) remainder;
        }


    }
}
