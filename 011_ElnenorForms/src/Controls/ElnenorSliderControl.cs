/*
 * Draws a horizontal slider as a sunken track with a round gradient thumb, and converts between
 * the thumb's pixel X and an integer value through m_Ratio, which is Maximum divided by the width
 * left for the thumb to travel. Mouse input moves the thumb first, and CalculateValue then turns
 * its X into a value and passes it through the Value setter. That setter clamps to Minimum and
 * Maximum and raises ValueChanged. Setting Value or Maximum works the other way, dividing by
 * m_Ratio to place the thumb. OnResize recomputes m_Ratio, so the mapping follows the current
 * Width.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Elnenor.Forms.Utils;

#endregion

namespace Elnenor.Forms.Controls
{
    public class ElnenorSliderControl : Control
    {
        /// <summary>
        /// Current value, kept within Minimum and Maximum by the Value setter.
        /// </summary>
        private int m_value;
        /// <summary>
        /// True only between a left press on the thumb and the next mouse up; OnMouseMove does
        /// nothing while it is false.
        /// </summary>
        private bool m_Moving;
        private Image m_ThumbImage;
        private LinearGradientBrush m_ThumbBrush;
        private System.ComponentModel.Container components;
        private int m_maximum;
        /// <summary>
        /// Mouse X at the last press, or at the last move that shifted the thumb; each drag step
        /// applies the difference from it.
        /// </summary>
        private int m_LastMouseX;

        /// <summary>
        /// The max value of the slider
        /// </summary>
        public int Maximum
        {
            get { return m_maximum; }
            set
            {
                m_maximum = value;
                // Value units per pixel: with Maximum 100, Width 216 and a 16-wide thumb, the
                // ratio is 100 / 200 = 0.5.
                m_Ratio = ( ( double )m_maximum / ( double )( this.Width - m_ThumbRect.Width ) );

                // Shrinking Maximum pulls the current value down with it, but it does not raise
                // ValueChanged.
                if ( m_value > m_maximum )
                {
                    m_value = m_maximum;
                }
                // reload the thumb rectangle according to the old value
                m_ThumbRect.X = ( int )( m_value / m_Ratio );
                // and repain
                this.Invalidate();
            }
        }

        /// <summary>
        /// The min value of the slider
        /// </summary>
        public int Minimum { get; set; }

        // Thumb dragging begun
        public event EventHandler ThumbDragBegin;

        public virtual void OnThumbDragBegin( EventArgs e )
        {
            // Copying the delegate before the null check lets the call go ahead even if the last
            // handler is removed in between; the other three raisers do the same.
            var copy = ThumbDragBegin;
            if ( copy != null )
            {
                copy( this, e );
            }
        }

        // Thumb dragging in moving
        public event EventHandler ThumbDragMove;

        public virtual void OnThumbDragMove( EventArgs e )
        {
            var copy = ThumbDragMove;
            if ( copy != null )
            {
                copy( this, e );
            }
        }

        // Thumb dragging ended
        public event EventHandler ThumbDragEnd;

        public virtual void OnThumbDragEnd( EventArgs e )
        {
            var copy = ThumbDragEnd;
            if ( copy != null )
            {
                copy( this, e );
            }
        }

        // Thumb has jumped due to a jump click
        public event EventHandler ThumbJumped;

        public virtual void OnThumbJumped( EventArgs e )
        {
            var copy = ThumbJumped;
            if ( copy != null )
            {
                copy( this, e );
            }
        }

        public ElnenorSliderControl()
        {
            // User painting with double buffering, and a full redraw on resize, so OnPaint redraws
            // the whole control each time without flicker.
            this.SetStyle( ControlStyles.UserPaint |
            ControlStyles.ResizeRedraw |
            ControlStyles.DoubleBuffer |
            ControlStyles.AllPaintingInWmPaint, true );

            // The gradient spans a fixed 12x25 area at the control's origin, not the thumb's own
            // rectangle.
            m_ThumbBrush = new LinearGradientBrush( new Rectangle( 0, 0, 12, 25 ), ObmenoControlResources.ControlLightLight, ObmenoControlResources.ControlDarkDark, LinearGradientMode.Vertical );

            InitializeComponent();
        }

        /// <summary>
        /// The current value of the slider
        /// </summary>
        public int Value
        {
            get { return m_value; }
            set
            {
                int oldValue = m_value;

                m_value = value;
                // Values below Minimum are clamped to Minimum, and values above Maximum
                // are clamped to Maximum.
                if ( m_value < this.Minimum )
                {
                    m_value = this.Minimum;
                }
                else if ( m_value > this.Maximum )
                {
                    m_value = this.Maximum;
                }

                // The thumb moves only when the clamped value differs from the old one; for
                // example, Value 50 at ratio 0.5 puts the thumb at X 100.
                if ( oldValue != m_value )
                {
                    m_ThumbRect.X = ( int )( m_value / m_Ratio );
                }

                // Repaint and ValueChanged happen on every set, even when the value ends up
                // unchanged.
                this.Invalidate();

                OnValueChange();
            }
        }

        /// <summary>
        /// Value units per pixel of thumb travel; it stays 1 until Maximum is set or the control is
        /// resized.
        /// </summary>
        private double m_Ratio = 1;
        /// <summary>
        /// Thumb bounds as a 16x16 circle; only X is ever changed.
        /// </summary>
        private Rectangle m_ThumbRect = new Rectangle( 0, 0, 16, 16 );
        /// <summary>
        /// Released and set to null in Dispose.
        /// </summary>
        private Pen m_penLine = new Pen( Color.FromArgb( 181, 186, 190 ) );

        public Image ThumbImage
        {
            get { return m_ThumbImage; }
            set
            {
                m_ThumbImage = value;
                // Invalidate(false) repaints this control without its children.
                Invalidate( false );
            }
        }

        public event EventHandler ValueChanged;

        private void OnValueChange()
        {
            if ( ValueChanged != null )
                ValueChanged( this, new EventArgs() );
        }

        private void CalculateValue()
        {
            int oldValue = m_value;
            // Pixel X becomes a value rounded up: X 101 at ratio 0.5 gives 50.5, so the value is
            // 51.
            int newValue = (int)Math.Ceiling( m_ThumbRect.X * this.m_Ratio );
            
            if ( newValue < this.Minimum )
            {
                newValue = this.Minimum;
            }
            else if ( newValue > this.Maximum )
            {
                newValue = this.Maximum;
            }

            // The Value setter is called only on a change, so no ValueChanged fires while a drag
            // stays within one value step.
            if ( oldValue != newValue )
            {
                // Writing m_value first means the setter sees no change, so the thumb stays where
                // the mouse put it instead of snapping to the value's pixel.
                m_value = newValue;
                this.Value = newValue;
            }
        }

        protected override void Dispose( bool disposing )
        {
            // The pen is released on both dispose paths and set to null, so a second call skips
            // it.
            if ( m_penLine != null )
            {
                m_penLine.Dispose();
                m_penLine = null;
            }
            if ( disposing && this.components != null )
            {
                this.components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.Name = "ElnenorSliderControl";
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // The track is centred on the thumb's vertical midpoint: with a 16-high thumb, it is a
            // 6-pixel strip from Y 5 to Y 11.
            int LineDepth = m_ThumbRect.Height/2;

            ObmenoUtils.DrawSunkenBorder(g, new Rectangle(0, LineDepth-3, this.Width ,6), BorderStyle.Fixed3D);

            g.InterpolationMode = InterpolationMode.High;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.RenderingOrigin = m_ThumbRect.Location;

            // The thumb is painted after the track, so it sits on top.
            g.FillEllipse(m_ThumbBrush, m_ThumbRect);
            g.DrawEllipse(SystemPens.ControlDark,m_ThumbRect);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button acts; presses of other buttons are ignored.
            if (e.Button == MouseButtons.Left)
            {
                // save the last known mouse position
                m_LastMouseX = e.X;

                // check if the mouse click dragging the thumb rectangle
                if (m_ThumbRect.Contains(new Point(e.X, e.Y)))
                {
                    m_Moving = true;
                    OnThumbDragBegin(EventArgs.Empty);
                }
                else
                {
                    // Perform a jump to the mouse click location
                    m_ThumbRect.X = e.X - (m_ThumbRect.Width/2);
                    // The jump centres the thumb on the click; a click at X 60 puts the thumb at X
                    // 52 before the value is worked out.
                    CalculateValue();
                    OnThumbJumped(EventArgs.Empty);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.m_Moving)
            {
                // Relative movement since the last recorded X, so the thumb keeps its offset from
                // the cursor while dragging.
                int Delta = e.X - m_LastMouseX;
                // no point moving if the values have not changed
                if (Delta == 0)
                    return;

                // only update the last know position
                // if the thumb moved
                m_LastMouseX = e.X;

                m_ThumbRect.X = m_ThumbRect.X + Delta;
                // Clamping to the range 0 to Width minus the thumb width comes before the
                // conversion, so the derived value stays within the track's range.
                checkThumbRectanglePosition();
                // Handlers of the drag-move event run before CalculateValue, so they still see the
                // previous Value.
                OnThumbDragMove(EventArgs.Empty);
                CalculateValue();
            }
        }

        private void updateThumbRectForPosition( int x )
        {
            // Treats x as the thumb's centre and converts it to the left edge.
            this.m_ThumbRect.X = x - ( this.m_ThumbRect.Width / 2 );
            this.checkThumbRectanglePosition();
        }

        private void checkThumbRectanglePosition()
        {
            if ( this.m_ThumbRect.X < 0 )
            {
                this.m_ThumbRect.X = 0;
            }
            else if ( this.m_ThumbRect.X > this.Width - this.m_ThumbRect.Width )
            {
                this.m_ThumbRect.X = this.Width - this.m_ThumbRect.Width;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.m_Moving)
            {
                // The drag-end event fires only if the press started on the thumb.
                OnThumbDragEnd(EventArgs.Empty);
                m_Moving = false;
            }
        }

        protected override void OnResize( EventArgs e )
        {
            // Width has changed, so the pixel-to-value ratio must be recomputed before the thumb
            // is placed.
            this.m_Ratio = ( double )this.Maximum / ( double )( this.Width - this.m_ThumbRect.Width );
            // Value divided by the ratio gives the left edge; adding half the thumb width turns it
            // into the centre that updateThumbRectForPosition expects, and that method subtracts
            // it again and then clamps.
            this.updateThumbRectForPosition( ( int )( this.Value / this.m_Ratio ) + ( this.m_ThumbRect.Width / 2 ) );

            this.Invalidate( false );
            base.OnResize( e );
        }
    }

}
