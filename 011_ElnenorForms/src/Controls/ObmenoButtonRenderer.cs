/*
 * Static painting helpers that draw a dark gradient button onto a caller's Graphics in a normal,
 * pressed or disabled look. Each Draw*State method fills the background with a brush from one of
 * the Create* methods and disposes it. It then draws the frame, the aligned image and the text
 * through the private helpers; the pressed look skips the frame and shifts content by one pixel.
 * Brushes returned by the public Create* methods belong to the caller, who must dispose them. Text
 * flags come from ObmenoUtils.CreateTextFormatFlags and colors from ObmenoControlResources, so
 * both are shared with the other controls.
 */
using System;
using Elnenor.Forms.Utils;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Elnenor.Forms.Controls
{
    public class ObmenoButtonRenderer
    {
        public static Brush CreateNormalBackgroundBrush(RectangleF clipRectangle)
        {
            // LinearGradientBrush throws on a rectangle with no width, so a width under 0.1 falls
            // back to a solid brush in the gradient's top color.
            if (Math.Abs(clipRectangle.Width - 0) < 0.1)
                return new SolidBrush(Color.FromArgb(255, 44, 44, 44));

            // Vertical gradient from gray 44 at the top edge to gray 34 at the bottom edge.
            LinearGradientBrush brush = new LinearGradientBrush(clipRectangle,
                Color.FromArgb(255, 44, 44, 44),
                Color.FromArgb(255, 34, 34, 34),
                LinearGradientMode.Vertical);
            return brush;
        }

        /// <summary>
        /// Light gradient from 252 down to 239; it has no zero-width guard, so the rectangle passed
        /// in must have a width.
        /// </summary>
        public static Brush CreateDisabledBackgroundBrush(RectangleF clipRectangle)
        {
            LinearGradientBrush brush = new LinearGradientBrush(clipRectangle,
                Color.FromArgb(255, 252, 252, 252),
                Color.FromArgb(255, 239, 239, 239),
                LinearGradientMode.Vertical);
            return brush;
        }

        public static Brush CreatePressedBackgroundBrush(RectangleF clipRectangle)
        {
            // The two Black end colors do not show, because setting InterpolationColors below
            // replaces them.
            LinearGradientBrush lgBrush = new LinearGradientBrush(clipRectangle,
                Color.Black,
                Color.Black,
                LinearGradientMode.Vertical);

            ColorBlend colSpec = new ColorBlend(3);
            // Positions run 0 to 1 over the height: the color goes from 20 at the top edge to 34
            // at 10% of the height and stays 34 below. On a 40 px button the dark band is the top
            // 4 px.
            colSpec.Positions = new float[] { 0f, 0.1f, 1f };
            colSpec.Colors = new Color[] {
                Color.FromArgb(255, 20, 20, 20),
                Color.FromArgb(255, 34, 34, 34),
                Color.FromArgb(255, 34, 34, 34)
            };

            lgBrush.InterpolationColors = colSpec;
            return lgBrush;
        }

        /// <summary>
        /// Draws the raised look. Image and text are skipped when null or empty, and enabled
        /// changes only how they are drawn, not the background or frame.
        /// </summary>
        public static void DrawNormalState(Graphics graphics, Rectangle clipRectangle,
            string text, Font font, ContentAlignment contentAlignment, Image image, ContentAlignment imageAlign, 
            bool useMnemonic, bool autoEllipsis, bool enabled)
        {
            using (Brush backBrush = CreateNormalBackgroundBrush(clipRectangle))
            {
                graphics.FillRectangle(backBrush, clipRectangle);
            }

            DrawButtonFrame(graphics, clipRectangle);

            if (image != null)
            {
                DrawImage(graphics, clipRectangle, imageAlign, image, enabled);
            }

            if (!string.IsNullOrEmpty(text))
            {
                TextFormatFlags flags = ObmenoUtils.CreateTextFormatFlags(contentAlignment, useMnemonic, autoEllipsis);

                DrawText(graphics, clipRectangle, text, font, ObmenoControlResources.TextColor, flags, enabled);
            }
        }

        /// <summary>
        /// No frame is drawn here, so the pressed look differs from the normal one by its dark top
        /// band, the missing border and the shifted content.
        /// </summary>
        public static void DrawPressedState(Graphics graphics, Rectangle clipRectangle,
            string text, Font font, ContentAlignment contentAlignment, Image image, ContentAlignment imageAlign, bool useMnemonic, bool autoEllipsis, bool enabled)
        {
            using (Brush backBrush = CreatePressedBackgroundBrush(clipRectangle))
            {
                graphics.FillRectangle(backBrush, clipRectangle);
            }

            Rectangle modifiedRectangle = clipRectangle;
            // Offset moves the whole rectangle 1 px right and down without changing its size, so
            // image and text appear pushed in whatever their alignment.
            modifiedRectangle.Offset(1, 1);

            if (image != null)
            {
                DrawImage(graphics, modifiedRectangle, imageAlign, image, enabled);
            }

            if (!string.IsNullOrEmpty(text))
            {
                TextFormatFlags flags = ObmenoUtils.CreateTextFormatFlags(contentAlignment, useMnemonic, autoEllipsis);
                DrawText(graphics, modifiedRectangle, text, font, ObmenoControlResources.TextColor, flags, enabled);
            }
        }

        /// <summary>
        /// Uses the same background brush and frame as the normal look. Unlike DrawNormalState it
        /// does not test image and text first; DrawImage checks for a null image itself.
        /// </summary>
        public static void DrawDisabledState(Graphics graphics, Rectangle clipRectangle,
            string text, Font font, ContentAlignment contentAlignment, Image image, ContentAlignment imageAlign, bool useMnemonic,  bool autoEllipsis, bool enabled)
        {
            using (Brush backBrush = CreateNormalBackgroundBrush(clipRectangle))
            {
                graphics.FillRectangle(backBrush, clipRectangle);
                DrawButtonFrame(graphics, clipRectangle);
                DrawImage(graphics, clipRectangle, imageAlign, image, enabled);

                TextFormatFlags flags = ObmenoUtils.CreateTextFormatFlags(contentAlignment, useMnemonic, autoEllipsis);
                // Text is drawn in DisabledTextColor, and when enabled is false DrawText also lays
                // the disabled overlay on top.
                DrawText(graphics, clipRectangle, text, font, ObmenoControlResources.DisabledTextColor, flags, enabled);
            }
        }

        /// <summary>
        /// Aligns the image inside the rectangle less a 4 px margin on each side: a 100x30
        /// rectangle at 0,0 becomes 4,4 with size 92x22.
        /// </summary>
        private static void DrawImage(Graphics graphics, Rectangle clipRectangle, ContentAlignment imageAlign, Image image, bool isEnabled)
        {
            Rectangle modifiedClipRectangle = clipRectangle;
            modifiedClipRectangle.Inflate(-4, -4);

            if (image != null)
            {
                Point imagePos = CalculateImagePosition(imageAlign, image.Size, modifiedClipRectangle);

                if (!isEnabled)
                {
                    // ControlPaint.DrawImageDisabled draws a grayed copy at the computed position
                    // on a transparent background.
                    ControlPaint.DrawImageDisabled(graphics, image, imagePos.X, imagePos.Y, Color.Transparent);
                }
                else
                {
                    // DrawImageUnscaled keeps the image's own size, so an image bigger than the
                    // area spills past it.
                    graphics.DrawImageUnscaled(image, imagePos);
                }
            }
        }

        /// <summary>
        /// Returns the image's top-left corner. The centring offsets use integer division, so an
        /// odd leftover pixel ends up on the right or bottom side.
        /// </summary>
        private static Point CalculateImagePosition(ContentAlignment imageAlign, Size imageSize,
            Rectangle clipRectangle)
        {
            switch (imageAlign)
            {
                case ContentAlignment.MiddleCenter:
                    // Example: an area at 4,4 sized 92x22 with a 16x16 image gives x = 4 + 76/2 =
                    // 42 and y = 4 + 6/2 = 7; an image larger than the area gets a negative half
                    // and overhangs both sides.
                    return new Point(
                        clipRectangle.Left + ((clipRectangle.Width - imageSize.Width) / 2),
                        ((clipRectangle.Top + ((clipRectangle.Height - imageSize.Height) / 2))));

                case ContentAlignment.MiddleLeft:
                    return new Point(
                        clipRectangle.Left,
                        clipRectangle.Top + ((clipRectangle.Height - imageSize.Height) / 2));

                case ContentAlignment.MiddleRight:
                    return new Point(
                        clipRectangle.Left + clipRectangle.Width - imageSize.Width,
                        clipRectangle.Top + ((clipRectangle.Height - imageSize.Height) / 2));

                case ContentAlignment.TopLeft:
                    return new Point(clipRectangle.Left, clipRectangle.Top);

                case ContentAlignment.TopCenter:
                    return new Point(
                        clipRectangle.Left + ((clipRectangle.Width - imageSize.Width) / 2),
                        clipRectangle.Top);

                case ContentAlignment.TopRight:
                    return new Point(
                        clipRectangle.Left + ((clipRectangle.Width - imageSize.Width)),
                        clipRectangle.Top);

                case ContentAlignment.BottomLeft:
                    return new Point(
                        clipRectangle.Left,
                        clipRectangle.Top + clipRectangle.Height - imageSize.Height);

                case ContentAlignment.BottomCenter:
                    return new Point(
                        clipRectangle.Left + ((clipRectangle.Width - imageSize.Width) / 2),
                        clipRectangle.Top + clipRectangle.Height - imageSize.Height);

                case ContentAlignment.BottomRight:
                    return new Point(
                        clipRectangle.Left + clipRectangle.Width - imageSize.Width,
                        clipRectangle.Top + clipRectangle.Height - imageSize.Height);

                // The nine named alignments are handled above, so only a value outside them lands
                // here, and the image is then drawn at 0,0 of the Graphics rather than of the
                // area.
                default:
                    return Point.Empty;
            }
        }

        /// <summary>
        /// Text is first drawn normally in the given color; a disabled control then also gets
        /// ControlPaint.DrawStringDisabled over the same rectangle and flags.
        /// </summary>
        public static void DrawText(Graphics graphics, Rectangle clipRectangle, string text, Font font, Color color, 
            TextFormatFlags flags, bool enabled)
        {
            TextRenderer.DrawText(graphics, text, font, clipRectangle, color, flags);

            if (!enabled)
            {
                ControlPaint.DrawStringDisabled(graphics, text, font, ObmenoControlResources.DisabledTextColor, clipRectangle, flags);
            }
        }

        /// <summary>
        /// Lines use 0 as the left and top coordinate and read only Right and Bottom from the
        /// rectangle, so the frame matches the rectangle only when it sits at the origin.
        /// </summary>
        private static void DrawButtonFrame(Graphics graphics, Rectangle clipRectangle)
        {
            using (Pen borderDarkPen = new Pen(Color.FromArgb(255, 20, 20, 20)))
            using (Pen borderLightPen = new Pen(Color.FromArgb(255, 58, 58, 58)))
            using (Pen borderDark2Pen = new Pen(Color.FromArgb(255, 49, 49, 49)))
            {
                // The top edge is three rows: dark at y 0 and a light highlight at y 1, both
                // stopping short of the corners, then a mid-dark row at y 2 across the full width.
                graphics.DrawLine(borderDarkPen, 1, 0, clipRectangle.Right - 2, 0);
                graphics.DrawLine(borderLightPen, 2, 1, clipRectangle.Right - 3, 1);
                graphics.DrawLine(borderDark2Pen, 0, 2, clipRectangle.Right, 2);
                // The right edge is a dark column one pixel inside Right, matching how GDI+ treats
                // Right as exclusive.
                graphics.DrawLine(borderDarkPen, clipRectangle.Right - 1, 1, clipRectangle.Right - 1, clipRectangle.Bottom - 2);

                // The left and bottom edges are dark; the top-left, top-right and bottom-left
                // corner pixels are left unpainted.
                graphics.DrawLine(borderDarkPen, 0, 1, 0, clipRectangle.Bottom - 2);
                graphics.DrawLine(borderDarkPen, 1, clipRectangle.Bottom - 1, clipRectangle.Right - 1, clipRectangle.Bottom - 1);
            }
        }

    }
}
