using Xunit;

namespace Elnenor.Player.Tests
{
    public class TimeCodeTests
    {
        /// <summary>
        /// At 29.97 drop-frame the first two frame numbers of a minute are skipped except every
        /// tenth minute, and the LTC form carries the parts, the rate as 30000/1001 and the flag;
        /// it converts back to the same frame count.
        /// </summary>
        [Fact]
        public void DropFrameTimecodesNumberTheirFramesAndConvertBothWaysToLtc()
        {
            var minute = new TimeCode(1800L, 29.97, true);
            var tenth = new TimeCode(17982L, 29.97, true);

            Assert.Equal("00:01:00;02", minute.Format());
            Assert.Equal("00:10:00;00", tenth.Format());
            LTCTimeCode ltc = minute;
            Assert.Equal(new LTCTimeCode(0, 1, 0, 2, 30000, 1001, true), ltc);
            TimeCode back = ltc;
            Assert.Equal(1800, back.TotalFrames);
            Assert.Equal(60.06, back.TotalSeconds, 2);
        }
    }
}
