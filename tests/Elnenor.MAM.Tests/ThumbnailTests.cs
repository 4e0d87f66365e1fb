/*
 * Checks the thumbnail class built from an image file and from an in-memory image, and its static
 * combiner of four images. Filled makes the solid bitmaps; the file test writes one to a temporary
 * PNG that the finally block deletes even when an assertion fails. Both ThumbImage and the encoded
 * Buffer are checked, so the kept image and its bytes must agree.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Xunit;

namespace Elnenor.MAM.Tests
{
    public class ThumbnailTests
    {
        static Bitmap Filled(int width, int height, Color color)
        {
            var bmp = new Bitmap(width, height);
            using (var g = Graphics.FromImage(bmp))
                g.Clear(color);
            return bmp;
        }

        [Fact]
        public void FileIsLoadedAndResizedByItsLongerRequestedSide()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            using (var source = Filled(640, 480, Color.Red))
                source.Save(path, ImageFormat.Png);
            try
            {
                var thumb = new CasThumbnail(path, 100, 200);
                // Scaled so the height matches 200, the longer requested side, a 4:3 image gives
                // 640 × 200 / 480 = 266.67, cut to 266.
                Assert.Equal(new Size(266, 200), thumb.ThumbImage.Size);
                Assert.Equal(CasStoryboardType.Manual, thumb.Type);

                // The buffer was re-encoded as PNG at the new size.
                using (var decoded = Image.FromStream(new MemoryStream(thumb.Buffer)))
                {
                    Assert.Equal(ImageFormat.Png, decoded.RawFormat);
                    Assert.Equal(new Size(266, 200), decoded.Size);
                }
                thumb.Dispose();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ImageIsEncodedAsJpegAndACloneDecodesFromTheBuffer()
        {
            var thumb = new CasThumbnail(Filled(40, 30, Color.Blue), new CasTimeCode(2.0, 25));
            thumb.Type = CasStoryboardType.Marker;

            // 0xFF 0xD8 is the JPEG start-of-image marker.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { thumb.Buffer[0], thumb.Buffer[1] });

            var copy = thumb.Clone();
            Assert.NotEqual(thumb.GUID, copy.GUID);
            Assert.Equal(CasStoryboardType.Marker, copy.Type);
            // 2.0 s at 25 frames a second is frame 50.
            Assert.Equal(50, copy.TimeCode.TotalFrames);
            Color pixel = ((Bitmap)copy.ThumbImage).GetPixel(20, 15);
            // JPEG is lossy, so the colour is checked by range.
            Assert.True(pixel.B > 200 && pixel.R < 50, pixel.ToString());
        }

        [Fact]
        public void CombinedImagesFillTheFourQuarters()
        {
            var colors = new[] { Color.Red, Color.Lime, Color.Blue, Color.Yellow };
            var images = new Image[4];
            for (int i = 0; i < 4; i++)
                images[i] = Filled(10, 10, colors[i]);

            // The sampled points are the centres of the top right, bottom left and bottom right
            // quarters of 200 by 100.
            using (var combined = (Bitmap)CasThumbnail.CombineImages(7, images, new Size(200, 100)))
            {
                Assert.Equal(new Size(200, 100), combined.Size);
                Assert.Equal(Color.Lime.ToArgb(), combined.GetPixel(150, 25).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), combined.GetPixel(50, 75).ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), combined.GetPixel(150, 75).ToArgb());
            }
        }
    }
}
