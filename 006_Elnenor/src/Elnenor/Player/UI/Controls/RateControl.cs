using System.Windows.Forms;

namespace Elnenor.Player.UI.Controls
{
    /// <summary>
    /// Shows the playback rate the transport is set to reach, in percent of the normal rate.
    /// </summary>
    public class RateControl : Label
    {
        public double TargetPlaybackRate { get; private set; } = 1;

        public void SetTargetPlaybackRate(double rate)
        {
            TargetPlaybackRate = rate;
            Text = (rate * 100).ToString("0") + " %";
        }
    }
}
