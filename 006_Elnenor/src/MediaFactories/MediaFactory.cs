namespace MediaFactories
{
    /// <summary>
    /// Both entry points return null, so callers must check for a null clip.
    /// </summary>
    internal static class MediaFactory
    {
        public static Items.PlaylistClip OpenAtTime(string path,
            Elnenor.Player.TimeCode time)
        {
            return null;
        }

        public static Items.PlaylistClip OpenMedia(string path, string parameter = null)
        {
            return null;
        }
    }
}
