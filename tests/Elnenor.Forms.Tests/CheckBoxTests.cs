/*
 * Renders the check box controls off screen and checks which glyph or image they show for their
 * checked state. Box reaches the protected OnPaint to paint into a bitmap the size of the control,
 * and GlyphIs compares that bitmap with a resource glyph placed at a given row.
 */
using System.Drawing;
using System.Windows.Forms;
using Elnenor.Forms.Controls;
using Xunit;

namespace Elnenor.Forms.Tests
{
    public class CheckBoxTests
    {
        private class Box : ObmenoCheckBox
        {
            public Bitmap Render()
            {
                var bmp = new Bitmap(Width, Height);
                using (var g = Graphics.FromImage(bmp))
                    OnPaint(new PaintEventArgs(g, ClientRectangle));
                return bmp;
            }
        }

        /// <summary>
        /// Only fully opaque glyph pixels are compared, so the glyph's transparent parts, where the
        /// background would show, are ignored. The glyph is matched from x 0 and shifted down by
        /// top, and an empty glyph always matches.
        /// </summary>
        private static bool GlyphIs(Bitmap rendered, Bitmap glyph, int top)
        {
            for (int x = 0; x < glyph.Width; x++)
                for (int y = 0; y < glyph.Height; y++)
                    if (glyph.GetPixel(x, y).A == 255 && glyph.GetPixel(x, y).ToArgb() != rendered.GetPixel(x, top + y).ToArgb())
                        return false;
            return true;
        }

        [Fact]
        public void CheckingSwitchesThePaintedGlyph()
        {
            var box = new Box { Size = new Size(120, 24), Text = "Loop" };
            // A 24 px high box puts the 20 px glyph at y 2.
            using (Bitmap unchecked_ = box.Render())
            {
                Assert.True(GlyphIs(unchecked_, Properties.Resources.CheckBox_Unchecked, 2));
                // This check proves the two glyphs differ in some opaque pixel, so the first
                // assertion can't pass by chance.
                Assert.False(GlyphIs(unchecked_, Properties.Resources.CheckBox_Checked, 2));
            }
            box.Checked = true;
            using (Bitmap checked_ = box.Render())
                Assert.True(GlyphIs(checked_, Properties.Resources.CheckBox_Checked, 2));
        }

        [Fact]
        public void DoubleImageCheckBoxShowsTheImageOfItsState()
        {
            var box = new ObmenoDoubleImageCheckBox { CheckedImage = new Bitmap(4, 4), UncheckedImage = new Bitmap(4, 4) };
            box.Checked = true;
            Assert.Same(box.CheckedImage, box.Image);
            box.Checked = false;
            Assert.Same(box.UncheckedImage, box.Image);
        }
    }
}
