using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Base;
using Elnenor.Player.Services;
using Elnenor.Player.UI;
using Xunit;

namespace Elnenor.Player.Tests
{
    /// <summary>
    /// The tests that run a Player run alone, one after another.
    /// </summary>
    [CollectionDefinition("Player domain", DisableParallelization = true)]
    public class PlayerDomainCollection
    {
    }

    /// <summary>
    /// Runs the Player from its start (Program.Main, no arguments) in an application domain of its
    /// own, since the Player registers its services once a domain; calls the job on another
    /// thread once the main window shows, with the arguments given, closes the window and returns
    /// what the job returned (serializable). The job captures nothing, so that it crosses to the
    /// domain. A job that throws fails the caller with its exception's text.
    /// </summary>
    internal static class PlayerDomain
    {
        /// <summary>
        /// The settings file the Player loads at its start and saves at its end, beside it.
        /// </summary>
        public static readonly string SettingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DialogSettings.xml");

        public static T Run<T>(Func<string[], T> job, params string[] arguments)
        {
            return Run(new string[0], job, arguments);
        }

        /// <summary>
        /// Runs the Player on a settings file of its own, holding the values given (name, value,
        /// ...) and, unless they name a MOS setting, MOS ports that are free; the file goes when
        /// the Player has shut down, so that no run sees what another saved.
        /// </summary>
        public static T Run<T>(string[] settings, Func<string[], T> job, params string[] arguments)
        {
            if (!settings.Any(name => name.StartsWith("MOSControlSettings.")))
                settings = settings.Concat(new[] { "MOSControlSettings.MOSClientPort", FreePort().ToString(), "MOSControlSettings.HighPort", FreePort().ToString() }).ToArray();
            WriteSettings(settings);
            try
            {
                // Not shadow copied, so that the Player finds the native libraries beside it.
                var setup = AppDomain.CurrentDomain.SetupInformation;
                setup.ShadowCopyFiles = "false";
                // The domain is not unloaded: unloading one has crashed Mono here. Its Player has
                // shut down; the domain goes with the process.
                var domain = AppDomain.CreateDomain("Player", null, setup);
                domain.SetData("job", job);
                domain.SetData("arguments", arguments);
                domain.DoCallBack(RunJob<T>);
                var failure = (string)domain.GetData("failure");
                if (failure != null)
                    throw new Exception(failure);
                return (T)domain.GetData("result");
            }
            finally
            {
                File.Delete(SettingsFile);
            }
        }

        /// <summary>
        /// Writes the settings file with the values given (name, value, ...).
        /// </summary>
        public static void WriteSettings(params string[] values)
        {
            new XDocument(new XElement("settings", Enumerable.Range(0, values.Length / 2)
                .Select(i => new XElement("setting", new XAttribute("name", values[2 * i]), new XAttribute("value", values[2 * i + 1]))))).Save(SettingsFile);
        }

        private static int nextPort = new Random().Next(2700);

        /// <summary>
        /// A port of 127.0.0.1 that is free now, each call another, taken below the kernel's
        /// ephemeral ports (32768 up): the Player binds it seconds later, and a port of that range
        /// may meanwhile go to another process (a passive FTP listener of a test run beside this
        /// one), which would then take the requests meant for the Player and never answer them.
        /// </summary>
        public static int FreePort()
        {
            while (true)
            {
                int port = 30000 + Interlocked.Increment(ref nextPort) % 2700;
                try
                {
                    var listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }

        private static void RunJob<T>()
        {
            var job = (Func<string[], T>)AppDomain.CurrentDomain.GetData("job");
            var shown = new ManualResetEventSlim();
            FrmMain window = null;
            var ui = new Thread(() =>
            {
                Application.Idle += (sender, e) =>
                {
                    var main = Application.OpenForms.OfType<FrmMain>().FirstOrDefault();
                    if (main != null && main.Visible && window == null)
                    {
                        window = main;
                        shown.Set();
                    }
                };
                typeof(FrmMain).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            try
            {
                if (!shown.Wait(60000))
                    throw new TimeoutException("the main window did not show");
                AppDomain.CurrentDomain.SetData("result", job((string[])AppDomain.CurrentDomain.GetData("arguments")));
            }
            catch (Exception ex)
            {
                AppDomain.CurrentDomain.SetData("failure", (ex is TargetInvocationException ? ex.InnerException : ex).ToString());
            }
            finally
            {
                // The window is closed from the Player's own loop: a dialog the job has closed
                // leaves its loop at its next window message, and a close that came before would
                // end that loop instead of the Player's.
                var watch = Stopwatch.StartNew();
                bool closing = window == null;
                while (!closing && watch.ElapsedMilliseconds < 60000)
                {
                    closing = (bool)window.Invoke((Func<bool>)(() =>
                    {
                        if (new StackTrace().GetFrames().Any(frame => frame.GetMethod().Name == "ShowDialog"))
                            return false;
                        window.Close();
                        return true;
                    }));
                    if (!closing)
                        Thread.Sleep(100);
                }
                ui.Join(60000);
                if (ui.IsAlive && AppDomain.CurrentDomain.GetData("failure") == null)
                    AppDomain.CurrentDomain.SetData("failure", "the Player did not shut down");
            }
        }

        /// <summary>
        /// Opens the file in the Player on its windows' thread, as its File menu does: the main
        /// window's controls draw their text there, and the native drawing library must not lay
        /// out text on two threads at once (a job's own thread corrupted its font caches).
        /// </summary>
        public static void OpenFile(string path)
        {
            var shell = ServiceLocator.GetService<IShellServices>();
            shell.GetSynchronizationContext().Send(state => shell.OpenFile(path), null);
        }

        /// <summary>
        /// Writes a 16-bit PCM WAV file of 48 kHz and returns its path: each channel a constant
        /// level (full scale 1.0) for the given seconds.
        /// </summary>
        public static string MakeClip(string name, double seconds, params double[] levels)
        {
            string path = Path.Combine(Path.GetTempPath(), "elnenor-player-" + name + ".wav");
            int samples = (int)(seconds * 48000), channels = levels.Length;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + samples * channels * 2);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)channels);
                writer.Write(48000);
                writer.Write(48000 * channels * 2);
                writer.Write((short)(channels * 2));
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(samples * channels * 2);
                for (int s = 0; s < samples; s++)
                    foreach (double level in levels)
                        writer.Write((short)(level * 32767));
            }
            return path;
        }

        /// <summary>
        /// Waits until the condition holds; false after ten seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            return SpinWait.SpinUntil(condition, 10000);
        }
    }
}
