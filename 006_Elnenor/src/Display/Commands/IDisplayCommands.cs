using Elnenor.Player.Frames;

namespace Display.Commands
{
    /// <summary>
    /// Represents the display commands.
    /// </summary>
    internal interface IDisplayCommands
    {
        /// <summary>
        /// Check this before calling ShowFrame.
        /// </summary>
        bool GetIsEnabled();

        void ShowFrame(FrameSource frame);
    }
}
