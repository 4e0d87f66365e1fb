using Xunit;

namespace Elnenor.Native.Tests
{
    public class LTCRendererTests
    {
        /// <summary>
        /// Reads the biphase-mark levels back from the middle row (non-black is high) and returns the
        /// 80 bits of the frame.
        /// </summary>
        static bool[] Decode(byte[] pixels, int width, int height, int channels)
        {
            int row = height / 2 * width * channels;
            bool[] levels = new bool[160];
            for (int k = 0; k < 160; k++)
            {
                int x = (2 * k + 1) * width / 320;
                int p = row + x * channels;
                levels[k] = pixels[p] + pixels[p + 1] + pixels[p + 2] > 0;
            }
            bool[] bits = new bool[80];
            for (int i = 0; i < 80; i++)
            {
                // Biphase mark changes level at the start of every bit, the first one too when the
                // same frame follows itself.
                Assert.NotEqual(levels[(2 * i + 159) % 160], levels[2 * i]);
                bits[i] = levels[2 * i] != levels[2 * i + 1];
            }
            return bits;
        }

        static int Field(bool[] bits, int start, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
                if (bits[start + i]) value |= 1 << i;
            return value;
        }

        [Theory]
        [InlineData(25, 1, false, 24, "RGB24", 59)]
        [InlineData(30000, 1001, true, 25, "RGB32", 27)]
        public void RenderedTimecodeDecodesBack(int num, int den, bool dropFrame, int frames, string framebuffer, int polarityBit)
        {
            using (var renderer = new LTCRenderer())
            {
                renderer.Initialize();
                renderer.Width = 500;
                renderer.Height = 200;
                renderer.Layout.SetFramebuffer(renderer, framebuffer);
                renderer.TimeCode = new LTCTimeCode(23, 59, 58, frames, num, den, dropFrame);

                byte[] pixels = renderer.RenderFramebuffer();
                int channels = renderer.Layout.CurrentFramebufferBits / 8;
                Assert.Equal(channels, renderer.NumberOfChannels);
                Assert.Equal(500 * 200 * channels, pixels.Length);

                bool[] bits = Decode(pixels, 500, 200, channels);
                Assert.Equal(frames, Field(bits, 0, 4) + 10 * Field(bits, 8, 2));
                Assert.Equal(dropFrame, bits[10]);
                Assert.Equal(58, Field(bits, 16, 4) + 10 * Field(bits, 24, 3));
                Assert.Equal(59, Field(bits, 32, 4) + 10 * Field(bits, 40, 3));
                Assert.Equal(23, Field(bits, 48, 4) + 10 * Field(bits, 56, 2));
                Assert.Equal(0xBFFC, Field(bits, 64, 16));

                // Both timecodes have an odd count of ones: the polarity bit, where the rate puts it,
                // makes the zeros even.
                int zeros = 0;
                foreach (bool bit in bits)
                    if (!bit) zeros++;
                Assert.Equal(0, zeros % 2);
                Assert.True(bits[polarityBit]);
            }
        }
    }
}
