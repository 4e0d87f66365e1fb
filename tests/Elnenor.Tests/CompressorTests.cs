using System;
using System.IO;
using System.Linq;
using System.Text;
using Elnenor.Utility;
using Xunit;

namespace Elnenor.Tests
{
    public class CompressorTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zip" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ZipAndUnzip_RestoreTheFiles_AndDeflateRoundTrips()
        {
            byte[] data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("elnenor media ", 500)));
            byte[] packed = MtsCompressor.Compress(data);
            Assert.True(packed.Length < data.Length / 10);
            Assert.Equal(data, MtsCompressor.Decompress(packed));

            string a = Path.Combine(dir, "a.txt"), b = Path.Combine(dir, "b.bin");
            File.WriteAllBytes(a, data);
            File.WriteAllBytes(b, new byte[] { 1, 2, 3 });
            string zip = Path.Combine(dir, "pack.zip");
            // A missing file is skipped.
            MtsCompressor.Zip(zip, new[] { a, b, Path.Combine(dir, "missing.txt") });

            string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            MtsCompressor.Unzip(zip, outDir);
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(outDir, "a.txt")));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(outDir, "b.bin")));
            Assert.Equal(2, Directory.GetFiles(outDir).Length);
        }
    }
}
