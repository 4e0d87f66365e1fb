namespace Elnenor.Player.UI.Utilities
{
    /// <summary>
    /// Frame rates as the frame numbers a second counts (TimeCode.FramesInSecond).
    /// </summary>
    internal static class FrameRates
    {
        /// <summary>
        /// 23.98 fps counts 24 frames a second.
        /// </summary>
        public const int Fps2398 = 24;
    }
}
