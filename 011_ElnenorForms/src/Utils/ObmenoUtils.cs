/*
 * Provides static painting helpers for the dark-themed controls. One helper maps a
 * ContentAlignment to TextFormatFlags for text rendering. The others draw border outlines straight
 * onto a caller's Graphics. The bevelled borders take their colours from the shared pens in
 * ObmenoControlResources, so changing the palette restyles them as well.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Elnenor.Forms.Utils
{
    public static class ObmenoUtils
    {
        /// <summary>
        /// These three pens are opaque (alpha 255) and are used only by DrawButtonFrame; the second
        /// and third draw the lighter lines just under the top edge.
        /// </summary>
        static Pen m_topLinePen = new Pen(Color.FromArgb(255, 20, 20, 20));
        static Pen m_topLinePen2 = new Pen(Color.FromArgb(255, 58, 58, 58));
        static Pen m_topLinePen3 = new Pen(Color.FromArgb(255, 49, 49, 49));

        /// <summary>
        /// Left and Top map to no flag because they are the zero defaults, so TopLeft stays
        /// Default. Any value not matched by the switch, including combined flags, also stays
        /// Default. WordBreak is always added. For example, MiddleRight with mnemonics on and no
        /// ellipsis gives Right | VerticalCenter | WordBreak.
        /// </summary>
        internal static TextFormatFlags CreateTextFormatFlags(ContentAlignment contentAlignment, bool useMnemonic, bool autoEllipsis)
        {
            TextFormatFlags flags = TextFormatFlags.Default;

            switch (contentAlignment)
            {
                case System.Drawing.ContentAlignment.BottomCenter:
                    flags = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                    break;
                case System.Drawing.ContentAlignment.BottomLeft:
                    flags = TextFormatFlags.Bottom;
                    break;
                case System.Drawing.ContentAlignment.BottomRight:
                    flags = TextFormatFlags.Bottom | TextFormatFlags.Right;
                    break;
                case System.Drawing.ContentAlignment.MiddleCenter:
                    flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    break;
                case System.Drawing.ContentAlignment.MiddleLeft:
                    flags = TextFormatFlags.VerticalCenter;
                    break;
                case System.Drawing.ContentAlignment.MiddleRight:
                    flags = TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                    break;
                case System.Drawing.ContentAlignment.TopCenter:
                    flags = TextFormatFlags.HorizontalCenter;
                    break;
                case System.Drawing.ContentAlignment.TopLeft:
                    flags = TextFormatFlags.Default;
                    break;
                case System.Drawing.ContentAlignment.TopRight:
                    flags = TextFormatFlags.Right;
                    break;
            }

            // NoPrefix makes an ampersand draw as a literal character instead of underlining the
            // next letter.
            if (!useMnemonic)
            {
                flags |= TextFormatFlags.NoPrefix;
            }
            if (autoEllipsis)
            {
                flags |= TextFormatFlags.WordEllipsis;
            }
            flags |= TextFormatFlags.WordBreak;

            return flags;
        }

        /// <summary>
        /// Only Right and Bottom of the rectangle are read, and every line starts at x or y 0, so
        /// the frame is drawn in control-relative coordinates. For a rectangle with Right 10, the
        /// top lines run from x 1 to 8 and the right edge sits at x 9. Starting at 1 leaves the top
        /// corners unpainted.
        /// </summary>
        public static void DrawButtonFrame(Graphics graphics, Rectangle clipRectangle)
        {
            graphics.DrawLine(m_topLinePen, 1, 0, clipRectangle.Right - 2, 0);
            graphics.DrawLine(m_topLinePen2, 1, 1, clipRectangle.Right - 2, 1);
            graphics.DrawLine(m_topLinePen3, 1, 2, clipRectangle.Right - 2, 2);
            graphics.DrawLine(m_topLinePen, clipRectangle.Right - 1, 1, clipRectangle.Right - 1, clipRectangle.Bottom - 2);
            graphics.DrawLine(m_topLinePen, 0, 1, 0, clipRectangle.Bottom - 2);
            graphics.DrawLine(m_topLinePen, 1, clipRectangle.Bottom - 1, clipRectangle.Right - 1, clipRectangle.Bottom - 1);
        }

        /// <summary>
        /// BorderStyle.None matches neither branch and draws nothing. The single style creates its
        /// own pen and disposes it.
        /// </summary>
        public static void DrawSunkenBorder(Graphics gfx, Rectangle rect, BorderStyle style)
        {
            if (style == BorderStyle.FixedSingle)
            {
                Pen pen = new Pen(ObmenoControlResources.ContentControlSingleBorder, 1.0f);
                gfx.DrawRectangle(pen, rect);
                pen.Dispose();
                return;
            }

            // The two dark rings on the top and left edges, against the lighter back and light
            // rings on the bottom and right, give the sunken look.
            if (style == BorderStyle.Fixed3D)
            {
                Rectangle r = rect;
                // Right and Bottom are one past the last pixel inside the rectangle, so for a 10
                // by 10 rectangle at the origin the outer right and bottom lines fall at 10.
                int left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom;

                Pen backPen = ObmenoControlResources.ControlBackPen;
                Pen lightPen = ObmenoControlResources.ControlLightPen;
                Pen darkPen = ObmenoControlResources.ControlDarkPen;
                Pen darkDarkPen = ObmenoControlResources.ControlDarkDarkPen;

                gfx.DrawLine(darkPen, left, top, left, bottom - 1);
                gfx.DrawLine(darkPen, left, top, right - 1, top);
                gfx.DrawLine(darkDarkPen, left + 1, top + 1, left + 1, bottom - 2);
                gfx.DrawLine(darkDarkPen, left + 1, top + 1, right - 2, top + 1);
                gfx.DrawLine(backPen, right, bottom, right, top);
                gfx.DrawLine(backPen, right, bottom, left, bottom);
                gfx.DrawLine(lightPen, right - 1, bottom - 1, right - 1, top + 1);
                gfx.DrawLine(lightPen, right - 1, bottom - 1, left + 1, bottom - 1);
            }
        }

        /// <summary>
        /// This uses the same geometry as DrawSunkenBorder with the colours swapped, back and light
        /// on the top and left and dark on the bottom and right, so the edge looks raised.
        /// BorderStyle.None draws nothing here too.
        /// </summary>
        public static void DrawRaisedBorder(Graphics gfx, Rectangle rect, BorderStyle style)
        {
            if (style == BorderStyle.FixedSingle)
            {
                Pen pen = new Pen(ObmenoControlResources.ContentControlSingleBorder, 1.0f);
                gfx.DrawRectangle(pen, rect);
                pen.Dispose();
                return;
            }

            if (style == BorderStyle.Fixed3D)
            {
                Rectangle r = rect;
                int left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom;

                Pen backPen = ObmenoControlResources.ControlBackPen;
                Pen lightPen = ObmenoControlResources.ControlLightPen;
                Pen darkPen = ObmenoControlResources.ControlDarkPen;
                Pen darkDarkPen = ObmenoControlResources.ControlDarkDarkPen;

                gfx.DrawLine(backPen, left, top, left, bottom - 1);
                gfx.DrawLine(backPen, left, top, right - 1, top);
                gfx.DrawLine(lightPen, left + 1, top + 1, left + 1, bottom - 2);
                gfx.DrawLine(lightPen, left + 1, top + 1, right - 2, top + 1);
                gfx.DrawLine(darkPen, right, bottom, right, top);
                gfx.DrawLine(darkPen, right, bottom, left, bottom);
                gfx.DrawLine(darkDarkPen, right - 1, bottom - 1, right - 1, top + 1);
                gfx.DrawLine(darkDarkPen , right - 1, bottom - 1, left + 1, bottom - 1);
            }
        }
    }
}
