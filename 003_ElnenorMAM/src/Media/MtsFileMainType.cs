namespace Elnenor.MAM.Media
{
    /// <summary>
    /// Dosya tipi bilgisi
    /// </summary>
    public enum MtsFileMainType
    {
        /// <summary>
        /// Values are explicit and not contiguous, so they cannot be walked as a range.
        /// </summary>
        Audio = 8,
        Video = 9,
        Image = 10,
        Document = 11,
        Data = 25
    }
}
