/*
 * Button painted flat from its BackColor and Image. Pressed content shifts 1 px, hovering adds a
 * thin border, and a disabled button fades its image. OnPaint polls the mouse state instead of
 * tracking events, and the Button's own painting, including its text, is not run.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Elnenor.Forms.Controls
{
    public class ObmenoFlatButton : Button
    {
        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;
            // Cursor position and button state are read at paint time, so the look updates only
            // when something repaints the control.
            Point currentPosition = PointToClient(Control.MousePosition);
            Rectangle clipRect = DisplayRectangle;
            SolidBrush backBrush = new SolidBrush(BackColor);

            if (Enabled == false)
            {
                g.FillRectangle(backBrush, clipRect);
                backBrush.Dispose();
                drawButtonImage(g, false);
                return;
            }

            bool isMouseOverButton = DisplayRectangle.Contains(currentPosition);
            // The pressed look needs both the cursor inside the button and the left button held
            // down.
            if (isMouseOverButton && Control.MouseButtons == MouseButtons.Left)
            {
                g.FillRectangle(backBrush, clipRect);
                drawButtonImage(g, true);
            }
            else
            {
                g.FillRectangle(backBrush, clipRect);
                drawButtonImage(g, false);
                if (isMouseOverButton) {
                    // Light lines on the left and top and dark lines on the bottom and right give
                    // a raised edge on hover.
                    g.DrawLine(SystemPens.ControlLight, clipRect.X, clipRect.Y, clipRect.X, clipRect.Bottom);
                    g.DrawLine(SystemPens.ControlDark, clipRect.X, clipRect.Bottom -1, clipRect.Right-1, clipRect.Bottom-1);
                    g.DrawLine(SystemPens.ControlDark, clipRect.Right-1, clipRect.Bottom-1, clipRect.Right-1, clipRect.Y);
                    g.DrawLine(SystemPens.ControlLight, clipRect.X + 1, clipRect.Y, clipRect.Right, clipRect.Y);
                }
            }          
            backBrush.Dispose();
        }

        private void drawButtonImage(Graphics g, bool isPressed)
        {
            if (Image != null)
            {
                // Centers the image in the control: a 16x16 image in a 32x24 button lands at 8,4,
                // or at 9,5 when pressed.
                int imageX = (Width - Image.Width) / 2;
                int imageY = (Height - Image.Height) / 2;
                if (isPressed)
                {
                    imageX++;
                    imageY++;
                }
                Rectangle imageRect = new Rectangle(imageX, imageY, Image.Width, Image.Height);
                if (Enabled)
                {
                    g.DrawImage(Image, imageRect);
                }
                else
                {
                    System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes();
                    // Red, green and blue pass through unchanged and alpha is scaled by 0.2, so an
                    // opaque pixel with alpha 255 is drawn with alpha 51.
                    System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix(
                       new float[][]{
                new float[] {1, 0, 0, 0, 0},
                new float[] {0, 1, 0, 0, 0},
                new float[] {0, 0, 1, 0, 0},
                new float[] {0, 0, 0, 0.2f, 0 },
                new float[] {0, 0, 0, 0, 0}}
                    );
                    ia.SetColorMatrix(cm);
                    g.DrawImage(Image, imageRect, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, ia);
                    ia.Dispose();
                }                
            }            
        }
    }
}
