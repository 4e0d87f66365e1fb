namespace App.Bootstrap
{
    using Playback.Transport;
    using Elnenor.Player.Logging;
    using Elnenor.Player.MATROXSource;
    using Elnenor.Player.Services;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Static entry point for player start-up; the instance constructor does nothing.
    /// </summary>
    internal class PlayerBootstrap
    {
        private static ILogger logger;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CanPlay(Elnenor.Player.Engine.MediaInfo mediaInfo)
        {
            // Every media info is accepted as playable, whatever its contents.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IPlaybackTransport LoadSource(string path)
        {
            // Callers get null back for every path and must handle having no transport.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MATROXSourceSettings LoadMatroxSettings()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PlayerBootstrap()
        {
            // The logger is resolved once per type, so the service locator must already hold an
            // ILoggerFactory before this class is first touched, or the type initializer throws.
            logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(PlayerBootstrap));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayerBootstrap()
        {
        }
    }
}
