using Elnenor.Library;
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
            Assert.Equal(1537, sum.TotalFrames);
            Assert.Equal(12, sum.Frame);
        }

        [Fact]
        public void AddingTimeCodesOfDifferentRatesFallsBackToRate100()
        {
            var sum = new CasTimeCode(1.0, 25) + new CasTimeCode(1.0, 30);

            Assert.Equal(100, sum.FrameRate);
        }
    }
}
