/*
 * Runs a telnet command server. Start binds a TCP listener from a snapshot of the settings, and
 * AcceptClients, on a background thread, gives each accepted client its own thread in Serve. Serve
 * checks the password, then answers each line through RunCommand, which runs the named operation
 * on the main window's dispatcher. The isRunning flag is set by Start, cleared by Stop and read by
 * the accept and client threads; Stop also stops the listener, which ends the accept loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Elnenor.Player.Core;
using Elnenor.Player.Logging;
using Elnenor.Player.Operations;
using Elnenor.Player.RemoteControl.Telnet;
using Elnenor.Player.Services;
using Network.Server;

namespace TelnetControl
{
    /// <summary>
    /// Remote control over telnet: a client logs in with the password when one is set, then each
    /// line it sends is run, on the main window's thread, as the Player operation of that name.
    /// The service starts when created and listens only while telnet control is enabled in its
    /// settings; with a UDP text port set it also runs the UDP text server there.
    /// </summary>
    internal class TelnetControlService : IApplicationService, ISupportsStartStop
    {
        private readonly ILogger logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(TelnetControlService));
        private TelnetControlSettings settings;
        private TcpListener listener;
        private TelnetConnection textServer;
        private bool isRunning;

        public TelnetControlService()
        {
            // Because the constructor already starts the service, Initialize has nothing left to
            // do.
            Start();
        }

        public string Name
        {
            get { return "Telnet Control"; }
        }

        public bool IsRunning
        {
            get { return isRunning; }
        }

        public bool Initialize()
        {
            return true;
        }

        public void Deinitalize()
        {
            Stop();
        }

        public bool Start()
        {
            // Start returns false only while the service is running; a disabled service returns
            // true but leaves isRunning false, so a later Start reads the settings again.
            if (isRunning)
                return false;

            settings = TelnetControlSettings.Instance;
            if (!settings.Enabled)
            {
                logger.Debug("TelnetControlService not started, because telnet control is not enabled");
                return true;
            }

            // With the default adapter chosen or no address set, the listener takes all local
            // interfaces; otherwise the address must parse as an IP address, and the UDP text
            // server binds to the same one.
            var address = settings.UseDefaultAdapter || string.IsNullOrEmpty(settings.LocalIPAddress)
                ? IPAddress.Any : IPAddress.Parse(settings.LocalIPAddress);
            listener = new TcpListener(address, settings.PortNumber);
            listener.Start();
            isRunning = true;
            new Thread(AcceptClients) { IsBackground = true, Name = "TelnetControl" }.Start();

            if (settings.UdpTextPort > 0)
            {
                textServer = new TelnetConnection();
                textServer.SetLocalPort(settings.UdpTextPort);
                textServer.SetRemotePort(settings.UdpTextReplyPort);
                textServer.Start(new IPEndPoint(address, settings.UdpTextPort));
            }
            return true;
        }

        public void Stop()
        {
            if (!isRunning)
                return;

            isRunning = false;
            // Clients that are already connected keep their threads until their pending read
            // returns.
            listener.Stop();
            if (textServer != null)
                textServer.Stop();
        }

        private void AcceptClients()
        {
            try
            {
                while (isRunning)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream()))
            using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
            {
                try
                {
                    // The prompt has no line end, so the password is typed on the same line; the
                    // match is exact and case-sensitive, and a client that disconnects here reads
                    // null and is refused.
                    if (settings.PasswordIsEnabled)
                    {
                        writer.Write("Password: ");
                        if (reader.ReadLine() != settings.Password)
                        {
                            writer.WriteLine("Access denied");
                            return;
                        }
                    }
                    writer.WriteLine("OK");

                    string line;
                    // isRunning is checked before each read, so after Stop a session ends once its
                    // pending line has been answered. Example: "  Play " is trimmed to "Play" and
                    // gets OK if it ran, an unknown "Foo" gets "ERROR Foo", and blank lines get no
                    // reply.
                    while (isRunning && (line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Length == 0)
                            continue;
                        writer.WriteLine(RunCommand(line.Trim()) ? "OK" : "ERROR " + line.Trim());
                    }
                }
                catch (IOException ex)
                {
                    logger.Debug("Telnet client left: " + ex.Message);
                }
            }
        }

        private bool RunCommand(string name)
        {
            try
            {
                var operations = ServiceLocator.GetService<IOperationManager>();
                if (operations.GetOperation(name) == null)
                    return false;
                // Invoke blocks this client's thread until the operation has run on the UI thread,
                // so an exception from the operation reaches the catch below and becomes an ERROR
                // reply.
                Elnenor.Player.App.Current.Dispatcher.Invoke(() => operations.RunOperation(name));
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("Telnet command " + name + " failed", ex);
                return false;
            }
        }
    }
}
