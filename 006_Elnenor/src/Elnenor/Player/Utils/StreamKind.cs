namespace Elnenor.Player.Utils
{
    /// <summary>
    /// Specifies Stream() parameters
    /// </summary>
    /// <remarks>
    /// Many Streams values are information returned by the library, example: number of channels, file size...
    /// </remarks>
    public enum StreamKind
    {
        /// <summary>
        /// Container/General stream Parameter
        /// </summary>
        General,
        /// <summary>
        /// Video stream Parameter
        /// </summary>
        Video,
        /// <summary>
        /// Audio stream Parameter
        /// </summary>
        Audio,
        /// <summary>
        /// Subtitles and other text stream Parameter
        /// </summary>
        Text,
        /// <summary>
        /// Chapters stream Parameter
        /// </summary>
        Chapters,
        /// <summary>
        /// Image stream Parameter
        /// </summary>
        Image
    };
}
