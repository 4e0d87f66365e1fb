/*
 * Draws a single-value seek bar, a round thumb over a thin track, holding one integer value
 * between MinValue and MaxValue. The value and the thumb's pixel centre are converted through a
 * units-per-pixel ratio, which calculateRatio recomputes from the width and the value span, after
 * which updateElementPositions places the thumb from the value. A press on the thumb or the track
 * starts a drag, and each horizontal move shifts the thumb by the mouse delta within the track;
 * both paths raise ValueChanged.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Elnenor.Forms.Controls
{
	/// <summary>
	/// A simple WMP11-like trackbar for media applications.
	/// </summary>
	public class MtsSimpleTrackBar : Control
	{
		private int m_MaxValue = 100;
		private int m_MinValue = 0;
		private int m_ValueLength = 100;

		private double m_Ratio = 1d; // (valueMax - valueMin) / (Width-(2*m_Margin)) how much units in one pixel

		private const int m_Margin = 15; // padding
		private const int m_TrackY = 10; // Y position of the track
		private const int m_ThumbWidth = 15;

		/// <summary>
		/// Kept within MinValue..MaxValue by the Value setter and by the mouse handlers, which
		/// derive it from the thumb's pixel.
		/// </summary>
		private int m_Value; // current value

		private bool m_Moving;
		private Thumb m_Thumb;
		/// <summary>
		/// Track strip 6 pixels tall starting at TrackY - 2; it is both the click target and the
		/// bounds for the thumb centre during a drag.
		/// </summary>
		private Rectangle m_MiddleRect;
		private int m_LastMouseX;

		#region Rendering

		private System.Drawing.SolidBrush m_TrackValueBrush;
		private System.Drawing.Drawing2D.LinearGradientBrush m_ThumbBrush;
		private System.Drawing.Pen m_TrackBottomPen;

		#endregion

		private System.ComponentModel.Container components;

		/// <summary>
		/// Creates MtsSimpleTrackBar instance.
		/// </summary>
		public MtsSimpleTrackBar()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			InitializeComponent();

			m_Thumb = new Thumb();
			m_Thumb.Area = new Rectangle(8, 3, m_ThumbWidth, m_ThumbWidth);
			// Width here is the control's default size; OnResize sets the real width later.
			m_MiddleRect = new Rectangle(m_Margin, m_TrackY - 2, this.Width - 2 * m_Margin, 6);

			calculateRatio();

			m_ThumbBrush = new System.Drawing.Drawing2D.LinearGradientBrush(m_Thumb.Area, Color.FromArgb(198, 198, 198), Color.FromArgb(137, 137, 137), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
			m_TrackValueBrush = new SolidBrush(Color.FromArgb(102, 102, 102)); 
			m_TrackBottomPen = new Pen(Color.FromArgb(56, 56, 56));

			// With the initial value 0, the thumb centre goes to pixel 15, the left margin.
			updateElementPositions();
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MinValue
		{
			get { return m_MinValue; }
			// The span and ratio are not recomputed here, so MinValue has to be set before
			// MaxValue for both to take effect.
			set { m_MinValue = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MaxValue
		{
			get { return m_MaxValue; }
			set
			{
				m_MaxValue = value;
				m_ValueLength = m_MaxValue - m_MinValue;
				calculateRatio();
				Invalidate();
			}
		}

		public TrackBarValue Value
		{
			get { return m_Value; }
			set
			{
				// The early return compares the raw input before clamping. ValueChanged is raised
				// whenever the input differed, even if clamping left the stored value as it was,
				// for example 150 with the value already at a maximum of 100.
				if (value == m_Value)
					return;

				int old = m_Value;
				m_Value = value;

				if (m_Value < m_MinValue)
					m_Value = m_MinValue;
				else if (m_Value > m_MaxValue)
					m_Value = m_MaxValue;

				if (old != m_Value)
					updateElementPositions();

				Invalidate();

				OnValueChange();
			}
		}

		public event EventHandler ValueChanged;

		private void OnValueChange()
		{
			if (ValueChanged != null)
				ValueChanged(this, new EventArgs());
		}

		/// <summary>
		/// Releases the track brush and pen and sets them to null, so a second call skips them;
		/// components are disposed only when disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (m_TrackValueBrush != null)
			{
				m_TrackValueBrush.Dispose();
				m_TrackValueBrush = null;
			}
			if (m_TrackBottomPen != null)
			{
				m_TrackBottomPen.Dispose();
				m_TrackBottomPen = null;
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "MtsSimpleTrackBar";
		}

		#endregion

		#region Private methods

		private void calculateRatio()
		{
			// Same mapping as the range bar: with Width 230 and a span of 100, the ratio is 0.5
			// units per pixel.
			m_Ratio = (double)m_ValueLength / (double)(Width - (m_Margin * 2));
		}

		private int valueFromPosition(int posX)
		{
			// Truncates toward zero; positionFromValue below is its inverse, so value 40 at a
			// ratio of 0.5 maps to pixel 95 and back.
			return (int)(m_MinValue + (posX - m_Margin) * m_Ratio);
		}

		private int positionFromValue(int val)
		{
			return (int)(((val - m_MinValue) / m_Ratio) + m_Margin);
		}

		private void updateElementPositions()
		{
			m_Thumb.ValueX = positionFromValue(m_Value);
		}

		#endregion

		#region Painting, resizing

		/// <summary>
		/// Because Thumb is a struct, it is changed through the m_Thumb field itself; changes to a
		/// copy held in a local would not move the drawn thumb.
		/// </summary>
		struct Thumb
		{
			public Rectangle Area;

			public int ValueX
			{
				// ValueX is the centre: with width 15, ValueX 95 gives Area.X 88.
				get { return Area.X + Area.Width / 2; }
				set { Area.X = value - Area.Width / 2; }
			}
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graph = e.Graphics;

			graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
			graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			Rectangle trackRect = new Rectangle(m_Margin, m_TrackY, Width - 2 * m_Margin, 3);

			graph.FillRectangle(Brushes.Black, trackRect);
			graph.DrawLine(m_TrackBottomPen, trackRect.X, trackRect.Bottom, trackRect.Right, trackRect.Bottom);
			graph.FillRectangle(m_TrackValueBrush, trackRect);

			graph.RenderingOrigin = m_Thumb.Area.Location;
			graph.FillEllipse(m_ThumbBrush, m_Thumb.Area);
			// The outline always uses the light pen, because this bar keeps no selection.
			graph.DrawEllipse(ObmenoControlResources.ControlLightLightPen, m_Thumb.Area);
		}

		#endregion

		#region Key- & mouseHandlers

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Focus is taken for any button; only the left button goes further.
			Focus();

			if (e.Button != System.Windows.Forms.MouseButtons.Left)
				return;

			// A press on the thumb only starts the drag; a press on the track jumps the thumb to
			// the cursor, clamps the value and also starts a drag.
			if (m_Thumb.Area.Contains(e.Location))
			{
				m_LastMouseX = e.X;
				m_Moving = true;
			}
			else if (m_MiddleRect.Contains(e.Location))
			{
				m_LastMouseX = e.X;
				m_Thumb.ValueX = e.X;
				m_Value = valueFromPosition(m_Thumb.ValueX);

				if (m_Value < m_MinValue)
				{
					m_Value = m_MinValue;
					m_Thumb.ValueX = positionFromValue(m_Value);
				}
				else if (m_Value > m_MaxValue)
				{
					m_Value = m_MaxValue;
					m_Thumb.ValueX = positionFromValue(m_Value);
				}

				m_Moving = true;
				m_Value = valueFromPosition(m_Thumb.ValueX);

				OnValueChange();
				Invalidate();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (m_Moving)
			{
				int newX = e.X - m_LastMouseX;

				if (newX == 0)
					return;

				m_LastMouseX = e.X;

				// Moves by the mouse delta within the track's left and right ends, then derives
				// the value again. ValueChanged is raised for every pixel moved, even when the
				// truncated value stays the same, as with pixels 95 and 96 at a ratio of 0.5.
				int retVal = m_Thumb.ValueX + newX;
				if (retVal < m_MiddleRect.X)
				{
					retVal = m_MiddleRect.X;
				}
				if (retVal > m_MiddleRect.Right)
				{
					retVal = m_MiddleRect.Right;
				}

				m_Thumb.ValueX = retVal;
				m_Value = valueFromPosition(m_Thumb.ValueX);

				OnValueChange();
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (m_Moving)
			{
				m_Moving = false;
			}
			// Repaints on every release, whether or not a drag was in progress.
			Invalidate();
		}

		#endregion

		protected override void OnResize(EventArgs e)
		{
			// A resize keeps the value and moves the thumb: the track width and the ratio change
			// first, then the thumb is placed from m_Value.
			m_MiddleRect.Width = this.Width - 2 * m_Margin;
			calculateRatio();
			updateElementPositions();
			base.OnResize(e);

			Invalidate(false);
		}
	}
}
