namespace App.Bootstrap
{
    using System;
    using Media.Clips;
    using Playback;
    using Playback.Transport;
    using App.Configuration;
    using AsRunLogging;
    using App.Import.Projects;
    using App.SettingsWindow;
    using Base;
    using Catalog.Collections;
    using Clips;
    using Data;
    using Elnenor.Player.Localization;
    using Elnenor.Player.Logging;
    using Elnenor.Player.Operations;
    using Plugins.Host;
    using Elnenor.Player.MATROXSource;
    using Elnenor.Player.Services;
    using Elnenor.Player.Settings;
    using Elnenor.Player.VuMeter;
    using PlaylistEditing;
    using VuMeters;
    using Elnenor.Player.UI.Options;
    using Elnenor.Player.Utils;
    using Library.Browsing;
    using Ltc.Output;
    using Media.Thumbnails;
    using Net;
    using Project.Settings;
    using ProjectManagement;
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
        /// Registers the services the rest of the start fetches: settings, the media catalog (open),
        /// texts, operations, the shell, the media info reader, the playback controller with its LTC
        /// output, the playlist view model and the program meters, the project manager with its File
        /// menu operations, the options window with its pages and the composition host with the
        /// Player's own plug-ins loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize()
        {
            var settingsStore = new ConfigurationStore(MaxHistoryCount);
            settingsStore.Initialize();
            ServiceLocator.RegisterService<ISettingsStore>(settingsStore);

            var catalog = new MediaCatalog(settingsStore.Settings);
            catalog.Open();
            ServiceLocator.RegisterService<ICatalogProvider>(catalog);
            ServiceLocator.RegisterService<ICatalogCollection>(catalog);
            ServiceLocator.RegisterService<ILibraryBrowser>(catalog);

            var languageProvider = ServiceLocator.RegisterService<IMultiLanguageProvider>(new MultiLanguageProvider(null));
            ServiceLocator.RegisterService<ILocalizationService>((MultiLanguageProvider)languageProvider);
            var operations = ServiceLocator.RegisterService<IOperationManager>(new OperationManager());

            var shell = ServiceLocator.RegisterService<IShellServices>(new ShellServices());
            shell.GetMessageBox().Initialize(languageProvider, null, null, null);

            ServiceLocator.RegisterService<IThumbnailProvider>(new MediaInfoMediaInfoReader());
            var playbackController = ServiceLocator.RegisterService(new PlaybackController());
            ServiceLocator.RegisterService<Elnenor.Player.Operations.Playback.IPlayoutOperationManager>(new Elnenor.Player.Operations.Playback.PlayoutOperationManager());
            // The as-run log of the program channel follows the playout through the event hub.
            ServiceLocator.RegisterService(new AsRunLogService(1)).Start();
            ServiceLocator.RegisterService<ILtcOutput>(new LtcOutput2(playbackController));
            ServiceLocator.RegisterService<IPlaylistViewModel>(new PlaylistEditor(playbackController));
            var vuMeters = ServiceLocator.RegisterService<IVuMeterViewModel>(new VuMeterViewModel());
            // The meters are updated on the windows' thread, so that they do not hold the clock.
            var windows = shell.GetSynchronizationContext();
            playbackController.GetPlaybackEngine().VumeterData += (engine, levels) => windows.Post(state => vuMeters.UpdateVumeterValues(levels), null);

            var projects = new ProjectController(playbackController, new ProjectLoader());
            ServiceLocator.RegisterService<IProjectManager>(projects);
            ServiceLocator.RegisterService<IProjectSettings>(projects.Settings);
            operations.RegisterOperation(new Operation("Operation.File.NewProject", "New Project", "File", context => projects.CreateProject()));
            operations.RegisterOperation(new Operation("Operation.File.OpenProject", "Open Project...", "File", context => projects.OpenProject()));
            operations.RegisterOperation(new Operation("Operation.File.SaveProject", "Save Project", "File", context => projects.SaveProject()));

            var settingsWindow = ServiceLocator.RegisterService<IApplicationSettingsWindowManager>(new ApplicationSettingsWindowManager());
            settingsWindow.RegisterPage(new MiscAppSettingsPanelExtension());
            settingsWindow.RegisterPage(new LanguageAppSettingsPanelExtension());
            settingsWindow.RegisterPage(new MATROXSourceSettingsPanelExtension());
            settingsWindow.RegisterPage(new MOSControlAppSettingsPanelExtension());
            settingsWindow.RegisterPage(new MirrorModeSettingsPanelExtension());
            settingsWindow.RegisterPage(new ProxySettingsPanelExtension());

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
