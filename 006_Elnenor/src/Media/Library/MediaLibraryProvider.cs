/*
 * Acts as clip repository, device manager and export player at once. Its only device is a single
 * program-output renderer, and its video format list is seeded with PAL. The constructor builds
 * that renderer, makes it the selection and then loads the formats, so every getter has data from
 * construction on. Device queries return fresh lists filtered by renderer type, while format
 * queries hand out one shared read-only wrapper. A static constructor resolves a logger and a
 * settings store from the service locator once, before the type is first used.
 */
namespace Media.Library
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    using global::Elnenor.Player.Engine;
    using global::Elnenor.Player.Engine.Renderer;
    using global::Audio.Channels;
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
    /// in a list plus a read-only wrapper so callers cannot change the provider's own list. Without
    /// the media SDK's output cards, the device is the Player's own program output (video and audio),
    /// in the format its playback engine plays to.
    /// </summary>
    internal sealed class MediaLibraryProvider : IClipRepository, IDeviceManager, IExportPlayer
    {
        private static ILogger logger;

        private static ISettingsStore settingsStore;

        /// <summary>
        /// The only device this provider reports. Because the field is readonly, every call to
        /// GetTracks returns the same instance.
        /// </summary>
        private readonly RendererDescriptor renderer;

        private List<IVideoFormat> videoFormats;

        /// <summary>
        /// A wrapper over videoFormats rather than a copy, so anything later added to videoFormats
        /// shows through to callers of GetVideoFormats and GetOutputInfos.
        /// </summary>
        private ReadOnlyCollection<IVideoFormat> readOnlyVideoFormats;

        /// <summary>
        /// Starts as the renderer and is replaced by ChangeDevice. GetSelectedTracks, and
        /// GetPlugins when selectedOnly is true, read it.
        /// </summary>
        private IRendererDevice selectedDevice;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MediaLibraryProvider()
        {
            // Index 0, the Both type and the name "Program" are the values
            // RendererDescriptor.Equals compares, so any other descriptor with those three values
            // counts as this same device.
            renderer = new RendererDescriptor(0, RendererDeviceType.Both, "Program", true, "The Player's program output");
            selectedDevice = renderer;
            // Runs last so that GetVideoFormats returns the filled wrapper, not null, right after
            // construction.
            LoadVideoFormats();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IRendererDevice> GetSelectedTracks()
        {
            // A new one-element list on each call, so a caller that edits the list does not change
            // the selection.
            return new List<IRendererDevice> { selectedDevice };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IRendererDevice> GetTracks()
        {
            return new List<IRendererDevice> { renderer };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IVideoFormat> GetVideoFormats()
        {
            return readOnlyVideoFormats;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IVideoFormat GetDefaultVideoFormat()
        {
            return default;
        }

        /// <summary>
        /// The devices of the kind: video and export outputs render video, audio outputs audio.
        /// </summary>
        public IList<IRendererDevice> GetPlugins(PluginType type, bool selectedOnly)
        {
            // Only PluginType.Audio selects the audio kind. Every other value, including export,
            // filters for video.
            var kind = type == PluginType.Audio ? RendererDeviceType.Audio : RendererDeviceType.Video;
            // HasFlag keeps a device whose type has every bit of kind set. With selectedOnly false
            // the source list holds only the program renderer, so the result is either that
            // renderer or an empty list, depending on whether its type includes the requested bit.
            return (selectedOnly ? GetSelectedTracks() : GetTracks()).Where(device => device.GetDeviceType().HasFlag(kind)).ToList();
        }

        public void ChangeDevice(PluginType type, IRendererDevice device)
        {
            // The type argument is not used, so audio and video share one selection. The device is
            // stored exactly as given.
            selectedDevice = device;
        }

        public object GetPlayer(PluginType type)
        {
            // Returns this provider for every plugin type.
            return this;
        }

        public IList<IVideoFormat> GetOutputInfos()
        {
            // Returns the same read-only wrapper that GetVideoFormats returns.
            return GetVideoFormats();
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<IRendererDevice> GetDevices(eMFDeviceType deviceType)
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadVideoFormats()
        {
            videoFormats = new List<IVideoFormat> { VideoFormat.Pal };
            // The wrapper is made after the list is built, so it wraps the very list kept in
            // videoFormats.
            readOnlyVideoFormats = videoFormats.AsReadOnly();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static MediaLibraryProvider()
        {
            // Runs once, before the first instance is created or any static member is used, so
            // both services must be registered with ServiceLocator before then.
            logger =
                ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(MediaLibraryProvider));
            settingsStore = ServiceLocator.GetService<ISettingsStore>();
        }
    }
}
