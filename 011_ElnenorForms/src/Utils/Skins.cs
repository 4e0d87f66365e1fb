/*
 * Paints control chrome with GDI+: bevelled edges, arrow triangles, rounded glass-style button
 * faces and edit-box borders, taking its colors from ObmenoControlResources. DrawEdge does the
 * core work. It turns a combination of DrawEdgeFlags into one or two rings of lines, draws the
 * inner ring before the outer one, and can then fill whatever area the lines leave. DrawButtonEdge
 * builds its outline with MakeRoundedRect and paints it with CreateGlassBrush, which blends its
 * middle colors through ScaleColor and ScaleInt. The edit-box helpers pass their enabled case to
 * DrawEdge, and every member is static, with no stored state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
namespace Elnenor.Forms.Utils
{
	public class Skins
	{
		public enum Direction
		{
			Up,
			Down,
			Left,
			Right
		}
		/// <summary>
		/// Bits are combined: the Outer and Inner bits pick ring colors, Left to Bottom pick the
		/// sides, Mono and Flat replace the colors, Soft swaps shades, and Fill paints the
		/// interior.
		/// </summary>
		[Flags]
		public enum DrawEdgeFlags : ulong
		{
			Mono = 1 << 0,
			Flat = 1 << 1,
			RaisedOuter = 1 << 2,
			SunkenOuter = 1 << 3,
			RasiedInner = 1 << 4,
			SunkenInner = 1 << 5,
			Left = 1 << 6,
			Right = 1 << 7,
			Top = 1 << 8,
			Bottom = 1 << 9,
			Rect = Left | Right | Top | Bottom,
			Soft = 1 << 10,
			Fill = 1 << 11,
		}


        /// <summary>
        /// Reading this always yields true, and an assigned value is not kept.
        /// </summary>
        public static bool UsingCustomColors
        {
            get
            {
                return true;
            }
            set
            {

            }
        }

		public static bool IsDrawEdgeFlagSet(DrawEdgeFlags flags, DrawEdgeFlags flagsset)
		{
			// True when any bit of flagsset is also in flags; because AND is symmetric, the
			// argument order makes no difference, so Rect tested against Left is true.
			return (flags & flagsset) != 0;
		}


		public static void DrawEdge(Graphics g, Rectangle r, DrawEdgeFlags flags)
		{
            // ButtonFace is only painted if Fill is among the flags.
            DrawEdge(g, r, flags, ObmenoControlResources.ButtonFace);
		}


		public static void DrawEdge(Graphics g, Rectangle r, DrawEdgeFlags flags, Color fillColor)
		{
			Color lighter = ObmenoControlResources.ButtonHighlight;
			Color darker = ObmenoControlResources.ButtonShadow;
			Color darkest = ObmenoControlResources.ControlDarkDark;
            Color fill = fillColor;

			Color disabled = ObmenoControlResources.ControlLight;
			Color otherside = Color.Black;
			Color other = Color.Black;
			Color other2 = Color.Black;

			Color next = Color.Black;
			
			// wantsecond is set only when an outer and an inner style are both present; wantsfirst
			// turns false only when neither is, leaving at most the fill.
			bool wantsecond = false;
			bool wantsfirst = true;

			bool soft = IsDrawEdgeFlagSet(DrawEdgeFlags.Soft, flags);

			// next colors the top and left lines, otherside the bottom and right, and other/other2
			// do the same for the inner ring, so a raised edge gets light top-left and darkest
			// bottom-right.
			if (IsDrawEdgeFlagSet(DrawEdgeFlags.RaisedOuter, flags))
			{
				next = soft ? lighter : disabled;
				otherside = darkest;

				if (IsDrawEdgeFlagSet(DrawEdgeFlags.RasiedInner, flags))
				{
					other = soft ? disabled : lighter;
					other2 = darker;
					wantsecond = true;
				}
				else if (IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenInner, flags))
				{
					other = soft ? darker : darkest;
					other2 = disabled;
					wantsecond = true;
				}
			}
			else if (IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenOuter, flags))
			{
				// A sunken outer ring reverses the raised shading, putting dark at the top-left
				// and lighter at the bottom-right.
				next = soft ? darkest : darker;
				otherside = lighter;

				if (IsDrawEdgeFlagSet(DrawEdgeFlags.RasiedInner, flags))
				{
					other = soft ? disabled : lighter;
					other2 = darker;
					wantsecond = true;
				}
				else if (IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenInner, flags))
				{
					other = soft ? darker : darkest;
					other2 = disabled;
					wantsecond = true;
				}
			}
			else
			{
				// With no outer style, the inner colors become the single ring drawn on the
				// outermost pixels.
				if (IsDrawEdgeFlagSet(DrawEdgeFlags.RasiedInner, flags))
				{
					next = soft ? disabled : lighter;
					otherside = darker;
				}
				else if (IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenInner, flags))
				{
					next = soft ? darker : darkest;
					otherside = disabled;
				}
				else
				{
					wantsfirst = false;
				}
			}

			// Monochrome overrides - paint everything one color
			if (IsDrawEdgeFlagSet(DrawEdgeFlags.Mono, flags))
			{
				// These replace the shading chosen above: an outer-plus-inner edge becomes darkest
				// outside and lighter inside.
				if (IsDrawEdgeFlagSet(DrawEdgeFlags.RaisedOuter, flags) || IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenOuter, flags))
				{
					next = darkest; otherside = darkest;
					other = lighter; other2 = lighter;
				}
				else if (IsDrawEdgeFlagSet(DrawEdgeFlags.RasiedInner, flags) || IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenInner, flags))
				{
					next = lighter; otherside = lighter;
				}
			}

			// Flatscreen overrides - make it subtle
			else if (IsDrawEdgeFlagSet(DrawEdgeFlags.Flat, flags))
			{
				// Flat works like Mono but with softer shades: darker outside and ControlLight
				// inside.
				if (IsDrawEdgeFlagSet(DrawEdgeFlags.RaisedOuter, flags) || IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenOuter, flags))
				{
					next = darker; otherside = darker;
					other = disabled; other2 = disabled;
				}
				else if (IsDrawEdgeFlagSet(DrawEdgeFlags.RasiedInner, flags) || IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenInner, flags))
				{
					next = disabled; otherside = disabled;
				}
			}

			// Get the fill area
			Rectangle f = r;

			// Draw second line?
			if (wantsecond)
			{
				// Right and Bottom are exclusive, so Right - 2 and Bottom - 2 are one pixel inside
				// the border; each drawn side trims f by one pixel. With both rings on all sides,
				// r = (0,0,10,10) leaves f = (2,2,6,6).
				Pen otherPen = new Pen(other);
				if (IsDrawEdgeFlagSet(DrawEdgeFlags.Left, flags))
				{
					g.DrawLine(otherPen, r.Left + 1, r.Top, r.Left + 1, r.Bottom - 2);
					f.X++;
					f.Width--;
				}
				
				if (IsDrawEdgeFlagSet(DrawEdgeFlags.Top, flags))
				{
					g.DrawLine(otherPen, r.Left, r.Top + 1, r.Right - 2, r.Top + 1);
					f.Y++;
					f.Height--;
				}

				Pen otherPen2 = new Pen(other2);
				if (IsDrawEdgeFlagSet(DrawEdgeFlags.Right, flags))
				{
					g.DrawLine(otherPen2, r.Right - 2, r.Top, r.Right - 2, r.Bottom - 2);
					f.Width--;
				}

				if (IsDrawEdgeFlagSet(DrawEdgeFlags.Bottom, flags))
				{
					g.DrawLine(otherPen2, r.Left, r.Bottom - 2, r.Right - 2, r.Bottom - 2);
					f.Height--;
				}
			}

			// Draw first line?
			if (wantsfirst)
			{
				// The outer ring sits on the outermost pixels (Right - 1, Bottom - 1) and is drawn
				// after the inner ring.
				Pen nextPen = new Pen(next);
				if (IsDrawEdgeFlagSet(DrawEdgeFlags.Left, flags))
				{
					g.DrawLine(nextPen, r.Left, r.Top, r.Left, r.Bottom - 1);
					f.X++;
					f.Width--;
				}

				if (IsDrawEdgeFlagSet(DrawEdgeFlags.Top, flags))
				{
					g.DrawLine(nextPen, r.Left, r.Top, r.Right - 1, r.Top);
					f.Y++;
					f.Height--;
				}

				Pen otherSidePen = new Pen(otherside);
				if (IsDrawEdgeFlagSet(DrawEdgeFlags.Right, flags))
				{
					g.DrawLine(otherSidePen, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
					f.Width--;
				}

				if (IsDrawEdgeFlagSet(DrawEdgeFlags.Bottom, flags))
				{
					g.DrawLine(otherSidePen, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
					f.Height--;
				}
			}

			// The fill uses the trimmed f, so it never paints over the lines.
			if (IsDrawEdgeFlagSet(DrawEdgeFlags.Fill, flags))
			{
                g.FillRectangle(new SolidBrush(fill), f);
			}
		}


		// r = rectangle the triangle should have, pressed=1 if depressed, d=direction of triangle
		public static void DrawTriangle(Graphics g, Rectangle r, Direction d, bool pressed, bool enabled, Color color)
		{
			// Insets 4 px horizontally and 3 px vertically; an unpressed triangle moves up-left
			// one pixel, so pressing seems to push it down-right. r = (0,0,16,16) gives r2 =
			// (3,2,8,10) when unpressed.
			Rectangle r2 = r;
			r2.Inflate(-4, -3);
			if (!pressed)
				r2.Offset(-1, -1);

			Point[] points = new Point[3];
			switch (d)
			{
				case Direction.Up:
					points[0] = new Point(r2.Left, r2.Bottom);
					points[1] = new Point((r2.Left + r2.Right) / 2, r2.Top);
					// The third point mirrors the apex offset rather than using r2.Right, keeping
					// the triangle symmetric. With Left = 3 and Right = 11 the points are (3,12),
					// (7,2), (11,12); if Right were 12, the third X would still be 11.
					points[2] = new Point(r2.Left + (points[1].X - r2.Left) * 2, r2.Bottom);
					break;
				case Direction.Down:
					points[0] = new Point(r2.Left, r2.Top);
					points[1] = new Point((r2.Left + r2.Right) / 2, r2.Bottom);
					points[2] = new Point(r2.Left + (points[1].X - r2.Left) * 2, r2.Top);
					break;
				case Direction.Left:
					points[0] = new Point(r2.Right, r2.Top);
					points[1] = new Point(r2.Left, (r2.Top + r2.Bottom) / 2);
					points[2] = new Point(r2.Right, r2.Top + (points[1].Y - r2.Top) * 2);
					break;
				case Direction.Right:
					points[0] = new Point(r2.Left, r2.Top);
					points[1] = new Point(r2.Right, (r2.Top + r2.Bottom) / 2);
					points[2] = new Point(r2.Left, r2.Top + (points[1].Y - r2.Top) * 2);
					break;
			}
			// The outline is drawn over the fill in the same color so the edge pixels are covered
			// too.
			using (SolidBrush b = new SolidBrush(color))
			using (Pen p = new Pen(color))
			{
				g.FillPolygon(b, points);
				g.DrawPolygon(p, points);
			}
		}

		// Make a rounded rectangle suitable for filling in button buttons
		public static GraphicsPath MakeRoundedRect(Rectangle r, int corner)
		{
			// corner is the arc's bounding-box size, not a radius. The arcs run clockwise from
			// top-left; the right and bottom ones begin at Right - corner - 2 with size corner +
			// 1, so they end on Right - 1 and Bottom - 1, inside r.
			GraphicsPath path = new GraphicsPath();

			path.AddArc(r.X, r.Y, corner, corner, 180, 90);
			path.AddArc(r.Right - corner - 2, r.Y, corner + 1, corner, 270, 90);
			path.AddArc(r.Right - corner - 2, r.Bottom - corner - 2, corner + 1, corner + 1, 0, 90);
			path.AddArc(r.X, r.Bottom - corner - 2, corner, corner + 1, 90, 90);
			path.CloseFigure();

			return path;
		}
		static int ScaleInt(int a, int b, double percent)
		{
			// Linear blend where 0 gives a and 1 gives b, truncated toward zero: 0 to 255 at 0.25
			// is 63.75, which becomes 63.
			return (int)((((double)(b - a)) * percent) + a);
		}
		static Color ScaleColor(Color a, Color b, double percent)
		{
			// Alpha is blended like the three color channels.
			return Color.FromArgb(ScaleInt(a.A, b.A, percent),
				ScaleInt(a.R, b.R, percent),
				ScaleInt(a.G, b.G, percent),
				ScaleInt(a.B, b.B, percent));
		}
		// Base on old-style Windows glass effect
		public static Brush CreateGlassBrush(Rectangle r, Color top, Color bottom)
		{
			// Paints in bitmap coordinates from (0,0); the top band runs from top to the 25% blend
			// and the bottom from the 50% blend, and that jump makes the glass step. For Height
			// 20, top1 covers rows 0 to 10 and the bottom band starts at row 10, clipped at 20.
			// The caller must dispose the returned brush.
			using (Bitmap textureImage = new Bitmap(r.Width, r.Height))
			using (Graphics gt = Graphics.FromImage(textureImage))
			{
				Color mid = ScaleColor(top, bottom, .25);
				Color mid2 = ScaleColor(top, bottom, .5);
	
				Rectangle top1 = r;
				top1.X = 0;
				top1.Y = 0;
				top1.Height = ((r.Height + 1) / 2) + 1;
				Rectangle bot1 = r;
				bot1.X = 0;
				bot1.Y = top1.Height - 2;
				bot1.Height = top1.Height + 4;
	
				gt.FillRectangle(new LinearGradientBrush(top1, top, mid, 90), top1);
				gt.FillRectangle(new LinearGradientBrush(bot1, mid2, bottom, 90), bot1.X, bot1.Y + 1, bot1.Width, bot1.Height);

				return new TextureBrush(textureImage, WrapMode.Tile);
			}
		}

		// Try to replicate Vista-style 
		public static void DrawButtonEdge(Graphics g, Rectangle r, bool pressed, bool over, bool enabled, bool focused)
		{
			// Paints the background by default.
			DrawButtonEdge(g, r, pressed, over, enabled, focused, true);
		}
		public static void DrawButtonEdge(Graphics g, Rectangle r, bool pressed, bool over, bool enabled, bool focused, bool background)
		{
			// Fills the whole rectangle so the pixels outside the rounded corners get the window
			// background.
			if (background)
                g.FillRectangle(new SolidBrush(ObmenoControlResources.WindowBackground), r);

			// Draw the rounded border
			GraphicsPath path = MakeRoundedRect(r, r.Height < 20 ? 3 : 5);

			// Corners use size 3 below 20 px height, otherwise 5; every enabled state gets a
			// ButtonShadow outline.
			if (enabled)
			{
				// If pressed, invert the pressed-look (light draws above, dark draws below)
				if (pressed && over)
				{
					// Pressed with the pointer still over it: the gradient runs dark at the top
					// down to face color.
					using (Brush beginBrush = CreateGlassBrush(r, ObmenoControlResources.ControlDarkDark, ObmenoControlResources.ButtonFace))
					{
						g.FillPath(beginBrush, path);
						g.DrawPath(new Pen(ObmenoControlResources.ButtonShadow), path);
					}
				}
				else if (pressed && !over)
				{
					// Pressed but pointer away uses the same highlight-to-face gradient as hover.
					using (Brush beginBrush = CreateGlassBrush(r, ObmenoControlResources.ButtonHighlight, ObmenoControlResources.ButtonFace))
					{
						g.FillPath(beginBrush, path);
						g.DrawPath(new Pen(ObmenoControlResources.ButtonShadow), path);
					}
				}
				else if (!pressed && over)
				{
					using (Brush beginBrush = CreateGlassBrush(r, ObmenoControlResources.ButtonHighlight, ObmenoControlResources.ButtonFace))
					{
						g.FillPath(beginBrush, path);
						g.DrawPath(new Pen(ObmenoControlResources.ButtonShadow), path);
					}
				}
				else
				{
					// Idle: the gradient runs from face color down to the darkest shade.
					using (Brush beginBrush = CreateGlassBrush(r, ObmenoControlResources.ButtonFace, ObmenoControlResources.ControlDarkDark))
					{
						g.FillPath(beginBrush, path);
						g.DrawPath(new Pen(ObmenoControlResources.ButtonShadow), path);
					}
				}
				if (focused)
				{
					// The focus rectangle sits 2 px inside the outline.
					Rectangle r0 = r;
					r0.Inflate(-2, -2);
					ControlPaint.DrawFocusRectangle(g, r0);
				}
			}
			else
			{
				// Disabled buttons get a flat fill and a highlight outline, with no glass and no
				// focus mark.
				g.FillPath(new SolidBrush(ObmenoControlResources.ButtonFace), path);
				g.DrawPath(new Pen(ObmenoControlResources.ButtonHighlight), path);
			}
		}

		// Used to draw the background of an edit control
		public static void DrawEditEdgeAndFill(Graphics g, Rectangle r, bool enabled)
		{			
			if (enabled)
			{
				// The four side flags equal Rect; the interior is filled with ButtonHighlight
				// inside the sunken border.
				DrawEdge(g, r, DrawEdgeFlags.SunkenOuter | DrawEdgeFlags.Left | DrawEdgeFlags.Right | DrawEdgeFlags.Top | DrawEdgeFlags.Bottom | DrawEdgeFlags.Fill, ObmenoControlResources.ButtonHighlight);
			}
			else
			{
				g.FillRectangle(new SolidBrush(ObmenoControlResources.ButtonFace), r);
				Rectangle test = r;
				// DrawRectangle covers Width + 1 pixels, so a 20 px wide r is shrunk to 19 to keep
				// the outline on columns 0 to 19.
				test.Width -= 1;
				test.Height -= 1;
				g.DrawRectangle(new Pen(ObmenoControlResources.ButtonHighlight), test);
			}
		}

		// Just draw the border of an edit control
		public static void DrawEditEdge(Graphics g, Rectangle r, bool enabled)
		{			
			if (enabled)
			{
				// Same border as above but without Fill, so the interior is not painted here.
				DrawEdge(g, r, DrawEdgeFlags.SunkenOuter | DrawEdgeFlags.Left | DrawEdgeFlags.Right | DrawEdgeFlags.Top | DrawEdgeFlags.Bottom);
			}
			else
			{
				Rectangle test = r;
				test.Width -= 1;
				test.Height -= 1;
				g.DrawRectangle(new Pen(ObmenoControlResources.ButtonHighlight), test);
				Rectangle test2 = test;
				// The second outline sits 1 px inside the first, giving a two-pixel flat border.
				test2.Inflate(-1, -1);
				g.DrawRectangle(new Pen(ObmenoControlResources.ButtonFace), test2);
			}
		}
	}
}
