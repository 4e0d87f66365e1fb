/*
 * Checks timecode arithmetic, parsing and formatting, and the calculator's drop-frame numbering at
 * 29.97.
 */
using Elnenor.Library;
using Elnenor.Utility;
using Xunit;

namespace Elnenor.MAM.Tests
{
    public class TimeCodeTests
    {
        [Fact]
        public void AddingTimeCodesOfOneRateKeepsTheRateAndFormatsAsFrames()
        {
            var sum = new CasTimeCode(61.0, 25) + new CasTimeCode(0.5, 25);

            Assert.Equal(25, sum.FrameRate);
            // 61.5 s at 25 fps is 1537.5 frames, kept as 1537, and 1537 mod 25 leaves frame 12.
            Assert.Equal(1537, sum.TotalFrames);
            Assert.Equal(12, sum.Frame);
        }

        [Fact]
        public void AddingTimeCodesOfDifferentRatesFallsBackToRate100()
        {
            var sum = new CasTimeCode(1.0, 25) + new CasTimeCode(1.0, 30);

            Assert.Equal(100, sum.FrameRate);
        }

        [Fact]
        public void TextParsesAsTimeOrTicksAndFormatsAsFrames()
        {
            // 48 hundredths of a second at 25 fps is 12 frames, so .48 comes back as .12.
            Assert.Equal("00:01:01.12", new CasTimeCode("00:01:01.48", 25).ToString());
            Assert.Equal(100, new CasTimeCode("100", 25).Ticks);
            Assert.Equal(0, new CasTimeCode("not a time", 25).Ticks);
            // Hours are shown modulo 24.
            Assert.Equal("01:00:00.00", new CasTimeCode(25 * 3600.0, 25).ToString());
        }

        [Fact]
        public void DropFrameSkipsTwoNumbersEachMinuteButNotEachTenth()
        {
            // A rate above 1000 is read as hundredths: 29970 is 29.97.
            var calc = new CasTimeCalculator { FrameRate = 29970, IsDropFrame = true };
            Assert.Equal(29, calc.MaxFrameNo);

            // Frame numbers 0 and 1 are skipped at each minute but the tenth: 00:01:00.02 is frame
            // 1800, and ten minutes are 18000 − 9 × 2 = 17982 frames.
            Assert.Equal(1800, calc.CalculateTotalFrames(0, 1, 0, 2));
            Assert.Equal(17982, calc.CalculateTotalFrames(0, 10, 0, 0));
            Assert.False(calc.IsValidTC(0, 1, 0, 1));
            Assert.True(calc.IsValidTC(0, 10, 0, 0));

            Assert.Equal("00:00:59.29", new CasTimeCode(1799 / 29.97, 29.97).ToString(calc));
            // Frame 1800 follows 00:00:59.29 and is shown as .02, since .00 and .01 do not exist
            // at minute 1.
            Assert.Equal("00:01:00.02", new CasTimeCode(1800 / 29.97, 29.97).ToString(calc));
            Assert.Equal("00:10:00.00", new CasTimeCode(17982 / 29.97, 29.97).ToString(calc));

            int h = 0, m = 0, s = 0, f = 0;
            calc.CalculateTimePartsFromFrames(1800, ref h, ref m, ref s, ref f);
            Assert.Equal(new[] { 0, 1, 0, 2 }, new[] { h, m, s, f });

            calc.IsDropFrame = false;
            // Without drop frame, the same frame 1800 shows as a plain minute.
            Assert.Equal("00:01:00.00", new CasTimeCode(1800 / 29.97, 29.97).ToString(calc));
        }
    }
}
