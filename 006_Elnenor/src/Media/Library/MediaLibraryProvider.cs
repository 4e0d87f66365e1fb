namespace Media.Library
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    using global::Elnenor.Player.Engine;
    using global::Audio.Channels2;
    using global::Elnenor.Player.Renderers;
    using global::Media.Rendering;
    using global::Video.Formats;
    using global::Elnenor.Player.Logging;
    using global::Elnenor.Player.Services;
    using MFORMATSLib;
    using global::Clips;
    using global::Clips.Repository;

    /// <summary>
    /// Supplies output devices, video formats and audio channels to the player. Format data is kept
    /// in a list plus a read-only wrapper so callers cannot change the provider's own list.
    /// </summary>
    internal sealed class MediaLibraryProvider : IClipRepository
    {
        private static ILogger logger;

        private static ISettingsStore settingsStore;

        private readonly RendererDescriptor renderer;

        private List<IVideoFormat> videoFormats;

        /// <summary>
        /// Read-only view over videoFormats, handed out instead of the mutable list.
        /// </summary>
        private ReadOnlyCollection<IVideoFormat> readOnlyVideoFormats;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MediaLibraryProvider()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IRendererDevice> GetSelectedTracks()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IRendererDevice> GetTracks()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IVideoFormat> GetVideoFormats()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IVideoFormat GetDefaultVideoFormat()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IVideoFormat GetVideoFormat(MediaInfo mediaInfo)
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IAudioChannel GetAudioChannel(IRendererDevice device)
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IAudioChannel GetDefaultAudioChannel()
        {
            return default;
        }

        /// <summary>
        /// Shared by the device listings, which differ only in the native device type they query.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<IRendererDevice> GetDevices(eMFDeviceType deviceType)
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadVideoFormats()
        {}

        /// <summary>
        /// Both services are resolved once per process. If the service locator is not set up before
        /// this type is first touched, the static constructor throws and the type stays unusable
        /// for the rest of the process.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static MediaLibraryProvider()
        {
            logger =
                ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(MediaLibraryProvider));
            settingsStore = ServiceLocator.GetService<ISettingsStore>();
        }
    }
}
