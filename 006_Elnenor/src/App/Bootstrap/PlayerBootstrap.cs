namespace App.Bootstrap
{
    using System;
    using Media.Clips;
    using Playback;
    using Playback.Transport;
    using App.Configuration;
    using Base;
    using Clips;
    using Data;
    using Elnenor.Player.Localization;
    using Elnenor.Player.Logging;
    using Elnenor.Player.Operations;
    using Plugins.Host;
    using Elnenor.Player.MATROXSource;
    using Elnenor.Player.Services;
    using Elnenor.Player.Utils;
    using Ltc.Output;
    using Media.Thumbnails;
    using Timecode.LtcOutput;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Static entry point for player start-up; the instance constructor does nothing.
    /// </summary>
    internal class PlayerBootstrap
    {
        private static ILogger logger;

        /// <summary>
        /// How many recent entries the settings store keeps.
        /// </summary>
        private const int MaxHistoryCount = 10;

        /// <summary>
        /// Registers the services the rest of the start fetches: settings, texts, operations, the
        /// shell, the media info reader, the playback controller with its LTC output and the
        /// composition host with the Player's own plug-ins loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize()
        {
            var settingsStore = new ConfigurationStore(MaxHistoryCount);
            settingsStore.Initialize();
            ServiceLocator.RegisterService<ISettingsStore>(settingsStore);

            var languageProvider = ServiceLocator.RegisterService<IMultiLanguageProvider>(new MultiLanguageProvider(null));
            ServiceLocator.RegisterService<IOperationManager>(new OperationManager());

            var shell = ServiceLocator.RegisterService<IShellServices>(new ShellServices());
            shell.GetMessageBox().Initialize(languageProvider, null, null, null);

            ServiceLocator.RegisterService<IThumbnailProvider>(new MediaInfoMediaInfoReader());
            var playbackController = ServiceLocator.RegisterService(new PlaybackController());
            ServiceLocator.RegisterService<ILtcOutput>(new LtcOutput2(playbackController));

            var compositionHost = ServiceLocator.RegisterService<ICompositionHost>(new CompositionHost());
            compositionHost.LoadPlugin(typeof(PlayerBootstrap).Assembly);

            logger.Debug("Player services initialized");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CanPlay(Elnenor.Player.Engine.MediaInfo mediaInfo)
        {
            // Every media info is accepted as playable, whatever its contents.
            return true;
        }

        /// <summary>
        /// Opens the file for playing: on the Matrox card when its settings ask for it, else
        /// through the native media source. Null when the file does not open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IPlaybackTransport LoadSource(string path)
        {
            try
            {
                var matroxSettings = LoadMatroxSettings();
                if (matroxSettings != null && matroxSettings.UseMATROXSource)
                    return new ClipPlayer(path, matroxSettings.CardIndex);
                return new MediaClip(path, false);
            }
            catch (Exception ex)
            {
                logger.Error("Unable to open " + path, ex);
                return null;
            }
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
