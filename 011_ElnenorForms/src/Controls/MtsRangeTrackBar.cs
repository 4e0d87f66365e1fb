/*
 * Draws a media seek bar with a round thumb for the play position and two optional In and Out
 * markers that bound a range, all mapped between integer values and pixels by one shared ratio.
 * Each of the three handles is a MarkPoint holding both its value and its rectangle. Setters,
 * arrow keys and mouse drags change one side and recompute the other through positionFromValue and
 * valueFromPosition. Whenever the width or the value bounds change, the ratio must be recalculated
 * first and the element positions derived again after it, as ResetValues, MaxValue and OnResize
 * do. A mouse press picks the handle under the cursor, later moves drag it and the release ends
 * the drag, with the ThumbDrag events raised along the way.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Timers;
using System.Windows.Forms;
using Elnenor.Player.UI.Controls;

namespace Elnenor.Forms.Controls
{
	public class MtsRangeTrackBar : Control
	{
		#region Members

		/// <summary>
		/// None is what SelectedElementType reports when nothing is pressed or selected; the
		/// constructor gives each handle one of the other three types.
		/// </summary>
		public enum MarkPointType { None, Thumb, In, Out }

		private int m_MaxValue = 100;
		private int m_MinValue = 0;
		/// <summary>
		/// Recomputed as m_MaxValue - m_MinValue only in ResetValues and the MaxValue setter, so
		/// MinValue has to be set before MaxValue for a new span to take effect.
		/// </summary>
		private int m_ValueLength = 100;

		private double m_Ratio = 1d; // (valueMax - valueMin) / (Width-2*m_Margin) how much units in one pixel

		private const int m_Margin = 15; // padding
		private Rectangle m_TrackArea = new Rectangle();
		private const int m_TrackY = 22; // Y position of the track
		private const int m_ThumbWidth = 15;
		private const int m_MarkerWidth = 10;

		private MarkPoint m_InBar;
		private MarkPoint m_OutBar;
		private MarkPoint m_ThumbBar;

		private MarkPoint m_MovingBar;   // reference to marker or thumbbar
		/// <summary>
		/// Cursor X from the previous press or handled move; marker drags add the difference to
		/// their position, so it is refreshed on every move that changes X.
		/// </summary>
		private int m_LastMouseX;

		private MarkPoint m_SelectedBar; // selected element in seek bar (one of the 3 above)

		private bool m_HideInOutHandles = false;
		private bool m_ThickTrackBar = false;

		// Below the thumb, so the back panel never covers the track or its handles.
		private const int m_BackPanelTop = m_TrackY + 10;
		private Panel m_BackPanel;

		#region Rendering

		private LinearGradientBrush m_MarkerBrush;
		private LinearGradientBrush m_ThumbBrush;
		private SolidBrush m_TrackPlayedBrush;
		private Pen m_TrackBottomPen;

		#endregion

		#endregion

		#region Construction

		public MtsRangeTrackBar()
		{
			// UserMouse makes the control handle mouse input itself, and double buffering with all
			// painting done in WM_PAINT keeps redraws during a drag from flickering.
			SetStyle(ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			// Must run before the brushes below, because it creates m_ThumbBar and the thumb
			// gradient is built from that rectangle.
			prepareTrackAndThumbArea();

			m_InBar = new MarkPoint();
			m_InBar.PointType = MarkPointType.In;
			// The In marker starts at X 5 with width 10, so its right edge, which is its MarkX,
			// sits at the margin of 15; the Out marker's left edge, its MarkX, also starts at 15.
			m_InBar.Area = new Rectangle(5, 2, m_MarkerWidth, m_TrackY - 1);

			m_OutBar = new MarkPoint();
			m_OutBar.PointType = MarkPointType.Out;
			m_OutBar.Area = new Rectangle(m_Margin, 2, m_MarkerWidth, m_TrackY - 1);
			
			// Each marker refers to the other so that a drag can stop at its partner's position.
			m_InBar.Pair = m_OutBar;
			m_OutBar.Pair = m_InBar;

			m_MarkerBrush = new LinearGradientBrush(new Rectangle(0, 2, 12, m_TrackY), Color.FromArgb(159, 159, 159), Color.FromArgb(118, 118, 118), LinearGradientMode.Vertical);
			m_ThumbBrush = new LinearGradientBrush(m_ThumbBar.Area, Color.FromArgb(198, 198, 198), Color.FromArgb(137, 137, 137), LinearGradientMode.Vertical);
			m_TrackPlayedBrush = new SolidBrush(Color.FromArgb(102, 102, 102));
			m_TrackBottomPen = new Pen(Color.FromArgb(56, 56, 56));

			// Uses the Width at construction time; OnResize recalculates once the control has its
			// real size.
			calculateRatio();

			// Empty until the caller gives it a height, at most PanelHeight.
			m_BackPanel = new Panel();
			// Docked to the bottom, the panel grows upward as its height is raised; PanelHeight is
			// the most it can take before it reaches the thumb.
			m_BackPanel.Dock = DockStyle.Bottom;
			m_BackPanel.Height = 0;
			Controls.Add(m_BackPanel);
		}

		/// <summary>
		/// Returns the bar to the default 0..100 range with all three handles at 0, and recomputes
		/// the ratio before the pixel positions, since the positions depend on it.
		/// </summary>
		public void ResetValues()
		{
			m_InBar.Value = 0;
			m_OutBar.Value = 0;
			m_ThumbBar.Value = 0;

			m_MinValue = 0;
			m_MaxValue = 100;
			m_ValueLength = m_MaxValue - m_MinValue;
			calculateRatio();
			updateElementPositions();

			Invalidate();
		}

		private void prepareTrackAndThumbArea()
		{
			m_ThumbBar = new MarkPoint();
			m_ThumbBar.PointType = MarkPointType.Thumb;

			// The thick track is 12 pixels tall starting at TrackY - 4, the thin one 6 pixels tall
			// starting at TrackY - 2; OnMouseDown also treats this rectangle as the area where a
			// click jumps the thumb.
			if (m_ThickTrackBar)
			{
				m_TrackArea = new Rectangle(m_Margin, m_TrackY - 4, this.Width - 2 * m_Margin, 12);
			}
			else
			{
				m_TrackArea = new Rectangle(m_Margin, m_TrackY - 2, this.Width - 2 * m_Margin, 6);
			}

			// A 15-pixel circle starting at TrackY - 6, so it straddles the track; its X is set
			// from the value later.
			m_ThumbBar.Area = new Rectangle(8, m_TrackY - 6, m_ThumbWidth, m_ThumbWidth);
		}

		#endregion

		#region Events

		/// <summary>
		/// Event called when mouse button is pressed.
		/// </summary>
		public event EventHandler ThumbDragBegin;

		/// <summary>
		/// This method is called when mouse button is pressed.
		/// If overridden, base.OnThumbDragBegin() should always be called.
		/// </summary>
		/// <param name="e">
		/// Event handler's arguments.
		/// </param>
		public virtual void OnThumbDragBegin(EventArgs e)
		{
			if (ThumbDragBegin != null)
				ThumbDragBegin.Invoke(this, e);
		}

		/// <summary>
		/// Event called when mouse is moving.
		/// </summary>
		public event EventHandler ThumbDragMove;

		/// <summary>
		/// This method is called when mouse is moving.
		/// If overridden, base.OnThumbDragMove() should always be called.
		/// </summary>
		/// <param name="e">
		/// Event handler's arguments.
		/// </param>
		public virtual void OnThumbDragMove(EventArgs e)
		{
			if (ThumbDragMove != null)
				ThumbDragMove.Invoke(this, e);
		}

		/// <summary>
		/// Event called when mouse button is released.
		/// </summary>
		public event EventHandler ThumbDragEnd;

		/// <summary>
		/// This method is called when mouse button is released.
		/// If overridden, base.OnThumbDragEnd() should always be called.
		/// </summary>
		/// <param name="e">
		/// Event handler's arguments.
		/// </param>
		public virtual void OnThumbDragEnd(EventArgs e)
		{
			if (ThumbDragEnd != null)
				ThumbDragEnd.Invoke(this, e);
		}

		public event EventHandler ThumbJumped;

		public virtual void OnThumbJumped(EventArgs e)
		{
			if (ThumbJumped != null)
				ThumbJumped.Invoke(this, e);
		}

		/// <summary>
		/// Raised only by the Value and PointedValue setters; mouse and key moves raise the
		/// ThumbDrag and ThumbJumped events instead.
		/// </summary>
		public event EventHandler ValueChanged;

		/// <summary>
		/// Raised when Maximum changes.
		/// </summary>
		public event EventHandler MaximumChanged;

		private void OnValueChange()
		{
			if (ValueChanged != null)
				ValueChanged(this, new EventArgs());
		}

		#endregion

		#region Properties

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MinValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MaxValue
		{
			get { return m_MaxValue; }
			set
			{
				m_MaxValue = value;

				// Only the upper bound is enforced on In, Out and the thumb here.
				if (m_InBar.Value > m_MaxValue)
					m_InBar.Value = m_MaxValue;

				if (m_OutBar.Value > m_MaxValue)
					m_OutBar.Value = m_MaxValue;

				if (m_ThumbBar.Value > m_MaxValue)
					m_ThumbBar.Value = m_MaxValue;

				// The ratio must follow the new span before the handles are placed again from
				// their values.
				m_ValueLength = m_MaxValue - m_MinValue;
				calculateRatio();

				m_InBar.MarkX = positionFromValue(m_InBar.Value);
				m_OutBar.MarkX = positionFromValue(m_OutBar.Value);
				
				try
				{
					m_ThumbBar.MarkX = positionFromValue(m_ThumbBar.Value);
				}
				catch { }

				Invalidate();
			}
		}

		/// <summary>
		/// The In..Out range. Out is first moved to MaxValue, so the new In is clamped only to
		/// MinValue..MaxValue and the new Out then to In..MaxValue. ValueChanged is raised when
		/// either end moved.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TrackBarRange Value
		{
			get { return new TrackBarRange(InValue, OutValue, m_ValueLength); }
			set
			{
				int oldIn = InValue, oldOut = OutValue;
				// Example: with a current range of 10..20 and a new one of 50..60, setting In
				// first would clamp 50 to the old Out of 20; widening Out first lets In reach 50.
				OutValue = m_MaxValue;
				InValue = value.Min;
				OutValue = value.Max;
				if (oldIn != InValue || oldOut != OutValue)
					OnValueChange();
			}
		}

		/// <summary>
		/// The played part of the track, from MinValue to the thumb. Setting it moves the thumb to
		/// value.Max; the part always starts at MinValue.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TrackBarRange PointedValue
		{
			// The span always begins at MinValue, so the thumb value is the only part that varies.
			get { return new TrackBarRange(m_MinValue, m_ThumbBar.Value, m_ValueLength); }
			set
			{
				int old = m_ThumbBar.Value;
				int thumb = value.Max;

				// An unchanged thumb raises nothing. A request that clamps back onto the old
				// value, such as 150 when the thumb is already at a maximum of 100, still repaints
				// and raises ValueChanged.
				if (old == thumb)
					return;

				if (thumb < m_MinValue)
					thumb = m_MinValue;
				else if (thumb > m_MaxValue)
					thumb = m_MaxValue;

				if (old != thumb)
				{
					m_ThumbBar.Value = thumb;
					m_ThumbBar.MarkX = positionFromValue(thumb);
				}
				Invalidate();
				
				OnValueChange();
			}
		}

		/// <summary>
		/// A range the caller keeps with the bar; the bar itself does not read it.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TrackBarRange SelectedRange { get; set; }

		/// <summary>
		/// Minimum and Maximum pass through to MinValue and MaxValue; only Maximum adds an event.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Minimum
		{
			get { return MinValue; }
			set { MinValue = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Maximum
		{
			get { return MaxValue; }
			set
			{
				// Compared after the setter runs, so MaximumChanged fires only when the stored
				// maximum actually changed.
				int old = m_MaxValue;
				MaxValue = value;
				if (old != m_MaxValue && MaximumChanged != null)
					MaximumChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A panel docked along the bottom, below the track, for the caller to size and colour.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Panel BackPanel
		{
			get { return m_BackPanel; }
		}

		/// <summary>
		/// The full height that BackPanel may take: the control's height below the thumb.
		/// </summary>
		[Browsable(false)]
		public int PanelHeight
		{
			// Example: a control 60 pixels tall gives 60 - 32 = 28; a control shorter than 32
			// pixels gives 0.
			get { return Math.Max(0, Height - m_BackPanelTop); }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int InValue
		{
			get { return m_InBar.Value; }
			set
			{
				// The early return compares the unclamped input. The value is then clamped into
				// MinValue..MaxValue and after that to no more than OutValue, so In never passes
				// Out, and no ValueChanged is raised here.
				if (value == m_InBar.Value)
					return;

				if (value > m_MaxValue)
					value = m_MaxValue;
				else if (value < m_MinValue)
					value = m_MinValue;

				if (value > OutValue)
					value = OutValue;

				m_InBar.Value = value;
				m_InBar.MarkX = positionFromValue(value);

				Invalidate();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int OutValue
		{
			get { return m_OutBar.Value; }
			set
			{
				// Mirrors InValue: the value is clamped to the bounds and then to no less than
				// InValue, so Out never falls below In.
				if (value == m_OutBar.Value)
					return;

				if (value > m_MaxValue)
					value = m_MaxValue;
				else if (value < m_MinValue)
					value = m_MinValue;

				if (value < InValue)
					value = InValue;

				m_OutBar.Value = value;
				m_OutBar.MarkX = positionFromValue(value);

				Invalidate();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MarkPointType SelectedElementType
		{
			get
			{
				// A handle being dragged takes precedence over one that is only selected; a track
				// click selects the thumb without dragging it.
				if (m_MovingBar != null)
					return m_MovingBar.PointType;
				else if (m_SelectedBar != null)
					return m_SelectedBar.PointType;
				else
					return MarkPointType.None;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HideInOutHandles
		{
			get { return m_HideInOutHandles; }
			// Hidden markers are neither drawn nor hit-tested in OnMouseDown, but they keep their
			// values.
			set { m_HideInOutHandles = value; Invalidate(); }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ThickTrackBar
		{
			get { return m_ThickTrackBar; }
			set
			{
				if (value != m_ThickTrackBar)
				{
					m_ThickTrackBar = value;
					// Rebuilds the track rectangle for the new thickness; this also replaces
					// m_ThumbBar with a newly created MarkPoint.
					prepareTrackAndThumbArea();
					Invalidate();
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Converts a value to a pixel: the offset from MinValue divided by the units per pixel,
		/// plus the margin. With a ratio of 0.5, value 40 gives 40 / 0.5 + 15 = 95.
		/// </summary>
		private int positionFromValue(int val)
		{
			return (int)(((val - m_MinValue) / m_Ratio) + m_Margin);
		}

		/// <summary>
		/// The inverse, truncated toward zero: pixel 95 gives 0 + (95 - 15) * 0.5 = 40, and pixel
		/// 96 gives 40.5, which truncates to 40.
		/// </summary>
		private int valueFromPosition(int posX)
		{
			return (int)(m_MinValue + (posX - m_Margin) * m_Ratio);
		}

		/// <summary>
		/// Units per pixel across the track between the two margins; with Width 230 and a span of
		/// 100 it is 100 / 200 = 0.5.
		/// </summary>
		private void calculateRatio()
		{
			m_Ratio = (double)m_ValueLength / (double)(Width - (m_Margin * 2));
		}

		/// <summary>
		/// Places all three handles again from their stored values; call it after calculateRatio so
		/// the pixels follow the new scale.
		/// </summary>
		private void updateElementPositions()
		{
			m_InBar.MarkX = positionFromValue(m_InBar.Value);
			m_OutBar.MarkX = positionFromValue(m_OutBar.Value);
			m_ThumbBar.MarkX = positionFromValue(m_ThumbBar.Value);
		}

		#endregion

		#region Key- & MouseHandlers

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// suppress processing cmd keys if this control is disabled
			if (!this.Enabled)
				return true;

			// if one element is selected, let left, right arrows modify its position
			if (m_SelectedBar != null)
			{
				KeyEventArgs e = new KeyEventArgs(keyData);
				// Arrows with modifiers, such as Shift+Left, go to the base handling untouched.
				if (e.Modifiers != 0)
					return base.ProcessCmdKey(ref msg, keyData);

				// Works in value units, not pixels: with a ratio of 0.5 each press moves the
				// handle 2 pixels, and with a ratio of 2 it moves half a pixel, which truncation
				// may hide.
				int retVal = m_SelectedBar.Value;

				if (e.KeyCode == System.Windows.Forms.Keys.Right)
				{
					retVal++;
					if (retVal > m_MaxValue)
						retVal = m_MaxValue;
				}
				else if (e.KeyCode == System.Windows.Forms.Keys.Left)
				{
					retVal--;
					if (retVal < m_MinValue)
						retVal = m_MinValue;
				}
				else
					return base.ProcessCmdKey(ref msg, keyData);

				// The thumb is bounded only by MinValue..MaxValue; In and Out are also kept from
				// crossing each other.
				if (m_SelectedBar.PointType == MarkPointType.In)
				{
					if (retVal > m_OutBar.Value)
						retVal = m_OutBar.Value;
				}
				else if (m_SelectedBar.PointType == MarkPointType.Out)
				{
					if (retVal < m_InBar.Value)
						retVal = m_InBar.Value;
				}

				m_SelectedBar.Value = retVal;
				m_SelectedBar.MarkX = positionFromValue(retVal);

				Invalidate();
				// Key moves report through ThumbDragMove, as mouse drags do, not through
				// ValueChanged.
				OnThumbDragMove(System.EventArgs.Empty);
				// Returning true marks the arrow key as handled, so it goes no further up the key
				// handling.
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button != System.Windows.Forms.MouseButtons.Left)
				return;

			// Taking focus lets the arrow keys reach ProcessCmdKey for the handle selected below.
			Focus();

			m_LastMouseX = e.X;
			// Both references are cleared first, so a press that hits nothing deselects every
			// handle.
			m_MovingBar = null;
			m_SelectedBar = null;
			// The order of the hit tests decides overlaps: the thumb wins over the markers, and
			// any handle wins over the bare track.
			if (m_ThumbBar.Area.Contains(e.Location))
			{
				m_MovingBar = m_ThumbBar;
				m_SelectedBar = m_ThumbBar;
			}
			else if (!m_HideInOutHandles && m_InBar.Area.Contains(e.Location))
			{
				m_MovingBar = m_InBar;
				m_SelectedBar = m_InBar;
			}
			else if (!m_HideInOutHandles && m_OutBar.Area.Contains(e.Location))
			{
				m_MovingBar = m_OutBar;
				m_SelectedBar = m_OutBar;
			}
			else if (m_TrackArea.Contains(e.Location))
			{
				// A track click moves the thumb centre to the cursor, clamps the derived value to
				// the bounds and snaps the thumb back onto it. It selects the thumb but starts no
				// drag, so later moves do nothing until a new press.
				m_ThumbBar.MarkX = e.X;
				m_ThumbBar.Value = valueFromPosition(m_ThumbBar.MarkX);

				if (m_ThumbBar.Value < m_MinValue)
				{
					m_ThumbBar.Value = m_MinValue;
					m_ThumbBar.MarkX = positionFromValue(m_ThumbBar.Value);
				}
				else if (m_ThumbBar.Value > m_MaxValue)
				{
					m_ThumbBar.Value = m_MaxValue;
					m_ThumbBar.MarkX = positionFromValue(m_ThumbBar.Value);
				}

				m_SelectedBar = m_ThumbBar;
				Invalidate();

				OnThumbJumped(System.EventArgs.Empty);
			}

			// Only a press on a handle begins a drag.
			if (m_MovingBar != null)
			{
				Invalidate();

				OnThumbDragBegin(System.EventArgs.Empty);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (m_MovingBar != null)
			{
				int deltaX = e.X - m_LastMouseX;

				// Moves with no horizontal change are ignored, so vertical motion raises nothing.
				if (deltaX == 0)
					return;

				m_LastMouseX = e.X;

				// count element absolute position
				int retVal;
				// The thumb follows the cursor's absolute X, while markers move by the delta, so
				// grabbing a marker away from its edge doesn't make it jump.
				if (m_MovingBar.PointType == MarkPointType.Thumb)
				{
					retVal = e.X;
				}
				else
				{
					retVal = m_MovingBar.MarkX + deltaX;
				}


				// check against the boundaries
				if (m_MovingBar.PointType == MarkPointType.Thumb)
				{
					// The thumb may go anywhere from the left margin to the right one, regardless
					// of In and Out.
					if (retVal < m_Margin)
					{
						retVal = m_Margin;
					}
					if (retVal > this.Width - m_Margin)
					{
						retVal = this.Width - m_Margin;
					}
				}
				else if (m_MovingBar.PointType == MarkPointType.In)
				{
					// In stays between the left margin and Out's position, and Out between In's
					// position and the right margin, so the two can meet but never cross.
					if (retVal < m_Margin)
					{
						retVal = m_Margin;
					}
					if (retVal > m_MovingBar.Pair.MarkX)
					{
						retVal = m_MovingBar.Pair.MarkX;
					}
				}
				else if (m_MovingBar.PointType == MarkPointType.Out)
				{
					if (retVal < m_MovingBar.Pair.MarkX)
					{
						retVal = m_MovingBar.Pair.MarkX;
					}
					if (retVal > this.Width - m_Margin)
					{
						retVal = this.Width - m_Margin;
					}
				}

				// eventually invalidate and FireMovedElement
				if (m_MovingBar.MarkX != retVal)
				{
					// The value is derived again from the pixel, so a drag reaches only values
					// that some pixel maps to; with a ratio of 2, pixel 15 gives 0 and pixel 16
					// gives 2.
					m_MovingBar.MarkX = retVal;
					m_MovingBar.Value = valueFromPosition(retVal);
					Invalidate();
					OnThumbDragMove(System.EventArgs.Empty);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (m_MovingBar != null)
			{
				// Releasing ends the drag but keeps the selection, so the arrow keys still move
				// the last handle.
				m_MovingBar = null;

				OnThumbDragEnd(System.EventArgs.Empty);
			}
			// Raises MouseUp for the control's users.
			base.OnMouseUp(e);
		}

		#endregion

		#region Painting

		protected override void OnResize(EventArgs e)
		{
			// The track width follows the resize, then the ratio and the handle positions are
			// derived again, so each handle keeps its value and only its pixel moves.
			m_TrackArea.Width = this.Width - 2 * m_Margin;
			calculateRatio();
			updateElementPositions();
			base.OnResize(e);
			Invalidate(false);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graph = e.Graphics;
			graph.InterpolationMode = InterpolationMode.High;
			graph.SmoothingMode = SmoothingMode.AntiAlias;

			// Drawn back to front, track then markers then thumb, so the thumb sits on top where
			// they overlap.
			drawTrack(e.Graphics);

			if (!m_HideInOutHandles)
			{
				drawInMarker(e.Graphics, m_InBar);
				drawOutMarker(e.Graphics, m_OutBar);
			}
			drawThumb(e.Graphics, m_ThumbBar);
		}

		private void drawTrack(Graphics g)
		{
			Rectangle trackRect;
			if (m_ThickTrackBar)
			{
				trackRect = m_TrackArea;
			}
			else
			{
				// The thin track is drawn 3 pixels tall, narrower than the 6-pixel area that takes
				// clicks.
				trackRect = new Rectangle(m_Margin, m_TrackY, Width - 2 * m_Margin, 3);
			}

			g.FillRectangle(Brushes.Black, trackRect);
			g.DrawLine(m_TrackBottomPen, trackRect.X, trackRect.Bottom, trackRect.Right, trackRect.Bottom);

			// The played part runs from the margin to the thumb centre. A thumb at MarkX 95 has
			// Area.X 88, giving a width of 88 - 15 + 7 = 80, which ends at 95.
			trackRect.Width = m_ThumbBar.Area.X - m_Margin + 7;
			g.FillRectangle(m_TrackPlayedBrush, trackRect);
		}

		private void drawInMarker(Graphics g, MarkPoint marker)
		{
			// A quadrilateral whose left side is cut short by the marker width, so the full-height
			// edge is the right one, at the In marker's MarkX.
			Point[] points = new Point[4] {
				new Point(marker.Area.X, marker.Area.Y), 
				new Point(marker.Area.Right, marker.Area.Y), 
				new Point(marker.Area.Right, marker.Area.Bottom), 
				new Point(marker.Area.X, marker.Area.Bottom - m_MarkerWidth) };

			g.FillPolygon(m_MarkerBrush, points);
			g.DrawLine(Pens.White, marker.Area.X, marker.Area.Y, marker.Area.Right, marker.Area.Y);
		}

		private void drawOutMarker(Graphics g, MarkPoint marker)
		{
			// Mirrors the In marker: the full-height edge is the left one, at the Out marker's
			// MarkX.
			Point[] points = new Point[4] { 
				new Point(marker.Area.X, marker.Area.Y), 
				new Point(marker.Area.Right, marker.Area.Y), 
				new Point(marker.Area.Right, marker.Area.Bottom - m_MarkerWidth), 
				new Point(marker.Area.X, marker.Area.Bottom) };

			g.FillPolygon(m_MarkerBrush, points);
			g.DrawLine(Pens.White, marker.Area.X, marker.Area.Y, marker.Area.Right, marker.Area.Y);
		}

		private void drawThumb(Graphics g, MarkPoint marker)
		{
			g.RenderingOrigin = marker.Area.Location;

			g.FillEllipse(m_ThumbBrush, marker.Area);

			// A light outline shows that the thumb is selected for arrow keys; otherwise the
			// outline is dark.
			Pen p = (m_ThumbBar == m_SelectedBar)
						? ObmenoControlResources.ControlLightLightPen
						: ObmenoControlResources.ControlDarkDarkPen;

			g.DrawEllipse(p, marker.Area);
		}

		private void draw3DBar(Graphics g, Rectangle rect)
		{
			g.FillRectangle(m_MarkerBrush, rect);
		}

		#endregion

		#region Nested type: MarkPoint

		/// <summary>
		/// Holds one handle's value and its drawn rectangle; MarkX is the pixel that matches the
		/// value.
		/// </summary>
		private class MarkPoint
		{
			public MarkPointType PointType;
			public MarkPoint Pair;

			public Rectangle Area;
			public int Value;

			/// <summary>
			/// The thumb's MarkX is its centre, In's is its right edge and Out's is its left edge,
			/// so the markers are drawn outside the range they bound. Example: In at MarkX 95 with
			/// width 10 gets Area.X 85.
			/// </summary>
			public int MarkX
			{
				get
				{
					if (PointType == MarkPointType.Thumb)
						return Area.X + Area.Width / 2;
					else if (PointType == MarkPointType.In)
						return Area.Right;
					else if (PointType == MarkPointType.Out)
						return Area.X;
					else
						return 0;
				}

				// Setting it shifts only Area.X; a point of type None is left where it is.
				set
				{
					if (PointType == MarkPointType.Thumb)
						Area.X = value - (Area.Width / 2);
					else if (PointType == MarkPointType.In)
						Area.X = value - Area.Width;
					else if (PointType == MarkPointType.Out)
						Area.X = value;
				}
			}
		}

		#endregion
	}
}
