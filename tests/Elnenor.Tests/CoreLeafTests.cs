using Elnenor;
using Elnenor.Library;
using Elnenor.Library.Enums;
using MultiIP;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// The parts of 009's core set that build on their own: info messages and the archive
    /// server's address pool.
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

        [Fact]
        public void AddressPool_HandsOutTheLeastUsed()
        {
            MASIPPool pool = new MASIPPool();
            pool.Initialize(new[] { "10.0.0.1", "10.0.0.2", "10.0.0.1" });
            Assert.Equal(2, pool.Count);
            Assert.True(pool.IsInGroup("10.0.0.2"));
            Assert.False(pool.IsInGroup("10.0.0.3"));

            Assert.Equal("10.0.0.1", pool.GetProperIP().IP);
            Assert.Equal("10.0.0.2", pool.GetProperIP().IP);
            Assert.Equal("10.0.0.1", pool.GetProperIP().IP);
            pool.RemoveIP("10.0.0.1");
            pool.RemoveIP("10.0.0.1");
            Assert.Equal("10.0.0.1", pool.GetProperIP().IP);

            Assert.Null(new MASIPPool().GetProperIP().IP);
        }
    }
}
