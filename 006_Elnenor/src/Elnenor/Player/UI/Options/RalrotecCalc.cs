namespace Elnenor.Player.UI.Options
{
    /// <summary>
    /// Converts a number of frames to milliseconds at the Player's frame rate (25 fps).
    /// </summary>
    public class RalrotecCalc
    {
        public int FrameValue { get; set; }

        public decimal MilliSecondsValue
        {
            get { return FrameValue * 1000m / (decimal)TimeCode.DefaultFrameRate; }
        }
    }
}
