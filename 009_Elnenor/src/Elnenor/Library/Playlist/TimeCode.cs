using System;
using System.Xml.Serialization;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Hour, minute, second and frame are stored as given. The frame count is derived from them and
    /// the frame rate on every call.
    /// </summary>
    public struct TimeCode
    {
        /// <summary>
        /// Never assigned, so Zero is the default value: every part is 0 and the frame rate is 0.
        /// </summary>
        static TimeCode s_ZeroTC;
        int m_Hour;
        int m_Minute;
        int m_Second;
        int m_Frame;
        double m_FrameRate;
        bool m_IsDropFrame;

        public static TimeCode Zero { get { return s_ZeroTC; } }

        public int Hour
        {
            get { return m_Hour; }
            set { m_Hour = value; }
        }


        public int Minute
        {
            get { return m_Minute; }
            set { m_Minute = value; }
        }

        public int Second
        {
            get { return m_Second; }
            set { m_Second = value; }
        }

        public int Frame
        {
            get { return m_Frame; }
            set { m_Frame = value; }
        }

        /// <summary>
        /// Karenin suanki frame rate gosteriliyor. dolmus mu, bos mu hangi formatta oldugu gibi bilgilere buradan bakilabilir.
        /// </summary>
        public double FrameRate
        {
            get
            {
                return m_FrameRate;
            }
            set
            {
                m_FrameRate = value;
            }
        }

        public bool IsDropFrame
        {
            get { return m_IsDropFrame; }
            set { m_IsDropFrame = value; }
        }

        /// <summary>
        /// TimeCode'daki islemleri yapabilmek icin kullanilacak deger.7641745 etc.. gibi bir deger geliyor.
        /// </summary>
      
        [XmlIgnore]
        public long TotalFrames
        {
            // Recomputed from the parts on every read. XmlIgnore keeps it out of the XML.
            get { return calculateTotalFrames(); }
        }

        public bool IsZero
        {
            // Ignores frame rate and drop flag.
            get { return (m_Hour == 0 && m_Minute == 0 && m_Second == 0 && m_Frame == 0); }
        }

        public TimeCode(int hour, int minute, int second, int frame, 
            double frameRate, bool isDropFrame = false)
        {
            m_Hour = hour;
            m_Minute = minute;
            m_Second = second;
            m_Frame = frame;
            m_FrameRate = frameRate;
            m_IsDropFrame = isDropFrame;
        }

        /// <summary>
        /// Splits totalFrames using frameRate alone. isDropFrame only changes the separator in
        /// ToString, not the split.
        /// </summary>
        public TimeCode(long totalFrames, double frameRate, bool isDropFrame = false)
        {
            calculateTimeParts(totalFrames, frameRate, out m_Hour, out m_Minute, out m_Second, out m_Frame);
            m_FrameRate = frameRate;
            m_IsDropFrame = isDropFrame;
        }

        public TimeCode(double totalSeconds, double frameRate, bool isDropFrame = false)
        {
            // This equals totalSeconds * frameRate, truncated, so 2.5 seconds at 25 fps gives 62
            // frames.
            long frames = (long)((totalSeconds * 1000) / (1000.0 / frameRate));
            calculateTimeParts(frames, frameRate, out m_Hour, out m_Minute, out m_Second, out m_Frame);
            m_FrameRate = frameRate;
            m_IsDropFrame = isDropFrame;
        }

        public override string ToString()
        {
            // Frames are not range-checked. Only hour (0 to 23) and minute and second (0 to 59)
            // are.
            if (checkError())
            {
                return "--:--:--.--";
            }

            // Drop-frame uses ";" before the frames, e.g. 01:00:02;11.
            return this.Hour.ToString("00") +
                ":" +
                this.Minute.ToString("00") +
                ":" +
                this.Second.ToString("00") +
                (this.IsDropFrame ? ";" : ":") +
                this.Frame.ToString("00");
        }

        /// <summary>
        /// Compares frame counts only. Timecodes at different rates can therefore be equal here
        /// while Equals, which compares every field, says they are not.
        /// </summary>
        public static bool operator ==(TimeCode _left, TimeCode _right)
        {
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
            // Takes the left frame rate, or the right one when the left has none, and always clears
            // drop-frame. The right side's count comes from its own rate.
            double frameRate = _left.FrameRate != 0 ? _left.FrameRate : _right.FrameRate;
            return new TimeCode(_left.TotalFrames + _right.TotalFrames, frameRate, false);
        }

        public static TimeCode operator -(TimeCode _left, TimeCode _right)
        {
            // A right side later than the left gives a negative frame count.
            return new TimeCode(_left.TotalFrames - _right.TotalFrames, _left.FrameRate, false);
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares the parts only, ignoring frame rate and drop flag.
        /// </summary>
        public bool IsTimeValuesEqual(TimeCode other)
        {
            return m_Hour == other.m_Hour &&
                m_Minute == other.m_Minute &&
                m_Second == other.m_Second &&
                m_Frame == other.m_Frame;
        }

        private bool checkError()
        {
            return m_Hour < 0 || m_Hour > 23 ||
                   m_Minute < 0 || m_Minute > 59 ||
                   m_Second < 0 || m_Second > 59;
        }

        /// <summary>
        /// Frame Rate'de gosterilen deger ne olursa olsun, mantigimiz 29.97 dropframe uzerine kuruldu.
        /// Bu nedenle 25.00 degerinde bir timecode giriyorsan onu 29.97 ile calismaya uygun hale getirmen gerekiyor
        /// Bu fonks'u kullanarak 25 degerindeki bir kareyi 29.97e cevirebilirsin.
        /// Ornek kullanim : 
        /// int newFrm =0, newSec=0,newMin=0,newHr=0
        /// TimeCode.calculateTimeParts(newTC.TotalFrames,29.97,out newHr,out newMin,out newSec,out newFrm)
        /// 
        /// vererek 29.97 cinsinden ne degerde oldugunu hesaplayabilirsin.
        /// </summary>
        /// <param name="totalFrames"></param>
        /// <param name="frameRate"></param>
        /// <param name="hour"></param>
        /// <param name="min"></param>
        /// <param name="sec"></param>
        /// <param name="frm"></param>
        private static void calculateTimeParts(long totalFrames, double frameRate, out int hour, out int min, out int sec, out int frm)
        {
            // Worked example at 25 fps: 90061 frames gives 1 hour (90000 frames) with 61 left
            // over. That is 0 minutes, then 2 seconds (50 frames) and 11 frames, so the result is
            // 01:00:02:11.
            double frame = totalFrames;
            // The per-hour frame count is truncated to a whole number. Minutes and seconds use the
            // unrounded rate.
            double fps = ((long)(3600 * frameRate));

            hour = (int)(frame / fps);
            frame = frame - (hour * fps);

            min = (int)(frame / (60 * frameRate));
            frame = frame - (min * (60 * frameRate));

            sec = (int)(frame / frameRate);
            frame = frame - (sec * frameRate);

            // At rates like 29.97 the fractional leftover is dropped.
            frm = (int)frame;
        }

        /// <summary>
        /// Eldeki TimeCode degerini frame cinsinden KESIN hassasiyetle hesaplar. 29.97 icin 29.97 ile hesaplar
        /// 25 degeri icin normal olarak 25 ile hesaplar. Aradaki farkin bilincinde olalim, 25 degerinde bir TimeCode 29.97 ile 
        /// hesaplandiginda farkli degerler cikiyor.
        /// </summary>
        /// <returns></returns>
        private long calculateTotalFrames()
        {
            // 25 fps uses exact integer arithmetic.
            if (m_FrameRate == 25.00)
                return ((long)m_Hour * 60 * 60 * 25) + ((long)m_Minute * 60 * 25) + ((long)m_Second * 25) + ((long)m_Frame);

         
            // Other rates count as calculateTimeParts splits: whole frames per hour, then the
            // fractional rate rounded up, so 00:01:00:00 at 29.97 (1798.2) is frame 1799.
            return (m_Hour * (long)(60 * 60 * m_FrameRate)) + (long)Math.Ceiling((m_Minute * 60 * m_FrameRate) + (m_Second * m_FrameRate) + m_Frame);
        
        }
    }
}
