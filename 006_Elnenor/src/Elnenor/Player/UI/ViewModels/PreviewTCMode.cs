namespace Elnenor.Player.UI.ViewModels
{
    /// <summary>
    /// Defines the available preview timecode display modes.
    /// </summary>
    public enum PreviewTCMode
    {
        /// <summary>
        /// Show playlist duration as large and current clip position as small text.
        /// </summary>
        BothPlaylistLarger,
        /// <summary>
        /// Show current clip position as large and playlist duration as small text.
        /// </summary>
        BothClipLarger,
        /// <summary>
        /// Show only playlist duration.
        /// </summary>
        PlaylistOnly,
        /// <summary>
        /// Show only current clip position.
        /// </summary>
        ClipOnly,
        /// <summary>
        /// Show current clip position (which is based on file) as large and playlist duration as small text.
        /// </summary>
        BothClipLargerWithFileTC
    }
}
