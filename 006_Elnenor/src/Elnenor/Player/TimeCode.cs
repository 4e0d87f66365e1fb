using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Elnenor.Utility;

namespace Elnenor.Player
{
    /// <summary>
    /// A position or length in video frames at a frame rate (25 unless given), drop-frame counted
    /// at the NTSC rates when asked. The payload is the frame count, as the media readers seek by
    /// it. An integer given alone is a frame count, a double alone a number of seconds. Hours,
    /// Minutes, Seconds and Frames are the parts of the SMPTE timecode; TotalSeconds and
    /// TotalMilliseconds the time the frames last. It converts to a TimeSpan, and both ways to the
    /// LTC renderer's Elnenor.LTCTimeCode. In a saved project it is an element with its frame count,
    /// frame rate and drop-frame flag.
    /// </summary>
    public sealed class TimeCode : IComparable<TimeCode>, IXmlSerializable
    {
        public const double DefaultFrameRate = 25;

        private long frames;
        private double frameRate;
        private bool dropFrame;

        public static readonly TimeCode Zero = new TimeCode(0);

        public TimeCode() : this(0L)
        {
        }

        public TimeCode(long frames) : this(frames, DefaultFrameRate)
        {
        }

        public TimeCode(double seconds) : this((long)Math.Round(seconds * DefaultFrameRate), DefaultFrameRate)
        {
        }

        public TimeCode(long frames, double frameRate, bool dropFrame = false)
        {
            this.frames = frames;
            this.frameRate = frameRate > 0 ? frameRate : DefaultFrameRate;
            this.dropFrame = dropFrame;
        }

        public static TimeCode FromSeconds(double seconds, double frameRate, bool dropFrame = false)
        {
            return new TimeCode((long)Math.Round(seconds * frameRate), frameRate, dropFrame);
        }

        public static TimeCode FromPayload(long payload)
        {
            return new TimeCode(payload);
        }

        public static TimeCode FromNumber(long number)
        {
            return new TimeCode(number);
        }

        public long ToPayload()
        {
            return frames;
        }

        public int TotalFrames
        {
            get { return checked((int)frames); }
        }

        public double FrameRate
        {
            get { return frameRate; }
        }

        public bool DropFrame
        {
            get { return dropFrame; }
        }

        /// <summary>
        /// Frame numbers a second counts: the rate rounded up, 30 for 29.97.
        /// </summary>
        public int FramesInSecond
        {
            get { return (int)Math.Ceiling(frameRate - 0.001); }
        }

        public int Hours
        {
            get { return Parts()[0]; }
        }

        public int Minutes
        {
            get { return Parts()[1]; }
        }

        public int Seconds
        {
            get { return Parts()[2]; }
        }

        public int Frames
        {
            get { return Parts()[3]; }
        }

        public double TotalSeconds
        {
            get { return frames / frameRate; }
        }

        public double TotalMilliseconds
        {
            get { return TotalSeconds * 1000; }
        }

        /// <summary>
        /// The milliseconds part of the time, 0 to 999.
        /// </summary>
        public int Milliseconds
        {
            get { return (int)(Math.Abs(TotalMilliseconds) % 1000); }
        }

        public bool IsEmpty()
        {
            return frames == 0;
        }

        public TimeCode Plus(TimeCode other)
        {
            return this + other;
        }

        public TimeCode Minus(TimeCode other)
        {
            return this - other;
        }

        /// <summary>
        /// Hours, minutes, seconds and frames of the absolute frame count, drop-frame numbered
        /// when DropFrame is set.
        /// </summary>
        private int[] Parts()
        {
            var calculator = new CasTimeCalculator { FrameRate = frameRate, IsDropFrame = dropFrame };
            int h = 0, m = 0, s = 0, f = 0;
            calculator.CalculateTimePartsFromFrames((int)Math.Abs(frames), ref h, ref m, ref s, ref f);
            return new[] { h, m, s, f };
        }

        /// <summary>
        /// hh:mm:ss:ff, with ';' before the frames when drop-frame counted.
        /// </summary>
        public string Format()
        {
            return string.Format("{0}{1:00}:{2:00}:{3:00}{4}{5:00}", frames < 0 ? "-" : "", Hours, Minutes, Seconds, dropFrame ? ";" : ":", Frames);
        }

        /// <summary>
        /// The time as a watch shows it: hh:mm:ss.ff.
        /// </summary>
        public string ComposeWatchString()
        {
            return string.Format("{0}{1:00}:{2:00}:{3:00}.{4:00}", frames < 0 ? "-" : "", Hours, Minutes, Seconds, Frames);
        }

        public override string ToString()
        {
            return Format();
        }

        /// <summary>
        /// Drop-frame counting is used by the NTSC rates 29.97 and 59.94.
        /// </summary>
        public static bool IsDropFrame(double framerate, double duration)
        {
            return Math.Abs(framerate - 29.97) < 0.01 || Math.Abs(framerate - 59.94) < 0.01;
        }

        /// <summary>
        /// Compares the times the two stand for. Null sorts before every timecode.
        /// </summary>
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Only the serializer reads into a TimeCode, one it has just made.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            frames = XmlConvert.ToInt64(reader.GetAttribute("Frames"));
            frameRate = XmlConvert.ToDouble(reader.GetAttribute("FrameRate"));
            dropFrame = XmlConvert.ToBoolean(reader.GetAttribute("DropFrame"));
            reader.Skip();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("Frames", XmlConvert.ToString(frames));
            writer.WriteAttributeString("FrameRate", XmlConvert.ToString(frameRate));
            writer.WriteAttributeString("DropFrame", XmlConvert.ToString(dropFrame));
        }

        public static int Compare(TimeCode a, TimeCode b)
        {
            if ((object)a == null || (object)b == null)
                return ((object)a == null ? 0 : 1) - ((object)b == null ? 0 : 1);
            if (a.frameRate == b.frameRate)
                return a.frames.CompareTo(b.frames);
            return a.TotalSeconds.CompareTo(b.TotalSeconds);
        }

        public int CompareTo(TimeCode other)
        {
            return Compare(this, other);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TimeCode;
            return (object)other != null && Compare(this, other) == 0;
        }

        public override int GetHashCode()
        {
            return TotalSeconds.GetHashCode();
        }

        public static bool operator ==(TimeCode a, TimeCode b) { return Compare(a, b) == 0; }

        public static bool operator !=(TimeCode a, TimeCode b) { return Compare(a, b) != 0; }

        public static bool operator >(TimeCode a, TimeCode b) { return Compare(a, b) > 0; }

        public static bool operator <(TimeCode a, TimeCode b) { return Compare(a, b) < 0; }

        public static bool operator >=(TimeCode a, TimeCode b) { return Compare(a, b) >= 0; }

        public static bool operator <=(TimeCode a, TimeCode b) { return Compare(a, b) <= 0; }

        /// <summary>
        /// The sum and the difference keep the left timecode's rate.
        /// </summary>
        public static TimeCode operator +(TimeCode a, TimeCode b)
        {
            return new TimeCode(a.frames + (long)Math.Round(b.TotalSeconds * a.frameRate), a.frameRate, a.dropFrame);
        }

        public static TimeCode operator -(TimeCode a, TimeCode b)
        {
            return new TimeCode(a.frames - (long)Math.Round(b.TotalSeconds * a.frameRate), a.frameRate, a.dropFrame);
        }

        public static implicit operator TimeSpan(TimeCode tc)
        {
            return (object)tc == null ? TimeSpan.Zero : TimeSpan.FromTicks((long)Math.Round(tc.frames * TimeSpan.TicksPerSecond / tc.frameRate));
        }

        /// <summary>
        /// The LTC form: the parts (hours within the day), the rate as a fraction (30000/1001 for
        /// 29.97) and the drop-frame flag.
        /// </summary>
        public static implicit operator LTCTimeCode(TimeCode tc)
        {
            if ((object)tc == null)
                tc = Zero;
            int numerator = (int)Math.Round(tc.frameRate), denominator = 1;
            if (Math.Abs(tc.frameRate - numerator) > 0.001)
            {
                numerator = (int)Math.Ceiling(tc.frameRate) * 1000;
                denominator = 1001;
            }
            return new LTCTimeCode(tc.Hours % 24, tc.Minutes, tc.Seconds, tc.Frames, numerator, denominator, tc.dropFrame);
        }

        public static implicit operator TimeCode(LTCTimeCode ltc)
        {
            double rate = ltc.RateDenominator > 0 ? (double)ltc.RateNumerator / ltc.RateDenominator : DefaultFrameRate;
            var calculator = new CasTimeCalculator { FrameRate = rate, IsDropFrame = ltc.DropFrame };
            return new TimeCode(calculator.CalculateTotalFrames(ltc.Hours, ltc.Minutes, ltc.Seconds, ltc.Frames), rate, ltc.DropFrame);
        }
    }
}
