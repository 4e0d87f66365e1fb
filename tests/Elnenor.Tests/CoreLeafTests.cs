using Elnenor;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// The parts of 009's core set that build on their own: info messages.
    /// </summary>
    public class CoreLeafTests
    {
        [Fact]
        public void InfoMessage_TextAndCode()
        {
            MtsInfoMessageArg own = new MtsInfoMessageArg("{0} of {1} files", 2, 9);
            Assert.Equal("2 of 9 files", own.Message);
            Assert.Equal(InfoMessage.None, own.InfoMsg);

            MtsInfoMessageArg coded = new MtsInfoMessageArg(InfoMessage.Canceled);
            Assert.Equal(InfoMessage.Canceled, coded.InfoMsg);
            coded.Message = "stopped by the user";
            Assert.Equal("stopped by the user", coded.ToString());

            MtsInfoMessageArg empty = new MtsInfoMessageArg();
            Assert.Equal(string.Empty, empty.Message);

            // a format the arguments do not fit keeps the text and appends them
            Assert.Equal("{1} x", new ObmenoInfoMessageArg("{1}", "x").Message);
        }
    }
}
