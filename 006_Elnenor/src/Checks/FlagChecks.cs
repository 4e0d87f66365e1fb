namespace Checks
{
    /// <summary>
    /// Flags that the start-up checks raise during a run. Program clears them once at start.
    /// </summary>
    internal static class FlagChecks
    {
        private static int flags;

        public static void Reset()
        {
            flags = 0;
        }
    }
}
