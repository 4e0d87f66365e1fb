using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using App.Bootstrap;
using Base;
using Checks;
using Clips;
using EnvironmentUtils;
using FontResources;
using Media.Items;
using Elnenor.Forms;
using Elnenor.Player.GPIO;
using Elnenor.Player.Logging;
using Elnenor.Player.MosRemote;
using Elnenor.Player.Properties;
using Elnenor.Player.RemoteControl.Mirror;
using Elnenor.Player.Services;
using Elnenor.Player.UI;
using MosProtocol;
using Plugins.Host;
using Proxy.Access;
using ProxyDetection;
using Scheduling;
using TelnetControl;
using WebApiHosting;
using WindowInterop;

namespace Launcher
{
    static class Program
    {
        private static ILogger logger;
        private static ManualResetEvent shutdownEvent = new ManualResetEvent(false);


        [STAThread]
        private static void Main(params string[] args)
        {
            Thread.CurrentThread.Name = "Main";
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            Application.ThreadException += Application_ThreadException;

            // Required for window message invokes
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

            // Relative paths resolve against the current directory, which follows the launching
            // shortcut or shell. Resetting it to the executable's folder makes them resolve there.
            // The compare ignores case.
            if (string.Compare(Environment.CurrentDirectory, Application.StartupPath, true) != 0)
            {
                Environment.CurrentDirectory = Application.StartupPath;
            }

            // The log level defaults to 1. A second command-line argument overrides it; if that
            // argument does not parse, TryParse sets logLevel to 0.
            int logLevel = 1;
            if (args != null && args.Length > 1)
            {
                int.TryParse(args[1], out logLevel);
            }

            using (var skinner = new Skinner())
            {               
            }

            InitUi();
            MFormatsSDKLic.IntializeProtection();
            
            ClosedCaptionslibLic.IntializeProtection();
            
            // INITIALIZE a single event hub for the entire application and set the synchronization context.
            var eventHub = ServiceLocator.RegisterService<IEventHub>(new DefaultEventHub());
            // Events are marshalled through the WindowsFormsSynchronizationContext installed
            // above, so this line must come after it.
            eventHub.SynchronizationContext = SynchronizationContext.Current;

            // INITIALIZE the logger factory for the entire application.
            ServiceLocator.RegisterService<ILoggerFactory>(new Log4NetLoggerFactory(logLevel));

            // Program can only log from here on, because the factory has just been registered.
            logger = ServiceLocator.GetService<ILoggerFactory>()
                                               .GetLogger(typeof(Program));

            ObmenoForm.DefaultIcon = Elnenor.Player.Properties.Resources.AppIcon();

            AppFonts.RegisterFonts();
            FlagChecks.Reset();
            InitExtras();
            ConfigureLogging(logLevel);

            IMediaItem licenseManager = ServiceLocator.RegisterService<IMediaItem>(new TimerService());

            try
            {
                // If Refresh throws, a message box is shown and the process is killed. Nothing
                // below runs, including Commit.
                licenseManager.Refresh();
            }
            catch (Exception exception)
            {
                logger.Error("Failed to initialize license manager", exception);
                // This must run before the message box so the window-related setup is in place.
                BeforeShowWindow();

                ServiceLocator.GetService<IShellServices>().GetMessageBox()
                        .Show(
                            ServiceLocator.GetService<Elnenor.Player.Localization.IMultiLanguageProvider>()
                                .GetString("Common.Port5000Error", "Port 5000 Error"), MessageBoxButtons.OK,
                            MessageBoxIcon.Warning, false);

                // Kill ends the process at once, with no finally blocks and no licence Commit.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
                return;
            }

            // This branch runs when enabled, arguments are present and the level is below 2. Each
            // argument is quoted and joined without a separator: a b becomes "a""b". The string is
            // set as the title of the process from EnvironmentInfo.GetProcess, and this instance
            // exits one second later.
            if (EnvironmentInfo.IsEnabled() && args.Length != 0 && licenseManager.GetLevel() < 2)
            {
                string arguments = string.Join("", args.Select(a => "\"" + a + "\"").ToArray());

                WindowMessenger.SetProcessTitle(EnvironmentInfo.GetProcess(), arguments);

                Thread.Sleep(1000);

                System.Diagnostics.Process.GetCurrentProcess().Kill();
                return;
            }

            // The process exits silently when the reported version exceeds the licence level.
            if (EnvironmentInfo.GetVersion() > licenseManager.GetLevel())
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
                return;
            }

            PlayerBootstrap.Initialize();
            
            var telnetControlService = new TelnetControlService();
            var webApiHostService = new WebApiHostService();
            var gpioController = new GPIOPlayerController();
            var mosProtocolAdapter = new MosProtocolAdapter();
            var mirrorModeService = new MirrorModeService();
            
            // INITIALIZE various services.
            ServiceLocator.RegisterService<IMosRemoteService>(mosProtocolAdapter);
            mosProtocolAdapter.Start();
            ServiceLocator.RegisterService<IMirrorModeService>(mirrorModeService);

            ServiceLocator.RegisterService<IProxyService>(new ProxyDetectionService());

            // INITIALIZE the main window instance.
            var mainWindow = new FrmMain(ServiceLocator.GetService<IEventHub>(), args.Length > 0 ? args[0] : null);

            // The composition host starts only after every service above is registered and the
            // main window is built.
            ServiceLocator.GetService<ICompositionHost>().Start();

            BeforeShowWindow();
            Application.Run(mainWindow);

            // Application.Run returns only when the main window closes, so the stop and settings
            // steps run at shutdown.
            ServiceLocator.GetService<ICompositionHost>().Stop();
            mosProtocolAdapter.Stop();

            ServiceLocator.GetService<ISettingsStore>()
                .SaveToFile(ServiceLocator.GetService<ISettingsStore>()
                    .GetRecentFolder());

            // Commit is the last step and runs only on a normal window close. The Kill paths above
            // skip it.
            licenseManager.Commit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void InitUi()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BeforeShowWindow()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitExtras()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ConfigureLogging(int logLevel)
        {
            // One log file in the Logs folder beside the program; the factory has set the level.
            var layout = new log4net.Layout.PatternLayout("%date [%thread] %-5level %logger - %message%newline");
            layout.ActivateOptions();
            var appender = new log4net.Appender.RollingFileAppender
            {
                File = System.IO.Path.Combine("Logs", "ElnenorPlayer.log"),
                AppendToFile = true,
                MaxSizeRollBackups = 5,
                Layout = layout
            };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(Program).Assembly), appender);
            logger.Info("Logging at level " + logLevel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
        }
    }
}
