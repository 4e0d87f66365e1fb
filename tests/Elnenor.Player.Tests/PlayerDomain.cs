using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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
        public static T Run<T>(Func<string[], T> job, params string[] arguments)
        {
            // Not shadow copied, so that the Player finds the native libraries beside it.
            var setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ShadowCopyFiles = "false";
            // The domain is not unloaded: unloading one has crashed Mono here. Its Player has shut
            // down; the domain goes with the process.
            var domain = AppDomain.CreateDomain("Player", null, setup);
            domain.SetData("job", job);
            domain.SetData("arguments", arguments);
            domain.DoCallBack(RunJob<T>);
            var failure = (string)domain.GetData("failure");
            if (failure != null)
                throw new Exception(failure);
            return (T)domain.GetData("result");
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
                if (window != null)
                    window.Invoke((Action)window.Close);
                ui.Join(60000);
            }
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
