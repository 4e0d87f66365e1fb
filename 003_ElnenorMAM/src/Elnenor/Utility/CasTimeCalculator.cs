/*
 * Converts between total seconds, frame counts and hour/minute/second/frame parts at a
 * configurable frame rate, with optional drop-frame numbering. It keeps two rates. The exact rate,
 * through AverageTimePerFrame, turns seconds into frame counts. Its ceiling is the nominal frames
 * per second, used for splitting counts into parts and for validating frame numbers. In drop-frame
 * mode, counting from parts subtracts dropped labels and splitting adds them back, so the two
 * directions round-trip. The Add* methods carry overflow up from frames to hours and apply
 * FixDropFrame once, at the level where the carry stops.
 */
using System;
using System.Linq;

namespace Elnenor.Utility
{
    public class CasTimeCalculator
    {
        public CasTimeCalculator()
        {
        }

        /// <summary>
        /// The exact rate, e.g. 29.97. m_nFrameRate holds its ceiling (30) and
        /// m_AverageTimePerFrame its reciprocal in seconds; only the FrameRate setter keeps the
        /// three in step.
        /// </summary>
        private double m_FrameRate = 100.0;
        private int m_nFrameRate = 100;
        private double m_AverageTimePerFrame = 0.01;

        /// <summary>
        /// Units per second for the long times used by SecondToDSTime and DSTimeToSeconds; this is
        /// the same scale as TimeSpan ticks.
        /// </summary>
        private const double DSMultiplier = 10000000.0;
        private bool m_IsDropFrame;

        public double FrameRate
        {
            get
            {
                return m_FrameRate;
            }
            set
            {
                m_FrameRate = value;

                // Values above 1000 are treated as a scaled-up rate. The first four digits of the
                // integer part are divided by 100, so 29970 becomes 29.97 and 25000 becomes 25.
                if (m_FrameRate > 1000.0)
                {
                    if (double.TryParse(((long)m_FrameRate).ToString().Substring(0, 4), out m_FrameRate))
                        m_FrameRate = m_FrameRate / 100.0;
                    else
                        m_FrameRate = 100.0;
                }

                // Anything below 1 fps, including zero and negatives, falls back to 100, so the
                // reciprocal below never divides by zero.
                if (m_FrameRate < 1.0)
                    m_FrameRate = 100.0;

                // The ceiling gives the nominal frames per second, 30 for 29.97, and MaxFrameNo is
                // one less (29).
                m_nFrameRate = (int)Math.Ceiling(m_FrameRate);
                
                m_AverageTimePerFrame = 1.0 / m_FrameRate;
            }
        }
                
        public int MaxFrameNo
        {
            get
            {
                return m_nFrameRate - 1;
            }
        }

        public double AverageTimePerFrame
        {
            get
            {
                return m_AverageTimePerFrame;
            }
        }

        public bool IsDropFrame
        {
            get
            {
                return m_IsDropFrame;
            }
            set
            {
                m_IsDropFrame = value;
            }
        }

        public bool IsValidTC(int _hours, int _minutes, int _seconds, int _frames)
        {
            // A frame number equal to the nominal rate is rejected, e.g. 30 at 29.97. In
            // drop-frame mode, frames 0 and 1 at second 0 exist only in every tenth minute, so
            // 00:01:00;00 fails and 00:10:00;00 passes.
            if (_minutes > 59 || _seconds > 59)
                return false;
            if (_frames >= m_nFrameRate) // i.e. frame rate "25", but the frame no is "25"
                return false;
            if (m_IsDropFrame)
            {
                if (_seconds == 0 && (_frames == 0 || _frames == 1))
                {
                    if (_minutes % 10 != 0)
                        return false;
                }
            }
            return true;
        }

        public void FixDropFrame(ref int _hours, ref int _minutes, ref int _seconds, ref int _frames, bool toNextFrame)
        {
            if (m_IsDropFrame)
            {
                // When the parts land on a dropped label, moving forward jumps to frame 2 of the
                // same second. Moving backward sets the frame to the truncated rate (29 at 29.97)
                // and leaves the seconds unchanged.
                if (_seconds == 0 && (_frames == 0 || _frames == 1))
                {
                    if (_minutes % 10 != 0)
                    {
                        if (toNextFrame)
                            _frames = 2;
                        else
                            _frames = (int)m_FrameRate;
                    }
                }
            }
        }

        public int CalculateTotalFrames(int _hours, int _minutes, int _seconds, int _frames)
        {
            // Counts at the nominal rate. For example, 01:00:00;00 at 29.97 is 108000 labels; with
            // drop frame, 6 × 18 are subtracted, giving 107892.
            int framesPerMinute = m_nFrameRate * 60;
            int framesPerHour = framesPerMinute * 60;

            int _totalFrames = _hours * framesPerHour + _minutes * framesPerMinute + _seconds * m_nFrameRate + _frames;

            if (m_IsDropFrame)
            {
                int totalMinutes = _hours * 60 + _minutes;
                // Each started minute not divisible by ten drops two labels, so 00:01:00;02
                // becomes 1800 + 2 - 2 = 1800 real frames.
                _totalFrames -= (totalMinutes / 10) * 18;
                _totalFrames -= (totalMinutes % 10) * 2;
            }

            return _totalFrames;
        }

        public double CalculateTotalSeconds(int _hours, int _minutes, int _seconds, int _frames)
        {
            // For a fractional rate, the seconds come from the frame count (drop-frame-adjusted
            // when enabled) times the real frame duration; 00:01:00;02 at 29.97 drop frame is 1800
            // / 29.97 ≈ 60.06 s. For a whole rate, the parts are summed directly; 00:00:01.12 at
            // 25 fps is 1 + 12 × 0.04 = 1.48 s.
            if (CasTimeCalculator.IsNTSCFrameRate(m_FrameRate))
            {
                return (double)CalculateTotalFrames(_hours, _minutes, _seconds, _frames) * m_AverageTimePerFrame;
            }
            else
                return _hours * 3600 + _minutes * 60 + _seconds + _frames * m_AverageTimePerFrame;
        }

        public double CalculateTotalSeconds(TimeSpan _time)
        {
            return _time.TotalSeconds;
        }

        public int CalculateTotalFrames(double totalSeconds)
        {
            double fFrames = totalSeconds / m_AverageTimePerFrame;
            int nFrames = (int)fFrames;
            
            // Rounds to the nearest frame, but an exact half truncates. At 25 fps, 1.5 s is 37.5
            // frames and gives 37, while 1.55 s is 38.75 and gives 39.
            if (fFrames - nFrames > 0.5f)
                nFrames++;

            return nFrames;
        }

        public void CalculateTimeParts(double _totalSeconds, ref int _hours, ref int _minutes, ref int _seconds, ref int _frames)
        {
            // Drop frame format = HH:MM:SS:FF, HH:MM:SS,FF, HH:MM:SS;FF or HH;MM;SS;FF

            // In NTSC, there are 29.97 frames in one second, therefore, the SMPTE time code will eventually drift to three seconds and eighteen frames 
            // behind the picture during each hour. Drop-frame timecode compensates for the discrepancy in the actual rate of 29.97 by dropping 
            // frames from the timecode at a specific rate. To provide consistent time code rates with 29.97 frames/second program material, 
            // timecode numbers are omitted from the sequence, though no actual material is removed. 
            // The counter jumps ahead by 2 frames periodically, except for every 10th minute. So a total of 108 frames are dropped every hour. 
            // This keeps the timecode in lock with the duration of the program.
            double _fframes = _totalSeconds / m_AverageTimePerFrame;
            // Counts real frames at the exact rate, with the same rounding as
            // CalculateTotalFrames(double). The split below then uses the nominal rate.
            int frames = (int)_fframes;
            if (_fframes - frames > 0.5f)
                frames++;

            int framesPerMinute = m_nFrameRate * 60;
            int framesPerHour = framesPerMinute * 60;

            if (m_IsDropFrame)
            {
                // Compensate for dropped frames
                int framesPer10Minutes = m_nFrameRate * 600;
                // Turns the real frame count into a label count by adding back 18 dropped labels
                // per full ten minutes. dfh10 adds one more block when those added labels
                // themselves cross a ten-minute boundary.
                int dfh10 = (frames % framesPer10Minutes + (frames / framesPer10Minutes) * 18) / framesPer10Minutes;
                frames += ((frames / framesPer10Minutes) + dfh10) * 18;

                int framesThisMiniMin = frames % framesPer10Minutes;
                dfh10 = 0;
                if (framesThisMiniMin < (framesPerMinute * 9))
                    dfh10 = (framesThisMiniMin % framesPerMinute + (framesThisMiniMin / framesPerMinute) * 2) / framesPerMinute;

                // Then adds 2 labels for each started minute after the first in the block. For
                // example, 60.06 s at 29.97 is 1800 frames in minute 1, so 2 are added, giving
                // 1802, which splits to 00:01:00;02. With 3598 frames, dfh10 becomes 1 and 4 are
                // added, giving 00:02:00;02.
                frames += ((framesThisMiniMin / framesPerMinute) + dfh10) * 2;
            }

            // Hours are not wrapped here; ConvertToTimeString takes them modulo 24.
            _hours = frames / framesPerHour;
            frames -= _hours * framesPerHour;
            _minutes = frames / framesPerMinute;
            frames -= _minutes * framesPerMinute;
            _seconds = frames / m_nFrameRate;
            frames -= _seconds * m_nFrameRate;
            _frames = frames;
        }

        /// <summary>
        /// Performs the same conversion as CalculateTimeParts, but starts from a real frame count
        /// instead of seconds, so there is no rounding step.
        /// </summary>
        public void CalculateTimePartsFromFrames(int _nFullFrames, ref int _hours, ref int _minutes, ref int _seconds, ref int _frames)
        {
            int framesPerMinute = m_nFrameRate * 60;
            int framesPerHour = framesPerMinute * 60;

            if (m_IsDropFrame)
            {
                // Compensate for dropped frames
                int framesPer10Minutes = m_nFrameRate * 600;
                int dfh10 = (_nFullFrames % framesPer10Minutes + (_nFullFrames / framesPer10Minutes) * 18) / framesPer10Minutes;
                _nFullFrames += ((_nFullFrames / framesPer10Minutes) + dfh10) * 18;

                int framesThisMiniMin = _nFullFrames % framesPer10Minutes;
                dfh10 = 0;
                if (framesThisMiniMin < (framesPerMinute * 9))
                    dfh10 = (framesThisMiniMin % framesPerMinute + (framesThisMiniMin / framesPerMinute) * 2) / framesPerMinute;

                _nFullFrames += ((framesThisMiniMin / framesPerMinute) + dfh10) * 2;
            }

            _hours = _nFullFrames / framesPerHour;
            _nFullFrames -= _hours * framesPerHour;
            _minutes = _nFullFrames / framesPerMinute;
            _nFullFrames -= _minutes * framesPerMinute;
            _seconds = _nFullFrames / m_nFrameRate;
            _nFullFrames -= _seconds * m_nFrameRate;
            _frames = _nFullFrames;
        }

        public TimeSpan ConvertToTimeSpan(double _totalSeconds)
        {
            return TimeSpan.FromSeconds(_totalSeconds);
        }

        /// <summary>
        /// Always separates frames with a dot, including in drop-frame mode. For example, 3661.48 s
        /// at 25 fps is 91537 frames, which gives "01:01:01.12".
        /// </summary>
        public string ConvertToTimeString(double _totalSeconds)
        {
            int _hours = 0;
            int _minutes = 0;
            int _seconds = 0;
            int _frames = 0;

            CalculateTimeParts(_totalSeconds, ref _hours, ref _minutes, ref _seconds, ref _frames);
            // only take the hours from 0 to 23
            return (_hours % 24).ToString("00") + ":" + _minutes.ToString("00") + ":" + _seconds.ToString("00") + "." + _frames.ToString("00");
        }

        public string ConvertToTimeString(TimeSpan _time)
        {
            return ConvertToTimeString(_time.TotalSeconds);
        }

        public static uint ToMilliseconds(double secs)
        {
            // Truncates, so 1.0009 s gives 1000 ms.
            return (uint)(secs * 1000);
        }

        public static long SecondToDSTime(double secs)
        {
            return (long)(secs * DSMultiplier);
        }

        public static double DSTimeToSeconds(long dsTime)
        {
            return (double)dsTime / DSMultiplier;
        }

        public double AddOneFrame(double totalSeconds)
        { 
            // Snaps the input to the nearest frame before stepping, so the result is
            // frame-aligned. For example, 1.03 s at 25 fps is 25.75, rounded to 26; adding one
            // gives 27 × 0.04 = 1.08 s.
            int total = CalculateTotalFrames(totalSeconds) + 1; 
            return total * m_AverageTimePerFrame; 
        }

        public double SubtractOneFrame(double totalSeconds)
        {
            int total = CalculateTotalFrames(totalSeconds);
            // The count never goes below zero, so stepping back from 0.01 s at 25 fps (0.25,
            // rounded to 0) returns 0.
            if (total > 0)
                total--;

            return total * m_AverageTimePerFrame; 
        }

        public void AddFrames(ref int _hours, ref int _minutes, ref int _seconds, ref int _frames, int count)
        {
            if (count == 0)
                return;

            _frames += count;
            if (_frames < 0)
            {
                // Borrows one second and wraps the frame number. For example, frame 3 minus 5 at
                // 25 fps gives -2, so the result is frame 23 and one second less.
                _frames = m_nFrameRate + _frames % m_nFrameRate;
                AddSeconds(ref _hours, ref _minutes, ref _seconds, ref _frames, -1);
            }
            else if (_frames >= m_FrameRate)
            {
                // The carry test compares against the exact rate, which for 29.97 triggers at 30,
                // the same value as the nominal rate used by the modulo.
                _frames = _frames % m_nFrameRate;
                AddSeconds(ref _hours, ref _minutes, ref _seconds, ref _frames, 1);
            }
            else
            {
                // The drop-frame correction runs here only when there was no carry; otherwise the
                // level above applies it where its own carry stops.
                if (m_IsDropFrame)
                    FixDropFrame(ref _hours, ref _minutes, ref _seconds, ref _frames, count > 0);
            }
        }

        public void AddSeconds(ref int _hours, ref int _minutes, ref int _seconds, ref int _frames, int count)
        {
            if (count == 0)
                return;
            _seconds += count;

            if (_seconds < 0)
            {
                // Uses the same borrow and carry pattern one level up. For example, second 59 plus
                // 2 gives 61, so the result is second 1 and one more minute.
                _seconds = 60 + _seconds % 60;
                AddMinutes(ref _hours, ref _minutes, ref _seconds, ref _frames, -1);
            }
            else if (_seconds > 59)
            {
                _seconds = _seconds % 60;
                AddMinutes(ref _hours, ref _minutes, ref _seconds, ref _frames, 1);
            }
            else
            {
                if (m_IsDropFrame)
                    FixDropFrame(ref _hours, ref _minutes, ref _seconds, ref _frames, count > 0);
            }
        }
        public void AddMinutes(ref int _hours, ref int _minutes, ref int _seconds, ref int _frames, int count)
        {
            if (count == 0)
                return;
            _minutes += count;
            if (_minutes < 0)
            {
                _minutes = 60 + _minutes % 60;
                AddHours(ref _hours, ref _minutes, ref _seconds, ref _frames, -1);
            }
            else if (_minutes > 59)
            {
                _minutes = _minutes % 60;
                AddHours(ref _hours, ref _minutes, ref _seconds, ref _frames, 1);
            }
            else
            {
                if (m_IsDropFrame)
                    FixDropFrame(ref _hours, ref _minutes, ref _seconds, ref _frames, count > 0);
            }
        }
        public void AddHours(ref int _hours, ref int _minutes, ref int _seconds, ref int _frames, int count)
        {
            if (count == 0)
                return;
            // Hours do not wrap but are clamped to 0 through 23. FixDropFrame always runs here
            // because this is the top level of the carry.
            _hours += count;
            if (_hours < 0)
                _hours = 0;
            else if (_hours > 23)
                _hours = 23;
            if (m_IsDropFrame)
                FixDropFrame(ref _hours, ref _minutes, ref _seconds, ref _frames, count > 0);
        }

        public static bool IsNTSCFrameRate(double frameRate)
        {
            // A rate counts as NTSC-style when its fractional part exceeds 0.01: 29.97 and 23.976
            // qualify, while 25 and 30.005 do not.
            return frameRate - (int)frameRate > 0.01;
        }

    }
}
