/*
 * Draws an integer percentage in a grid cell as a filled bar with the number written over it. The
 * cell derives from the image cell, but it gives the base a blank shared bitmap as its formatted
 * value. In Paint it lets the base draw everything except the content foreground, then draws the
 * bar and text itself.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Elnenor.Forms.Controls
{
    public class DataGridViewProgressCell : DataGridViewImageCell
    {
        private static Image emptyImage;

        static DataGridViewProgressCell()
        {
            // One bitmap is created per process and is shared by every cell as its formatted
            // value.
            emptyImage = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }
        public DataGridViewProgressCell()
        {
            // Values are declared as int, the type that Paint casts them to.
            this.ValueType = typeof(int);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Every value formats to the same 1x1 bitmap, so the base never tries to treat the
            // integer as an image.
            return emptyImage;
        }

        protected override void Paint(System.Drawing.Graphics g, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            try
            {
                // ContentForeground is masked out so the base does not paint the placeholder image
                // where the bar goes.
                base.Paint(g, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle,
                paintParts & ~DataGridViewPaintParts.ContentForeground);

                // A null or non-int value makes this cast throw, and the empty catch then leaves
                // only the background and border drawn.
                int cellValue = (int)value;
                float progressValue = (float)cellValue / 100.0f;

                // Bar width is the fraction of the cell width minus 4 px of padding: 50 in a 100
                // px cell gives 0.5*100-4 = 46 px, starting 2 px in from the corner.
                g.FillRectangle(ObmenoControlResources.ProgressBarBrush, cellBounds.X + 2, cellBounds.Y + 2, 
                    Convert.ToInt32((progressValue * (float)cellBounds.Width) - 4), cellBounds.Height - 4);
                // The label starts 5 px left of the horizontal middle and 2 px below the top.
                g.DrawString(cellValue.ToString() + "%", cellStyle.Font, ObmenoControlResources.TextBrush, 
                    (float)(cellBounds.X + cellBounds.Width / 2 - 5), (float)(cellBounds.Y + 2));
            }
            catch (Exception)
            {
            }
        }
    }
}
