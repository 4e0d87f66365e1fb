/*
 * Paints a progress cell into a bitmap and checks that the bar covers the cell's width in
 * proportion to its int value. Cell exposes the protected Paint, passing the grid's default style;
 * set as the column's template, it makes the added row's cell a Cell, so the later cast works.
 */
using System.Drawing;
using System.Windows.Forms;
using Elnenor.Forms.Controls;
using Xunit;

namespace Elnenor.Forms.Tests
{
    public class ProgressCellTests
    {
        private class Cell : DataGridViewProgressCell
        {
            public void PaintTo(Graphics g, Rectangle bounds, object value)
            {
                Paint(g, bounds, bounds, 0, DataGridViewElementStates.None, value, null, "", DataGridView.DefaultCellStyle,
                    new DataGridViewAdvancedBorderStyle(), DataGridViewPaintParts.All);
            }
        }

        [Fact]
        public void BarCoversTheValuesShareOfTheCell()
        {
            var grid = new ObmenoDataGridView();
            var column = new ObmenoDataGridViewProgressColumn();
            column.CellTemplate = new Cell();
            grid.Columns.Add(column);
            grid.Rows.Add(new object[] { 50 });
            var cell = (Cell)grid.Rows[0].Cells[0];
            Assert.Equal(50, cell.Value);
            // The formatted value is a bitmap, not the number itself.
            Assert.IsType<Bitmap>(cell.FormattedValue);

            Color bar = ((SolidBrush)ObmenoControlResources.ProgressBarBrush).Color;
            using (var bmp = new Bitmap(104, 20))
            using (var g = Graphics.FromImage(bmp))
            {
                // 50 % of 104 px less 4: the bar runs from x 2 to x 49.
                cell.PaintTo(g, new Rectangle(0, 0, 104, 20), 50);
                // x 3 and x 48 fall inside the bar's span of 2 to 49, and x 52 falls past it.
                Assert.Equal(bar.ToArgb(), bmp.GetPixel(3, 17).ToArgb());
                Assert.Equal(bar.ToArgb(), bmp.GetPixel(48, 17).ToArgb());
                Assert.NotEqual(bar.ToArgb(), bmp.GetPixel(52, 17).ToArgb());

                // A value that is not an int paints no bar and does not throw.
                cell.PaintTo(g, new Rectangle(0, 0, 104, 20), null);
                // Painted over the first bar, x 3 no longer has the bar colour, so the second
                // paint covered it.
                Assert.NotEqual(bar.ToArgb(), bmp.GetPixel(3, 17).ToArgb());
            }
        }
    }
}
