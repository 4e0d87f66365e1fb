using System;

namespace Elnenor.Player
{
    /// <summary>
    /// A position or length in video frames. The payload is the frame count, as the media readers
    /// seek by it; Format shows it as hh:mm:ss:ff at 25 frames a second.
    /// </summary>
    public sealed class TimeCode : IComparable<TimeCode>
    {
        private const int FramesPerSecond = 25;

        private readonly long frames;

        public static readonly TimeCode Zero = new TimeCode(0);

        public TimeCode()
        {
        }

        public TimeCode(long frames)
        {
            this.frames = frames;
        }

        public long TotalFrames
        {
            get { return frames; }
        }

        public static TimeCode FromPayload(long payload)
        {
            return new TimeCode(payload);
        }

        public long ToPayload()
        {
            return frames;
        }

        public bool IsEmpty()
        {
            return frames == 0;
        }

        public string Format()
        {
            long f = Math.Abs(frames);
            return string.Format("{0}{1:00}:{2:00}:{3:00}:{4:00}", frames < 0 ? "-" : "",
                f / (FramesPerSecond * 3600), f / (FramesPerSecond * 60) % 60, f / FramesPerSecond % 60, f % FramesPerSecond);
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
        /// Null sorts before every timecode.
        /// </summary>
        public static int Compare(TimeCode a, TimeCode b)
        {
            return ((object)a == null ? long.MinValue : a.frames).CompareTo((object)b == null ? long.MinValue : b.frames);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TimeCode;
            return (object)other != null && other.frames == frames;
        }

        public override int GetHashCode()
        {
            return frames.GetHashCode();
        }

        public static bool operator ==(TimeCode a, TimeCode b) { return Compare(a, b) == 0; }

        public static bool operator !=(TimeCode a, TimeCode b) { return Compare(a, b) != 0; }

        public int CompareTo(TimeCode other)
        {
            return Compare(this, other);
        }

        public static bool operator >(TimeCode a, TimeCode b) { return Compare(a, b) > 0; }

        public static bool operator <(TimeCode a, TimeCode b) { return Compare(a, b) < 0; }
    }
}
