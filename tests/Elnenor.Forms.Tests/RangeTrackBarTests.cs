/*
 * Drives the range track bar through its Value and Maximum setters and through simulated mouse
 * presses, checking clamping, event counts and marker dragging. Bar fixes the size and a Maximum
 * of 100 and calls the protected mouse handlers directly, so no shown window or real input is
 * needed.
 */
using System.Windows.Forms;
using Elnenor.Forms.Controls;
using Elnenor.Player.UI.Controls;
using Xunit;

namespace Elnenor.Forms.Tests
{
    public class RangeTrackBarTests
    {
        // 230 px wide with 15 px margins: 0.5 units a pixel, value v sits at x = 15 + 2v.
        private class Bar : MtsRangeTrackBar
        {
            public Bar() { Width = 230; Height = 60; Maximum = 100; }
            public void Down(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
            public void Move(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
            public void Up(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        }

        [Fact]
        public void ValueIsClampedToTheLimitsAndInNeverPassesOut()
        {
            var bar = new Bar();
            int changed = 0;
            bar.ValueChanged += (s, e) => changed++;

            // -10 and 150 clamp to 0 and 100, the whole range, which is a rate of 1.0.
            bar.Value = new TrackBarRange(-10, 150);
            Assert.Equal(0, bar.InValue);
            Assert.Equal(100, bar.OutValue);
            Assert.Equal(1.0, bar.Value.TotalPlaybackRate);

            // An In above Out is not swapped: Out is raised to In, giving 70 to 70.
            bar.Value = new TrackBarRange(70, 30);
            Assert.Equal(70, bar.Value.Min);
            Assert.Equal(70, bar.Value.Max);

            bar.Value = new TrackBarRange(70, 70);
            // Setting the same 70 to 70 again raises nothing, so only the first two settings
            // count.
            Assert.Equal(2, changed);
        }

        [Fact]
        public void LoweringMaximumPullsTheRangeInAndIsReportedOnce()
        {
            var bar = new Bar();
            bar.Value = new TrackBarRange(20, 90);
            int changed = 0;
            bar.MaximumChanged += (s, e) => changed++;

            bar.Maximum = 50;
            bar.Maximum = 50;

            Assert.Equal(1, changed);
            Assert.Equal(20, bar.Value.Min);
            Assert.Equal(50, bar.Value.Max);
            // 20 to 50 is 30 of the 50 units, a rate of 0.6.
            Assert.Equal(0.6, bar.Value.TotalPlaybackRate, 3);
        }

        [Fact]
        public void ClickOnTheTrackJumpsTheThumbAndDraggedMarkersStopAtTheirBounds()
        {
            var bar = new Bar();
            int jumped = 0, moved = 0, ended = 0, mouseUps = 0;
            bar.ThumbJumped += (s, e) => jumped++;
            bar.ThumbDragMove += (s, e) => moved++;
            bar.ThumbDragEnd += (s, e) => ended++;
            bar.MouseUp += (s, e) => mouseUps++;

            // x 95 is 15 + 2 × 40, so a press on the track there points at 40.
            bar.Down(95, 22);
            Assert.Equal(40, bar.PointedValue.Max);
            Assert.Equal(1, jumped);

            bar.Value = new TrackBarRange(20, 60);
            // The Out marker's left edge is at x 135; dragged far right it stops at Maximum.
            bar.Down(140, 10);
            bar.Move(400, 10);
            bar.Up(400, 10);
            Assert.Equal(100, bar.OutValue);

            // The In marker's right edge is at x 55; dragged past Out it stops on Out.
            bar.Down(50, 10);
            bar.Move(300, 10);
            bar.Up(300, 10);
            // Out is at 100 by now, so In stops there too and stays the selected marker.
            Assert.Equal(100, bar.InValue);
            Assert.Equal(MtsRangeTrackBar.MarkPointType.In, bar.SelectedElementType);
            // Only the two drags count: the track press raised ThumbJumped instead, and each Up
            // passed on one MouseUp.
            Assert.Equal(2, moved);
            Assert.Equal(2, ended);
            Assert.Equal(2, mouseUps);
        }
    }
}
