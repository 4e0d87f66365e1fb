/*
 * Writes a one-second 16-bit mono PCM WAV file into a per-test temporary directory and runs
 * ElnenorMediaInfo.GetInfo on it with a small template. The test then checks the duration, format
 * and bit rate that the template asks for.
 */
using System;
using System.IO;
using System.Linq;
using Elnenor.MAM.Media.Metadata;
using MediaInfoLib;
using Xunit;

namespace Elnenor.Tests
{
    // MediaInfo through Debian's libmediainfo (.ci/run installs libmediainfo0v5).
    public class MediaInfoTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own directory, and
        /// Dispose removes it with all its contents.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mi" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // One second of 8 kHz, 16-bit mono PCM.
        string Wave()
        {
            string path = Path.Combine(dir, "tone.wav");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size is 36 header bytes plus 16000 data bytes, which is 8000 samples of
                // 2 bytes each.
                w.Write("RIFF".ToCharArray()); w.Write(36 + 16000); w.Write("WAVEfmt ".ToCharArray());
                // The fmt chunk gives a 16-byte size, PCM format 1, one channel, 8000 Hz, a byte
                // rate of 8000 × 2 = 16000, a block align of 2 and 16 bits per sample.
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(16000);
                for (int i = 0; i < 8000; i++)
                    w.Write((short)(Math.Sin(i / 10.0) * 8000));
            }
            return path;
        }

        [Fact]
        public void GetInfo_ReadsTheTemplateFields()
        {
            string template = Path.Combine(dir, "MAM.csv");
            // The General section maps ids 1081 and 1100 to duration and format, and the Audio
            // section maps 1136 to bit rate.
            File.WriteAllText(template, "General;1081|1|%Duration%\\r\\n1100|1|%Format%\\r\\n\r\nAudio;1136|1|%BitRate%\\r\\n\r\n");

            var items = ElnenorMediaInfo.GetInfo(template, Wave());

            // 8000 samples at 8000 Hz gives 1.0.
            Assert.Equal(1.0, (double)items.Single(i => i.FieldID == 1081).FieldValue);
            Assert.Equal("Wave", items.Single(i => i.FieldID == 1100).FieldValue);
            // 8000 samples/s × 16 bits = 128000 bit/s, which is checked as 128.
            Assert.Equal(128.0, (double)items.Single(i => i.FieldID == 1136).FieldValue);
            // Id 1935 is not in the template, yet GetInfo still returns it.
            Assert.Equal("False", items.Single(i => i.FieldID == 1935).FieldValue);
        }
    }
}
